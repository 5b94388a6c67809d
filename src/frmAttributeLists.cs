using System;
using System.IO;
using System.Windows.Forms;

namespace MidaDor
{
    /// <summary>
    /// Lists the attribute lists (the ".gseal" files in the lists folder) by name. One tap on a
    /// row makes it the chosen list: curList and Settings.DefaultList are set, settings are saved
    /// and the form closes with OK. Cancel closes it and changes nothing.
    /// </summary>
    public class frmAttributeLists : System.Windows.Forms.Form
    {
        private string _curList;

        /// <summary>
        /// curList starts as Settings.DefaultList, the list in use, so callers that do not set it
        /// still see the current list selected.
        /// </summary>
        public frmAttributeLists()
        {
            InitializeComponent();
            _curList = Settings.DefaultList;
        }

        /// <summary>
        /// Name of the chosen list, without the ".gseal" extension. A name set before ShowDialog
        /// is shown as the selected row.
        /// </summary>
        public string curList
        {
            get { return _curList; }
            set { _curList = value; }
        }

        /// <summary>
        /// Fills the rows from the lists folder each time the form loads, sorted by name, and
        /// selects the row of curList when there is one.
        /// </summary>
        private void frmAttributeLists_Load(object sender, EventArgs e)
        {
            lblListName.Text = "Form: '" + _curList + "'";
            columnHeader1.Width = listView1.ClientSize.Width - 4;

            string[] files = Directory.GetFiles(Utility.getListsDir(), "*" + AttributeList.ListExtension);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);

            listView1.Items.Clear();
            foreach (string file in files)
            {
                ListViewItem item = new ListViewItem(Path.GetFileNameWithoutExtension(file));
                listView1.Items.Add(item);
                if (item.Text.Equals(_curList))
                {
                    item.Selected = true;
                    item.Focused = true;
                    item.EnsureVisible();
                }
            }
        }

        /// <summary>
        /// With one-click activation this can fire with no row selected, so that case is ignored.
        /// </summary>
        private void listView1_ItemActivate(object sender, EventArgs e)
        {
            if (listView1.SelectedIndices.Count == 0)
            {
                return;
            }
            _curList = listView1.Items[listView1.SelectedIndices[0]].Text;
            Settings.DefaultList = _curList;
            Settings.SaveSettings();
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
        private System.Windows.Forms.Label lblListName;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.lblListName = new System.Windows.Forms.Label();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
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
            // lblListName
            // 
            this.lblListName.BackColor = System.Drawing.Color.Yellow;
            this.lblListName.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblListName.Location = new System.Drawing.Point(0, 0);
            this.lblListName.Name = "lblListName";
            this.lblListName.Size = new System.Drawing.Size(240, 20);
            this.lblListName.Text = "Form: 'Sample - Demo'";
            this.lblListName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // listView1
            // 
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeader1);
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.HideSelection = false;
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
            this.columnHeader1.Text = "ColumnHeader";
            this.columnHeader1.Width = 230;
            // 
            // frmAttributeLists
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.lblListName);
            this.Menu = this.mainMenu1;
            this.Name = "frmAttributeLists";
            this.Text = "Lists";
            this.Load += new System.EventHandler(this.frmAttributeLists_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
