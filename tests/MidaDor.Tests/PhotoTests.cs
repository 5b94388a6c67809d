/*
 * Checks that savePictureAttributes stores an attribute list and a GPS point in a JPEG so that
 * getPictureAttributes returns them, that saving twice does not grow the file and keeps the image
 * decodable, and that a photo with no stored data reads back as two nulls. It also round-trips the
 * camera roll through saveCameraRoll and loadCameraRoll, and checks that reloadAllThumbnails
 * matches the list to the files in the folder. The calls take bare file names, which line up with
 * the files Jpeg writes because TestBase points Settings.CameraFolder at folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MidaDor;
using Xunit;

namespace MidaDor.Tests
{
    public class PhotoTests : TestBase
    {
        /// <summary>
        /// Writes a blank 64×32 JPEG into the test folder and returns its full path; the bitmap is
        /// disposed once saved.
        /// </summary>
        private string Jpeg(string name)
        {
            string path = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(64, 32))
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        /// <summary>
        /// Every value is "value of " plus the attribute's name, so each one is distinct and a
        /// second call rebuilds exactly the same list to compare against.
        /// </summary>
        private static AttributeList SampleValues()
        {
            AttributeList list = new AttributeList(AttributeList.DefaultList);
            foreach (MidaDor.Attribute attr in list.AttrList)
            {
                attr.Value = "value of " + attr.Name;
            }
            return list;
        }

        [Fact]
        public void AttributesAndPointReadBackFromThePhoto()
        {
            Jpeg("p.jpg");
            // Coordinates, elevation and time are compared exactly further down, so whatever form
            // they are stored in must round-trip without loss.
            GpsPoint point = new GpsPoint() { Lat = 37.66753, Lon = -84.35303, Elev = 251.3, Fix = 3, Diff = true, Time = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc) };

            Utility.savePictureAttributes("p.jpg", SampleValues(), point);

            AttributeList read;
            GpsPoint readPoint;
            Utility.getPictureAttributes("p.jpg", out read, out readPoint);
            Assert.Equal(AttributeList.DefaultList, read.AttrListName);
            // A fresh sample list serves as the expected values, matched position by position on
            // UniqueID and Value.
            AttributeList expected = SampleValues();
            Assert.Equal(expected.AttrList.Count, read.AttrList.Count);
            for (int i = 0; i < expected.AttrList.Count; i++)
            {
                Assert.Equal(expected.AttrList[i].UniqueID, read.AttrList[i].UniqueID);
                Assert.Equal(expected.AttrList[i].Value, read.AttrList[i].Value);
            }
            Assert.Equal(point.Lat, readPoint.Lat);
            Assert.Equal(point.Lon, readPoint.Lon);
            Assert.Equal(point.Elev, readPoint.Elev);
            Assert.Equal(point.Time, readPoint.Time);
            Assert.True(readPoint.Diff);
        }

        [Fact]
        public void SavingAgainLeavesOneTrailerAndAnImage()
        {
            // The size before saving is the baseline; the asserts require that the first save adds
            // bytes and the second adds none.
            string path = Jpeg("p.jpg");
            long size = new FileInfo(path).Length;
            Utility.savePictureAttributes("p.jpg", SampleValues(), new GpsPoint());
            long once = new FileInfo(path).Length;
            Utility.savePictureAttributes("p.jpg", SampleValues(), new GpsPoint());

            Assert.True(once > size);
            Assert.Equal(once, new FileInfo(path).Length);
            // Decoding the saved bytes and finding the original width of 64 shows the data added
            // by saving still leaves a readable image.
            using (Bitmap bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(path))))
            {
                Assert.Equal(64, bitmap.Width);
            }
        }

        [Fact]
        public void PhotoWithoutTrailerHasNoAttributes()
        {
            Jpeg("plain.jpg");
            AttributeList read;
            GpsPoint point;
            Utility.getPictureAttributes("plain.jpg", out read, out point);
            // A JPEG written by Jpeg alone carries no stored data, and both outputs come back null
            // rather than empty objects.
            Assert.Null(read);
            Assert.Null(point);
        }

        [Fact]
        public void CameraRollIsSavedAndLoaded()
        {
            // Photo a has a full point, b a default GpsPoint and n a null one; after loading, b
            // and n both give a GpsPoint whose Lat is NaN, so null does not survive as null.
            GpsPoint point = new GpsPoint() { Lat = 51.5, Lon = -0.1, Fix = 2, Time = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            Utility.cameraRoll.photoList.Add("a.jpg", new PhotoInfo("a.jpg", point) { cloudState = CloudStates.Uploaded });
            Utility.cameraRoll.photoList.Add("b.jpg", new PhotoInfo("b.jpg", new GpsPoint()));
            Utility.cameraRoll.photoList.Add("n.jpg", new PhotoInfo("n.jpg", null));
            CameraRoll.saveCameraRoll();

            CameraRoll.loadCameraRoll();

            PhotoInfo a = Utility.cameraRoll.photoList["a.jpg"];
            Assert.Equal(CloudStates.Uploaded, a.cloudState);
            Assert.Equal(51.5, a.gpsPoint.Lat);
            Assert.Equal(2, a.gpsPoint.Fix);
            Assert.Equal(point.Time.Ticks, a.gpsPoint.Time.Ticks);
            Assert.True(double.IsNaN(Utility.cameraRoll.photoList["b.jpg"].gpsPoint.Lat));
            Assert.True(double.IsNaN(Utility.cameraRoll.photoList["n.jpg"].gpsPoint.Lat));
            // The photoList indexer returns null for a name it does not hold instead of throwing.
            Assert.Null(Utility.cameraRoll.photoList["c.jpg"]);
        }

        [Fact]
        public void CameraRollKeepsItsCoordinatesUnderACommaLocale()
        {
            Utility.cameraRoll.photoList.Add("a.jpg", new PhotoInfo("a.jpg", new GpsPoint() { Lat = 51.5, Lon = -0.25, Fix = 2 }));
            // Save and load both run inside DeviceTests.UnderCommaDecimals; the asserts after it
            // require Lat 51.5 and Lon -0.25 to come back unchanged.
            DeviceTests.UnderCommaDecimals(() =>
            {
                CameraRoll.saveCameraRoll();
                CameraRoll.loadCameraRoll();
            });

            GpsPoint point = Utility.cameraRoll.photoList["a.jpg"].gpsPoint;
            Assert.Equal(51.5, point.Lat);
            Assert.Equal(-0.25, point.Lon);
            Assert.Equal(2, point.Fix);
        }

        [Fact]
        public void ReloadAddsDroppedPhotosAndDropsDeletedOnes()
        {
            // dropped.jpg is on disk with stored data but missing from the list, plain.jpg is on
            // disk with none, and gone.jpg is in the list with no file.
            Jpeg("dropped.jpg");
            GpsPoint point = new GpsPoint() { Lat = 10, Lon = 20, Fix = 3, Time = new DateTime(2026, 2, 3, 4, 5, 6, DateTimeKind.Utc) };
            Utility.savePictureAttributes("dropped.jpg", SampleValues(), point);
            Jpeg("plain.jpg");
            Utility.cameraRoll.photoList.Add("gone.jpg", new PhotoInfo("gone.jpg", new GpsPoint()));

            Utility.cameraRoll.reloadAllThumbnails();

            Assert.Null(Utility.cameraRoll.photoList["gone.jpg"]);
            PhotoInfo dropped = Utility.cameraRoll.photoList["dropped.jpg"];
            Assert.Equal(10, dropped.gpsPoint.Lat);
            Assert.Equal(point.Time, dropped.gpsPoint.Time);
            Assert.NotNull(dropped.thumbNail);
            // With no stored point, the entry for plain.jpg takes its time from the file's last
            // write time in UTC.
            Assert.Equal(File.GetLastWriteTimeUtc(Path.Combine(folder, "plain.jpg")), Utility.cameraRoll.photoList["plain.jpg"].gpsPoint.Time);
        }
    }
}
