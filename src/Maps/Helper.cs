using System;

namespace MidaDor.Maps
{
    /// <summary>
    /// Pixel offsets of a point from the centre of a Mercator map, such as Google's. Both take the
    /// map's scale as arc seconds of longitude per pixel. The offsets are measured from the point
    /// to the centre: a point east of the centre gives a negative X and a point north of it a
    /// positive Y, so the point is drawn at (Width / 2 - X, Height / 2 - Y).
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Longitude is linear on the map. For example, at 0.03857 arc seconds per pixel a point
        /// 0.001 degrees (3.6 arc seconds) east of the centre gives about -93.3.
        /// </summary>
        public static double PixelsXFromCenterLongitude(double centerLongitude, double pointLongitude, double arcSecondsPerPixel)
        {
            return (centerLongitude - pointLongitude) * 3600 / arcSecondsPerPixel;
        }

        /// <summary>
        /// Latitude is stretched by the Mercator projection, more so further from the equator, so
        /// the offset is the difference of the Mercator y of the two latitudes over the longitude
        /// scale in radians. For example, at latitude 60 a point 0.001 degrees north of the centre
        /// lies about twice as many pixels away as one 0.001 degrees east.
        /// </summary>
        public static double PixelsYFromCenterLatitude(double centerLatitude, double pointLatitude, double arcSecondsPerPixel)
        {
            double radiansPerPixel = arcSecondsPerPixel / 3600 * Math.PI / 180;
            return (MercatorY(pointLatitude) - MercatorY(centerLatitude)) / radiansPerPixel;
        }

        /// <summary>
        /// Mercator y of a latitude in degrees, in radians of longitude.
        /// </summary>
        private static double MercatorY(double latitude)
        {
            double radians = latitude * Math.PI / 180;
            return Math.Log(Math.Tan(Math.PI / 4 + radians / 2));
        }
    }
}
