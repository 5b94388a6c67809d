using System;
using System.Windows.Forms;

namespace MidaDor
{
    /// <summary>
    /// Shows the latest laser reading in Settings.laserData, one row per value: horizontal,
    /// vertical and slope distance, azimuth and inclination. One tap on a row puts that value, as
    /// shown, in curValue, calls updateValueHandler on updateForm and closes with OK. The same
    /// form is shown again for every reading, so the rows are refreshed each time it appears.
    /// </summary>
    public class frmLaser : System.Windows.Forms.Form
    {
        /// <summary>
        /// The value picked last, formatted as on its row.
        /// </summary>
        public string curValue;

        /// <summary>
        /// The form that asked for the value; updateValueHandler is invoked on it after a pick.
        /// </summary>
        public Form updateForm;
        public EventHandler updateValueHandler;

        public frmLaser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the five rows from the current reading.
        /// </summary>
        private void UpdateRows()
        {
            LaserData laser = Settings.laserData;

            listView1.Items.Clear();
            AddRow("Horiz Dist", Settings.FormatLaserDistance(laser.horiz_distance));
            AddRow("Vert Dist", Settings.FormatLaserDistance(laser.vert_distance));
            AddRow("Slope Dist", Settings.FormatLaserDistance(laser.slope_distance));
            AddRow("Azimuth", Settings.FormatLaserDirection(laser.azimuth));
            AddRow("Inclination", Settings.FormatLaserDirection(laser.inclination));
        }

        private void AddRow(string name, string text)
        {
            ListViewItem item = new ListViewItem(name);
            item.SubItems.Add(text);
            listView1.Items.Add(item);
        }

        /// <summary>
        /// Refreshes the rows each time the form becomes visible, not only on the first Load.
        /// </summary>
        private void frmLaser_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                UpdateRows();
            }
        }

        /// <summary>
        /// With one-click activation this can fire with no row selected.
        /// </summary>
        private void listView1_ItemActivate(object sender, EventArgs e)
        {
            if (listView1.SelectedIndices.Count == 0)
            {
                return;
            }
            ListViewItem item = listView1.Items[listView1.SelectedIndices[0]];
            curValue = item.SubItems[1].Text;
            updateForm.Invoke(updateValueHandler);
            this.DialogResult = DialogResult.OK;
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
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

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuCancel;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.lblTitle = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Yellow;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(240, 20);
            this.lblTitle.Text = "Pick the value to use";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Columns.Add(this.columnHeader2);
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(0, 20);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(240, 248);
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Reading";
            this.columnHeader1.Width = 100;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 130;
            // 
            // frmLaser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.lblTitle);
            this.Menu = this.mainMenu1;
            this.Name = "frmLaser";
            this.Text = "Laser";
            this.VisibleChanged += new System.EventHandler(this.frmLaser_VisibleChanged);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
