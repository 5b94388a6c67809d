using System.Collections.Generic;

namespace MidaDor
{
    /// <summary>
    /// The camera roll's photos keyed by file name. The indexer gives null for a name that is not
    /// in the roll, which its callers test for.
    /// </summary>
    public class PhotoInfoList : Dictionary<string, PhotoInfo>
    {
        public new PhotoInfo this[string fileName]
        {
            get
            {
                PhotoInfo photo;
                TryGetValue(fileName, out photo);
                return photo;
            }
            set { base[fileName] = value; }
        }
    }
}
