/*
 * Shows and edits the application's settings as a tree of pages, with one page per form, each
 * drawn as an owner-drawn list of rows. The constructor picks the page, then PopulateList adds
 * that page's rows and updateList fills each row's summary text and check or arrow icon from the
 * static Settings members. Activating a row runs openSubSetting, which does one of four things:
 * opens a nested frmSettings for a sub-page, prompts for text through frmTextEntry, toggles a
 * flag, or stores a chosen value. It then saves the settings and refreshes the rows. Each row's
 * identity and icon travel together in its Tag, as a SettingsItem shifted left by 8 plus a
 * SettingsIcons value.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Forms;
using System.ComponentModel;
using MidaDor.Drawing;

namespace MidaDor {
    [CLSCompliant(false)]
    public sealed class frmSettings : Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private MidaDor.Controls.ListViewOwnerDrawn listView;
        private System.Windows.Forms.ImageList imageListSmall;
        private System.Windows.Forms.ColumnHeader columnHeader;
        private System.Windows.Forms.ImageList imageListIcons;
        private System.Windows.Forms.MenuItem menuHelp;
        /// <summary>
        /// Page this form shows, set once in the constructor. PopulateList, updateList,
        /// openSubSetting and menuHelp_Click all switch on it, and PopulateList reads it during
        /// construction, so it must be assigned first.
        /// </summary>
        private readonly SettingsPages settingsPage;
        /// <summary>
        /// Cache for attribute names, built on the first call to getAttributeName with an attribute
        /// other than None. It is then reused for every later row on this form.
        /// </summary>
        AttributeList attrList;
        /// <summary>
        /// Values stored in the low byte of a row's Tag, used as indexes into imageListIcons, which
        /// holds exactly three images in this order.
        /// </summary>
        enum SettingsIcons {
            More = 0,
            Checked,
            Unchecked
        };
        /// <summary>
        /// Values stored in the Tag bits above the low byte. They double as indexes into
        /// imageListSmall, which holds 59 images, so values 0 to 58 have their own picture and
        /// larger values fall back in listView_DrawItem. Reordering members shifts both the picture
        /// mapping and any value compared by number.
        /// </summary>
        enum SettingsItem {
            Camera = 0,
            Units,
            GPS,
            Advanced,
            Coordinate,
            Altitude,
            Direction,
            CameraQuality,
            FilenamePrefix,
            FilenameAttribute,
            CameraFolder,
            RetainValues,
            GroupPhotos,
            LaserConnect,
            Feet,
            Meters,
            RequiredAccuracy,
            ClearLock,
            Port,
            Baud,
            DD,
            DM,
            DMS,
            Default,
            Low,
            Medium,
            High,
            RequiredAccuracy_None,
            RequiredAccuracy_Low,
            RequiredAccuracy_Medium,
            RequiredAccuracy_High,
            GPS_Port_None,
            GPS_Port_Internal,
            GPS_Port_Com0,
            GPS_Port_Com1,
            GPS_Port_Com2,
            GPS_Port_Com3,
            GPS_Port_Com4,
            GPS_Port_Com5,
            GPS_Port_Com6,
            GPS_Port_Com7,
            GPS_Port_Com8,
            GPS_Port_Com9,
            GPS_Baud_300,
            GPS_Baud_2400,
            GPS_Baud_4800,
            GPS_Baud_9600,
            GPS_Baud_19200,
            GPS_Baud_28800,
            GPS_Baud_33600,
            GPS_Baud_38400,
            GPS_Baud_57600,
            GPS_Baud_115200,
            Cloud,
            Cloud_Provider,
            Cloud_AutoSend,
            Cloud_WiFiOnly,
            Cloud_Path,
            Cloud_SubFolder,
            Cloud_Provider_Dropbox,
            Cloud_Provider_None,
            /// <summary>
            /// Attr_None through Attr_40 form one contiguous block of 45 values, and subtracting
            /// Attr_None gives the UniqueIdEnum number. For example, Attr_Comment minus Attr_None
            /// is 3, so that row stands for (UniqueIdEnum)3.
            /// </summary>
            Attr_None,
            Attr_Title,
            Attr_Subject,
            Attr_Comment,
            Attr_Description,
            Attr_1,
            Attr_2,
            Attr_3,
            Attr_4,
            Attr_5,
            Attr_6,
            Attr_7,
            Attr_8,
            Attr_9,
            Attr_10,
            Attr_11,
            Attr_12,
            Attr_13,
            Attr_14,
            Attr_15,
            Attr_16,
            Attr_17,
            Attr_18,
            Attr_19,
            Attr_20,
            Attr_21,
            Attr_22,
            Attr_23,
            Attr_24,
            Attr_25,
            Attr_26,
            Attr_27,
            Attr_28,
            Attr_29,
            Attr_30,
            Attr_31,
            Attr_32,
            Attr_33,
            Attr_34,
            Attr_35,
            Attr_36,
            Attr_37,
            Attr_38,
            Attr_39,
            Attr_40,
        }
        /// <summary>
        /// Pages a form can show. Each value is handled by SettingsPagesText for the title,
        /// PopulateList for the rows and updateList for the summaries.
        /// </summary>
        public enum SettingsPages {
            Main = 0,
            Camera,
            Units,
            GPS,
            Advanced,
            Cloud,
            Cloud_Provider,
            CoordinateUnits,
            AltitudeFormats,
            FilenameAttributes,
            CameraQuality,
            RequiredAccuracy,
            GPS_Port,
            GPS_Baud,
            Cloud_SubFolder
        }; 
        /// <summary>
        /// Disposes the component container only when called from Dispose and when the container
        /// exists, then lets the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (null != components)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Loads 59 row pictures into imageListSmall, in SettingsItem order, and 3 state icons into
        /// imageListIcons, in SettingsIcons order, all from the form's resources. It then sets the
        /// list to one-click activation with owner drawing and wires the draw, activate, load,
        /// paint and help handlers. Both image lists start at 32 by 32 here and are resized in
        /// frmSettings_Load.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmSettings));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.imageListSmall = new System.Windows.Forms.ImageList();
            this.columnHeader = new System.Windows.Forms.ColumnHeader();
            this.imageListIcons = new System.Windows.Forms.ImageList();
            this.listView = new MidaDor.Controls.ListViewOwnerDrawn();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuHelp);
            // 
            // menuHelp
            // 
            this.menuHelp.Text = "Help";
            this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
            // 
            // imageListSmall
            // 
            this.imageListSmall.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListSmall.Images.Clear();
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource22"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource23"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource24"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource25"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource26"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource27"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource28"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource29"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource30"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource31"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource32"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource33"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource34"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource35"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource36"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource37"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource38"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource39"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource40"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource41"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource42"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource43"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource44"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource45"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource46"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource47"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource48"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource49"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource50"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource51"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource52"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource53"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource54"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource55"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource56"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource57"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource58"))));
            // 
            // columnHeader
            // 
            this.columnHeader.Text = "ColumnHeader";
            this.columnHeader.Width = 60;
            // 
            // imageListIcons
            // 
            this.imageListIcons.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListIcons.Images.Clear();
            this.imageListIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource59"))));
            this.imageListIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource60"))));
            this.imageListIcons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource61"))));
            // 
            // listView
            // 
            this.listView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.OwnerDraw = true;
            this.listView.Size = new System.Drawing.Size(240, 268);
            this.listView.SmallImageList = this.imageListSmall;
            this.listView.TabIndex = 0;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DrawItem += new MidaDor.Controls.DrawListViewItemEventHandler(listView_DrawItem);
            this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.listView);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "frmSettings";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmSettings_Paint);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Builds the form for one page in a fixed order. The page must be stored before
        /// PopulateList reads it, InitializeComponent must create listView before rows are added,
        /// and the title comes from SettingsPagesText, which throws for a value outside
        /// SettingsPages.
        /// </summary>
        public frmSettings(SettingsPages settingsPageIn) {
            this.settingsPage = settingsPageIn;
            InitializeComponent();
            this.PopulateList();
            this.Text = SettingsPagesText(settingsPageIn);
            // Adds the single visible column, narrower than the list by 15 pixels, or by 30 on
            // high-DPI screens. For a 240-pixel list that gives 225, or 210.
            this.listView.Columns.Add(new ColumnHeader() { Text = "ColumnHeader", Width = listView.Width - (Settings.highDPI ? 30 : 15) });
            {
                // Wraps listView in a rounded white border with 8 by 8 corners. The border object
                // is only held by this local block.
                CustomBorderDemo.CustomBorder top = new CustomBorderDemo.CustomBorder(listView);
                top.RoundSize = new Size(8, 8);
                top.BorderColor = Color.White;
            }
        }
        /// <summary>
        /// Maps each page to its window title. Every SettingsPages member has a case, so the throw
        /// is reached only by a cast number outside the enum.
        /// </summary>
        private static string SettingsPagesText(SettingsPages settingsPageIn) {
            switch (settingsPageIn) {
                case SettingsPages.Main:
                    return "Settings";
                case SettingsPages.Camera:
                    return "Camera";
                case SettingsPages.Units:
                    return "Units";
                case SettingsPages.Advanced:
                    return "Advanced";
                case SettingsPages.Cloud:
                    return "Cloud";
                case SettingsPages.Cloud_Provider:
                    return "Provider";
                case SettingsPages.GPS:
                    return "GPS";
                case SettingsPages.CameraQuality:
                    return "Photo Quality";
                case SettingsPages.CoordinateUnits:
                    return "Coordinate";
                case SettingsPages.FilenameAttributes:
                    return "Filename Field";
                case SettingsPages.Cloud_SubFolder:
                    return "Cloud Subfolder";
                case SettingsPages.AltitudeFormats:
                    return "Altitude";
                case SettingsPages.RequiredAccuracy:
                    return "Required Accuracy";
                case SettingsPages.GPS_Port:
                    return "GPS Port";
                case SettingsPages.GPS_Baud:
                    return "GPS Baud Rate";
                default:
                    throw new ArgumentOutOfRangeException("settingsPageIn");
            }
        }
        /// <summary>
        /// Row height in pixels, 33 normally and 66 on high-DPI screens. PopulateList multiplies it
        /// by a row count to size the list; for example, four rows give 132, or 264 on high DPI.
        /// </summary>
        private static int itemHeight() {
            return (Settings.highDPI ? 66 : 33);
        }
        /// <summary>
        /// Rewrites an existing row's summary and Tag. The row must already have a second subitem,
        /// which addItem provides. The Tag is rebuilt from scratch, so the setting passed in must
        /// be the row's own or the row changes identity.
        /// </summary>
        private static void modifyItem(ListViewItem item, string sub, SettingsItem setting, SettingsIcons icon) {
            item.SubItems[1].Text = sub + "                                                            .";
            // Packs the setting above the low byte and the icon into it. For example, Units (1)
            // with Checked (1) gives 256 + 1 = 257, which decodes as 257 >> 8 = 1 and 257 % 256 =
            // 1.
            item.Tag = ((int)setting << 8) + (int)icon;
        }
        /// <summary>
        /// Appends one row with the given label and an empty second subitem. The Tag carries the
        /// setting with icon value 0, which is More, until updateList sets the real icon.
        /// </summary>
        private void addItem(string name, SettingsItem setting) {
            ListViewItem item = new ListViewItem(name + "                                                            .");
            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem() {
                Text = ""
            };
            item.SubItems.Add(subItem + "                                                                .");
            item.Tag = ((int)setting << 8);
            this.listView.Items.Add(item);
        }
        /// <summary>
        /// Refreshes every row on the current page from the static Settings members, choosing the
        /// summary and icon from the page and the row's setting. A row whose setting has no case on
        /// its page keeps its current text and Tag. The method runs after populating and after
        /// every activation, so summaries also pick up changes made in nested pages.
        /// </summary>
        private void updateList() {
            int setting;
            foreach (ListViewItem listViewItem in this.listView.Items) {
                // Decodes the setting from the Tag. Only the FilenameAttributes and
                // Cloud_SubFolder pages use this variable directly; the other pages decode the Tag
                // again inside their own switch.
                setting = (int)listViewItem.Tag >> 8;
                switch (this.settingsPage) {
                    case SettingsPages.Main:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.Camera:
                                modifyItem(listViewItem, "", SettingsItem.Camera, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Cloud:
                                // The Cloud summary shows the provider name and appends a log-in
                                // notice while the Dropbox client reports it is not logged in.
                                modifyItem(listViewItem, Settings.Cloud_Provider + (!Utility.dropBox.LoggedIn ? " (Log in required)" : ""), SettingsItem.Cloud, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Units:
                                // Summary combines the coordinate and altitude labels, each looked
                                // up by using the current setting as an array index into its label
                                // table.
                                modifyItem(listViewItem, Settings.CoordinateUnitsStr[Settings.CoordinateUnits] + ", " + Settings.AltitudeFormatsStr[(int)Settings.AltitudeFormat], SettingsItem.Units, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.GPS:
                                modifyItem(listViewItem, Settings.gps_port, SettingsItem.GPS, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Advanced:
                                modifyItem(listViewItem, "", SettingsItem.Advanced, SettingsIcons.More);
                                break;
                        }
                        break;
                    case SettingsPages.Camera:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.CameraQuality:
                                modifyItem(listViewItem, Settings.CameraQualitySubStr[(int)Settings.CameraQuality], SettingsItem.CameraQuality, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.CameraFolder:
                                modifyItem(listViewItem, Settings.CameraFolder, SettingsItem.CameraFolder, SettingsIcons.More);
                                break;
                        }
                        break;
                    case SettingsPages.Units:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.Coordinate:
                                modifyItem(listViewItem, Settings.CoordinateUnitsStr[Settings.CoordinateUnits], SettingsItem.Coordinate, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Altitude:
                                modifyItem(listViewItem, Settings.AltitudeFormatsStr[(int)Settings.AltitudeFormat], SettingsItem.Altitude, SettingsIcons.More);
                                break;
                        }
                        break;
                    case SettingsPages.Cloud:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.Cloud_AutoSend:
                                // Toggle rows show Checked or Unchecked from the flag and no
                                // summary text. openSubSetting flips the same flag, so the icon
                                // tracks it after each refresh.
                                modifyItem(listViewItem, "", SettingsItem.Cloud_AutoSend, Settings.Cloud_AutoSend ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.Cloud_WiFiOnly:
                                modifyItem(listViewItem, "", SettingsItem.Cloud_WiFiOnly, Settings.Cloud_WiFiOnly ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.FilenamePrefix:
                                modifyItem(listViewItem, Settings.FilenamePrefix, SettingsItem.FilenamePrefix, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.FilenameAttribute: {
                                    modifyItem(listViewItem, getAttributeName(Settings.FilenameAttribute), SettingsItem.FilenameAttribute, SettingsIcons.More);
                                    break;
                                }
                            case (int)SettingsItem.Cloud_Path:
                                modifyItem(listViewItem, Settings.Cloud_Path, SettingsItem.Cloud_Path, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Cloud_Provider:
                                modifyItem(listViewItem, Settings.Cloud_Provider + (!Utility.dropBox.LoggedIn ? " (Log in required)" : ""), SettingsItem.Cloud_Provider, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Cloud_SubFolder: {
                                    modifyItem(listViewItem, getAttributeName(Settings.Cloud_SubFolder), SettingsItem.Cloud_SubFolder, SettingsIcons.More);
                                    break;
                                }
                        }
                        break;
                    case SettingsPages.Cloud_Provider:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.Cloud_Provider_None:
                                // The provider is matched by exact string, so "None" and "DropBox"
                                // here must stay identical to the strings openSubSetting stores.
                                modifyItem(listViewItem, "", SettingsItem.Cloud_Provider_None, Settings.Cloud_Provider == "None" ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.Cloud_Provider_Dropbox:
                                // Dropbox shows a log-in notice as its summary whenever the client
                                // is not logged in, whether or not it is the selected provider.
                                modifyItem(listViewItem, Utility.dropBox.LoggedIn ? "" : "Log in required", SettingsItem.Cloud_Provider_Dropbox, Settings.Cloud_Provider == "DropBox" ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                    case SettingsPages.Advanced:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.RetainValues:
                                modifyItem(listViewItem, "The last values will be retained", SettingsItem.RetainValues, Settings.RetainValues ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GroupPhotos:
                                modifyItem(listViewItem, "Multiple photos at a time", SettingsItem.GroupPhotos, Settings.GroupPhotos ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.LaserConnect:
                                modifyItem(listViewItem, "Connect to Laser Rangefinder", SettingsItem.LaserConnect, SettingsIcons.More);
                                break;
                        }
                        break;
                    case SettingsPages.GPS:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.RequiredAccuracy:
                                // The accuracy label is looked up by casting the current
                                // RequiredAccuracy to an int and using it as an array index.
                                modifyItem(listViewItem, Settings.RequiredAccuracyStr[(int)Settings.RequiredAccuracy], SettingsItem.RequiredAccuracy, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.ClearLock:
                                modifyItem(listViewItem, "Clear lock after photo", SettingsItem.ClearLock, Settings.ClearLock ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.Port:
                                modifyItem(listViewItem, Settings.gps_port, SettingsItem.Port, SettingsIcons.More);
                                break;
                            case (int)SettingsItem.Baud:
                                // The baud rate is formatted with the invariant culture so the
                                // digits carry no culture-specific grouping and can be compared
                                // with the baud label strings.
                                modifyItem(listViewItem, Settings.gps_baud.ToString(CultureInfo.InvariantCulture), SettingsItem.Baud, SettingsIcons.More);
                                break;
                        }
                        break;
                    case SettingsPages.CameraQuality:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.Default:
                                // Each quality row takes its summary from CameraQualitySubStr at a
                                // fixed index and is checked only when the stored quality equals
                                // that row's level. Index 0 is Default, then Low, Medium and High.
                                modifyItem(listViewItem, Settings.CameraQualitySubStr[0], SettingsItem.Default, Settings.CameraQuality == CameraCaptureStillQuality.Default ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.Low:
                                modifyItem(listViewItem, Settings.CameraQualitySubStr[1], SettingsItem.Low, Settings.CameraQuality == CameraCaptureStillQuality.Low ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.Medium:
                                modifyItem(listViewItem, Settings.CameraQualitySubStr[2], SettingsItem.Medium, Settings.CameraQuality == CameraCaptureStillQuality.Medium ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.High:
                                modifyItem(listViewItem, Settings.CameraQualitySubStr[3], SettingsItem.High, Settings.CameraQuality == CameraCaptureStillQuality.High ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                    case SettingsPages.RequiredAccuracy:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.RequiredAccuracy_None:
                                // Indexes 0 to 3 of the accuracy tables pair with None, High,
                                // Medium and Low in that order. PopulateList uses the same order,
                                // so High sits at index 1, not 3.
                                modifyItem(listViewItem, Settings.RequiredAccuracySubStr[0], SettingsItem.RequiredAccuracy_None, Settings.RequiredAccuracy == Settings.RequiredAccuracyValues.None ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.RequiredAccuracy_High:
                                modifyItem(listViewItem, Settings.RequiredAccuracySubStr[1], SettingsItem.RequiredAccuracy_High, Settings.RequiredAccuracy == Settings.RequiredAccuracyValues.High ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.RequiredAccuracy_Medium:
                                modifyItem(listViewItem, Settings.RequiredAccuracySubStr[2], SettingsItem.RequiredAccuracy_Medium, Settings.RequiredAccuracy == Settings.RequiredAccuracyValues.Medium ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.RequiredAccuracy_Low:
                                modifyItem(listViewItem, Settings.RequiredAccuracySubStr[3], SettingsItem.RequiredAccuracy_Low, Settings.RequiredAccuracy == Settings.RequiredAccuracyValues.Low ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                    case SettingsPages.CoordinateUnits:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.DD:
                                // Coordinate units are kept as a plain number: 0 checks DD, 1
                                // checks DM and 2 checks DMS. openSubSetting writes the same
                                // numbers.
                                modifyItem(listViewItem, Settings.CoordinateUnitsSubStr[0], SettingsItem.DD, Settings.CoordinateUnits == 0 ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.DM:
                                modifyItem(listViewItem, Settings.CoordinateUnitsSubStr[1], SettingsItem.DM, Settings.CoordinateUnits == 1 ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.DMS:
                                modifyItem(listViewItem, Settings.CoordinateUnitsSubStr[2], SettingsItem.DMS, Settings.CoordinateUnits == 2 ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                    case SettingsPages.AltitudeFormats:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.Feet:
                                modifyItem(listViewItem, Settings.AltitudeFormatsSubStr[0], SettingsItem.Feet, Settings.AltitudeFormat == Settings.AltitudeFormats.Feet ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.Meters:
                                modifyItem(listViewItem, Settings.AltitudeFormatsSubStr[1], SettingsItem.Meters, Settings.AltitudeFormat == Settings.AltitudeFormats.Meters ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                    case SettingsPages.FilenameAttributes:
                        // Every row on this page is an attribute row, so there is no inner switch.
                        // A row is checked when its offset from Attr_None equals the stored
                        // attribute number; for example, the Attr_Title row (offset 1) is checked
                        // when FilenameAttribute is (UniqueIdEnum)1.
                        modifyItem(listViewItem, "", (SettingsItem)setting, (int)Settings.FilenameAttribute == setting - (int)SettingsItem.Attr_None ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                        break;
                    case SettingsPages.Cloud_SubFolder:
                        modifyItem(listViewItem, "", (SettingsItem)setting, (int)Settings.Cloud_SubFolder == setting - (int)SettingsItem.Attr_None ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                        break;
                    case SettingsPages.GPS_Port:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.GPS_Port_None:
                                // A port row is checked when the stored port string equals that
                                // row's entry in gps_portStr. openSubSetting stores literal names,
                                // so those literals and the table entries have to agree for a
                                // check to appear.
                                modifyItem(listViewItem, Settings.gps_portSubStr[0], SettingsItem.GPS_Port_None, Settings.gps_port == Settings.gps_portStr[0] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Internal:
                                modifyItem(listViewItem, Settings.gps_portSubStr[1], SettingsItem.GPS_Port_Internal, Settings.gps_port == Settings.gps_portStr[1] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com0:
                                modifyItem(listViewItem, Settings.gps_portSubStr[2], SettingsItem.GPS_Port_Com0, Settings.gps_port == Settings.gps_portStr[2] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com1:
                                modifyItem(listViewItem, Settings.gps_portSubStr[3], SettingsItem.GPS_Port_Com1, Settings.gps_port == Settings.gps_portStr[3] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com2:
                                modifyItem(listViewItem, Settings.gps_portSubStr[4], SettingsItem.GPS_Port_Com2, Settings.gps_port == Settings.gps_portStr[4] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com3:
                                modifyItem(listViewItem, Settings.gps_portSubStr[5], SettingsItem.GPS_Port_Com3, Settings.gps_port == Settings.gps_portStr[5] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com4:
                                modifyItem(listViewItem, Settings.gps_portSubStr[6], SettingsItem.GPS_Port_Com4, Settings.gps_port == Settings.gps_portStr[6] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com5:
                                modifyItem(listViewItem, Settings.gps_portSubStr[7], SettingsItem.GPS_Port_Com5, Settings.gps_port == Settings.gps_portStr[7] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com6:
                                modifyItem(listViewItem, Settings.gps_portSubStr[8], SettingsItem.GPS_Port_Com6, Settings.gps_port == Settings.gps_portStr[8] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com7:
                                modifyItem(listViewItem, Settings.gps_portSubStr[9], SettingsItem.GPS_Port_Com7, Settings.gps_port == Settings.gps_portStr[9] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com8:
                                modifyItem(listViewItem, Settings.gps_portSubStr[10], SettingsItem.GPS_Port_Com8, Settings.gps_port == Settings.gps_portStr[10] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Port_Com9:
                                modifyItem(listViewItem, Settings.gps_portSubStr[11], SettingsItem.GPS_Port_Com9, Settings.gps_port == Settings.gps_portStr[11] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                    case SettingsPages.GPS_Baud:
                        switch ((int)listViewItem.Tag >> 8) {
                            case (int)SettingsItem.GPS_Baud_300:
                                // The stored baud is formatted as invariant text and compared with
                                // the label at the matching index. For example, 9600 becomes
                                // "9600" and is checked on the row for index 3 if gps_baudStr[3]
                                // holds that text.
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_300, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[0] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_2400:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_2400, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[1] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_4800:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_4800, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[2] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_9600:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_9600, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[3] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_19200:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_19200, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[4] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_28800:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_28800, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[5] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_33600:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_33600, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[6] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_38400:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_38400, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[7] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_57600:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_57600, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[8] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                            case (int)SettingsItem.GPS_Baud_115200:
                                modifyItem(listViewItem, "", SettingsItem.GPS_Baud_115200, Settings.gps_baud.ToString(CultureInfo.InvariantCulture) == Settings.gps_baudStr[9] ? SettingsIcons.Checked : SettingsIcons.Unchecked);
                                break;
                        }
                        break;
                }
            }
            // Forces a redraw, because the icon lives only in the Tag and is drawn by
            // listView_DrawItem. Changing the Tag alone does not repaint the row.
            this.listView.Invalidate();
        }
        /// <summary>
        /// Returns the attribute's report name. For any attribute other than None, the name from
        /// the attribute list is added in brackets when it is non-empty and differs from the report
        /// name; for example, report name "A" with list name "B" gives "A (B)".
        /// </summary>
        private string getAttributeName(UniqueIdEnum attr) {
            string attrReport = AttributeList.UniqueIDtoName(attr);
            if (attr != UniqueIdEnum.None) {
                // Building the list once and reusing it spares every later row in a 45-row
                // attribute page from loading it again.
                if (attrList == null) {
                    attrList = new AttributeList(Settings.DefaultList);
                }
                // When the list holds no attributes, the plain report name is returned unchanged.
                if (attrList.AttrList != null) {
                    string attrHost = attrList.AttributeName(attr);
                    if (attrHost != "" && attrHost != attrReport) {
                        attrReport = attrReport + " (" + attrHost + ")";
                    }
                }
            }
            return attrReport;
        }
        /// <summary>
        /// Clears the list and adds the rows for the current page. Each case sets the list height
        /// to its row count times itemHeight. The method ends with updateList, so a freshly built
        /// page shows current values immediately.
        /// </summary>
        private void PopulateList() {
            this.listView.Items.Clear();
            // Sizes the designer column to the list width minus 3. The constructor adds the
            // visible column after this call.
            this.columnHeader.Width = this.listView.Width - 3;
            switch (settingsPage) {
                case SettingsPages.Main:
                    addItem("Camera", SettingsItem.Camera);
                    addItem("Cloud", SettingsItem.Cloud);
                    addItem("Units", SettingsItem.Units);
                    addItem("GPS", SettingsItem.GPS);
                    addItem("Advanced", SettingsItem.Advanced);
                    // The list height is derived from the row count; for example, 4 rows give 4 ×
                    // 33 = 132 pixels, or 264 on high DPI.
                    this.listView.Height = (4 * itemHeight());
                    break;
                case SettingsPages.Camera:
                    addItem("Camera Folder", SettingsItem.CameraFolder);
                    this.listView.Height = itemHeight();
                    break;
                case SettingsPages.Units:
                    addItem("Coordinate", SettingsItem.Coordinate);
                    addItem("Altitude", SettingsItem.Altitude);
                    this.listView.Height = (2 * itemHeight());
                    break;
                case SettingsPages.Cloud_Provider:
                    addItem("None", SettingsItem.Cloud_Provider_None);
                    addItem("DropBox", SettingsItem.Cloud_Provider_Dropbox);
                    this.listView.Height = (2 * itemHeight());
                    break;
                case SettingsPages.Cloud:
                    addItem("Provider", SettingsItem.Cloud_Provider);
                    addItem("Auto Send", SettingsItem.Cloud_AutoSend);
                    addItem("Filename Prefix", SettingsItem.FilenamePrefix);
                    addItem("Filename Field", SettingsItem.FilenameAttribute);
                    addItem("Cloud Path", SettingsItem.Cloud_Path);
                    addItem("Cloud Subfolder", SettingsItem.Cloud_SubFolder);
                    this.listView.Height = (6 * itemHeight());
                    break;
                case SettingsPages.Advanced:
                    addItem("Retain Values", SettingsItem.RetainValues);
                    addItem("Group Photos", SettingsItem.GroupPhotos);
                    addItem("Laser Connect", SettingsItem.LaserConnect);
                    this.listView.Height = (3 * itemHeight());
                    break;
                case SettingsPages.GPS:
                    addItem("Required Accuracy", SettingsItem.RequiredAccuracy);
                    addItem("Clear Lock", SettingsItem.ClearLock);
                    addItem("GPS Port", SettingsItem.Port);
                    addItem("Baud Rate", SettingsItem.Baud);
                    this.listView.Height = (4 * itemHeight());
                    break;
                case SettingsPages.CameraQuality:
                    addItem(Settings.CameraQualityStr[0], SettingsItem.Default);
                    addItem(Settings.CameraQualityStr[1], SettingsItem.Low);
                    addItem(Settings.CameraQualityStr[2], SettingsItem.Medium);
                    addItem(Settings.CameraQualityStr[3], SettingsItem.High);
                    this.listView.Height = (4 * itemHeight());
                    break;
                case SettingsPages.RequiredAccuracy:
                    addItem(Settings.RequiredAccuracyStr[0], SettingsItem.RequiredAccuracy_None);
                    addItem(Settings.RequiredAccuracyStr[1], SettingsItem.RequiredAccuracy_High);
                    addItem(Settings.RequiredAccuracyStr[2], SettingsItem.RequiredAccuracy_Medium);
                    addItem(Settings.RequiredAccuracyStr[3], SettingsItem.RequiredAccuracy_Low);
                    this.listView.Height = (4 * itemHeight());
                    break;
                case SettingsPages.CoordinateUnits:
                    addItem(Settings.CoordinateUnitsStr[0], SettingsItem.DD);
                    addItem(Settings.CoordinateUnitsStr[1], SettingsItem.DM);
                    addItem(Settings.CoordinateUnitsStr[2], SettingsItem.DMS);
                    this.listView.Height = (3 * itemHeight());
                    break;
                case SettingsPages.AltitudeFormats:
                    addItem(Settings.AltitudeFormatsStr[0], SettingsItem.Feet);
                    addItem(Settings.AltitudeFormatsStr[1], SettingsItem.Meters);
                    this.listView.Height = (2 * itemHeight());
                    break;
                case SettingsPages.FilenameAttributes:
                    // Loops i from 0 to Attr_40 − Attr_None = 44, adding 45 rows. Each is labelled
                    // with the name of (UniqueIdEnum)i and tagged Attr_None + i, which relies on
                    // the two enums counting in step.
                    for (int i = 0; i <= (int)SettingsItem.Attr_40 - (int)SettingsItem.Attr_None; i++ ) {
                        addItem(getAttributeName((UniqueIdEnum)i),(SettingsItem)(i + (int)SettingsItem.Attr_None));
                    }
                    // Height is set to 44 row heights, giving 1452 pixels, or 2904 on high DPI,
                    // for this long attribute list.
                    this.listView.Height = (44 * itemHeight());
                    break;
                case SettingsPages.Cloud_SubFolder:
                    for (int i = 0; i <= (int)SettingsItem.Attr_40 - (int)SettingsItem.Attr_None; i++) {
                        // Same 45-row attribute list as the filename page; the pages differ only
                        // in which setting updateList checks and openSubSetting writes.
                        addItem(getAttributeName((UniqueIdEnum)i), (SettingsItem)(i + (int)SettingsItem.Attr_None));
                    }
                    this.listView.Height = (44 * itemHeight());
                    break;
                case SettingsPages.GPS_Port:
                    // Rows are labelled from gps_portStr in index order, and updateList compares
                    // with the same indexes. The enum order from GPS_Port_None to GPS_Port_Com9
                    // has to match the table order.
                    addItem(Settings.gps_portStr[0], SettingsItem.GPS_Port_None);
                    addItem(Settings.gps_portStr[1], SettingsItem.GPS_Port_Internal);
                    addItem(Settings.gps_portStr[2], SettingsItem.GPS_Port_Com0);
                    addItem(Settings.gps_portStr[3], SettingsItem.GPS_Port_Com1);
                    addItem(Settings.gps_portStr[4], SettingsItem.GPS_Port_Com2);
                    addItem(Settings.gps_portStr[5], SettingsItem.GPS_Port_Com3);
                    addItem(Settings.gps_portStr[6], SettingsItem.GPS_Port_Com4);
                    addItem(Settings.gps_portStr[7], SettingsItem.GPS_Port_Com5);
                    addItem(Settings.gps_portStr[8], SettingsItem.GPS_Port_Com6);
                    addItem(Settings.gps_portStr[9], SettingsItem.GPS_Port_Com7);
                    addItem(Settings.gps_portStr[10], SettingsItem.GPS_Port_Com8);
                    addItem(Settings.gps_portStr[11], SettingsItem.GPS_Port_Com9);
                    this.listView.Height = (12 * itemHeight());
                    break;
                case SettingsPages.GPS_Baud:
                    // The baud table is read at indexes 0 to 9 in ascending rate order, matching
                    // the enum order from 300 to 115200.
                    addItem(Settings.gps_baudStr[0], SettingsItem.GPS_Baud_300);
                    addItem(Settings.gps_baudStr[1], SettingsItem.GPS_Baud_2400);
                    addItem(Settings.gps_baudStr[2], SettingsItem.GPS_Baud_4800);
                    addItem(Settings.gps_baudStr[3], SettingsItem.GPS_Baud_9600);
                    addItem(Settings.gps_baudStr[4], SettingsItem.GPS_Baud_19200);
                    addItem(Settings.gps_baudStr[5], SettingsItem.GPS_Baud_28800);
                    addItem(Settings.gps_baudStr[6], SettingsItem.GPS_Baud_33600);
                    addItem(Settings.gps_baudStr[7], SettingsItem.GPS_Baud_38400);
                    addItem(Settings.gps_baudStr[8], SettingsItem.GPS_Baud_57600);
                    addItem(Settings.gps_baudStr[9], SettingsItem.GPS_Baud_115200);
                    this.listView.Height = (10 * itemHeight());
                    break;
            }
            updateList();
        }
        /// <summary>
        /// Draws one row with a picture chosen by the row's setting and a state icon chosen by the
        /// low byte of its Tag.
        /// </summary>
        void listView_DrawItem(object sender,MidaDor.Controls.DrawListViewItemEventArgs e) {
            // picture holds the SettingsItem from the high bits and picks the row's picture, and
            // icon holds the low byte, a SettingsIcons value that picks from imageListIcons.
            int picture = (int)e.Item.Tag >> 8;
            int icon = (int)e.Item.Tag % 256;
            // Settings numbered past the 59 loaded pictures reuse the Default picture. For
            // example, Cloud_Provider_Dropbox is 59, which equals the image count, so it is drawn
            // with picture 23.
            if (picture >= imageListSmall.Images.Count) {
                picture = (int)SettingsItem.Default;
            }
            Utility.DrawSettingsItem(e, imageListSmall.Images[picture], imageListIcons.Images[icon]);
        }
        /// <summary>
        /// Paints a silver-to-dark-gray vertical gradient over the whole client area behind the
        /// list.
        /// </summary>
        private void frmSettings_Paint(object sender, PaintEventArgs e) {
            e.Graphics.FillGradientRectangle(this.ClientRectangle, Color.Silver, Color.DarkGray, FillDirection.TopToBottom);
        }
#pragma warning disable 169
        /// <summary>
        /// Acts on the first selected row and then always saves and refreshes, unless an unknown
        /// setting throws first. Rows that lead to sub-pages open a new modal frmSettings, wait for
        /// it to close and dispose it. The refresh that follows makes the parent's summaries show
        /// changes made there.
        /// </summary>
        private void openSubSetting() {
            // Activation with nothing selected does nothing, and no save happens.
            if (this.listView.SelectedIndices == null || this.listView.SelectedIndices.Count == 0) {
                return;
            }
            int index = this.listView.SelectedIndices[0];
            // Decodes the row's setting from the Tag bits above the icon byte, the same packing
            // modifyItem writes.
            SettingsItem setting = (SettingsItem)((int)this.listView.Items[index].Tag >> 8);
            switch (setting) {
                case SettingsItem.Camera:
                    {
                        // A nested form is shown modally, so this form's code continues only after
                        // the sub-page closes. Disposing it right away frees its image lists and
                        // controls.
                        frmSettings frmSettings = new frmSettings(SettingsPages.Camera);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Units:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.Units);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.GPS:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.GPS);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Advanced:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.Advanced);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Cloud:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.Cloud);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Coordinate:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.CoordinateUnits);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Altitude:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.AltitudeFormats);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.CameraQuality:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.CameraQuality);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.RequiredAccuracy:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.RequiredAccuracy);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.FilenameAttribute:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.FilenameAttributes);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.LaserConnect:
                    {
                        frmLaserConnect frmLaserConnect = new frmLaserConnect();
                        frmLaserConnect.ShowDialog();
                        frmLaserConnect.Dispose();
                    }
                    break;
                case SettingsItem.FilenamePrefix:
                    // Passes the static field by reference, so the entered text lands directly in
                    // Settings and is saved only when the dialog returns OK.
                    GetValue("Filename Prefix", "Enter prefix for photo filename", ref Settings.FilenamePrefix);
                    break;
                case SettingsItem.CameraFolder:
                    GetValue("Camera Folder", "Enter the camera folder", ref Settings.CameraFolder);
                    break;
                case SettingsItem.Port:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.GPS_Port);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Baud:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.GPS_Baud);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.ClearLock:
                    // A toggle flips the stored flag. The Settings.SaveSettings and updateList
                    // calls after the switch then persist it and swap the row's icon.
                    Settings.ClearLock = !Settings.ClearLock;
                    break;
                case SettingsItem.GroupPhotos:
                    Settings.GroupPhotos = !Settings.GroupPhotos;
                    break;
                case SettingsItem.RetainValues:
                    Settings.RetainValues = !Settings.RetainValues;
                    break;
                case SettingsItem.Feet:
                    // Choice rows store the value and do not close the page. The refresh then
                    // moves the check mark to the chosen row.
                    Settings.AltitudeFormat = Settings.AltitudeFormats.Feet;
                    break;
                case SettingsItem.Meters:
                    Settings.AltitudeFormat = Settings.AltitudeFormats.Meters;
                    break;
                case SettingsItem.DD:
                    Settings.CoordinateUnits = 0;
                    break;
                case SettingsItem.DM:
                    Settings.CoordinateUnits = 1;
                    break;
                case SettingsItem.DMS:
                    Settings.CoordinateUnits = 2;
                    break;
                case SettingsItem.Default:
                    Settings.CameraQuality = CameraCaptureStillQuality.Default;
                    break;
                case SettingsItem.Low:
                    Settings.CameraQuality = CameraCaptureStillQuality.Low;
                    break;
                case SettingsItem.Medium:
                    Settings.CameraQuality = CameraCaptureStillQuality.Medium;
                    break;
                case SettingsItem.High:
                    Settings.CameraQuality = CameraCaptureStillQuality.High;
                    break;
                case SettingsItem.RequiredAccuracy_None:
                    Settings.RequiredAccuracy = Settings.RequiredAccuracyValues.None;
                    break;
                case SettingsItem.RequiredAccuracy_Low:
                    Settings.RequiredAccuracy = Settings.RequiredAccuracyValues.Low;
                    break;
                case SettingsItem.RequiredAccuracy_Medium:
                    Settings.RequiredAccuracy = Settings.RequiredAccuracyValues.Medium;
                    break;
                case SettingsItem.RequiredAccuracy_High:
                    Settings.RequiredAccuracy = Settings.RequiredAccuracyValues.High;
                    break;
                case SettingsItem.GPS_Port_None:
                    // The port names written here are the strings updateList compares with
                    // gps_portStr when deciding which port row is checked.
                    Settings.gps_port = "None";
                    break;
                case SettingsItem.GPS_Port_Internal:
                    Settings.gps_port = "Internal";
                    break;
                case SettingsItem.GPS_Port_Com0:
                    Settings.gps_port = "COM0";
                    break;
                case SettingsItem.GPS_Port_Com1:
                    Settings.gps_port = "COM1";
                    break;
                case SettingsItem.GPS_Port_Com2:
                    Settings.gps_port = "COM2";
                    break;
                case SettingsItem.GPS_Port_Com3:
                    Settings.gps_port = "COM3";
                    break;
                case SettingsItem.GPS_Port_Com4:
                    Settings.gps_port = "COM4";
                    break;
                case SettingsItem.GPS_Port_Com5:
                    Settings.gps_port = "COM5";
                    break;
                case SettingsItem.GPS_Port_Com6:
                    Settings.gps_port = "COM6";
                    break;
                case SettingsItem.GPS_Port_Com7:
                    Settings.gps_port = "COM7";
                    break;
                case SettingsItem.GPS_Port_Com8:
                    Settings.gps_port = "COM8";
                    break;
                case SettingsItem.GPS_Port_Com9:
                    Settings.gps_port = "COM9";
                    break;
                case SettingsItem.GPS_Baud_300:
                    // Baud is stored as a number. updateList formats it back to invariant text to
                    // find the matching row.
                    Settings.gps_baud = 300;
                    break;
                case SettingsItem.GPS_Baud_2400:
                    Settings.gps_baud = 2400;
                    break;
                case SettingsItem.GPS_Baud_4800:
                    Settings.gps_baud = 4800;
                    break;
                case SettingsItem.GPS_Baud_9600:
                    Settings.gps_baud = 9600;
                    break;
                case SettingsItem.GPS_Baud_19200:
                    Settings.gps_baud = 19200;
                    break;
                case SettingsItem.GPS_Baud_28800:
                    Settings.gps_baud = 28800;
                    break;
                case SettingsItem.GPS_Baud_33600:
                    Settings.gps_baud = 33600;
                    break;
                case SettingsItem.GPS_Baud_38400:
                    Settings.gps_baud = 38400;
                    break;
                case SettingsItem.GPS_Baud_57600:
                    Settings.gps_baud = 57600;
                    break;
                case SettingsItem.GPS_Baud_115200:
                    Settings.gps_baud = 115200;
                    break;
                case SettingsItem.Cloud_AutoSend:
                    Settings.Cloud_AutoSend = !Settings.Cloud_AutoSend;
                    break;
                case SettingsItem.Cloud_Path:
                    GetValue("Cloud Path", "Enter cloud path", ref Settings.Cloud_Path);
                    break;
                case SettingsItem.Cloud_Provider:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.Cloud_Provider);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Cloud_SubFolder:
                    {
                        frmSettings frmSettings = new frmSettings(SettingsPages.Cloud_SubFolder);
                        frmSettings.ShowDialog();
                        frmSettings.Dispose();
                    }
                    break;
                case SettingsItem.Cloud_WiFiOnly:
                    Settings.Cloud_WiFiOnly = !Settings.Cloud_WiFiOnly;
                    break;
                case SettingsItem.Cloud_Provider_Dropbox:
                    // Tries to log in only when not already logged in, and any exception from
                    // Login is discarded.
                    if (!Utility.dropBox.LoggedIn) {
                        try {
                            Utility.dropBox.Login();
                        } catch {
                        }
                    }
                    // The provider is set to DropBox whether or not login succeeded. The refresh
                    // then shows the log-in notice if the client still reports it is not logged
                    // in.
                    Settings.Cloud_Provider = "DropBox";
                    break;
                case SettingsItem.Cloud_Provider_None:
                    Settings.Cloud_Provider = "None";
                    // Choosing no provider also sets the Dropbox client's logged-in flag to false,
                    // so the Dropbox row and the Cloud summary show the log-in notice afterwards.
                    Utility.dropBox.LoggedIn = false;
                    break;
                default:
                    // Attribute rows have no case of their own. Any value in the Attr_None to
                    // Attr_40 range is converted back to its UniqueIdEnum number by subtracting
                    // Attr_None.
                    if (setting >= SettingsItem.Attr_None && setting <= SettingsItem.Attr_40) {
                        switch (this.settingsPage) {
                            case SettingsPages.FilenameAttributes:
                                // The same attribute row writes to different settings depending on
                                // the page. On any other page an attribute row changes nothing but
                                // is still saved and refreshed.
                                Settings.FilenameAttribute = (UniqueIdEnum)(setting - SettingsItem.Attr_None);
                                break;
                            case SettingsPages.Cloud_SubFolder:
                                Settings.Cloud_SubFolder = (UniqueIdEnum)(setting - SettingsItem.Attr_None);
                                break;
                        }
                    } else {
                        // Any other setting, such as Direction, throws before anything is saved.
                        throw new ArgumentOutOfRangeException("sender");
                    }
                    break;
            }
            // Every handled activation saves all settings and refreshes the rows, even for rows
            // that only opened a sub-page.
            Settings.SaveSettings();
            updateList();
        }
#pragma warning restore 169
        /// <summary>
        /// One-click activation of any row routes here.
        /// </summary>
        private void listView_ItemActivate(object sender, EventArgs e) {
            openSubSetting();
        }
        /// <summary>
        /// Shows a text-entry dialog preloaded with the current value. Only an OK result writes the
        /// edited text back through the reference and saves; any other result leaves the value
        /// untouched. The dialog is disposed on both paths.
        /// </summary>
        private static void GetValue(string frmName, string frmSubName,ref string frmValue) {
            frmTextEntry frmTextEntry = new frmTextEntry() { frmSubName = frmSubName, frmName = frmName, frmValue = frmValue };
            DialogResult dialogResult = frmTextEntry.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK) {
                frmValue = frmTextEntry.frmValue;
                Settings.SaveSettings();
            }
            frmTextEntry.Dispose();
        }
        /// <summary>
        /// Resizes both image lists to 64 by 64 on high-DPI screens, or keeps them at 32 by 32.
        /// This matches the doubled row height from itemHeight.
        /// </summary>
        private void frmSettings_Load(object sender, EventArgs e) {
            this.imageListSmall.ImageSize = new Size(Settings.highDPI ? 64 : 32, Settings.highDPI ? 64 : 32);
            this.imageListIcons.ImageSize = new Size(Settings.highDPI ? 64 : 32, Settings.highDPI ? 64 : 32);
        }

        /// <summary>
        /// Opens help for the current page, starting from the general settings page. Camera pages
        /// map to the camera help, Advanced maps to its own page, and the four cloud-related pages
        /// share the cloud help. Every other page keeps the general one.
        /// </summary>
        private void menuHelp_Click(object sender, EventArgs e) {
            frmHelp frmHelp = new frmHelp() { helpPage = "WM-HelpSettings.html" };
            switch (this.settingsPage) {
                case SettingsPages.Camera:
                    frmHelp.helpPage = "WM-HelpSettingsCamera.html";
                    break;
                case SettingsPages.Cloud_Provider:
                    frmHelp.helpPage = "WM-HelpCloud.html";
                    break;
                case SettingsPages.Cloud:
                    frmHelp.helpPage = "WM-HelpCloud.html";
                    break;
                case SettingsPages.Advanced:
                    frmHelp.helpPage = "WM-HelpSettingsAdvanced.html";
                    break;
                case SettingsPages.CameraQuality:
                    frmHelp.helpPage = "WM-HelpSettingsCamera.html";
                    break;
                case SettingsPages.FilenameAttributes:
                    frmHelp.helpPage = "WM-HelpCloud.html";
                    break;
                case SettingsPages.Cloud_SubFolder:
                    frmHelp.helpPage = "WM-HelpCloud.html";
                    break;
                case SettingsPages.Main:
                    break;
                default:
                    break;
            }
            // Help is shown modally and disposed once it closes.
            frmHelp.ShowDialog();
            frmHelp.Dispose();
        }
    }
}
