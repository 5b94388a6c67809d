/*
 * Builds the satellite map request URL from the shared Google template, replacing tokens in a
 * fixed order.
 */
using System.Resources;

namespace MidaDor.Maps
{
    /// <summary>
    /// Initializes Key, Name and URL properties for Google SATELLITE maps
    /// </summary>
    /// 
    internal class GoogleSatellite : GoogleBase
    {
        public GoogleSatellite(string key) : base(key)
        {
            Name = "Google - Satellite (Worldwide)";
        }

        public override string RequestURL(MapRequest mapRequest)
        {
            string url = ReplaceToken(googleURL, "[GoogleKey]", googleKey);
       
            url = ReplaceToken(url, "[GoogleMap]", "satellite");

            // The converted Google zoom must replace [ZoomLevel] before ReplaceTokens runs, or the
            // generic level would be used.
            url = ReplaceZoomLevelToken(url, mapRequest);

            url = ReplaceTokens(url, mapRequest);

            return url;
        }
    }
}
