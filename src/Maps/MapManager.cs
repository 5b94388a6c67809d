using System;

namespace MidaDor.Maps
{
    /// <summary>
    /// Makes map providers by name.
    /// </summary>
    public class MapManager
    {
        /// <summary>
        /// Returns a new provider for "GoogleRoads", "GoogleSatellite", "GoogleHybrid" or
        /// "GoogleTerrain". The Google providers put their own API key in the URL, so they are given
        /// an empty key. Any other name throws ArgumentException.
        /// </summary>
        public MapProvider CreateMapProvider(string name)
        {
            switch (name)
            {
                case "GoogleRoads":
                    return new GoogleRoads(string.Empty);
                case "GoogleSatellite":
                    return new GoogleSatellite(string.Empty);
                case "GoogleHybrid":
                    return new GoogleHybrid(string.Empty);
                case "GoogleTerrain":
                    return new GoogleTerrain(string.Empty);
                default:
                    throw new ArgumentException("Unknown map provider: " + name, "name");
            }
        }
    }
}
