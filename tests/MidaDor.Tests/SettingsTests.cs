/*
 * Exercises the static Settings: choosing a row on the altitude page of frmSettings, saving and
 * loading the group photo list, retained values and cloud path, and formatting coordinates,
 * altitudes and laser readings. Settings is shared state and tests run one at a time, so a test
 * that changes a unit puts it back or sets it before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Controls;
using Xunit;

namespace MidaDor.Tests
{
    public class SettingsTests : TestBase
    {
        [Fact]
        public void SettingsPageChoiceIsCheckedUsedAndKeptAfterRestart()
        {
            // Starting from Feet makes tapping Meters a real change.
            Settings.AltitudeFormat = Settings.AltitudeFormats.Feet;
            frmSettings page = new frmSettings(frmSettings.SettingsPages.AltitudeFormats);
            page.Show();
            ListViewOwnerDrawn list = Ui.Get<ListViewOwnerDrawn>(page, "listView");

            // Tap selects the first row whose text starts with "Meters" and raises the list's item
            // activation, as a tap would.
            Ui.Tap(list, "Meters");

            Assert.Equal(Settings.AltitudeFormats.Meters, Settings.AltitudeFormat);
            // the low byte of a row's Tag is its check mark: 1 is Checked, 2 Unchecked
            Assert.Equal(1, (int)list.Items[1].Tag % 256);
            Assert.Equal(2, (int)list.Items[0].Tag % 256);
            // Twelve meters shows with one decimal place once Meters is chosen.
            Assert.Equal("12.0 m", Settings.FormatAltitude(12));

            // Setting Feet in memory and then reloading gives Meters again, which shows the tap
            // also stored the choice.
            Settings.AltitudeFormat = Settings.AltitudeFormats.Feet;
            Settings.LoadSettings();
            Assert.Equal(Settings.AltitudeFormats.Meters, Settings.AltitudeFormat);
            page.Dispose();
        }

        [Fact]
        public void SaveAndLoadKeepTheGroupListAndRetainedValues()
        {
            // Elev is left unset, and after loading it must read as NaN.
            GpsPoint point = new GpsPoint() { Lat = 37.5, Lon = -84.25, Fix = 3, Time = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc) };
            Settings.GroupPhotosList = new List<PhotoInfo>() { new PhotoInfo("a.jpg", point) };
            Settings.RetainValuesList = new AttributeList(AttributeList.DefaultList);
            Settings.RetainValuesList.AttrList[0].Value = "kept";
            Settings.Cloud_Path = "Field\\2026";
            Settings.SaveSettings();

            // Clearing all three values first means the asserts can pass only on what LoadSettings
            // reads back.
            Settings.GroupPhotosList = new List<PhotoInfo>();
            Settings.RetainValuesList = null;
            Settings.Cloud_Path = "";
            Settings.LoadSettings();

            PhotoInfo photo = Settings.GroupPhotosList.Single();
            Assert.Equal("a.jpg", photo.fileName);
            Assert.Equal(-84.25, photo.gpsPoint.Lon);
            Assert.True(double.IsNaN(photo.gpsPoint.Elev));
            // The loaded time is compared after ToUniversalTime, so it may come back in local
            // time.
            Assert.Equal(point.Time, photo.gpsPoint.Time.ToUniversalTime());
            Assert.Equal("kept", Settings.RetainValuesList.AttrList[0].Value);
            // The first attribute with list items must keep a name on every item after loading.
            Attribute picked = Settings.RetainValuesList.AttrList.First(a => a.ListItems.Count > 0);
            Assert.All(picked.ListItems, item => Assert.False(string.IsNullOrEmpty(item.Name)));
            Assert.Equal("Field\\2026", Settings.Cloud_Path);
        }

        [Theory]
        [InlineData(0, "N 37.667535°", "W 84.353033°")]
        [InlineData(1, "N 37° 40.0521'", "W 84° 21.1820'")]
        [InlineData(2, "N 37° 40' 03.13\"", "W 84° 21' 10.92\"")]
        public void CoordinatesFollowTheChosenUnits(int units, string lat, string lon)
        {
            Settings.CoordinateUnits = units;
            // 37 + 40.0521/60 is 37.667535°; as seconds, 0.0521′ × 60 is 3.126″, shown zero-padded
            // as 03.13. Positive latitude gives N and negative longitude W, where 0.1820′ × 60 is
            // 10.92″.
            Assert.Equal(lat, Settings.FormatLat(37 + 40.0521 / 60));
            Assert.Equal(lon, Settings.FormatLon(-(84 + 21.1820 / 60)));
            Assert.Equal("--", Settings.FormatLat(double.NaN));
            // Units go back to 0 so that later tests start with decimal degrees.
            Settings.CoordinateUnits = 0;
        }

        [Fact]
        public void DistancesAreShownInFeetOrMeters()
        {
            Settings.AltitudeFormat = Settings.AltitudeFormats.Feet;
            // The input is in meters: 100 m is 328.084 ft, rounded to one decimal.
            Assert.Equal("328.1 ft", Settings.FormatAltitude(100));
            Assert.Equal("--", Settings.FormatLaserDistance(double.NaN));
            Settings.AltitudeFormat = Settings.AltitudeFormats.Meters;
            // In Meters mode a laser distance of 100 is shown unconverted, with one decimal.
            Assert.Equal("100.0 m", Settings.FormatLaserDistance(100));
            Assert.Equal("45.5°", Settings.FormatLaserDirection(45.5));
        }
    }
}
