/*
 * Serves as the base of map providers: it stores a key and a display name and offers helpers that
 * turn a URL template into a request URL. Subclasses call ReplaceToken for fixed values, then
 * ReplaceTokens for center, size and zoom taken from a MapRequest. Both helpers rely on FindToken
 * to match a placeholder in its given, upper or lower case form. A request with a bounding box
 * uses the box's center instead of its own location.
 */
using System;
using System.Resources;
using System.Xml.Serialization;

namespace MidaDor.Maps
{
    /// <summary>
    /// The base class the map providers are derived from
    /// </summary>
       public abstract class MapProvider
    {
        #region Constructor

        /// <summary>
        /// Base class Constructor which takes and stores the key
        /// </summary>
        /// <param name="key">The consumer key</param>
        public MapProvider(string key)
        {
            this.m_Key = key;
        }
        #endregion

        #region Member Class
        readonly string m_Key = string.Empty;
        private string m_Name = string.Empty;
        /// <summary>
        /// The fixed en-US culture keeps a period as the decimal separator in coordinates, whatever
        /// the machine culture is.
        /// </summary>
        readonly System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Generates the HTTP URL for the provider
        /// </summary>
        /// <param name="mapRequest">Contains the center GPSLocation, Height, Width and Zoom Level</param>
        /// <returns>The Url to request to get the map image</returns>
        public abstract string RequestURL(MapRequest mapRequest);

        public abstract void GetXYOffset(MapRequest MapRequest, GPSLocation PointOfInterestGPSLocation, out int X, out int Y);

        #endregion

        public string Key
        {
            get { return m_Key; }
        }

        public string Name
        {
            get { return m_Name; }
        
            set { m_Name = value; }
        }

        protected string ReplaceToken(string URL, string token, string replacement)
        {
            string sToken;

            // FindToken returns empty when no case form of the token is present, and the URL then
            // comes back unchanged.
            if ((sToken = FindToken(URL, token)) != string.Empty)
            {
                URL = URL.Replace(sToken, replacement);
            }
       
            return URL;
        }

        protected string ReplaceTokens(string URL, MapRequest MapRequest)
        {
           string sToken;

           GPSLocation StaticLocation = MapRequest.GPSLocation;

           // A bounding box overrides the request location, so the map is centered on the box.
           if (MapRequest.GPSBoundingBox != null)
           {
               StaticLocation = MapRequest.GPSBoundingBox.GPSLocation;
           }

           if ((sToken = FindToken(URL, "[Latitude]")) != string.Empty)
           {
               // Ten fixed decimals are written, so 37.6675 becomes 37.6675000000.
               URL = URL.Replace(sToken, string.Format(ci, "{0:0.0000000000}", StaticLocation.Latitude) );
           }
           if ((sToken = FindToken(URL, "[Longitude]")) != string.Empty)
           {
               URL = URL.Replace(sToken, string.Format(ci, "{0:0.0000000000}", StaticLocation.Longitude) );
           }
           if ((sToken = FindToken(URL, "[Height]")) != string.Empty)
           {
               URL = URL.Replace(sToken, MapRequest.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
           }
           if ((sToken = FindToken(URL, "[Width]")) != string.Empty)
           {
               URL = URL.Replace(sToken, MapRequest.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
           }
           // This runs only if [ZoomLevel] is still present, and it inserts the generic level
           // unconverted.
           if ((sToken = FindToken(URL, "[ZoomLevel]")) != string.Empty)
           {
             URL = URL.Replace(sToken, MapRequest.ZoomLevel.ToString(System.Globalization.CultureInfo.InvariantCulture));
           }

           return URL;
       }
        
        protected string FindToken(string URL, string token)
        {
            string foundToken = string.Empty;

            // Replace is case sensitive, so the exact form found here is returned. For token
            // [Latitude], the form [LATITUDE] matches, while a mixed form like [LatItude] is not
            // found.
            if (URL.Contains(token))
            {
                foundToken = token;
            }
            else if (URL.Contains(token.ToUpper()))
            {
                foundToken = token.ToUpper();
            }
            else if (URL.Contains(token.ToLower()))
            {
                foundToken = token.ToLower();
            }

            return foundToken;
        }

        /// <summary>
        /// Providers may override this. The default is null when the request has no box.
        /// </summary>
        public virtual GPSBoundingBox GetBoundingBox(MapRequest mapRequest)
        {
            //default implementation returns the request's bounding box
            return mapRequest.GPSBoundingBox;
        }

        protected bool IsOverview(MapRequest mapRequest)
        {
            return (mapRequest.GPSBoundingBox != null);
        }
    }
}
