/*
 * Fills the shared Google static-map URL template for hybrid maps, substituting key, map type,
 * zoom, then center and size tokens in turn.
 */
using System.Resources;

namespace MidaDor.Maps
{
    /// <summary>
    /// Initializes Key, Name and URL properties for Google HYBRID (ROAD/Satellite) maps
    /// </summary>
    internal class GoogleHybrid : GoogleBase
    {
        public GoogleHybrid(string key) : base(key)
        {
            Name = "Google - Hybrid (Worldwide)";
        }

        public override string RequestURL(MapRequest mapRequest)
        {
            string url = ReplaceToken(GoogleBase.googleURL, "[GoogleKey]", googleKey);
       
            url = ReplaceToken(url, "[GoogleMap]", "hybrid");

            // Zoom goes first so ReplaceTokens cannot fill it with the generic level.
            url = ReplaceZoomLevelToken(url, mapRequest);

            url = ReplaceTokens(url, mapRequest);

            return url;
        }
    }
}
