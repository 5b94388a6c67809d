namespace MidaDor.Maps
{
    /// <summary>
    /// One map to fetch: either centred on a location, or an overview that fits a bounding box.
    /// ZoomLevel is the generic level the providers convert to their own (5 is closest); Width
    /// and Height are the image size in pixels.
    /// </summary>
    public class MapRequest
    {
        private readonly GPSLocation m_GPSLocation;
        private readonly GPSBoundingBox m_GPSBoundingBox;

        /// <summary>
        /// A map centred on location. tag is the caller's label for the request (the callers pass
        /// "AF"); the providers do not read it.
        /// </summary>
        public MapRequest(GPSLocation location, string tag)
        {
            this.m_GPSLocation = location;
        }

        /// <summary>
        /// An overview map of box. GPSLocation is then the centre of the box.
        /// </summary>
        public MapRequest(GPSBoundingBox box, string tag)
        {
            this.m_GPSBoundingBox = box;
            this.m_GPSLocation = box.GPSLocation;
        }

        public GPSLocation GPSLocation
        {
            get { return m_GPSLocation; }
        }

        /// <summary>
        /// Null unless this is an overview request.
        /// </summary>
        public GPSBoundingBox GPSBoundingBox
        {
            get { return m_GPSBoundingBox; }
        }

        public int ZoomLevel { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
