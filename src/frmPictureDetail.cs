/*
 * Shows the details of one camera-roll picture: its GPS fields, its attribute form values, a
 * thumbnail and a full-size photo, a cloud-status icon and a map around the photo's position.
 * Setting PhotoFilename runs SwitchPicture, which reads the picture's attributes and GPS point,
 * fills both list views, starts a background thread that loads two sizes of the photo, and sets
 * the cloud icon. The photo and map threads hand their results to the UI thread through Invoke,
 * using handlers created in the constructor and in Load. Load registers the form with the shared
 * cameraRoll so that cloud-status changes refresh the icon, and Closed unregisters it and releases
 * both images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.IO;
using MidaDor.Drawing;

namespace MidaDor
{
    public partial class frmPictureDetail : Form
    {
        /// <summary>
        /// Created in Load and stored in cameraRoll.updateDataHandler, so whoever invokes it on
        /// this form runs refreshItems.
        /// </summary>
        private EventHandler updateCloudStatusHandler;
        private EventHandler showThumbHandler;
        /// <summary>
        /// A file name relative to Settings.CameraFolder; it is also the key into
        /// cameraRoll.photoList.
        /// </summary>
        private string _photoFilename;

        /// <summary>
        /// Null when the picture carries no GPS data; SwitchPicture then fills every GPS row with
        /// "--".
        /// </summary>
        private GpsPoint gpsPoint;
        private AttributeList attrList;
        /// <summary>
        /// photoTotal and photoNum only feed the window title.
        /// </summary>
        private int _photoTotal;
        private int _photoNum;
        /// <summary>
        /// Sized to thumbSize and drawn on pnlPhoto; the full-size image below is sized to
        /// photoSize and drawn on pnlFullPhoto.
        /// </summary>
        private MidaDor.Drawing.IImage _thumbPhoto;
        private MidaDor.Drawing.IImage _imagePhoto;
        // The loader thread, the paint handlers and Closed take photoLock around the two images;
        // closed tells a load still running that the form has closed.
        private readonly object photoLock = new object();
        private bool closed;

        /// <summary>
        /// False shows the attribute list and true shows the map in the same screen area; menuItem1
        /// toggles it.
        /// </summary>
        private bool showMap = false;

        private AttributeList fullList;
        /// <summary>
        /// The longest side of pnlPhoto in pixels: the designer's 68x68 panel gives 68.
        /// </summary>
        private uint thumbSize;

        /// <summary>
        /// The longest side of pnlFullPhoto: the designer's 240x268 panel gives 268.
        /// </summary>
        private uint photoSize;

        private EventHandler updateMapHandler;
        /// <summary>
        /// Written by the map thread, then put into pbMap by updateMap on the UI thread.
        /// </summary>
        private System.Drawing.Bitmap mapImage;
        /// <summary>
        /// The side of the square map that is requested: the designer's 234x164 pbMap gives 234.
        /// </summary>
        private int mapSize;

        public frmPictureDetail()
        {
            InitializeComponent();
            // The photo loader thread starts as soon as PhotoFilename is set, before the form is
            // shown, and Invokes showThumbHandler; both the handler and the window must exist.
            showThumbHandler = new EventHandler(showThumb);
            CreateHandle();
        }

        public int photoNum
        {
            get { return _photoNum; }
            set { _photoNum = value; updateTitle(); }
        }

        public int photoTotal
        {
            get { return _photoTotal; }
            set { _photoTotal = value; updateTitle(); }
        }

        /// <summary>
        /// Setting either photoNum or photoTotal rewrites the title, so photoNum 3 with photoTotal
        /// 10 gives "3 of 10".
        /// </summary>
        private void updateTitle()
        {
            Text = string.Format("{0} of {1}", photoNum, photoTotal);
        }

        public string PhotoFilename
        {
            get
            {
                return _photoFilename;
            }
            set
            {
                _photoFilename = value;
                // The picture is loaded before the column is added; the reassignment made after a
                // form change keeps the one full-width column.
                SwitchPicture();

                lvGPSdata.ShowBorder(false);
                // The column is added only once and is 5 pixels narrower than the list, e.g. 234 -
                // 5 = 229.
                if (lvAttributes.Columns.Count == 0)
                    lvAttributes.Columns.Add(new System.Windows.Forms.ColumnHeader() { Text = "ColumnHeader", Width = lvAttributes.Width - 5 });
            }
        }

        private void SwitchPicture()
        {
            gpsPoint = null;
            attrList = null;
            // Either output may come back null; everything below checks for null before using it.
            Utility.getPictureAttributes(_photoFilename, out attrList, out gpsPoint);

            // fullList is a fresh copy of the named form; openValueEntry takes from it the
            // attribute at the same display position as the row's.
            fullList = attrList == null ? null : new AttributeList(attrList.AttrListName);

            lblListName.Text = attrList == null ? "Form: <None>" : "Form : " + attrList.AttrListName;

            lvGPSdata.Items.Clear();
            if (gpsPoint != null)
            {
                addGPSitem("Lat", Settings.FormatLat(gpsPoint.Lat));
                addGPSitem("Lon", Settings.FormatLon(gpsPoint.Lon));
                addGPSitem("Elev", Settings.FormatAltitude(gpsPoint.Elev));
                addGPSitem("Time", gpsPoint.Time.ToLocalTime().ToShortDateString() + " " + gpsPoint.Time.ToLocalTime().ToLongTimeString());
                // Fix values below 2 give "no fix", 2 gives "2d Fix", 3 gives "3d fix" and
                // anything above 3 gives "Average".
                string fixStr = gpsPoint.Fix < 2 ? "no fix" : gpsPoint.Fix == 2 ? "2d Fix" : gpsPoint.Fix == 3 ? "3d fix" : "Average";
                // " diff" is appended only for a 2d or better fix with Diff set, so Fix 3 with
                // Diff gives "3d fix diff".
                fixStr += (gpsPoint.Fix >= 2 && gpsPoint.Diff) ? " diff" : "";
                addGPSitem("Fix", fixStr);
            }
            else
            {
                addGPSitem("Lat", "--");
                addGPSitem("Lon", "--");
                addGPSitem("Elev", "--");
                addGPSitem("Time", "--");
                addGPSitem("Fix", "--");
            }

            lvAttributes.Items.Clear();
            if (attrList != null)
            {
                // Rows are added in DisplayOrder; updateValues and openValueEntry find each row's
                // attribute by its position in that order.
                foreach (Attribute fa in attrList.AttrList.OrderBy(attribute => attribute.DisplayOrder))
                {
                    ListViewItem lvi = new ListViewItem(fa.Name);
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem() { Text = fa.Value };
                    lvi.SubItems.Add(subItem);
                    lvAttributes.Items.Add(lvi);
                }
            }

            // Both sizes are read here on the UI thread, before the loader thread that uses them
            // starts.
            thumbSize = (uint)Math.Max(pnlPhoto.Width, pnlPhoto.Height);
            photoSize = (uint)Math.Max(pnlFullPhoto.Width, pnlFullPhoto.Height);
            // Every call starts a new thread; it is a background thread, so it does not keep the
            // process running at exit.
            System.Threading.Thread loadPhotos = new System.Threading.Thread(new System.Threading.ThreadStart(loadPhotosThread));
            loadPhotos.IsBackground = true;
            loadPhotos.Name = "loadPhotos";
            loadPhotos.Priority = System.Threading.ThreadPriority.Normal;
            loadPhotos.Start();

            loadCloudIcon();
        }

        private void showThumb(object sender, EventArgs eventArgs)
        {
            pnlPhoto.Invalidate();
        }

        /// <summary>
        /// The thumbnail is loaded first and pnlPhoto is repainted at once; the slower full-size
        /// image is loaded afterwards and is drawn when pnlFullPhoto is shown and painted.
        /// </summary>
        private void loadPhotosThread()
        {
            try
            {

                // Images from a previous picture, or from an overlapping load, are released as
                // they are replaced, so switching pictures does not keep the old COM images alive.
                replacePhoto(ref _thumbPhoto, Utility.GetThumbnail(System.IO.Path.Combine(Settings.CameraFolder, _photoFilename), thumbSize));

                // Invoke on a disposed form would throw; Invoke blocks this thread until showThumb
                // has run on the UI thread.
                if (!IsDisposed)
                {
                    Invoke(showThumbHandler);
                }

                replacePhoto(ref _imagePhoto, Utility.GetThumbnail(System.IO.Path.Combine(Settings.CameraFolder, _photoFilename), photoSize));
            }
            catch (Exception)
            {
                // Any failure in either load drops both images, so the panels paint nothing.
                replacePhoto(ref _thumbPhoto, null);
                replacePhoto(ref _imagePhoto, null);
            }
        }

        /// <summary>
        /// Puts newPhoto in photo and releases the image it replaces, under photoLock, so no image
        /// is drawn or released again once released. A load that ends after Closed releases its
        /// image at once.
        /// </summary>
        private void replacePhoto(ref MidaDor.Drawing.IImage photo, MidaDor.Drawing.IImage newPhoto)
        {
            lock (photoLock)
            {
                // Only COM images are released explicitly; other images are simply dropped.
                if (photo != null && System.Runtime.InteropServices.Marshal.IsComObject(photo))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(photo);
                }
                photo = newPhoto;
                // After Closed, a load that finishes stores its image and releases it again at
                // once; the nested call passes null, so it does not recurse further, and Monitor
                // allows the same thread to re-enter photoLock.
                if (closed && newPhoto != null)
                {
                    replacePhoto(ref photo, null);
                }
            }
        }

        /// <summary>
        /// An icon is shown only for the "DropBox" provider and a photo whose cloudState is not
        /// None; in every other case the icon is cleared.
        /// </summary>
        private void loadCloudIcon()
        {
            System.Drawing.Image cloudIcon = null;

            if (Settings.Cloud_Provider == "DropBox")
            {
                PhotoInfo pi = Utility.cameraRoll.photoList[_photoFilename];
                if (pi != null && pi.cloudState != CloudStates.None)
                {
                    // The numeric value of cloudState indexes the five-image lists, using the
                    // 40x31 images on high-DPI screens and the 20x16 images otherwise.
                    cloudIcon = Settings.highDPI ? imageListCloudLarge.Images[(int)pi.cloudState] : imageListCloudSmall.Images[(int)pi.cloudState];
                }
            }

            pbCloudIcon.Image = cloudIcon;
        }

        /// <summary>
        /// Adds one two-column row: the field name and its formatted value.
        /// </summary>
        private void addGPSitem(string name, string value)
        {
            ListViewItem lvi = new ListViewItem() { Text = name };

            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem() { Text = value };
            lvi.SubItems.Add(subItem);

            lvGPSdata.Items.Add(lvi);
        }

        private void lvAttributes_DrawItem(object sender, MidaDor.Controls.DrawListViewItemEventArgs e)
        {
            Utility.DrawSettingsItem(e, null, null);
        }

        /// <summary>
        /// Rewrites only the value column, taking the attribute at each row's index in
        /// DisplayOrder, and then repaints the owner-drawn list.
        /// </summary>
        private void updateValues()
        {
            foreach (ListViewItem lvi in lvAttributes.Items)
            {
                lvi.SubItems[1].Text = attrList.AttrList.OrderBy(attribute => attribute.DisplayOrder).ElementAt(lvi.Index).Value + "                                                                                .";
            }

            lvAttributes.Invalidate();
        }

        private void openValueEntry()
        {
            // Nothing selected means there is nothing to edit.
            if (lvAttributes.SelectedIndices == null || lvAttributes.SelectedIndices.Count == 0)
            {
                return;
            }

            // The selected row's index picks the attribute in DisplayOrder, so row 2 edits the
            // third attribute. The dialog gets the live entry to edit and the entry at the same
            // position in fullList.
            Attribute attrRef = attrList.AttrList.OrderBy(attribute => attribute.DisplayOrder).ElementAt(lvAttributes.SelectedIndices[0]);
            frmValues f = new frmValues()
            {
                listName = attrList.AttrListName,
                attrFromList = fullList.AttrList.OrderBy(attribute => attribute.DisplayOrder).ElementAt(lvAttributes.SelectedIndices[0]),
                attr = attrRef
            };

            // The result is kept in dr so the dialog can be disposed before acting on it.
            DialogResult dr = f.ShowDialog();
            f.Dispose();

            if (DialogResult.OK == dr)
            {
                // Only OK saves, and it writes the whole attribute list together with the
                // unchanged GPS point; on cancel nothing is written.
                Utility.savePictureAttributes(_photoFilename, attrList, gpsPoint);
                updateValues();
            }
        }

        private void lvAttributes_ItemActivate(object sender, EventArgs e)
        {
            openValueEntry();
        }

        private void refreshItems(object sender, EventArgs args)
        {
            loadCloudIcon();
        }

        /// <summary>
        /// cameraRoll holds a single form and a single handler, so registering here replaces any
        /// earlier registration.
        /// </summary>
        private void frmPictureDetail_Load(object sender, EventArgs e)
        {
            updateCloudStatusHandler = new EventHandler(refreshItems);
            Utility.cameraRoll.updateDataHandler = updateCloudStatusHandler;
            Utility.cameraRoll.updateForm = this;

            updateMapHandler = new EventHandler(updateMap);

            // showMap starts as false, so this shows the attribute list and disables the map menu
            // items.
            switchMapAttr();

            // The row icons are 64 pixels on high-DPI screens and 32 otherwise.
            imageListSmall.ImageSize = new System.Drawing.Size(Settings.highDPI ? 64 : 32, Settings.highDPI ? 64 : 32);
        }

        private void menuDelete_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("Delete photo?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (dr == DialogResult.Yes)
            {
                try
                {
                    // If the file cannot be deleted, the camera roll is left unchanged and only
                    // the error box appears.
                    File.Delete(Path.Combine(Settings.CameraFolder, _photoFilename));                    
                    // photoList is also used by other threads, so the removal is made under its
                    // lock.
                    lock (Utility.cameraRoll.photoList)
                        Utility.cameraRoll.photoList.Remove(_photoFilename);
                    Settings.SaveCameraRoll();
                    // Returns Retry to whoever shows this form after the photo and its camera-roll
                    // entry are gone.
                    this.DialogResult = DialogResult.Retry;
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not delete photo.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from loadMapThread.
        /// </summary>
        private void updateMap(object o, EventArgs e)
        {
            // The map it replaces is disposed, so zooming or changing the map type does not pile
            // up bitmaps.
            System.Drawing.Image oldMap = pbMap.Image;
            pbMap.Image = mapImage;
            if (oldMap != null && oldMap != mapImage)
            {
                oldMap.Dispose();
            }
        }

        /// <summary>
        /// Every map change starts a new thread; loadMapThread reads the map type, zoom and mapSize
        /// when it runs.
        /// </summary>
        private void loadMap()
        {
            mapSize = Math.Max(pbMap.Height, pbMap.Width);

            System.Threading.Thread loadMap = new System.Threading.Thread(new System.Threading.ThreadStart(loadMapThread));
            loadMap.IsBackground = true;
            loadMap.Name = "loadMapThread";
            //Lower the priority so the GUI stays responsive.
            loadMap.Priority = System.Threading.ThreadPriority.BelowNormal;
            loadMap.Start();
        }

        private void loadMapThread()
        {
            try
            {
                MidaDor.Maps.MapProvider mapProvider = null;

                // Roads and any value not listed here fall to the default GoogleRoads provider.
                switch (Settings.MapType)
                {
                    default:
                        mapProvider = Utility.mapManager.CreateMapProvider("GoogleRoads");
                        break;
                    case Settings.MapTypes.Satellite:
                        mapProvider = Utility.mapManager.CreateMapProvider("GoogleSatellite");
                        break;
                    case Settings.MapTypes.Hybrid:
                        mapProvider = Utility.mapManager.CreateMapProvider("GoogleHybrid");
                        break;
                    case Settings.MapTypes.Terrain:
                        mapProvider = Utility.mapManager.CreateMapProvider("GoogleTerrain");
                        break;
                }

                MidaDor.Maps.MapRequest request = new MidaDor.Maps.MapRequest(new MidaDor.Maps.GPSLocation("Photo", gpsPoint.Lat, gpsPoint.Lon, gpsPoint.Elev, gpsPoint.Heading), "AF");
                request.ZoomLevel = Settings.ZoomLevel;
                request.Height = mapSize;
                request.Width = mapSize;

                // Get the current location map image.
                MidaDor.Maps.AsyncHttpWebMapRequester requester = new MidaDor.Maps.AsyncHttpWebMapRequester();
                // The image is fetched on this background thread, so the UI stays free while it
                // waits.
                mapImage = requester.RequestImage(request, mapProvider);

                if (!IsDisposed)
                {
                    Invoke(updateMapHandler);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// lvAttributes and pbMap share the same position and size, so exactly one of them is
        /// visible. The map is requested again each time it is shown.
        /// </summary>
        private void switchMapAttr()
        {
            lvAttributes.Visible = !showMap;
            pbMap.Visible = showMap;

            menuMapSep.Enabled = showMap;
            menuMapType.Enabled = showMap;
            menuZoomIn.Enabled = showMap;
            menuZoomOut.Enabled = showMap;

            if (showMap)
            {
                menuItem1.Text = "Attributes";
                loadMap();
            }
            else
            {
                menuItem1.Text = "Map";
            }
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            showMap = !showMap;
            switchMapAttr();
        }

        /// <summary>
        /// closed is set before the images are released, so loads that finish later release their
        /// own images in replacePhoto.
        /// </summary>
        private void frmPictureDetail_Closed(object sender, EventArgs e)
        {
            closed = true;
            replacePhoto(ref _thumbPhoto, null);
            replacePhoto(ref _imagePhoto, null);

            // Unregistering stops cloud-status updates from invoking a closed form.
            Utility.cameraRoll.updateDataHandler = null;
            Utility.cameraRoll.updateForm = null;
        }

        private void frmPictureDetail_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// An empty string stands for "no list" both when the dialog opens and in the comparison
        /// below.
        /// </summary>
        private void menuChangeList_Click(object sender, EventArgs e)
        {
            frmAttributeLists lists = new frmAttributeLists()
            {
                curList = attrList == null ? "" : attrList.AttrListName
            };

            DialogResult dr = lists.ShowDialog();

            if (DialogResult.OK == dr)
            {
                if (!lists.curList.Equals(attrList == null ? "" : attrList.AttrListName))
                {
                    // Only after confirmation is a new, empty list saved in place of the current
                    // values.
                    if (DialogResult.Yes == MessageBox.Show("Are you sure you want to change lists?.\nAll current values will be lost.", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                    {
                        AttributeList newList = new AttributeList(lists.curList);
                        Utility.savePictureAttributes(_photoFilename, newList, gpsPoint);
                        // Reassigning the property reloads the picture so the screen shows the
                        // freshly saved empty form.
                        PhotoFilename = _photoFilename;
                    }
                }
            }
        }

        private void menuCloudUpload_Click(object sender, EventArgs e)
        {
            PhotoInfo pi = Utility.cameraRoll.photoList[PhotoFilename];

            // A photo that is already queued or uploading is left as it is.
            if (pi == null || pi.cloudState == CloudStates.Queued || pi.cloudState == CloudStates.Uploading)
                return;

            pi.cloudState = CloudStates.Queued;

            // Notifies the registered form, which is normally this one so refreshItems updates the
            // icon; exceptions from Invoke are ignored and the state is saved anyway.
            if (Utility.cameraRoll.updateForm != null && !Utility.cameraRoll.updateForm.IsDisposed && Utility.cameraRoll.updateDataHandler != null)
            {
                try
                {
                    Utility.cameraRoll.updateForm.Invoke(Utility.cameraRoll.updateDataHandler);
                }
                catch (Exception) { }
            }

            Settings.SaveCameraRoll();
        }

        /// <summary>
        /// Draws the position marker at the centre of the map: 16 pixels on the 234x164 box gives x
        /// = 117 - 8 = 109 and y = 82 - 8 = 74. The high-DPI size 21 gives 107 and 72.
        /// </summary>
        private void pbMap_Paint(object sender, PaintEventArgs e)
        {
            int size = Settings.highDPI ? 21 : 16;
            int x = pbMap.Width / 2 - size / 2;
            int y = pbMap.Height / 2 - size / 2;
            System.Drawing.Rectangle r = new System.Drawing.Rectangle(x, y, size, size);

            e.Graphics.DrawImageTransparent(MidaDor.Properties.Resources.blue_dot, r);
        }

        /// <summary>
        /// Each map-type handler saves the choice before reloading, so the next map request and
        /// later sessions use it.
        /// </summary>
        private void menuNormal_Click(object sender, EventArgs e)
        {
            Settings.MapType = Settings.MapTypes.Roads;
            Settings.SaveSettings();
            loadMap();
        }

        private void menuHybrid_Click(object sender, EventArgs e)
        {
            Settings.MapType = Settings.MapTypes.Hybrid;
            Settings.SaveSettings();
            loadMap();
        }

        private void menuSatellite_Click(object sender, EventArgs e)
        {
            Settings.MapType = Settings.MapTypes.Satellite;
            Settings.SaveSettings();
            loadMap();
        }

        private void menuTerrain_Click(object sender, EventArgs e)
        {
            Settings.MapType = Settings.MapTypes.Terrain;
            Settings.SaveSettings();
            loadMap();
        }

        /// <summary>
        /// Zoom In lowers ZoomLevel and Zoom Out raises it; these two handlers stop at 5 and 24,
        /// and a press at either limit does nothing.
        /// </summary>
        private void menuZoomIn_Click(object sender, EventArgs e)
        {
            if (Settings.ZoomLevel > 5)
            {
                Settings.ZoomLevel--;
                Settings.SaveSettings();
                loadMap();
            }
        }

        private void menuZoomOut_Click(object sender, EventArgs e)
        {
            if (Settings.ZoomLevel < 24)
            {
                Settings.ZoomLevel++;
                Settings.SaveSettings();
                loadMap();
            }
        }

        /// <summary>
        /// pnlFullPhoto fills the whole client area, so a tap anywhere on it returns to the detail
        /// view.
        /// </summary>
        private void pnlFullPhoto_Click(object sender, EventArgs e)
        {
            pnlFullPhoto.Visible = false;
        }

        private void pnlPhoto_Click(object sender, EventArgs e)
        {
            // BringToFront places the full-size panel above the list, map and labels before it is
            // shown.
            pnlFullPhoto.BringToFront();
            pnlFullPhoto.Visible = true;
        }

        /// <summary>
        /// Drawn under photoLock, so the image cannot be released while it is being drawn; until
        /// the loader has stored an image, nothing is painted.
        /// </summary>
        private void pnlPhoto_Paint(object sender, PaintEventArgs e)
        {
            lock (photoLock)
            {
                if (_thumbPhoto != null)
                {
                    e.Graphics.DrawImageAlphaChannel(_thumbPhoto, 0, 0);
                }
            }
        }

        private void pnlFullPhoto_Paint(object sender, PaintEventArgs e)
        {
            lock (photoLock)
            {
                if (_imagePhoto != null)
                {
                    e.Graphics.DrawImageAlphaChannel(_imagePhoto, 0, 0);
                }
            }
        }

        /// <summary>
        /// The help page is shown modally.
        /// </summary>
        private void menuHelp_Click(object sender, EventArgs e)
        {
            frmHelp f = new frmHelp()
            {
                helpPage = "WM-HelpPhotoView.html"
            };

            f.ShowDialog();
        }
    }
}
