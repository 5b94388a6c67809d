/*
 * Lists the camera roll's photos in an owner-drawn list, newest first, and can switch to a map
 * that marks each photo's position with a dot. PopulateList fills the list from the shared photo
 * list and computes the bounding box that the map request later uses. Showing the map starts a
 * background thread, which fetches the image and hands it back to the UI thread through Invoke,
 * where updateMap swaps it into the picture box. While the form is open, it is registered with the
 * camera roll as the target of data updates, so cloud status changes repaint the list; closing the
 * form removes that registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using MidaDor.Controls;
using System.IO;
using System.Threading;
using MidaDor.Maps;
using MidaDor.Drawing;

namespace MidaDor
{
    public class frmCameraRoll : Form
    {
        /// <summary>
        /// Wraps refreshItems. It is handed to the camera roll so that code outside this form can
        /// trigger a repaint of the list through Invoke.
        /// </summary>
        EventHandler updateCloudStatusHandler;
        /// <summary>
        /// Box around every photo that has a valid fix, or null when there is none. It is written
        /// only by PopulateList and read by the map thread.
        /// </summary>
        GPSBoundingBox bbox;
        /// <summary>
        /// True while the map covers the list. Each press of the Map/Form menu flips it.
        /// </summary>
        bool showMap = false;
        EventHandler updateMapHandler;
        /// <summary>
        /// Image last fetched by the map thread. It is shown only once updateMap runs on the UI
        /// thread.
        /// </summary>
        Bitmap mapImage;
        /// <summary>
        /// Side of the square map request, in pixels. It is captured on the UI thread before the
        /// worker starts.
        /// </summary>
        int mapSize;
        /// <summary>
        /// Request and provider from the last fetch. pbMap_Paint needs both to place the dots, and
        /// it draws nothing while either is null.
        /// </summary>
        MapRequest mapRequest;
        MapProvider mapProvider;

        private class SortByDateTaken : IComparer<PhotoInfo>
        {
            #region IComparer<PhotoInfo> Members

            /// <summary>
            /// Orders photos from oldest to newest by GPS time. A photo with no GPS point counts as
            /// DateTime.MinValue, so it sorts first.
            /// </summary>
            public int Compare(PhotoInfo photoInfo1, PhotoInfo photoInfo2)
            {
                DateTime time1 = photoInfo1.gpsPoint == null ? DateTime.MinValue : photoInfo1.gpsPoint.Time;
                DateTime time2 = photoInfo2.gpsPoint == null ? DateTime.MinValue : photoInfo2.gpsPoint.Time;
                return time1.CompareTo(time2);
            }

            #endregion
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCameraRoll));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuMapAttr = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuDeleteAll = new System.Windows.Forms.MenuItem();
            this.menuUploadAll = new System.Windows.Forms.MenuItem();
            this.menuMapSep = new System.Windows.Forms.MenuItem();
            this.menuMapType = new System.Windows.Forms.MenuItem();
            this.menuNormal = new System.Windows.Forms.MenuItem();
            this.menuHybrid = new System.Windows.Forms.MenuItem();
            this.menuSatellite = new System.Windows.Forms.MenuItem();
            this.menuTerrain = new System.Windows.Forms.MenuItem();
            this.listView = new MidaDor.Controls.ListViewOwnerDrawn();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.imageListSmall = new System.Windows.Forms.ImageList();
            this.imageListCloudSmall = new System.Windows.Forms.ImageList();
            this.imageListCloudLarge = new System.Windows.Forms.ImageList();
            this.pbMap = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuMapAttr);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuMapAttr
            // 
            this.menuMapAttr.Text = "Map";
            this.menuMapAttr.Click += new System.EventHandler(this.menuMapAttr_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuHelp);
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuDeleteAll);
            this.menuItem2.MenuItems.Add(this.menuUploadAll);
            this.menuItem2.MenuItems.Add(this.menuMapSep);
            this.menuItem2.MenuItems.Add(this.menuMapType);
            this.menuItem2.Text = "Menu";
            // 
            // menuHelp
            // 
            this.menuHelp.Text = "Help";
            this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // menuDeleteAll
            // 
            this.menuDeleteAll.Text = "Delete All";
            this.menuDeleteAll.Click += new System.EventHandler(this.menuDeleteAll_Click);
            // 
            // menuUploadAll
            // 
            this.menuUploadAll.Text = "Upload All";
            this.menuUploadAll.Click += new System.EventHandler(this.menuUploadAll_Click);
            // 
            // menuMapSep
            // 
            this.menuMapSep.Text = "-";
            // 
            // menuMapType
            // 
            this.menuMapType.MenuItems.Add(this.menuNormal);
            this.menuMapType.MenuItems.Add(this.menuHybrid);
            this.menuMapType.MenuItems.Add(this.menuSatellite);
            this.menuMapType.MenuItems.Add(this.menuTerrain);
            this.menuMapType.Text = "Map Type";
            // 
            // menuNormal
            // 
            this.menuNormal.Text = "Normal";
            this.menuNormal.Click += new System.EventHandler(this.menuNormal_Click);
            // 
            // menuHybrid
            // 
            this.menuHybrid.Text = "Hybrid";
            this.menuHybrid.Click += new System.EventHandler(this.menuHybrid_Click);
            // 
            // menuSatellite
            // 
            this.menuSatellite.Text = "Satellite";
            this.menuSatellite.Click += new System.EventHandler(this.menuSatellite_Click);
            // 
            // menuTerrain
            // 
            this.menuTerrain.Text = "Terrain";
            this.menuTerrain.Click += new System.EventHandler(this.menuTerrain_Click);
            // 
            // listView
            // 
            this.listView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.ContextMenu = this.contextMenu1;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.OwnerDraw = true;
            this.listView.Size = new System.Drawing.Size(240, 268);
            this.listView.SmallImageList = this.imageListSmall;
            this.listView.TabIndex = 0;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DrawItem += new MidaDor.Controls.DrawListViewItemEventHandler(this.listView_DrawItem);
            this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.menuItem7);
            this.contextMenu1.MenuItems.Add(this.menuItem5);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "Delete";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "Cloud Upload";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // imageListSmall
            // 
            this.imageListSmall.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListSmall.Images.Clear();
            this.imageListSmall.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource"))));
            // 
            // imageListCloudSmall
            // 
            this.imageListCloudSmall.ImageSize = new System.Drawing.Size(20, 16);
            this.imageListCloudSmall.Images.Clear();
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            // 
            // imageListCloudLarge
            // 
            this.imageListCloudLarge.ImageSize = new System.Drawing.Size(40, 31);
            this.imageListCloudLarge.Images.Clear();
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            // 
            // pbMap
            // 
            this.pbMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbMap.Location = new System.Drawing.Point(0, 0);
            this.pbMap.Name = "pbMap";
            this.pbMap.Size = new System.Drawing.Size(240, 268);
            this.pbMap.Visible = false;
            this.pbMap.Paint += new System.Windows.Forms.PaintEventHandler(this.pbMap_Paint);
            // 
            // frmCameraRoll
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ContextMenu = this.contextMenu1;
            this.Controls.Add(this.pbMap);
            this.Controls.Add(this.listView);
            this.Menu = this.mainMenu1;
            this.Name = "frmCameraRoll";
            this.Text = "Camera Roll";
            this.Load += new System.EventHandler(this.frmCameraRoll_Load);
            this.Closed += new System.EventHandler(this.frmCameraRoll_Closed);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCameraRoll_Closing);
            this.ResumeLayout(false);

        }
        #endregion

        #region frmCameraRoll
        /// <summary>
        /// Forces a repaint, so that owner drawing picks up changed cloud states. As the camera
        /// roll's update handler, it must reach the UI thread through Invoke.
        /// </summary>
        void refreshItems(object sender, EventArgs args)
        {
            this.listView.Invalidate();
        }

        MainMenu mainMenu1;
        ListViewOwnerDrawn listView;
        System.Windows.Forms.ImageList imageListSmall;
        private System.Windows.Forms.MenuItem menuMapAttr;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuDeleteAll;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.ImageList imageListCloudSmall;
        private System.Windows.Forms.ImageList imageListCloudLarge;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuUploadAll;
        private System.Windows.Forms.PictureBox pbMap;
        private System.Windows.Forms.MenuItem menuMapType;
        private System.Windows.Forms.MenuItem menuNormal;
        private System.Windows.Forms.MenuItem menuHybrid;
        private System.Windows.Forms.MenuItem menuSatellite;
        private System.Windows.Forms.MenuItem menuTerrain;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuMapSep;

        /// <summary>
        /// Rebuilds every row from the shared photo list and recomputes bbox in the same pass. Each
        /// row keeps its PhotoInfo in Tag, which the draw handler reads.
        /// </summary>
        void PopulateList()
        {
            try
            {
                clearCameraRoll();
                // The bounds start inverted so the first valid photo replaces all four values. For
                // example, a single photo at 51.5, -0.1 gives min lat 51.5, max lat 51.5, min lon
                // -0.1 and max lon -0.1. If no photo qualifies, there is no box.
                double lat1 = 90;
                // Only photos with a real fix count toward the box: the point must exist, both
                // coordinates must be numbers, and Fix must be above zero.
                double lon1 = 180;
                double lat2 = -90;
                double lon2 = -180;

                // Newest first; a photo with no GPS point sorts last and shows "--" for its time.
                lock (Utility.cameraRoll.photoList)
                foreach (KeyValuePair<string, PhotoInfo> photoOp in Utility.cameraRoll.photoList.OrderByDescending(kp => kp.Value.gpsPoint == null ? DateTime.MinValue : kp.Value.gpsPoint.Time))
                {
                    ListViewItem listViewItem = new ListViewItem(photoOp.Key);
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem() { Text = photoOp.Value.gpsPoint == null ? "--" : photoOp.Value.gpsPoint.Time.ToLocalTime().ToShortDateString() + " " + photoOp.Value.gpsPoint.Time.ToLocalTime().ToLongTimeString() };
                    listViewItem.SubItems.Add(subItem);
                    listViewItem.Tag = photoOp.Value;
                    listView.Items.Add(listViewItem);
                    if (photoOp.Value.gpsPoint != null && !double.IsNaN(photoOp.Value.gpsPoint.Lat) && !double.IsNaN(photoOp.Value.gpsPoint.Lon) && photoOp.Value.gpsPoint.Fix > 0)
                    {
                        if (photoOp.Value.gpsPoint.Lat < lat1)
                            lat1 = photoOp.Value.gpsPoint.Lat;
                        if (photoOp.Value.gpsPoint.Lon < lon1)
                            lon1 = photoOp.Value.gpsPoint.Lon;
                        if (photoOp.Value.gpsPoint.Lat > lat2)
                            lat2 = photoOp.Value.gpsPoint.Lat;
                        if (photoOp.Value.gpsPoint.Lon > lon2)
                            lon2 = photoOp.Value.gpsPoint.Lon;
                    }
                }
                // The box is built with the maxima first and the minima second. This order must
                // match what GPSBoundingBox expects. Without one, loadMapThread requests no map.
                bbox = lat1 <= lat2 ? new GPSBoundingBox(lat2, lon2, lat1, lon1) : null;
            }
            catch (Exception)
            {
                // If any step fails, the list may be only partly filled and bbox keeps its
                // previous value.
                MessageBox.Show("Could not list all photos.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        private void listView_DrawItem(object sender, MidaDor.Controls.DrawListViewItemEventArgs e)
        {
            // Fallback icon width when there is no thumbnail: 28 pixels, or 56 on high-DPI
            // screens. A thumbnail replaces it with the thumbnail's own width.
            int width = Settings.highDPI ? 56 : 28;
            PhotoInfo photoInfo = e.Item.Tag as PhotoInfo;
            if (photoInfo == null)
            {
                Utility.DrawItem_CameraRoll(e, null, null, width, 0);
                return;
            }
            if (photoInfo.thumbNail != null)
            {
                MidaDor.Drawing.ImageInfo imageInfo;
                photoInfo.thumbNail.GetImageInfo(out imageInfo);
                width = (int)imageInfo.Width;
            }
            Image img = null;
            // The cloud icon is picked by the state's numeric value. Each image list holds five
            // images, so the value must lie between 0 and 4. A photo in state None gets no icon.
            if (photoInfo.cloudState != CloudStates.None)
                img = Settings.highDPI ? imageListCloudLarge.Images[(int)photoInfo.cloudState] : imageListCloudSmall.Images[(int)photoInfo.cloudState];

            // The last argument is the GPS fix value, and it is 0 when the photo has no GPS point.
            Utility.DrawItem_CameraRoll(e, photoInfo.thumbNail, img, width, photoInfo.gpsPoint != null ? photoInfo.gpsPoint.Fix : 0);
        }

        private void listView_ItemActivate(object sender, EventArgs e)
        {
            openPhotoDetail();
        }

        public frmCameraRoll()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// The handlers are created first, because switchMapAttr and the camera roll registration
        /// both depend on them. showMap starts out false, so switchMapAttr only sets up the menus
        /// here and no map is loaded before PopulateList builds bbox.
        /// </summary>
        private void frmCameraRoll_Load(object sender, EventArgs e)
        {
            this.updateCloudStatusHandler = new EventHandler(refreshItems);
            this.updateMapHandler = new EventHandler(updateMap);
            switchMapAttr();

            Utility.cameraRoll.updateDataHandler = this.updateCloudStatusHandler;
            Utility.cameraRoll.updateForm = this;
            imageListSmall.ImageSize = new Size(Settings.highDPI ? 64 : 32, Settings.highDPI ? 64 : 32);
            // The single column is slightly narrower than the list. For example, a 240-pixel list
            // gets a 225-pixel column, or 210 pixels on high-DPI screens.
            listView.Columns.Add(new ColumnHeader() { Text = "ColumnHeader", Width = listView.Width - (Settings.highDPI ? 30 : 15) });
            PopulateList();
        }

        private void menuDeleteAll_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Delete All photos?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                try
                {
                    // Only *.jpg files in the camera folder are deleted. If one deletion throws,
                    // the files after it are left in place.
                    string[] files = Directory.GetFiles(Settings.CameraFolder, "*.jpg");
                    foreach (string filename in files)
                    {
                        FileInfo file = new FileInfo(filename);
                        file.Delete();
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not delete all photos.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                // Reloading runs even after a failed delete, so the list always shows whatever is
                // actually left on disk.
                Utility.cameraRoll.reloadCameraRoll();
                Utility.cameraRoll.reloadAllThumbnails();
                PopulateList();
            }
        }

        /// <summary>
        /// Opens the detail dialog for the focused photo. Its position is passed 1-based, so the
        /// first row is shown as photo 1 of the total row count.
        /// </summary>
        private void openPhotoDetail()
        {
            if (listView.SelectedIndices == null || listView.SelectedIndices.Count == 0)
                return;
            frmPictureDetail frm = new frmPictureDetail();
            frm.PhotoFilename = listView.FocusedItem.Text;
            frm.photoNum = listView.SelectedIndices[0] + 1;
            frm.photoTotal = listView.Items.Count;

            DialogResult result = frm.ShowDialog();
            // Retry from the dialog removes only the list row. The shared photo list is not
            // changed here.
            if (result == DialogResult.Retry)
            {
                listView.Items.RemoveAt(listView.SelectedIndices[0]);
            }
            // Makes this form the target of camera roll updates again once the dialog has
            // returned.
            Utility.cameraRoll.updateDataHandler = this.updateCloudStatusHandler;
            Utility.cameraRoll.updateForm = this;
        }

        private void clearCameraRoll()
        {
            if (this.listView == null || this.listView.Items == null)
                return;
            this.listView.Items.Clear();
        }

        private void frmCameraRoll_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called on the UI thread through Invoke from loadMapThread, because pbMap may only be
        /// touched on that thread.
        /// </summary>
        private void updateMap(object o, EventArgs e)
        {
            // The map it replaces is disposed, so changing the map type does not pile up bitmaps.
            Image oldMap = pbMap.Image;
            pbMap.Image = mapImage;
            if (oldMap != null && oldMap != mapImage)
                oldMap.Dispose();
        }

        void loadMap()
        {
            if (Utility.cameraRoll.photoList.Count == 0)
                return;
            // The request is square and uses the larger side of the picture box, so the map covers
            // it in both directions. A 240x268 box gives a 268x268 map.
            mapSize = Math.Max(pbMap.Height, pbMap.Width);
            ThreadStart starter = new ThreadStart(loadMapThread);
            // Every call starts a new background thread. Threads started in quick succession all
            // write the same map fields, and the last one to finish decides what is shown.
            Thread thrd = new Thread(starter);
            thrd.IsBackground = true;
            thrd.Name = "loadMapThread";
            thrd.Priority = ThreadPriority.BelowNormal;
            thrd.Start();
        }

        void loadMapThread()
        {
            try
            {
                // bbox is set only by PopulateList. Before the list has loaded, or when no photo
                // has a fix, no map is requested.
                if (bbox == null)
                    return;

                // Roads and any unlisted map type both use the road provider.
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

                //create our map request
                mapRequest = new MapRequest(
                    bbox,
                    "AF");

                //set the zoom level/size
                mapRequest.ZoomLevel = 5;
                mapRequest.Height = mapSize;
                mapRequest.Width = mapSize;

                AsyncHttpWebMapRequester ahwm = new AsyncHttpWebMapRequester();
                mapImage = ahwm.RequestImage(
                    mapRequest,
                    mapProvider);

                // Alert the form that the data has been updated.
                if (!IsDisposed)
                    this.Invoke(updateMapHandler);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the controls to match showMap. pbMap was added to Controls before listView, so
        /// it sits in front of the list and covers it when visible. The map type menus work only in
        /// map mode, and each switch into map mode fetches a fresh map.
        /// </summary>
        void switchMapAttr()
        {
            pbMap.Visible = showMap;
            menuMapSep.Enabled = showMap;
            menuMapType.Enabled = showMap;
            if (showMap)
            {
                menuMapAttr.Text = "Form";
                loadMap();
            }
            else
            {
                menuMapAttr.Text = "Map";
            }
        }

        #endregion

        private void menuMapAttr_Click(object sender, EventArgs e)
        {
            showMap = !showMap;
            switchMapAttr();
        }

        /// <summary>
        /// Deletes the focused photo. The file goes first, then the photo list entry under the same
        /// lock PopulateList takes, then the row, and the camera roll is saved last. If the file
        /// delete throws, none of the later steps run.
        /// </summary>
        private void menuItem7_Click(object sender, EventArgs e)
        {
            if (listView.SelectedIndices == null || listView.SelectedIndices.Count == 0)
                return;
            DialogResult result = MessageBox.Show("Delete Photo?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                try
                {
                    File.Delete(Path.Combine(Settings.CameraFolder, listView.FocusedItem.Text));
                    lock (Utility.cameraRoll.photoList)
                        Utility.cameraRoll.photoList.Remove(listView.FocusedItem.Text);
                    listView.Items.RemoveAt(listView.SelectedIndices[0]);
                    Settings.SaveCameraRoll();
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not delete photo.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        private void menuItem5_Click(object sender, EventArgs e)
        {
            if (listView.SelectedIndices == null || listView.SelectedIndices.Count == 0)
                return;
            // The shared list is looked up by the focused row's file name, which is the key
            // PopulateList used for the row text.
            PhotoInfo photo = Utility.cameraRoll.photoList[listView.FocusedItem.Text];
            // Photos that are already queued or uploading are left alone, so the same photo is not
            // queued twice.
            if (photo == null || photo.cloudState == CloudStates.Queued || photo.cloudState == CloudStates.Uploading)
                return;
            photo.cloudState = CloudStates.Queued;
            // Notifies whichever form is registered, normally this one, so the new Queued icon is
            // drawn. Errors from Invoke are ignored, so the state change is still saved.
            if (Utility.cameraRoll.updateForm != null && !Utility.cameraRoll.updateForm.IsDisposed && Utility.cameraRoll.updateDataHandler != null)
            {
                try
                {
                    Utility.cameraRoll.updateForm.Invoke(Utility.cameraRoll.updateDataHandler);
                }
                catch
                { }
            }
            Settings.SaveCameraRoll();
        }

        private void menuUploadAll_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Upload All photos?", "Confirm Upload", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Yes)
            {
                try
                {
                    // Every photo not currently uploading is set to Queued, whatever its state was
                    // before.
                    foreach (KeyValuePair<string, PhotoInfo> photoOp in Utility.cameraRoll.photoList.Where(photo => photo.Value.cloudState != CloudStates.Uploading))
                        photoOp.Value.cloudState = CloudStates.Queued;

                    if (!Utility.cameraRoll.updateForm.IsDisposed && Utility.cameraRoll.updateForm != null && Utility.cameraRoll.updateDataHandler != null)
                    {
                        try
                        {
                            Utility.cameraRoll.updateForm.Invoke(Utility.cameraRoll.updateDataHandler);
                        }
                        catch
                        { }
                    }
                    Settings.SaveCameraRoll();
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not upload all photos.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Draws a dot for every photo that has numeric coordinates. Unlike the bounding box, this
        /// does not check Fix. Positions come from the center of the requested map, shifted by the
        /// provider's offset and by half the icon size. For example, width 268, xOffset 20 and a
        /// 16-pixel icon give 134 - 20 - 8 = 106.
        /// </summary>
        private void pbMap_Paint(object sender, PaintEventArgs e)
        {
            if (mapProvider == null || mapRequest == null || Utility.cameraRoll.photoList.Count == 0)
                return;
            foreach (KeyValuePair<string, PhotoInfo> photoOp in Utility.cameraRoll.photoList)
            {
                if (photoOp.Value != null && photoOp.Value.gpsPoint != null && !double.IsNaN(photoOp.Value.gpsPoint.Lat) && !double.IsNaN(photoOp.Value.gpsPoint.Lon))
                {
                    int xOffset;
                    int yOffset;
                    mapProvider.GetXYOffset(mapRequest, new GPSLocation("Photo", photoOp.Value.gpsPoint.Lat, photoOp.Value.gpsPoint.Lon, 0d, 0d), out xOffset, out yOffset);
                    int iconSize = Settings.highDPI ? 21 : 16;
                    int xLoc = mapRequest.Width / 2 - xOffset - iconSize / 2;
                    int yLoc = mapRequest.Height / 2 - yOffset - iconSize / 2;
                    Rectangle rectIcon = new Rectangle(xLoc, yLoc, iconSize, iconSize);
                    GraphicsExtension.DrawImageTransparent(e.Graphics, Properties.Resources.blue_dot, rectIcon);
                }
            }
        }

        /// <summary>
        /// These four handlers are reachable only while the map is shown. Each one saves the chosen
        /// map type and fetches the map again with it.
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

        private void menuHelp_Click(object sender, EventArgs e)
        {
            frmHelp frm = new frmHelp();
            frm.helpPage = "WM-HelpCameraRoll.html";
            frm.ShowDialog();
        }

        /// <summary>
        /// Removes the registration, so the camera roll no longer calls Invoke on this form after
        /// it closes. The upload handlers check for null before using it.
        /// </summary>
        private void frmCameraRoll_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Utility.cameraRoll.updateDataHandler = null;
            Utility.cameraRoll.updateForm = null;
        }

    }
}
