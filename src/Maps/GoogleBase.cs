using System;

namespace MidaDor.Maps
{
    /// <summary>
    /// Provides the common methods, fields and constants to access the Google Static Maps API.
    /// </summary>
    internal abstract class GoogleBase : MapProvider
    {
        public GoogleBase(string key) : base(key) {}
    
        /// <summary>
        /// This constant is the number of ArcSeconds per pixel Longitude when the Google ZoomLevel is 19, 
        /// which is the maximum (or closest) zoom level. See SecondsPerPixel() for more details.
        /// </summary>
        private const double m_ArcSecondsPerPixelAtMaxZoom = 0.0096425;

        /// <summary>
        /// The Google API key
        /// </summary>
        public const string googleKey = "&key=YOUR_GOOGLE_API_KEY";

        /// <summary>
        /// The Google API URL template
        /// </summary>
        /// <remarks>see http://code.google.com/apis/maps/documentation/staticmaps/ </remarks>
        public const string googleURL = "http://maps.googleapis.com/maps/api/staticmap?" +
                         "center=[Latitude],[Longitude]&zoom=[ZoomLevel]&size=[Height]x[Width]" +
                         "&maptype=[GoogleMap]&format=jpg-baseline&sensor=false[GoogleKey]";

        /// <summary>
        /// Converts Google Maps API zoom level to arc seconds per pixel. 
        /// </summary>
        /// <param name="GoogleZoomLevel">zoom level between 2 and 19. It defs the map scale we are at.</param>
        /// <returns> value in arc seconds </returns>
        private double GoogleZoomToSecondsPerPixelLongitude(int GoogleZoomLevel)
        {
            // 19 is the max Google zoom factor, at that level we are at 
            // 0.0096425 arc seconds per pixel when Longitude is considered.
            int diff = 19 - GoogleZoomLevel;
            // Each zoom step halves the scale, e.g. zoom 17 gives 0.0096425 * 2^2 = 0.03857 arc
            // seconds per pixel.
            return m_ArcSecondsPerPixelAtMaxZoom * Math.Pow(2, diff);
        }

        /// <summary>
        /// Converts a GPS location to an X,Y offset on the map based on type of Google
        /// map that will be shown.
        /// </summary>
        public override void GetXYOffset(MapRequest MapRequest, GPSLocation PointOfInterestGPSLocation, out int X, out int Y)
        {
            int GoogleZoomLevel = GenericZoomLevelToGoogleZoomLevel(MapRequest.ZoomLevel);

            GPSLocation CenterPointGPSLocation = MapRequest.GPSLocation;

            if (MapRequest.GPSBoundingBox != null)
            {
                CenterPointGPSLocation = MapRequest.GPSBoundingBox.GPSLocation;

                // Overview requests take their zoom from the box size so the whole box fits,
                // replacing the plain mapping above.
                GoogleZoomLevel = GenericZoomLevelToGPSBoundingBoxZoomLevel(MapRequest.GPSBoundingBox, MapRequest.Width, MapRequest.ZoomLevel);
            }

            double arcsPerPixelLon = GoogleZoomToSecondsPerPixelLongitude(GoogleZoomLevel);
       
            // One longitude scale is passed for both axes; Helper derives the Y offset from it.
            Y = (int)Helper.PixelsYFromCenterLatitude(CenterPointGPSLocation.Latitude, PointOfInterestGPSLocation.Latitude, arcsPerPixelLon);
            X = (int)Helper.PixelsXFromCenterLongitude(CenterPointGPSLocation.Longitude, PointOfInterestGPSLocation.Longitude, arcsPerPixelLon);
        }

        private int GenericZoomLevelToGPSBoundingBoxZoomLevel(GPSBoundingBox GPSBoundingBox, int TargetWidth, int GenericZoomLevel)
        {
            // The 0.001 degree pad keeps a zero-size box, e.g. a single point, from giving a zero
            // width; degrees become arc seconds by *3600.
            double LongitudeWidth = 
                (GPSBoundingBox.LongitudeMax - GPSBoundingBox.LongitudeMin + 0.001) * 60 * 60;
                
            double LatitudeWidth =
                (GPSBoundingBox.LatitudeMax - GPSBoundingBox.LatitudeMin + 0.001) * 60 * 60;

            double widestaxis = 0;

            if (LongitudeWidth > LatitudeWidth)
            {
                widestaxis = LongitudeWidth;
            }
            else
            {
                widestaxis = LatitudeWidth;
            }

            double arcspixprepic = widestaxis / TargetWidth;

            // The floor stops a tiny box from needing a zoom above 19.
            if (arcspixprepic < m_ArcSecondsPerPixelAtMaxZoom)
            {
                arcspixprepic = m_ArcSecondsPerPixelAtMaxZoom;
            }

            double scalefactor = Math.Ceiling(arcspixprepic / m_ArcSecondsPerPixelAtMaxZoom);

            // Smallest power of two that covers the scale, e.g. scalefactor 5 gives ceil(log2 5) =
            // 3 steps out from zoom 19.
            double zoomfactor = Math.Ceiling(Math.Log(scalefactor) / Math.Log(2));

            // The generic level shifts the result; at generic 5 the fitted zoom is kept, each step
            // below 5 zooms out one more.
            zoomfactor = zoomfactor + (5 - GenericZoomLevel);

            int GoogleZoomLevel = 19 - (int)zoomfactor;

            if (GoogleZoomLevel > 19)
            {
                GoogleZoomLevel = 19;
            }
            else if (GoogleZoomLevel < 0)
            {
                // A large box or low generic level can ask for less than the whole world.
                GoogleZoomLevel = 0;
            }

            return GoogleZoomLevel;
        }
               
        /// <summary>
        /// Converts a generic zoom level to a Google Maps API zoom level.
        /// </summary>
        /// <param name="GenericZoomLevel">passed generic zoom level</param>
        /// <returns>The Google Maps API zoom level</returns>
        protected int GenericZoomLevelToGoogleZoomLevel(int GenericZoomLevel)
        {
            // Generic 5 maps to Google 19; moving either way from 5 lowers it, so 4 and 6 both
            // give 18.
            return 19 - Math.Abs(GenericZoomLevel - 5);
        }

        protected string ReplaceZoomLevelToken(string URL, MapRequest mapRequest)
        {
            string sZoomLevel = string.Empty;

            if (mapRequest.GPSBoundingBox != null)
            {            
                int zoomlevel = GenericZoomLevelToGPSBoundingBoxZoomLevel(
                    mapRequest.GPSBoundingBox, mapRequest.Width, mapRequest.ZoomLevel);

                sZoomLevel = zoomlevel.ToString();
            }
            else
            {
                sZoomLevel = GenericZoomLevelToGoogleZoomLevel(mapRequest.ZoomLevel).ToString();
            }

            // Zoom is replaced first so that ReplaceTokens finds no [ZoomLevel] left and cannot
            // write the raw generic level.
            URL = ReplaceToken(URL, "[ZoomLevel]", sZoomLevel);

            return URL;
       }
    }
}
