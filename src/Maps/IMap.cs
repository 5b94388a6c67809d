using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MidaDor.Maps
{
	/// <summary>
	/// The main interface which all mapprovider plugins must implement.
	/// </summary>
	public interface IMapProvider
	{
        //main tile server function
		string Name {get; set;}
        /// <summary>
        /// Providers give their display text through ToString.
        /// </summary>
        string ToString();

	}
	
	/// <summary>
	/// The main interface which all mapprovider plugins must implement.
	/// </summary>
	public interface IURLMapProvider
	{
		//main tile server function
		string Name { get; }
		/// <summary>
		/// Key that the provider uses in its requests.
		/// </summary>
		string Key { get; }
		/// <summary>
		/// Builds the tile address for one map request.
		/// </summary>
		string RequestURL(MapRequest mapRequest);
	}
	
	/// <summary>
	/// The main interface which the result of a map request must adhere to.
	/// Allows for plugins who return a non-bitmap result.
	/// </summary>
	public interface IMapRequestResult
	{		
		/// <summary>
		/// The resulting map image as a Bitmap
		/// </summary>
		Bitmap MapImage 
		{ 
			// The map result as a Bitmap, even when the provider returns something else.
			get; 
		}
	}
	
}
