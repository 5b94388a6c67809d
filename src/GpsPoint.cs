using System;
using System.Collections.Generic;
using System.Globalization;

namespace MidaDor {
    /// <summary>
    /// The GpsPoint holds all the info contained in a single GPS fix.
    /// </summary>
    public class GpsPoint : IEquatable<GpsPoint>, IComparable<GpsPoint>, IComparer<GpsPoint>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// A new default GpsPoint, no Lat or Lon, and time is set to NoValue.
        /// </summary>
        public GpsPoint()
        {
            // NaN marks "not yet reported" for every measurement, so callers can test each field
            // separately; a sentence that never arrives leaves its fields NaN.
            Lat = double.NaN;
            Lon = double.NaN;
            Elev = double.NaN;
            Heading = double.NaN;
            LaserDirection = double.NaN;
            LaserDistance = double.NaN;
            Hdop = double.NaN;
            Pdop = double.NaN;
            Time = DateTime.MinValue;
            Fix = 0;
            // Satellite counts use -1 for "unknown" so that 0 can mean a sentence reported no
            // satellites.
            SatInTrack = -1;
            SatInView = -1;
            SatInFix = -1;
            Diff = false;
            Lock = false;
            Accuracy = double.NaN;
        }

        /// <summary>
        /// A new GpsPoint that is an exact copy of the passed GpsPoint
        /// </summary>
        /// <param name="gpsPoint">The GpsPoint to copy</param>
        public GpsPoint(GpsPoint gpsPoint)
        {
            // Copies every field, so a Clone can be updated by later sentences without touching
            // the original.
            Lat = gpsPoint.Lat;
            Lon = gpsPoint.Lon;
            Elev = gpsPoint.Elev;
            Heading = gpsPoint.Heading;
            LaserDirection = gpsPoint.LaserDirection;
            LaserDistance = gpsPoint.LaserDistance;
            Hdop = gpsPoint.Hdop;
            Pdop = gpsPoint.Pdop;
            Time = gpsPoint.Time;
            Fix = gpsPoint.Fix;
            SatInTrack = gpsPoint.SatInTrack;
            SatInView = gpsPoint.SatInView;
            SatInFix = gpsPoint.SatInFix;
            Diff = gpsPoint.Diff;
            Lock = gpsPoint.Lock;
            Accuracy = gpsPoint.Accuracy;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Simple DateTime property for the Time
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Simple bool property for the Diff
        /// </summary>
        public bool Diff { get; set; }

        /// <summary>
        /// Simple int property for the Fix
        /// </summary>
        public int Fix { get; set; }

        /// <summary>
        /// Simple double property for the Accuracy
        /// </summary>
        public double Accuracy { get; set; }

        /// <summary>
        /// Simple double property for the LaserDirection
        /// </summary>
        public double LaserDirection { get; set; }

        /// <summary>
        /// Simple double property for the Pdop
        /// </summary>
        public double Pdop { get; set; }

        /// <summary>
        /// Simple double property for the Hdop
        /// </summary>
        public double Hdop { get; set; }

        /// <summary>
        /// Simple double property for the Lat
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// Simple double property for the Lon
        /// </summary>
        public double Lon { get; set; }

        /// <summary>
        /// Simple double property for the Elev
        /// </summary>
        public double Elev { get; set; }

        /// <summary>
        /// Simple double property for the Heading
        /// </summary>
        public double Heading { get; set; }

        /// <summary>
        /// Simple double property for the LaserDistance
        /// </summary>
        public double LaserDistance { get; set; }

        /// <summary>
        /// Simple bool property for the Lock
        /// </summary>
        public bool Lock { get; set; }

        /// <summary>
        /// Simple int property for the SatInTrack
        /// </summary>
        public int SatInTrack { get; set; }

        /// <summary>
        /// Simple int property for the SatInView
        /// </summary>
        public int SatInView { get; set; }

        /// <summary>
        /// Simple int property for the SatInFix
        /// </summary>
        public int SatInFix { get; set; }
        #endregion

        #region IEquatable, ICompare Implementation
        /// <summary>
        /// The IEquatable interface implementation that uses the DateTime.Equals for Time.
        /// </summary>
        public bool Equals(GpsPoint pt)
        {
            // Two points are equal when their times match, even if coordinates differ; sorting and
            // lookups treat same-time fixes as duplicates. A null argument throws.
            return Time.Equals(pt.Time);
        }

        /// <summary>
        /// The IComparable interface implementation that uses the DateTime.CompareTo for Time.
        /// </summary>
        public int CompareTo(GpsPoint pt)
        {
            return Time.CompareTo(pt.Time);
        }

        /// <summary>
        /// The IComparer interface implementation that uses the DateTime.CompareTo for Time.
        /// </summary>
        public int Compare(GpsPoint pt1, GpsPoint pt2)
        {
            return pt1.Time.CompareTo(pt2.Time);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This routine parses the raw NMEA string and sets this GpsPoint's values.
        /// </summary>
        public void ParseNMEA(string lineIn)
        {
            try
            {
                // Trim removes the trailing CR/LF so the checksum test below sees the real last
                // characters.
                string[] aryLine = lineIn.Trim().Split(',');

                if (aryLine.Length < 2)
                {
                    // Ignore this line
                    return;
                }

                // The checksum is glued to the last field, e.g. "D*06" becomes "D", so that field
                // parses like the others.
                int field = aryLine.Length - 1;
                int len = aryLine[field].Length;

                // The length check keeps len - 3 from going negative on short last fields.
                if (len >= 3)
                {
                    // Drop '*nn' checksum from Sentence
                    if (aryLine[field][len - 3] == '*')
                    {
                        aryLine[field] = aryLine[field].Substring(0, len - 3);
                    }
                }

                if (aryLine[0].StartsWith("$GPRMC"))
                {
                    // $GPRMC - GPS Recommended Minimum data
                    // $GPRMC,065036.453,A,3740.0521,N,08421.1820,W,0.19,267.22,140907,0.1,E,D*06
                    // (UTC of position fix, data status (V=navigation receiver warning A=Valid),
                    // Latitude, Longitude, Speed over ground in knots, Heading in degrees,
                    // UTC Date of fix, Magnetic variation degrees (east is -),
                    // Checksum)

                    if (aryLine.Length > 9 && aryLine[9].Length >= 6 && aryLine[1].Length >= 6)
                    {
                        // Parse GPS UTC Date. Format is DDMMYY.
                        int day = int.Parse(aryLine[9].Substring(0, 2));
                        // Date field DDMMYY, e.g. "140907" gives day 14, month 9, year 07.
                        int month = int.Parse(aryLine[9].Substring(2, 2));
                        int year = int.Parse(aryLine[9].Substring(4, 2));

                        // Parse GPS UTC Time. Format is HHMMSS.SSS
                        int hour = int.Parse(aryLine[1].Substring(0, 2));
                        int min = int.Parse(aryLine[1].Substring(2, 2));
                        int sec = int.Parse(aryLine[1].Substring(4, 2));
                        double frac = 0;
                        // Fraction of a second, e.g. "065036.453" gives ".453", parsed as "0.453"
                        // and stored as 453 ms.
                        if (aryLine[1].Length > 7 && aryLine[1][6] == '.')
                        {
                            frac = double.Parse("0" + aryLine[1].Substring(6, aryLine[1].Length - 6), CultureInfo.InvariantCulture);
                        }

                        // Set the Time.
                        // NOTE: Since there are only two digits in the year,
                        //       this gives us a range from 1980-2079.
                        if (year < 80)
                        {
                            // Two-digit year pivot: 00-79 maps to 2000-2079 and 80-99 to
                            // 1980-1999.
                            year = 2000 + year;
                        }
                        else
                        {
                            year = 1900 + year;
                        }
                        // DateTime throws on an impossible date or time; the outer catch then
                        // drops the rest of this sentence.
                        Time = new DateTime(year, month, day, hour, min, sec, (int)(frac * 1000));
                    }
                    if (aryLine.Length > 6)
                    {
                        // Coordinates are taken only from status "A" fixes; the length checks keep
                        // the Substring calls in range.
                        if (aryLine[2] == "A" && aryLine[3].Length > 5 && aryLine[5].Length > 5)
                        {
                            // Parse Lat and Lon

                            // Lat is in NMEA as DDMM.MMM, need to break into where the decimal is
                            // add would have, and then convert to 0DD.dddddd
                            double aFrac = double.Parse(aryLine[3].Substring(0, 2), CultureInfo.InvariantCulture);
                            // Minutes to decimal degrees, e.g. "3740.0521" gives 37 + 40.0521/60 =
                            // 37.667535.
                            double aMin = double.Parse(aryLine[3].Substring(2, aryLine[3].Length - 2), CultureInfo.InvariantCulture);
                            Lat = aFrac + (aMin / 60);

                            // Deal with Lat Direction
                            if (aryLine[4] == "S")
                            {
                                // NMEA writes hemispheres as letters; south and west become
                                // negative degrees.
                                Lat = -Lat;
                            }

                            // Lon is in NMEA as DDDMM.MMM, need to break into where the decimal is
                            // add would have, and then convert to 0DDD.dddddd
                            aFrac = double.Parse(aryLine[5].Substring(0, 3), CultureInfo.InvariantCulture);
                            // Longitude has three degree digits, e.g. "08421.1820" gives 84 +
                            // 21.1820/60 = 84.353033.
                            aMin = double.Parse(aryLine[5].Substring(3, aryLine[5].Length - 3), CultureInfo.InvariantCulture);
                            Lon = aFrac + (aMin / 60);

                            // Deal with Lon Direction
                            if (aryLine[6] == "W")
                            {
                                Lon = -Lon;
                            }
                        }
                        else if (aryLine[2] == "V")
                        {
                            // No valid fix, reset values
                            Lat = double.NaN;
                            // A "V" status clears the position so a stale fix is not reported as
                            // current.
                            Lon = double.NaN;
                            Elev = double.NaN;
                        }
                    }
                    if (aryLine.Length > 8 && aryLine[8].Length > 0)
                    {
                        // Parse Heading
                        Heading = double.Parse(aryLine[8], CultureInfo.InvariantCulture);
                    }
                }
                else if (aryLine[0].StartsWith("$GPGSA"))
                {
                    // $GPGSA - GPS DOP and Active Satellites
                    // $GPGSA,A,3,29,13,25,27,03,11,,,,,,,6.6,3.4,5.7*34
                    // (2d or 3d fix (no fix, 2d fix, 3d fix), PDOP, HDOP, VDOP)


                    if (aryLine.Length > 2 && aryLine[2].Length > 0)
                    {
                        // Parse the fix
                        Fix = int.Parse(aryLine[2]);
                    }
                    
                    // Look for the Satellites in Fix
                    SatInFix = 0;
                    // GSA holds up to 12 satellite ID slots in fields 3-14; each non-empty slot
                    // counts as one satellite used.
                    for (int iIndex = 0; iIndex < 12; iIndex++)
                    {
                        // The length check stops trailing empty slots from indexing past the array
                        // end.
                        if (aryLine.Length > 3 + iIndex && aryLine[3 + iIndex].Length > 0)
                        {
                            SatInFix += 1;
                        }
                    }
                    
                    if (aryLine.Length > 15 && aryLine[15].Length > 0)
                    {
                        // Parse the Pdop
                        Pdop = double.Parse(aryLine[15], CultureInfo.InvariantCulture);
                    }

                    // Field 16 is HDOP, after PDOP in field 15; in the sample these are 3.4 and
                    // 6.6.
                    if (aryLine.Length > 16 && aryLine[16].Length > 0)
                    {
                        // Parse the Hdop
                        Hdop = double.Parse(aryLine[16], CultureInfo.InvariantCulture);
                    }
                }
                else if (aryLine[0].StartsWith("$GPGGA"))
                {
                    // $GPGGA - GPS Fix Information
                    // $GPGGA,hhmmss.ss,ddmm.mm,a,dddmm.mm,a,q,ss,hhh.h,aaaaa.a,M,gggg.g,M,sss,rrrr*cc
                    // (UTC of position, Latitude, hemisphere indicator (N=north, S=south), 
                    // Longitude, hemisphire indicator (E=east, W=west), Position quality indicator,
                    // Number of satellites, Horizontal dilution of position, Altitude, altitude units,
                    // Height resolution, unit of measure (meters), differential reference station ID, Checksum)

                    if (aryLine.Length > 6 && aryLine[6].Length > 0)
                    {
                        // If the field is empty I don't even want to call int.Parse
                        // because it will throw and exception.
                        // Quality indicator 2 means a differential fix; any other value clears
                        // Diff.
                        Diff = int.Parse(aryLine[6]) == 2;
                    }
                    if (aryLine.Length > 7 && aryLine[7].Length > 0)
                    {
                        // Parse the SatInTrack
                        SatInTrack = int.Parse(aryLine[7]);
                    }
                    // Elevation is kept only once a latitude exists, so no height is stored
                    // without a position.
                    if (aryLine.Length > 9 && aryLine[9].Length > 0 && !double.IsNaN(Lat))
                    {
                        // Parse the Elevation above sea level
                        Elev = double.Parse(aryLine[9], CultureInfo.InvariantCulture);
                    }
                }
                else if (aryLine[0].StartsWith("$GPGSV"))
                {
                    // $GPGSV - GPS Satellite in View
                    // $GPGSV,3,1,10,28,68,168,28,29,44,312,42,13,43,224,42,25,36,129,42*72
                    // (Number of messages, message number, satellites in view, 
                    // satellite number, elevation in degrees, azimuth in degrees,
                    // signal to noise ration, * more sat infos like 4)

                    if (aryLine.Length > 3 && aryLine[3].Length > 0)
                    {
                        // Parse the SatInView
                        SatInView = int.Parse(aryLine[3]);
                    }
                }
                else if (aryLine[0].StartsWith("$GPGST"))
                {
                    // $GPGST - GPS Pseudorange Noise Statistics
                    // $GPGST,172814.0,0.006,0.023,0.020,273.6,0.023,0.020,0.031

                    if (aryLine.Length > 7 && aryLine[6].Length > 0 && aryLine[7].Length > 0)
                    {
                        // GST fields 6 and 7 are the latitude and longitude error in metres.
                        double aLat = double.Parse(aryLine[6], CultureInfo.InvariantCulture);
                        double aLon = double.Parse(aryLine[7], CultureInfo.InvariantCulture);
                        // Horizontal error is the root of the sum of squares, e.g. 0.023 and 0.020
                        // give about 0.0305.
                        Accuracy = Math.Sqrt(aLat * aLat + aLon * aLon);
                    }
                }

                // We do not use the NMEA lines $GPVTG, $PGRME  or $PRWIZ
            }
            catch (Exception)
            {
                // Ignore any errors
            }
        }
        #endregion

        #region ICloneable Implementation
        /// <summary>
        /// Create a copy of the GpsPoint.
        /// </summary>
        public object Clone()
        {
            return new GpsPoint(this);
        }
        #endregion
    }
}
