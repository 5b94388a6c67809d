using System.Drawing;

namespace MidaDor.Maps
{
    /// <summary>
    /// The image a map request brought back.
    /// </summary>
    public class MapRequestResult : IMapRequestResult
    {
        public Bitmap MapImage { get; set; }
    }
}
