/*
 * A dialog that edits one attribute's value. It shows the current value in a text box and the
 * attribute's list choices sorted by DisplayOrder. It commits the text on OK or when a list item
 * is tapped, and restores the starting value on Cancel. While loaded it registers itself with
 * Settings.laserData: a laser height fills the text box directly, and a distance reading opens a
 * laser form whose callback copies its result back. Closing unregisters it.
 */
using System.Windows.Forms;
using System;
using System.Linq;
using Microsoft.WindowsCE.Forms;

namespace MidaDor
{
    public class frmValues : System.Windows.Forms.Form
    {

        private string _listName;
        public string listName
        {
            get { return _listName; }
            set 
            { _listName = value;
            lblListName.Text = "Form: '" + _listName + "'";
            }
        }
        /// <summary>
        /// Must be set before attr, because the attr setter reads it to decide whether typing is
        /// allowed and which choices to list.
        /// </summary>
        public Attribute attrFromList { get; set; }
        private Attribute _attr;

        /// <summary>
        /// Requires a non-null attribute. Setting it replaces the designer's sample items with the
        /// list choices and records the starting value for Cancel; typing is allowed when there is
        /// no list or the list permits it.
        /// </summary>
        public Attribute attr
        {
            get { return _attr; }
            set { _attr = value;
            this.Text = attr.Name;
            tbCurValue.Text = attr.Value;
            curValue = attr.Value;
            tbCurValue.Enabled =   attrFromList == null || attrFromList.AllowTyping == true ;
            this.listView1.Items.Clear();
                if (attrFromList != null && attrFromList.ListItems != null)
                {
                        foreach (var item in
                        attrFromList.ListItems.OrderBy(nameAndOrder => nameAndOrder.DisplayOrder)
                        )
                        {
                            System.Windows.Forms.ListViewItem lvItem = new System.Windows.Forms.ListViewItem(item.Name);
                            lvItem.ImageIndex = 0;
                            this.listView1.Items.Add(lvItem);
                        }
                    }

            }
        }

        /// <summary>
        /// The value at the time attr was set. Cancel writes it back, because tapping an item or a
        /// laser callback has already changed attr.Value.
        /// </summary>
        private String curValue;
        /// <summary>
        /// One laser form is reused for every distance reading and disposed with this form.
        /// </summary>
        private readonly frmLaser laserForm = new frmLaser() ;

        public frmValues()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With one-click activation, a tap arrives here, and the guards skip taps with no focused
        /// or selected item. Setting DialogResult closes the modal dialog, and Closing then commits
        /// the text again.
        /// </summary>
        private void listView1_ItemActivate(object sender, EventArgs e)
        {
           if (this.listView1.FocusedItem == null)
           {
               return;
           }
           if (this.listView1.SelectedIndices == null || listView1.SelectedIndices.Count == 0)
           {
               return;
           }
            this.tbCurValue.Text = this.listView1.Items[this.listView1.SelectedIndices[0]].Text;
            this.attr.Value = tbCurValue.Text;
            this.DialogResult = DialogResult.OK;

        }

        /// <summary>
        /// Clearing both laser fields stops LaserData from invoking a handler on this form after it
        /// closes.
        /// </summary>
        private void frmValues_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                attr.Value = this.tbCurValue.Text;
            }
            Settings.laserData.updateDataHandler = null;
            Settings.laserData.updateForm = null;

        }

        private void menuItem2_Click(object sender, EventArgs e)
        {

        }

        private void menuOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            attr.Value = curValue;
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Shows the soft input panel only while the text box has focus.
        /// </summary>
        private void tbCurValue_GotFocus(object sender, System.EventArgs e)
        {
            SetKeyboardVisible(true);
        }

        private void tbCurValue_LostFocus(object sender, System.EventArgs e)
        {
            SetKeyboardVisible(false);
        }

        protected void SetKeyboardVisible(bool isVisible)
        {
            this.inputPanel1.Enabled = isVisible;
        }

        /// <summary>
        /// Registration happens on Load and is undone in Closing.
        /// </summary>
        private void frmValues_Load(object sender, System.EventArgs e)
        {
            Settings.laserData.updateDataHandler = new System.EventHandler(this.UpdateLaserData) ;
            Settings.laserData.updateForm = this;
        }


        /// <summary>
        /// Callback from the laser form: copies its result into the text box and into attr.Value at
        /// once, which is why Cancel must restore curValue.
        /// </summary>
        private void UpdateValueData(object sender, EventArgs args)
        {

            this.tbCurValue.Text = laserForm.curValue;
            attr.Value = tbCurValue.Text;
            this.Show();

        }

        /// <summary>
        /// Called on the UI thread for each parsed laser line, and acts only when typing is
        /// allowed. A height reading wins over a distance and is formatted straight into the text
        /// box. A distance opens the laser form modally, which also holds the serial reading thread
        /// until the form closes.
        /// </summary>
        private void UpdateLaserData(object sender, EventArgs args)
        {
            if (tbCurValue.Enabled)
            {
                if (Settings.laserData.hasHeight)
                {
                    this.tbCurValue.Text = Settings.FormatLaserDistance(Settings.laserData.height) ;
                    return;
                }
                if (Settings.laserData.hasDist)
                {
                    laserForm.updateForm  = this;                   
                    laserForm.updateValueHandler = new System.EventHandler(this.UpdateValueData);
                    laserForm.ShowDialog();
                 
                }
                
            }
        }

        private void menuHelp_Click(object sender, EventArgs e)
        {
            frmHelp helpForm = new frmHelp();
            helpForm.helpPage = "WM-HelpValues.html";
            helpForm.ShowDialog();
            helpForm.Dispose();
        }

        #region Designer Construction

        /// <summary>
        /// Also disposes the laser form, since it is not part of components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                laserForm.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuOK;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.ImageList imageListValues;
        private Panel panel1;
        private Label lblListName;
        private TextBox tbCurValue;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private InputPanel inputPanel1;
        private MenuItem menuHelp;

        /// <summary>
        /// Designer layout; the three sample list items are cleared as soon as attr is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmValues));
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem();
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuOK = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.imageListValues = new System.Windows.Forms.ImageList();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblListName = new System.Windows.Forms.Label();
            this.tbCurValue = new System.Windows.Forms.TextBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOK);
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuHelp);
            // 
            // menuOK
            // 
            this.menuOK.Text = "OK";
            this.menuOK.Click += new System.EventHandler(this.menuOK_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Cancel";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.Text = "Help";
            this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
            // 
            // imageListValues
            // 
            this.imageListValues.ImageSize = new System.Drawing.Size(32, 32);
            this.imageListValues.Images.Clear();
            this.imageListValues.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblListName);
            this.panel1.Controls.Add(this.tbCurValue);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(234, 51);
            // 
            // lblListName
            // 
            this.lblListName.BackColor = System.Drawing.Color.Yellow;
            this.lblListName.Location = new System.Drawing.Point(3, 3);
            this.lblListName.Name = "lblListName";
            this.lblListName.Size = new System.Drawing.Size(230, 20);
            this.lblListName.Text = "Form : 'Sample Demo'";
            this.lblListName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tbCurValue
            // 
            this.tbCurValue.Location = new System.Drawing.Point(3, 26);
            this.tbCurValue.Name = "tbCurValue";
            this.tbCurValue.Size = new System.Drawing.Size(230, 21);
            this.tbCurValue.TabIndex = 5;
            this.tbCurValue.GotFocus += new System.EventHandler(this.tbCurValue_GotFocus);
            this.tbCurValue.LostFocus += new System.EventHandler(this.tbCurValue_LostFocus);
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            listViewItem1.ImageIndex = 0;
            listViewItem1.Text = "Low";
            listViewItem2.ImageIndex = 0;
            listViewItem2.Text = "Medium";
            listViewItem3.ImageIndex = 0;
            listViewItem3.Text = "High";
            this.listView1.Items.Add(listViewItem1);
            this.listView1.Items.Add(listViewItem2);
            this.listView1.Items.Add(listViewItem3);
            this.listView1.Location = new System.Drawing.Point(6, 56);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(230, 212);
            this.listView1.SmallImageList = this.imageListValues;
            this.listView1.TabIndex = 2;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "ColumnHeader";
            this.columnHeader1.Width = 200;
            // 
            // frmValues
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "frmValues";
            this.Text = "Values";
            this.Load += new System.EventHandler(this.frmValues_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmValues_Closing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        

        #endregion
    }
}
