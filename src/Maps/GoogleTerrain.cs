/*
 * Builds the terrain map request URL from the shared Google template, one token replacement after
 * another.
 */
using System.Resources;

namespace MidaDor.Maps
{
    /// <summary>
    /// Initializes Key, Name and URL properties for Google TERRAIN maps
    /// </summary>
    internal class GoogleTerrain : GoogleBase
    {
        public GoogleTerrain(string key) : base(key)
        {
            Name = "Google - Terrain (Worldwide)";
        }

        public override string RequestURL(MapRequest mapRequest)
        {
            string url = ReplaceToken(googleURL, "[GoogleKey]", googleKey);
            url = ReplaceToken(url, "[GoogleMap]", "terrain");

            // Run before ReplaceTokens: a bounding box here picks a fitted zoom, otherwise the
            // generic level is mapped.
            url = ReplaceZoomLevelToken(url, mapRequest);

            url = ReplaceTokens(url, mapRequest);
           
            return url;
       }
    }
}
