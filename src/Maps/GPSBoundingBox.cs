namespace MidaDor.Maps
{
    /// <summary>
    /// A latitude and longitude range in decimal degrees. The constructor takes the maxima first.
    /// </summary>
    public class GPSBoundingBox
    {
        private readonly double m_LatitudeMax;
        private readonly double m_LongitudeMax;
        private readonly double m_LatitudeMin;
        private readonly double m_LongitudeMin;

        public GPSBoundingBox(double latitudeMax, double longitudeMax, double latitudeMin, double longitudeMin)
        {
            this.m_LatitudeMax = latitudeMax;
            this.m_LongitudeMax = longitudeMax;
            this.m_LatitudeMin = latitudeMin;
            this.m_LongitudeMin = longitudeMin;
        }

        public double LatitudeMax
        {
            get { return m_LatitudeMax; }
        }

        public double LongitudeMax
        {
            get { return m_LongitudeMax; }
        }

        public double LatitudeMin
        {
            get { return m_LatitudeMin; }
        }

        public double LongitudeMin
        {
            get { return m_LongitudeMin; }
        }

        /// <summary>
        /// The centre of the box, halfway between the minimum and maximum of each.
        /// </summary>
        public GPSLocation GPSLocation
        {
            get
            {
                return new GPSLocation("Center", (m_LatitudeMax + m_LatitudeMin) / 2, (m_LongitudeMax + m_LongitudeMin) / 2, 0d, 0d);
            }
        }
    }
}
