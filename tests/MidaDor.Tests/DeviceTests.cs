/*
 * Covers GPS and laser input and photo capture. NMEA sentences written to a temporary file are fed
 * to the internal GPS through the MIDADOR_NMEA environment variable. The tests check what the GPS
 * screen shows, how sentences parse under a comma-decimal culture, and how averaging and locking
 * hold the fix. They also cover taking photos one at a time or as a group. StartGps sets the
 * variable and the port before the screen is created and shown. The photo tests read stored values
 * back for each named photo through getPictureAttributes rather than from the form.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Controls;
using MidaDor.Location;
using Xunit;

namespace MidaDor.Tests
{
    public class DeviceTests : TestBase
    {
        /// <summary>
        /// Builds an RMC sentence whose time, date and longitude stay fixed and whose latitude is
        /// given in NMEA ddmm.mmmm form; for example 1000.0000 is 10 degrees 0 minutes, which is
        /// latitude 10.
        /// </summary>
        private static string Rmc(string lat)
        {
            return "$GPRMC,065036.453,A," + lat + ",N,08421.1820,W,0.19,267.22,140907,0.1,E,D*06";
        }

        private frmGPS StartGps(params string[] nmea)
        {
            // A random file name per call keeps each screen's sentences apart, so a reopened
            // screen reads only its own file.
            string file = Path.Combine(folder, Path.GetRandomFileName());
            File.WriteAllLines(file, nmea);
            Environment.SetEnvironmentVariable("MIDADOR_NMEA", file);
            Settings.gps_port = "Internal";
            frmGPS gps = new frmGPS();
            gps.Show();
            return gps;
        }

        [Fact]
        public void GpsScreenShowsTheInternalGpsFix()
        {
            // Decimal degrees and metres set the label formats that the assertions below expect.
            Settings.CoordinateUnits = 0;
            Settings.AltitudeFormat = Settings.AltitudeFormats.Meters;
            // GGA carries altitude 251.3 with 6 satellites used and fix quality 2, GSA reports a
            // 3D fix, and GSV gives 10 satellites in view; together these yield "3d diff - sats :
            // 6/10".
            frmGPS gps = StartGps(Rmc("3740.0521"), "$GPGGA,065036.453,3740.0521,N,08421.1820,W,2,06,1.2,251.3,M,,,,*00",
                "$GPGSA,A,3,29,13,25,27,03,11,,,,,,,6.6,1.2,5.7*34", "$GPGSV,3,1,10,28,68,168,28*72", Rmc("3740.0521"));

            Label altitude = Ui.Get<Label>(gps, "lblAltitude");
            // Waiting on the altitude label gives the reader time to work through the file before
            // the other labels are checked.
            Ui.WaitFor(() => altitude.Text == "251.3 m", 5);
            // 3740.0521 is 37 + 40.0521/60 = 37.667535 degrees; 08421.1820 with W is 84 +
            // 21.1820/60 = 84.353033, shown with a W prefix.
            Assert.Equal("N 37.667535°", Ui.Get<Label>(gps, "lblLat").Text);
            Assert.Equal("W 84.353033°", Ui.Get<Label>(gps, "lblLon").Text);
            Assert.Equal("3d diff - sats : 6/10", Ui.Get<Label>(gps, "lblSats").Text);
            // RMC time 065036.453 and date field 140907 (day, month, two-digit year) combine into
            // this UTC timestamp, milliseconds included.
            Assert.Equal(new DateTime(2007, 9, 14, 6, 50, 36, 453, DateTimeKind.Utc), Utility.CurPoint.Time);
            gps.Close();
            // Closing the screen must also close the GPS it opened.
            Assert.False(Ui.Get<WindowsGPS>(gps, "gps").Opened);
        }

        /// <summary>
        /// Runs test with the thread's culture set to one whose decimal separator is a comma.
        /// </summary>
        internal static void UnderCommaDecimals(Action test)
        {
            // The culture is saved so that finally restores it even if the test throws, which
            // keeps later code on this thread unaffected.
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                test();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GpsAndLaserSentencesReadTheirDotDecimalsUnderACommaLocale()
        {
            GpsPoint point = new GpsPoint();
            // Only the parsing runs under de-DE, where "." is the group separator; a parse that
            // used the thread culture would turn 251.3 into 2513. The asserts run after the
            // culture is restored.
            UnderCommaDecimals(() =>
            {
                point.ParseNMEA(Rmc("3740.0521"));
                point.ParseNMEA("$GPGGA,065036.453,3740.0521,N,08421.1820,W,2,06,1.2,251.3,M,,,,*00");
                // Horizontal distance 12.5, azimuth 45.0 and slope distance 12.7 are the PTNLA
                // fields asserted below.
                Settings.laserData.ParseLaserNMEA("$PTNLA,HV,12.5,M,45.0,D,10.0,D,12.7,M*00");
            });

            // The expected values are compared to 9 decimal places because dividing the minutes by
            // 60 leaves binary rounding.
            Assert.Equal(37 + 40.0521 / 60, point.Lat, 9);
            Assert.Equal(-(84 + 21.1820 / 60), point.Lon, 9);
            Assert.Equal(251.3, point.Elev);
            // The expected DateTime has no Kind, but DateTime equality compares only ticks, so it
            // still matches the parsed UTC time.
            Assert.Equal(new DateTime(2007, 9, 14, 6, 50, 36, 453), point.Time);
            Assert.Equal(12.5, Settings.laserData.horiz_distance);
            Assert.Equal(45.0, Settings.laserData.azimuth);
            Assert.Equal(12.7, Settings.laserData.slope_distance);
        }

        [Fact]
        public void AverageAndLockHoldThePoint()
        {
            // Four fixes arrive in turn, at latitudes 10, 11, 12 and 13.
            frmGPS gps = StartGps(Rmc("1000.0000"), Rmc("1100.0000"), Rmc("1200.0000"), Rmc("1300.0000"));
            Label lat = Ui.Get<Label>(gps, "lblLat");
            Ui.WaitFor(() => Utility.CurPoint.Lat == 10, 5);

            // menuItem4 starts averaging; the label reaches two averaged points while the shown
            // latitude is their mean of 11.5.
            Ui.Click(Ui.Get<MenuItem>(gps, "menuItem4"));
            Label misc = Ui.Get<Label>(gps, "lblMisc");
            Ui.WaitFor(() => misc.Text == "Points Averaged = 2", 5);
            Assert.Equal(Settings.FormatLat(11.5), lat.Text);

            // menuItem3 locks the point and ends averaging. The 1.5 s sleep and DoEvents give the
            // reader time to deliver the fix at 13, which the lock must ignore, so the point stays
            // at 12.
            Ui.Click(Ui.Get<MenuItem>(gps, "menuItem3"));
            Assert.False(Settings.GPSAveraged);
            System.Threading.Thread.Sleep(1500);
            Application.DoEvents();
            Assert.Equal(12, Utility.CurPoint.Lat);
            gps.Close();

            // The lock ends with the screen: opened again, it takes the next fix.
            gps = StartGps(Rmc("1400.0000"));
            // Reopening the screen clears the lock, so the new fix at 14 comes through.
            Ui.WaitFor(() => Utility.CurPoint.Lat == 14, 5);
            gps.Close();
        }

        [Fact]
        public void TakePictureStoresTheFixAndValuesInTheNamedPhoto()
        {
            Settings.GroupPhotos = false;
            Settings.FilenamePrefix = "Survey";
            Settings.FilenameAttribute = UniqueIdEnum.Memo01;
            Settings.DefaultList = AttributeList.DefaultList;
            GpsPoint fix = new GpsPoint() { Lat = 37.5, Lon = -84.25, Fix = 3, Time = new DateTime(2026, 6, 1, 10, 20, 30, DateTimeKind.Utc) };

            // Locking before the picture is taken makes the stored point carry Lock = true; the
            // lock is turned off right after so later tests are not affected.
            Settings.GPSLocked = true;
            Ui.Respond<frmAttributes>(() => Camera.take_picture(null, fix), form => Ui.FillAttributes(form, "A7"));
            Settings.GPSLocked = false;

            // The name is the prefix, the Memo01 value, then the fix time converted to local time
            // as yyyy-MM-dd HH_mm_ss, so it depends on the machine's time zone.
            string name = "Survey A7 " + fix.Time.ToLocalTime().ToString("yyyy-MM-dd HH_mm_ss") + ".jpg";
            Assert.True(File.Exists(Path.Combine(folder, name)));
            Assert.Equal(fix.Time, Utility.cameraRoll.photoList[name].gpsPoint.Time);
            AttributeList values;
            GpsPoint point;
            Utility.getPictureAttributes(name, out values, out point);
            Assert.Equal("A7", values.AttributeValue(UniqueIdEnum.Memo01));
            Assert.Equal("Fence", values.AttributeValue(UniqueIdEnum.Memo02));
            Assert.Equal(37.5, point.Lat);
            Assert.True(point.Lock);
            Settings.FilenameAttribute = UniqueIdEnum.None;
        }

        [Fact]
        public void RequiredFieldKeepsTheAttributeFormOpen()
        {
            frmAttributes form = new frmAttributes() { photoAttrListName = AttributeList.DefaultList };
            form.Show();
            // With DialogResult set to OK, closing the form runs its checks: an empty required
            // field produces an Error message and cancels the close, so the form stays visible.
            form.DialogResult = DialogResult.OK;

            form.Close();
            Assert.Equal("Error", messages.Single());
            Assert.True(form.Visible);

            // Once the first required attribute has a value, the close goes through and, because
            // the form is modeless, disposes it.
            form.photoAttrList.AttrList.First(a => a.Required).Value = "x";
            form.Close();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void GroupPhotosWaitForEndGroupAndShareOneSetOfValues()
        {
            // With GroupPhotos on, take_picture only adds to GroupPhotosList and shows no
            // attribute form, so the camera roll stays empty until the group ends.
            Settings.GroupPhotos = true;
            Settings.GroupPhotosList.Clear();
            Settings.FilenamePrefix = "Survey";
            Settings.FilenameAttribute = UniqueIdEnum.Memo01;
            for (int i = 0; i < 3; i++)
            {
                // Each photo gets latitude 40 + i and a time one second apart, so the names and
                // points can be matched below.
                Camera.take_picture(null, new GpsPoint() { Lat = 40 + i, Time = new DateTime(2026, 6, 1, 10, 0, i, DateTimeKind.Utc) });
            }
            Assert.Equal(3, Settings.GroupPhotosList.Count);
            Assert.Empty(Utility.cameraRoll.photoList);

            // Port None opens the GPS screen without a GPS source, only to reach btnGroupByPhoto.
            Settings.gps_port = "None";
            frmGPS gps = new frmGPS();
            gps.Show();
            // Ending the group asks for values once; G1 then applies to all three photos.
            Ui.Respond<frmAttributes>(() => Ui.Get<Button>(gps, "btnGroupByPhoto").PerformClick(), form => Ui.FillAttributes(form, "G1"));
            gps.Close();
            // Each photo's thumbnail is waited for before the stored data and CameraRoll.csv are
            // read.
            Ui.WaitFor(() => Utility.cameraRoll.photoList.Values.All(p => p.thumbNail != null), 10);

            Assert.Empty(Settings.GroupPhotosList);
            Assert.Equal(3, Utility.cameraRoll.photoList.Count);
            string csv = File.ReadAllText(Path.Combine(Settings.AppDataPath, "CameraRoll.csv"));
            for (int i = 0; i < 3; i++)
            {
                // Rebuilds the same local-time name pattern from photo i's timestamp.
                string name = "Survey G1 " + new DateTime(2026, 6, 1, 10, 0, i, DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH_mm_ss") + ".jpg";
                AttributeList values;
                GpsPoint point;
                Utility.getPictureAttributes(name, out values, out point);
                Assert.Equal("G1", values.AttributeValue(UniqueIdEnum.Memo01));
                Assert.Equal(40 + i, point.Lat);
                // Group photos are not locked, unlike the single photo taken while GPSLocked was
                // set.
                Assert.False(point.Lock);
                Assert.Contains(name, csv);
            }
            Settings.GroupPhotos = false;
            Settings.FilenameAttribute = UniqueIdEnum.None;
            // No message box may appear anywhere in the group flow.
            Assert.Empty(messages);
        }
    }
}
