/*
 * Tests map requests and their display: pixel offsets on the Mercator map, the zoom used for a
 * whole-world box, asynchronous downloads that complete or time out, and the maps on the camera
 * roll and picture screens. For the timeout case, a listener that never replies is set briefly as
 * the default web proxy, while a second request started after the proxy is restored completes
 * normally. AssertShown compares a pixel on the screen with the image's own pixel, so the map must
 * actually be painted, not only assigned.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Maps;
using Xunit;

namespace MidaDor.Tests
{
    public class MapTests : TestBase
    {
        private void AddPhoto(string name, double lat, double lon)
        {
            // Fix = 3 marks the point as having a fix; the camera roll test below treats Fix > 0
            // as fixed.
            Utility.cameraRoll.photoList.Add(name, new PhotoInfo(name, new GpsPoint() { Lat = lat, Lon = lon, Fix = 3, Time = DateTime.UtcNow }));
        }

        /// <summary>
        /// The map must show on the screen, also once its download has closed.
        /// </summary>
        private static void AssertShown(PictureBox map)
        {
            map.Refresh();
            // Copies a 10 by 10 block of the screen at the map's top-left corner; pixel 5,5
            // matches the image only if the map is painted there and nothing covers it.
            Point corner = map.PointToScreen(Point.Empty);
            using (Bitmap screen = new Bitmap(10, 10))
            using (Graphics graphics = Graphics.FromImage(screen))
            {
                graphics.CopyFromScreen(corner.X, corner.Y, 0, 0, screen.Size);
                Assert.Equal(((Bitmap)map.Image).GetPixel(5, 5).ToArgb(), screen.GetPixel(5, 5).ToArgb());
            }
        }

        [Fact]
        public void OffsetsPutEastRightAndNorthUpOnTheMercatorMap()
        {
            MapProvider provider = Utility.mapManager.CreateMapProvider("GoogleRoads");
            // The map is centred at latitude 60, longitude 10, at zoom level 5 on a 268 pixel
            // square.
            MapRequest request = new MapRequest(new GPSLocation("Photo", 60, 10, 0, 0), "AF") { ZoomLevel = 5, Width = 268, Height = 268 };
            int x, y;

            provider.GetXYOffset(request, new GPSLocation("Photo", 60, 10, 0, 0), out x, out y);
            Assert.Equal(0, x);
            Assert.Equal(0, y);

            // zoom level 5 is Google's 19: 0.0096425 arc seconds of longitude per pixel
            provider.GetXYOffset(request, new GPSLocation("Photo", 60, 10.001, 0, 0), out x, out y);
            // 0.001 degrees is 3.6 arc seconds, and 3.6 / 0.0096425 is about 373 pixels; here a
            // point to the east gives a negative x.
            Assert.Equal(-373, x);
            Assert.Equal(0, y);

            // at latitude 60 a degree of latitude is twice as long on the map as one of longitude
            provider.GetXYOffset(request, new GPSLocation("Photo", 60.001, 10, 0, 0), out x, out y);
            // Twice the 373 pixels above is 746, which lies inside the allowed range.
            Assert.InRange(y, 745, 748);
        }

        [Fact]
        public void OverviewOfTheWholeWorldAsksForZoomZero()
        {
            MapProvider provider = Utility.mapManager.CreateMapProvider("GoogleRoads");
            // A box spanning 120 degrees of latitude and 358 of longitude on a 100 pixel image
            // overrides the requested level 5 and asks for zoom 0.
            MapRequest request = new MapRequest(new GPSBoundingBox(60, 179, -60, -179), "AF") { ZoomLevel = 5, Width = 100, Height = 100 };

            Assert.Contains("&zoom=0&", provider.RequestURL(request));
        }

        /// <summary>
        /// A server that never answers is reported once its 30 seconds are up.
        /// </summary>
        [Fact]
        public void AsynchronousMapArrivesThroughTheEventAndShowsOrTimesOut()
        {
            MapProvider provider = Utility.mapManager.CreateMapProvider("GoogleSatellite");
            MapRequest request = new MapRequest(new GPSLocation("Photo", 51.5, -0.1, 0, 0), "AF") { ZoomLevel = 9, Width = 64, Height = 64 };
            // Port 0 lets the system pick a free port; the listener never reads or answers, so a
            // request sent through it hangs.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // The proxy is in place only while the unanswered request is started, so only that
            // request goes to the silent listener.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
            AsyncHttpWebMapRequester unanswered = new AsyncHttpWebMapRequester();
            AsyncHttpWebMapRequester.RetrieverDoneArgs failed = null;
            unanswered.RetrieverDoneEvent += (sender, e) => failed = e;
            unanswered.GetMapAsynchronously(request, provider);
            WebRequest.DefaultWebProxy = proxy;
            AsyncHttpWebMapRequester requester = new AsyncHttpWebMapRequester();
            AsyncHttpWebMapRequester.RetrieverDoneArgs done = null;
            requester.RetrieverDoneEvent += (sender, e) => done = e;

            requester.GetMapAsynchronously(request, provider);

            // The second request must complete within the wait while the first one still hangs.
            Ui.WaitFor(() => done != null, 10);
            Assert.Equal(AsyncHttpWebMapRequester.RetrieverDoneArgs.CompletionReason.Completed, done.Reason);
            Form form = new Form();
            PictureBox map = new PictureBox() { Image = done.MapRequestResult.MapImage, Size = new Size(64, 64) };
            form.Controls.Add(map);
            form.Show();
            AssertShown(map);
            Assert.Equal(Color.FromArgb(40, 80, 40).ToArgb(), ((Bitmap)map.Image).GetPixel(5, 5).ToArgb());

            // The longer wait leaves room for the requester's 30 second limit, after which it
            // reports Error.
            Ui.WaitFor(() => failed != null, 40);
            Assert.Equal(AsyncHttpWebMapRequester.RetrieverDoneArgs.CompletionReason.Error, failed.Reason);
            silent.Stop();
        }

        [Fact]
        public void CameraRollMapCoversEveryPhotoWithAFix()
        {
            // The two fixed photos span latitude 51.50 to 51.52 and longitude -0.12 to -0.08;
            // nofix.jpg has no fix and must not widen the box.
            AddPhoto("a.jpg", 51.50, -0.12);
            AddPhoto("b.jpg", 51.52, -0.08);
            Utility.cameraRoll.photoList.Add("nofix.jpg", new PhotoInfo("nofix.jpg", new GpsPoint() { Time = DateTime.UtcNow }));
            frmCameraRoll roll = new frmCameraRoll();
            roll.Show();
            PictureBox map = Ui.Get<PictureBox>(roll, "pbMap");

            Ui.Click(Ui.Get<MenuItem>(roll, "menuMapAttr"));
            Ui.WaitFor(() => map.Image != null, 10);

            MapRequest request = Ui.Get<MapRequest>(roll, "mapRequest");
            // The map image is square, with its side equal to the larger side of the picture box.
            Assert.Equal(Math.Max(map.Width, map.Height), map.Image.Width);
            AssertShown(map);
            Assert.Equal(51.52, request.GPSBoundingBox.LatitudeMax);
            Assert.Equal(-0.12, request.GPSBoundingBox.LongitudeMin);
            MapProvider provider = Ui.Get<MapProvider>(roll, "mapProvider");
            // Each fixed photo's offset from the centre must lie within half the request size,
            // which places it on the image.
            foreach (PhotoInfo photo in Utility.cameraRoll.photoList.Values.Where(p => p.gpsPoint.Fix > 0))
            {
                int x, y;
                provider.GetXYOffset(request, new GPSLocation("Photo", photo.gpsPoint.Lat, photo.gpsPoint.Lon, 0, 0), out x, out y);
                Assert.InRange(x, -request.Width / 2, request.Width / 2);
                Assert.InRange(y, -request.Height / 2, request.Height / 2);
            }
            roll.Close();
        }

        [Fact]
        public void PictureMapFollowsZoomAndMapType()
        {
            string name = "p.jpg";
            using (Bitmap bitmap = new Bitmap(64, 48))
            {
                bitmap.Save(System.IO.Path.Combine(folder, name), System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            // The values stored with the photo give the detail screen its point.
            Utility.savePictureAttributes(name, new AttributeList(), new GpsPoint() { Lat = 51.5, Lon = -0.1, Fix = 3, Time = DateTime.UtcNow });
            Settings.ZoomLevel = 9;
            Settings.MapType = Settings.MapTypes.Roads;
            frmPictureDetail detail = new frmPictureDetail() { PhotoFilename = name };
            detail.Show();
            PictureBox map = Ui.Get<PictureBox>(detail, "pbMap");

            Ui.Click(Ui.Get<MenuItem>(detail, "menuItem1"));
            Ui.WaitFor(() => map.Image != null, 10);
            Image roads = map.Image;
            Color roadsPixel = ((Bitmap)roads).GetPixel(5, 5);

            Ui.Click(Ui.Get<MenuItem>(detail, "menuZoomIn"));
            // Zooming in lowers ZoomLevel from 9 to 8 in this app's numbering, where lower levels
            // are closer.
            Assert.Equal(8, Settings.ZoomLevel);
            // A different image object shows that the map was fetched again.
            Ui.WaitFor(() => map.Image != roads, 10);

            Image zoomed = map.Image;
            Ui.Click(Ui.Get<MenuItem>(detail, "menuSatellite"));
            Ui.WaitFor(() => map.Image != zoomed, 10);
            // After switching to satellite, the sampled pixel must differ from the roads image.
            Assert.NotEqual(roadsPixel, ((Bitmap)map.Image).GetPixel(5, 5));
            detail.Close();
        }
    }
}
