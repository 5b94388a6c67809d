namespace MidaDor
{
    partial class frmPictureDetail
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuDelete;
        private MidaDor.Controls.ListViewOwnerDrawn lvAttributes;
        private System.Windows.Forms.ListView lvGPSdata;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ImageList imageListSmall;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Panel pnlPhoto;
        private System.Windows.Forms.Label lblListName;
        private System.Windows.Forms.MenuItem menuChangeList;
        private System.Windows.Forms.MenuItem menuCloudUpload;
        private System.Windows.Forms.PictureBox pbCloudIcon;
        private System.Windows.Forms.ImageList imageListCloudSmall;
        private System.Windows.Forms.ImageList imageListCloudLarge;
        private System.Windows.Forms.PictureBox pbMap;
        private System.Windows.Forms.MenuItem menuMapType;
        private System.Windows.Forms.MenuItem menuNormal;
        private System.Windows.Forms.MenuItem menuHybrid;
        private System.Windows.Forms.MenuItem menuSatellite;
        private System.Windows.Forms.MenuItem menuTerrain;
        private System.Windows.Forms.MenuItem menuZoomIn;
        private System.Windows.Forms.MenuItem menuZoomOut;
        private System.Windows.Forms.Panel pnlFullPhoto;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuMapSep;        

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPictureDetail));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuDelete = new System.Windows.Forms.MenuItem();
            this.menuChangeList = new System.Windows.Forms.MenuItem();
            this.menuCloudUpload = new System.Windows.Forms.MenuItem();
            this.menuMapSep = new System.Windows.Forms.MenuItem();
            this.menuMapType = new System.Windows.Forms.MenuItem();
            this.menuNormal = new System.Windows.Forms.MenuItem();
            this.menuHybrid = new System.Windows.Forms.MenuItem();
            this.menuSatellite = new System.Windows.Forms.MenuItem();
            this.menuTerrain = new System.Windows.Forms.MenuItem();
            this.menuZoomIn = new System.Windows.Forms.MenuItem();
            this.menuZoomOut = new System.Windows.Forms.MenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlPhoto = new System.Windows.Forms.Panel();
            this.lvGPSdata = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.imageListSmall = new System.Windows.Forms.ImageList();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.lvAttributes = new MidaDor.Controls.ListViewOwnerDrawn();
            this.lblListName = new System.Windows.Forms.Label();
            this.pbCloudIcon = new System.Windows.Forms.PictureBox();
            this.imageListCloudSmall = new System.Windows.Forms.ImageList();
            this.imageListCloudLarge = new System.Windows.Forms.ImageList();
            this.pbMap = new System.Windows.Forms.PictureBox();
            this.pnlFullPhoto = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Map";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuHelp);
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuDelete);
            this.menuItem2.MenuItems.Add(this.menuChangeList);
            this.menuItem2.MenuItems.Add(this.menuCloudUpload);
            this.menuItem2.MenuItems.Add(this.menuMapSep);
            this.menuItem2.MenuItems.Add(this.menuMapType);
            this.menuItem2.MenuItems.Add(this.menuZoomIn);
            this.menuItem2.MenuItems.Add(this.menuZoomOut);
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
            // menuDelete
            // 
            this.menuDelete.Text = "Delete";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // menuChangeList
            // 
            this.menuChangeList.Text = "Change list";
            this.menuChangeList.Click += new System.EventHandler(this.menuChangeList_Click);
            // 
            // menuCloudUpload
            // 
            this.menuCloudUpload.Text = "Cloud Upload";
            this.menuCloudUpload.Click += new System.EventHandler(this.menuCloudUpload_Click);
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
            // menuZoomIn
            // 
            this.menuZoomIn.Text = "Zoom In";
            this.menuZoomIn.Click += new System.EventHandler(this.menuZoomIn_Click);
            // 
            // menuZoomOut
            // 
            this.menuZoomOut.Text = "Zoom Out";
            this.menuZoomOut.Click += new System.EventHandler(this.menuZoomOut_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pnlPhoto);
            this.panel1.Controls.Add(this.lvGPSdata);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(234, 75);
            // 
            // pnlPhoto
            // 
            this.pnlPhoto.Location = new System.Drawing.Point(3, 3);
            this.pnlPhoto.Name = "pnlPhoto";
            this.pnlPhoto.Size = new System.Drawing.Size(68, 68);
            this.pnlPhoto.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPhoto_Paint);
            this.pnlPhoto.Click += new System.EventHandler(this.pnlPhoto_Click);
            // 
            // lvGPSdata
            // 
            this.lvGPSdata.Columns.Add(this.columnHeader1);
            this.lvGPSdata.Columns.Add(this.columnHeader2);
            this.lvGPSdata.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lvGPSdata.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            listViewItem1.Text = "Lat";
            listViewItem1.SubItems.Add("N 0° 00\' 00.00\"");
            listViewItem2.Text = "Lon";
            listViewItem2.SubItems.Add("W 0° 00\' 00.00\"");
            listViewItem3.Text = "Alt";
            listViewItem3.SubItems.Add("5280 ft");
            listViewItem4.Text = "Date";
            listViewItem4.SubItems.Add("12/15/94 11:31PM");
            this.lvGPSdata.Items.Add(listViewItem1);
            this.lvGPSdata.Items.Add(listViewItem2);
            this.lvGPSdata.Items.Add(listViewItem3);
            this.lvGPSdata.Items.Add(listViewItem4);
            this.lvGPSdata.Location = new System.Drawing.Point(73, 3);
            this.lvGPSdata.Name = "lvGPSdata";
            this.lvGPSdata.Size = new System.Drawing.Size(158, 71);
            this.lvGPSdata.TabIndex = 1;
            this.lvGPSdata.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "ColumnHeader";
            this.columnHeader1.Width = 30;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "ColumnHeader";
            this.columnHeader2.Width = 110;
            // 
            // imageListSmall
            // 
            this.imageListSmall.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListSmall.Images.Clear();
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageListSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "ColumnHeader";
            this.columnHeader3.Width = 60;
            // 
            // lvAttributes
            // 
            this.lvAttributes.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lvAttributes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lvAttributes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvAttributes.Location = new System.Drawing.Point(3, 101);
            this.lvAttributes.Name = "lvAttributes";
            this.lvAttributes.OwnerDraw = true;
            this.lvAttributes.Size = new System.Drawing.Size(234, 164);
            this.lvAttributes.SmallImageList = this.imageListSmall;
            this.lvAttributes.TabIndex = 1;
            this.lvAttributes.View = System.Windows.Forms.View.Details;
            this.lvAttributes.DrawItem += new MidaDor.Controls.DrawListViewItemEventHandler(this.lvAttributes_DrawItem);
            this.lvAttributes.ItemActivate += new System.EventHandler(this.lvAttributes_ItemActivate);
            // 
            // lblListName
            // 
            this.lblListName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lblListName.Location = new System.Drawing.Point(6, 80);
            this.lblListName.Name = "lblListName";
            this.lblListName.Size = new System.Drawing.Size(228, 20);
            this.lblListName.Text = "Form : <None>";
            // 
            // pbCloudIcon
            // 
            this.pbCloudIcon.Location = new System.Drawing.Point(210, 81);
            this.pbCloudIcon.Name = "pbCloudIcon";
            this.pbCloudIcon.Size = new System.Drawing.Size(20, 16);
            // 
            // imageListCloudSmall
            // 
            this.imageListCloudSmall.ImageSize = new System.Drawing.Size(20, 16);
            this.imageListCloudSmall.Images.Clear();
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            this.imageListCloudSmall.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
            // 
            // imageListCloudLarge
            // 
            this.imageListCloudLarge.ImageSize = new System.Drawing.Size(40, 31);
            this.imageListCloudLarge.Images.Clear();
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
            this.imageListCloudLarge.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
            // 
            // pbMap
            // 
            this.pbMap.BackColor = System.Drawing.Color.White;
            this.pbMap.Location = new System.Drawing.Point(3, 101);
            this.pbMap.Name = "pbMap";
            this.pbMap.Size = new System.Drawing.Size(234, 164);
            this.pbMap.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbMap.Paint += new System.Windows.Forms.PaintEventHandler(this.pbMap_Paint);
            // 
            // pnlFullPhoto
            // 
            this.pnlFullPhoto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFullPhoto.Location = new System.Drawing.Point(0, 0);
            this.pnlFullPhoto.Name = "pnlFullPhoto";
            this.pnlFullPhoto.Size = new System.Drawing.Size(240, 268);
            this.pnlFullPhoto.Visible = false;
            this.pnlFullPhoto.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlFullPhoto_Paint);
            this.pnlFullPhoto.Click += new System.EventHandler(this.pnlFullPhoto_Click);
            // 
            // frmPictureDetail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pbCloudIcon);
            this.Controls.Add(this.lblListName);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pbMap);
            this.Controls.Add(this.lvAttributes);
            this.Controls.Add(this.pnlFullPhoto);
            this.Menu = this.mainMenu1;
            this.Name = "frmPictureDetail";
            this.Text = "1 of 106";
            this.Load += new System.EventHandler(this.frmPictureDetail_Load);
            this.Closed += new System.EventHandler(this.frmPictureDetail_Closed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmPictureDetail_KeyDown);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
