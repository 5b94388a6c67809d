namespace MidaDor.Maps
{
    /// <summary>
    /// A named point: latitude and longitude in decimal degrees, north and east positive. The
    /// maps read only the position.
    /// </summary>
    public class GPSLocation
    {
        private readonly double m_Latitude;
        private readonly double m_Longitude;

        public GPSLocation(string name, double latitude, double longitude, double elevation, double heading)
        {
            this.m_Latitude = latitude;
            this.m_Longitude = longitude;
        }

        public double Latitude
        {
            get { return m_Latitude; }
        }

        public double Longitude
        {
            get { return m_Longitude; }
        }
    }
}
