/*
 * Checks how photos are drawn: the owner-drawn camera roll rows and their thumbnails, a row for a
 * photo with no GPS point, and the picture detail screen with its thumbnail and full-size panel.
 * Photo writes a real 64 by 32 JPEG into the camera folder, so the thumbnail sizes follow from
 * known dimensions.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Controls;
using MidaDor.Drawing;
using Xunit;

namespace MidaDor.Tests
{
    public class DrawingTests : TestBase
    {
        private string Photo(string name)
        {
            // The using block disposes the bitmap after saving, so the code under test can open
            // the file.
            using (Bitmap bitmap = new Bitmap(64, 32))
            {
                bitmap.Save(Path.Combine(folder, name), ImageFormat.Jpeg);
            }
            return name;
        }

        [Fact]
        public void CameraRollRowsAreDrawnWithTheirThumbnails()
        {
            // Photo runs first, writing the file, and then returns the name used as the key.
            Utility.cameraRoll.photoList.Add(Photo("a.jpg"), new PhotoInfo("a.jpg", new GpsPoint()) { cloudState = CloudStates.Uploaded });
            Utility.cameraRoll.reloadAllThumbnails();
            frmCameraRoll roll = new frmCameraRoll();
            roll.Show();
            ListViewOwnerDrawn list = Ui.Get<ListViewOwnerDrawn>(roll, "listView");
            MidaDor.Controls.DrawListViewItemEventArgs drawn = null;
            // The handler keeps the last DrawItem arguments so the assertions see the row as it
            // was painted.
            list.DrawItem += (sender, e) => drawn = e;

            // Refresh paints the list at once, and DoEvents lets any paint still queued run.
            list.Refresh();
            Application.DoEvents();

            Assert.Equal("a.jpg", drawn.Item.Text);
            Assert.Equal(32, drawn.Bounds.Height);
            ImageInfo thumbnail;
            Utility.cameraRoll.photoList["a.jpg"].thumbNail.GetImageInfo(out thumbnail);
            // The 64 by 32 photo scaled to a thumbnail 28 wide keeps its 2:1 ratio, so it is 14
            // high.
            Assert.Equal(28u, thumbnail.Width);
            Assert.Equal(14u, thumbnail.Height);
            roll.Close();
        }

        [Fact]
        public void CameraRollListsAPhotoWithoutAGpsPoint()
        {
            Utility.cameraRoll.photoList.Add("a.jpg", new PhotoInfo("a.jpg", new GpsPoint() { Time = DateTime.UtcNow }));
            // A null GpsPoint must still produce a row, and its second column shows -- in place of
            // the fix.
            Utility.cameraRoll.photoList.Add("b.jpg", new PhotoInfo("b.jpg", null));
            frmCameraRoll roll = new frmCameraRoll();
            roll.Show();
            ListViewOwnerDrawn list = Ui.Get<ListViewOwnerDrawn>(roll, "listView");
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal("--", list.Items[1].SubItems[1].Text);
            roll.Close();
        }

        [Fact]
        public void PictureScreenShowsTheThumbnailAndTheFullPhotoOnATap()
        {
            Utility.cameraRoll.photoList.Add(Photo("a.jpg"), new PhotoInfo("a.jpg", new GpsPoint()));
            frmPictureDetail detail = new frmPictureDetail() { PhotoFilename = "a.jpg" };
            detail.Show();
            // WaitFor polls until the full image field has been set.
            Ui.WaitFor(() => Ui.Get<IImage>(detail, "_imagePhoto") != null, 10);
            ImageInfo thumbnail;
            Ui.Get<IImage>(detail, "_thumbPhoto").GetImageInfo(out thumbnail);
            // On this screen the thumbnail of the same 64 by 32 photo is 68 wide.
            Assert.Equal(68u, thumbnail.Width);

            Panel full = Ui.Get<Panel>(detail, "pnlFullPhoto");
            // Tapping the photo panel shows the full-size panel, and tapping that panel hides it
            // again.
            Ui.Click(Ui.Get<Panel>(detail, "pnlPhoto"));
            Assert.True(full.Visible);
            Ui.Click(full);
            Assert.False(full.Visible);
            detail.Close();
        }
    }
}
