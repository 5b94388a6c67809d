/*
 * Reads measurement lines from a laser rangefinder over a serial port and turns them into
 * distances, angles and a height, converting feet and yards to metres and gradians to degrees.
 * Connect opens the port named in Settings. Each DataReceived event then reads whole lines and
 * passes each to ParseLaserNMEA. If a form and handler are registered, it then invokes the handler
 * on that form's thread so the form can read the public fields. ParseLaserNMEA clears hasDist and
 * hasHeight on every line, so those flags describe only the last line. Measurement fields keep
 * their previous values until a matching sentence overwrites them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;



namespace MidaDor
{
    /// <summary>
    /// Holds the latest parsed reading; NaN in a measurement field means no value was received for
    /// it or the field failed to parse.
    /// </summary>
    class LaserData
    {
        public double horiz_distance = Double.NaN;
        public double vert_distance = Double.NaN;
        public double azimuth = Double.NaN;
        public double slope_distance = Double.NaN;
        public double inclination = Double.NaN;
        public double height = Double.NaN;

        /// <summary>
        /// Raw text of the most recent line, stored before trimming or checksum removal.
        /// </summary>
        public String lastLine;
        /// <summary>
        /// Both flags are set false at the start of every parse and true only by the matching
        /// sentence branch, so a consumer can tell which kind of reading the last line carried.
        /// </summary>
        public bool hasHeight = false;
        public bool hasDist = false;

        /// <summary>
        /// This handler and updateForm must both be set, and the form not disposed, for a
        /// notification to follow each line; frmValues clears both when it closes.
        /// </summary>
        public System.EventHandler updateDataHandler = null;
        public System.Windows.Forms.Form updateForm = null;

        /// <summary>
        /// Filled from an $ID line; the model string later decides whether azimuth is parsed.
        /// </summary>
        public string laserVersion = "";
        public string laserModel = "";


        /// <summary>
        /// The DataReceived handler is attached once in the constructor, so reconnecting reuses the
        /// same subscription.
        /// </summary>
        public System.IO.Ports.SerialPort serialPort = new SerialPort() ;
        public bool laserConnected = false;

        public LaserData()
        {
            serialPort.DataReceived += new SerialDataReceivedEventHandler(serialLaser_DataReceived);
        }

        /// <summary>
        /// The finalizer closes the port if it is still open.
        /// </summary>
        ~LaserData()
        {
            Disconnect();
        }


        /// <summary>
        /// Reports by returning a status text instead of throwing; finally syncs laserConnected
        /// with the port's real state, so it is false after any failure.
        /// </summary>
        public string Connect()
        {
            try
            {
                // The port is closed first because its name cannot be changed while it is open,
                // which lets Connect switch to a new Settings.LaserComPort.
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }

                serialPort.BaudRate = 115200;
                // ReadLine gives up after 250 ms if the end of a line has not arrived.
                serialPort.ReadTimeout = 250;

                serialPort.PortName = Settings.LaserComPort;
                serialPort.Open();
                return "Connected";
            }
            catch ( Exception ex)
            {
                return "Cannot open serial port - " + ex.Message;
            }
            finally
            {
                laserConnected = serialPort.IsOpen;
            }
        }

        /// <summary>
        /// Like Connect, it reports by string and leaves laserConnected matching whether the port
        /// is still open.
        /// </summary>
        public string Disconnect()
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                return "Disconnected";
            }
           
            catch (Exception ex)
            {
                return "Can't disconnect from device - " + ex.Message;
            }
            finally
            {
                laserConnected = serialPort.IsOpen;
            }
        }
        
        
        /// <summary>
        /// Runs on the serial port's event thread, not the UI thread, which is why the form handler
        /// is called through Invoke.
        /// </summary>
        void serialLaser_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (!serialPort.IsOpen)
            {
                return;
            }
            // Any read or invoke exception, including a TimeoutException on a partial line, ends
            // this event's processing silently.
            try
            {
                // Loops while bytes remain, so several lines arriving in one event are each parsed
                // and each trigger a notification.
                while (serialPort.BytesToRead > 0)
                {
                    string lineIn = serialPort.ReadLine();
                    if (lineIn != null)
                    {
                        ParseLaserNMEA(lineIn);

                         if (updateForm != null && !updateForm.IsDisposed && updateDataHandler != null)
                        {
                            // Invoke is synchronous, so this thread waits for the handler on the
                            // UI thread to return before reading the next line.
                            updateForm.Invoke(updateDataHandler);
                        }

                    }
                }
                
               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Metres per yard and per foot, used by DistanceConvert.
        /// </summary>
        const double Y_TO_M = 0.9144;
        const double F_TO_M = 0.3048;

        /// <summary>
        /// Parses one comma-separated sentence and updates the fields; every failure is swallowed,
        /// so a malformed line never escapes to the serial handler.
        /// </summary>
        public void ParseLaserNMEA(string lineIn)
        {
            try 
	        {	
                lastLine = lineIn;
                hasDist = false;
                hasHeight = false;

                String[] lineParts = lineIn.Trim().Split(new char[] { ',' });

                // A line without a comma is ignored apart from lastLine and the cleared flags.
                if (lineParts.Length < 2)
                {
                    return;
                }
                int lastindex = lineParts.Length - 1;
                int laslen = lineParts[lastindex].Length;
                
                // Strips a trailing checksum. In the HD example below, the last part "*7F" has '*'
                // three characters from its end and becomes empty; a last part "F*7F" would become
                // "F".
                if (laslen >= 3 && lineParts[lastindex][laslen - 3] =='*')
                {
                    lineParts[lastindex] = lineParts[lastindex].Substring(0, laslen - 3);
                }
               
                // A model/version line. If it has only two parts, reading lineParts[2] throws and
                // the outer catch ends parsing, with laserModel already set.
                if (lineParts[0].StartsWith("$ID") )
                {
                    this.laserModel = lineParts[1];
                     this.laserVersion = lineParts[2] ;
                }

                if (lineParts[0].StartsWith("$PLTIT") || lineParts[0].StartsWith("$PTNLA") || lineParts[0].StartsWith("$PTNLC"))
                {
                    // For $PLTIT sentences one trailing character of a distance field is dropped
                    // before parsing. This happens in the HV/ML and height branches but not in the
                    // HD branch.
                    int extraLen = lineParts[0].StartsWith("$PLTIT") ? 1 : 0;

                    if (lineParts.Length > 5)
                    {
                        // HV and ML share one layout: horizontal distance and its unit at
                        // positions 2-3, azimuth at 4-5, inclination at 6-7 and slope distance at
                        // 8-9. All five values are reset first, so stale numbers never mix with
                        // this reading.
                        if (lineParts[1].Equals("HV") || lineParts[1].Equals("ML"))
                        {
                            hasDist = true;
                            horiz_distance = Double.NaN;
                            azimuth = Double.NaN;
                            inclination = Double.NaN;
                            slope_distance = Double.NaN;
                            vert_distance = Double.NaN;

                            // A length of at least 2 leaves a non-empty string after one character
                            // is dropped for $PLTIT.
                            if (lineParts[2].Length >= 2)
                            {
                                try
                                {
                                    horiz_distance = Double.Parse(lineParts[2].Substring(0, lineParts[2].Length - extraLen), CultureInfo.InvariantCulture);
                                    horiz_distance *= DistanceConvert(lineParts[3][0]);
                                }
                                catch (Exception)
                                {
                                    horiz_distance = Double.NaN;

                                }
                            }
                            if (lineParts[4].Length >= 1)
                            {
                                // the "model" might be the TruPulse 200 which does not support azimuth
                                if (laserModel == null || !laserModel.Contains("TP200"))
                                {
                                    try
                                    {
                                        azimuth = Double.Parse(lineParts[4], CultureInfo.InvariantCulture);
                                        // An empty unit field makes lineParts[5][0] throw, and the
                                        // catch turns the azimuth into NaN.
                                        azimuth *= AngleConvert(lineParts[5][0]);
                                    }
                                    catch (Exception)
                                    {
                                        azimuth = Double.NaN;

                                    }
                                }
                            }
                            // Each later field has its own length guard, so shorter sentences
                            // leave inclination and slope distance NaN.
                            if (lineParts.Length >7  && lineParts[6].Length >= 1)
                            {
                                try
                                {
                                    inclination = Double.Parse(lineParts[6], CultureInfo.InvariantCulture);
                                    inclination *= AngleConvert(lineParts[7][0]);
                                }
                                catch (Exception)
                                {
                                    inclination = Double.NaN;

                                }
                            }
                            if (lineParts.Length > 9 && lineParts[8].Length >= 2)
                            {
                                try
                                {
                                    slope_distance = Double.Parse(lineParts[8].Substring(0, lineParts[8].Length - extraLen), CultureInfo.InvariantCulture);
                                    slope_distance *= DistanceConvert(lineParts[9][0]);
                                }
                                catch (Exception)
                                {
                                    slope_distance = Double.NaN;

                                }
                            }
                            if (!Double.IsNaN(slope_distance) && !Double.IsNaN(horiz_distance) && !Double.IsNaN(inclination))
                            {
                                // Inclination is in degrees here: an inclination of 30 with a
                                // slope distance of 10 gives sin(30°)·10 = 5. The value is
                                // computed only when slope, horizontal distance and inclination
                                // all parsed.
                                vert_distance = Math.Sin(Math.PI * inclination / 180.0) * slope_distance;
                            }
                            else
                            {
                                vert_distance = Double.NaN;
                            }
                        }
                    }
                    // HD sentences put a label before each value (HA, VA, SD, VD), and each value
                    // is taken only if its label sits at the expected position. Any of the three
                    // sentence prefixes can use this layout.
                    if (lineParts.Length > 15 && lineParts[1].Equals("HD"))
                    {
                        hasDist = true;
                        horiz_distance = Double.NaN;
                        azimuth = Double.NaN;
                        inclination = Double.NaN;
                        slope_distance = Double.NaN;
                        vert_distance = Double.NaN;
                        // Line of the form $PLTIT,HD,219.0,F,HA,332.74,D,VA,85.80,D,SD,222.0,F,VD,14.5,F,*7F
                        if (lineParts[2].Length >= 2)
                        {
                            try
                            {
                                // No trailing character is dropped here, so "219.0" from the
                                // example is parsed as is.
                                horiz_distance = Double.Parse(lineParts[2], CultureInfo.InvariantCulture);
                                horiz_distance *= DistanceConvert(lineParts[3][0]);
                            }
                            catch (Exception)
                            {
                                horiz_distance = Double.NaN;

                            }
                        }
                        if (lineParts[4].Equals("HA"))
                        {
                            try
                            {
                                azimuth = Double.Parse(lineParts[5], CultureInfo.InvariantCulture);
                                azimuth *= AngleConvert(lineParts[6][0]);
                            }
                            catch (Exception)
                            {
                                azimuth = Double.NaN;

                            }
                        }
                        if (lineParts[7].Equals("VA"))
                        {
                            try
                            {
                                inclination = Double.Parse(lineParts[8], CultureInfo.InvariantCulture);
                                inclination *= AngleConvert(lineParts[9][0]);
                            }
                            catch (Exception)
                            {
                                inclination = Double.NaN;

                            }
                        }
                        if (lineParts[10].Equals("SD"))
                        {
                            try
                            {
                                slope_distance = Double.Parse(lineParts[11], CultureInfo.InvariantCulture);
                                slope_distance *= DistanceConvert(lineParts[12][0]);
                            }
                            catch (Exception)
                            {
                                slope_distance = Double.NaN;

                            }
                        }
                        if (lineParts[13].Equals("VD"))
                        {
                            try
                            {
                                // A vertical distance sent by the device is used directly. It is
                                // computed from inclination and slope distance only when this
                                // field is missing or fails to parse.
                                vert_distance = Double.Parse(lineParts[14], CultureInfo.InvariantCulture);

                                vert_distance *= DistanceConvert(lineParts[15][0]);
                            }
                            catch (Exception)
                            {
                                vert_distance = Double.NaN;

                            }
                        }
                        if (Double.IsNaN(vert_distance) && !Double.IsNaN(slope_distance) && !Double.IsNaN(horiz_distance) && !Double.IsNaN(inclination))
                        {
                            vert_distance = Math.Sin(Math.PI * inclination / 180.0) * slope_distance;
                        }




                    }
                    // Height-type sentences carry one value at position 2 and its unit at 3. "SD"
                    // here is the second field of the line, not the label used inside HD lines.
                    if (lineParts.Length >= 4 && (lineParts[1].Equals("HT") || lineParts[1].Equals("WI") || lineParts[1].Equals("SD")))
                    {
                        hasHeight = true;
                        height = Double.NaN;
                        // With the $PLTIT trim, a one-character field becomes empty, fails to
                        // parse, and leaves height NaN.
                        if (lineParts[2].Length >= 1)
                        {
                            try
                            {
                                height = Double.Parse(lineParts[2].Substring(0, lineParts[2].Length - extraLen), CultureInfo.InvariantCulture);
                                height *= DistanceConvert(lineParts[3][0]);
                            }
                            catch (Exception)
                            {
                                height = Double.NaN;

                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Maps a unit letter to a factor: 'F' gives 0.3048, 'Y' gives 0.9144, and any other letter
        /// gives 1.0, so the value stays as sent. For example, 219.0 with 'F' becomes 66.7512.
        /// </summary>
        private static double DistanceConvert(char p)
        {
            switch (p)
            {
                case 'F':
                    return F_TO_M ;
                case 'Y':
                    return Y_TO_M ;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// 'G' multiplies by 0.9, turning gradians into degrees (100 becomes 90). Other letters,
        /// such as the 'D' in the HD example, leave the angle unchanged.
        /// </summary>
        private static double AngleConvert(char p)
        {
            switch (p)
            {
                case 'G':
                    return 1.0 * .9;
                default:
                    return 1.0;

            }
        }
    }
}
