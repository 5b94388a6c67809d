// Stand-in for the binding to the Windows Mobile GPS Intermediate Driver (the "Internal" GPS).
// There is no GPS device here: Open reads NMEA sentences from the file that the environment
// variable MIDADOR_NMEA names, on a background thread, feeds them through GpsPoint.ParseNMEA and
// raises LocationChanged after each $GPRMC sentence, about one a second, until Close. Without
// MIDADOR_NMEA, Open throws.

using System;
using System.IO;
using System.Threading;

namespace MidaDor.Location
{
    /// <summary>
    /// The device's GPS. Open starts the reader; the events are raised on the reader's thread.
    /// </summary>
    public class WindowsGPS
    {
        private StreamReader reader;
        private Thread readerThread;

        public event EventHandler<LocationChangedEventArgs> LocationChanged;
        public event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;

        /// <summary>
        /// True once Open has succeeded.
        /// </summary>
        public bool Opened { get; private set; }

        /// <summary>
        /// Opens the NMEA file and starts reading it. Throws when MIDADOR_NMEA is not set or the
        /// file cannot be opened.
        /// </summary>
        public void Open()
        {
            string nmeaFile = Environment.GetEnvironmentVariable("MIDADOR_NMEA");
            if (string.IsNullOrEmpty(nmeaFile))
            {
                throw new InvalidOperationException("No GPS device: MIDADOR_NMEA names no NMEA file");
            }

            reader = File.OpenText(nmeaFile);
            readerThread = new Thread(ReadNMEA)
            {
                IsBackground = true,
                Name = "WindowsGPS"
            };
            Opened = true;
            readerThread.Start();
        }

        /// <summary>
        /// Closes the device: the reader stops, and closes the file, before its next line.
        /// </summary>
        public void Close()
        {
            Opened = false;
        }

        /// <summary>
        /// Reports the device as on, then parses every line into one GpsPoint and reports the
        /// position after each $GPRMC. The thread ends at the end of the file or after Close.
        /// </summary>
        private void ReadNMEA()
        {
            EventHandler<DeviceStateChangedEventArgs> stateHandler = DeviceStateChanged;
            if (stateHandler != null)
            {
                stateHandler(this, new DeviceStateChangedEventArgs(new GpsDeviceState()));
            }

            GpsPoint point = new GpsPoint();
            using (reader)
            {
                string line;
                while (Opened && (line = reader.ReadLine()) != null)
                {
                    point.ParseNMEA(line);
                    if (!line.StartsWith("$GPRMC"))
                    {
                        continue;
                    }

                    EventHandler<LocationChangedEventArgs> handler = LocationChanged;
                    if (handler != null)
                    {
                        handler(this, new LocationChangedEventArgs(new GpsPosition(point)));
                    }
                    Thread.Sleep(1000);
                }
            }
        }
    }

    /// <summary>
    /// A position report: a copy of the fix so far. A value that is NaN or unknown in the point
    /// (-1 for counts, MinValue for the time) is reported as not valid.
    /// </summary>
    public class GpsPosition
    {
        private readonly Satellite[] satellitesInSolution;
        private readonly Satellite[] satellitesInView;

        public GpsPosition(GpsPoint point)
        {
            Latitude = point.Lat;
            LatitudeValid = !double.IsNaN(point.Lat);
            Longitude = point.Lon;
            LongitudeValid = !double.IsNaN(point.Lon);
            SeaLevelAltitude = point.Elev;
            SeaLevelAltitudeValid = !double.IsNaN(point.Elev);
            Heading = point.Heading;
            HeadingValid = !double.IsNaN(point.Heading);
            HorizontalDilutionOfPrecision = point.Hdop;
            HorizontalDilutionOfPrecisionValid = !double.IsNaN(point.Hdop);
            PositionDilutionOfPrecision = point.Pdop;
            PositionDilutionOfPrecisionValid = !double.IsNaN(point.Pdop);
            DifferentialInUse = point.Diff;
            SatelliteCount = point.SatInTrack;
            SatelliteCountValid = point.SatInTrack >= 0;
            SatellitesInSolutionValid = point.SatInFix >= 0;
            satellitesInSolution = Satellites(point.SatInFix);
            SatellitesInViewValid = point.SatInView >= 0;
            satellitesInView = Satellites(point.SatInView);
            Time = point.Time;
            TimeValid = point.Time != DateTime.MinValue;
        }

        public double Latitude { get; private set; }
        public bool LatitudeValid { get; private set; }
        public double Longitude { get; private set; }
        public bool LongitudeValid { get; private set; }
        public double SeaLevelAltitude { get; private set; }
        public bool SeaLevelAltitudeValid { get; private set; }
        public double Heading { get; private set; }
        public bool HeadingValid { get; private set; }
        public double HorizontalDilutionOfPrecision { get; private set; }
        public bool HorizontalDilutionOfPrecisionValid { get; private set; }
        public double PositionDilutionOfPrecision { get; private set; }
        public bool PositionDilutionOfPrecisionValid { get; private set; }
        public bool DifferentialInUse { get; private set; }
        public int SatelliteCount { get; private set; }
        public bool SatelliteCountValid { get; private set; }
        public bool SatellitesInSolutionValid { get; private set; }
        public bool SatellitesInViewValid { get; private set; }

        /// <summary>
        /// UTC time of the fix.
        /// </summary>
        public DateTime Time { get; private set; }
        public bool TimeValid { get; private set; }

        /// <summary>
        /// Satellites used in the fix; null when the count is unknown.
        /// </summary>
        public Satellite[] GetSatellitesInSolution()
        {
            return satellitesInSolution;
        }

        /// <summary>
        /// Satellites in view; null when the count is unknown.
        /// </summary>
        public Satellite[] GetSatellitesInView()
        {
            return satellitesInView;
        }

        private static Satellite[] Satellites(int count)
        {
            if (count < 0)
            {
                return null;
            }
            Satellite[] satellites = new Satellite[count];
            for (int i = 0; i < count; i++)
            {
                satellites[i] = new Satellite();
            }
            return satellites;
        }
    }

    /// <summary>
    /// One satellite. The NMEA read here gives only counts, so a satellite carries no details.
    /// </summary>
    public class Satellite
    {
    }

    /// <summary>
    /// State of the GPS device. The NMEA file gives no state, so it carries no details.
    /// </summary>
    public class GpsDeviceState
    {
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(GpsPosition position)
        {
            Position = position;
        }

        public GpsPosition Position { get; private set; }
    }

    public class DeviceStateChangedEventArgs : EventArgs
    {
        public DeviceStateChangedEventArgs(GpsDeviceState deviceState)
        {
            DeviceState = deviceState;
        }

        public GpsDeviceState DeviceState { get; private set; }
    }
}
