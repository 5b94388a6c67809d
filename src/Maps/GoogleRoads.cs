/*
 * Fills the shared Google static-map URL template with map type roads, then zoom, center and size
 * tokens.
 */
using System.Resources;

namespace MidaDor.Maps
{
    /// <summary>
    /// Initializes Key, Name and URL properties for Google ROAD maps
    /// </summary>
    internal class GoogleRoads : GoogleBase
    {
        public GoogleRoads(string key) : base(key)
        {
            Name = "Google - Roads (Worldwide)";
        }

        public override string RequestURL(MapRequest mapRequest)
        {
            string url = ReplaceToken(googleURL, "[GoogleKey]", googleKey);
            url = ReplaceToken(url, "[GoogleMap]", "roads");

            // Converting zoom here first leaves ReplaceTokens no [ZoomLevel] to fill with the raw
            // generic level.
            url = ReplaceZoomLevelToken(url, mapRequest);

            url = ReplaceTokens(url, mapRequest);

            return url;
        }
    }
}
