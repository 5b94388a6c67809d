/*
 * A dialog that lists the attributes of one AttributeList sorted by DisplayOrder, marks required
 * ones with a different icon, and opens frmValues for a tapped row. Setting photoAttrListName
 * builds the list, may reuse retained values from Settings and fills the rows; updateValues later
 * rewrites only the value text. Rows and attributes are matched by position in the DisplayOrder
 * sort, so both methods must sort the same way. Pressing OK closes only when every required
 * attribute has a value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MidaDor.Controls;
using System.Linq;

namespace MidaDor
{
	/// <summary>
	/// Summary description for frmAttributes.
	/// </summary>
	public class frmAttributes : System.Windows.Forms.Form
	{
		#region Private Data 
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuOK;
		private MenuItem menuItem1;
		private ImageList imageListAttributes;
		private Label lblListName;
		private ListViewOwnerDrawn lvAttributes;
		private MenuItem menuItem2;
		private MenuItem menuItem3;
		private MenuItem menuHelp;
		private MenuItem menuItem5;
		private string _photoAttrListName;
		public AttributeList photoAttrList;
		#endregion

		public frmAttributes()
		{
			InitializeComponent();

			// Adds one column spanning the list width less five pixels; its header text is
			// replaced whenever a list name is set.
			lvAttributes.Columns.Add(new ColumnHeader() { Text = "ColumnHeader", Width = lvAttributes.Width - 5 });
		}

		public string photoAttrListName
		{
			get { return _photoAttrListName; }
			set
			{
				_photoAttrListName = value;

				// Building a new AttributeList discards any values entered for the previous list.
				photoAttrList = new AttributeList(_photoAttrListName);

				lvAttributes.Columns[0].Text = "Form: '" + _photoAttrListName + "'";

				if (Settings.RetainValues &&
					Settings.RetainValuesList != null &&
					Settings.RetainValuesList.AttrList != null &&
					Settings.RetainValuesList.AttrListName.Equals(_photoAttrListName))
				{
					// Copies only when retaining is on and the retained list has the same name.
					// The new List holds the same Attribute objects, so edits here also change the
					// retained entries.
					photoAttrList.AttrList = new System.Collections.Generic.List<Attribute>(Settings.RetainValuesList.AttrList);
				}

				updatePhoto();
			}
		}

		private void updatePhoto()
		{
			lvAttributes.Items.Clear();

			lblListName.Text = "Form: '" + _photoAttrListName + "'";

			foreach (Attribute attr in photoAttrList.AttrList.OrderBy(attr => attr.DisplayOrder))
			{
				ListViewItem item = new ListViewItem(attr.Name + "                                                                              .")
				{
					ImageIndex = attr.Required ? 1 : 0
				};

				ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem()
				{
					Text = attr.DefaultValue + "                                                                                ."
				};

				item.SubItems.Add(subItem);

				// Tag holds the image index, 1 for required and 0 otherwise, which
				// lvAttributes_DrawItem uses to pick the icon.
				item.Tag = attr.Required ? 1 : 0;

				lvAttributes.Items.Add(item);
			}

			updateValues();
		}

		private void updateValues()
		{
			foreach (ListViewItem item in lvAttributes.Items)
			{
				// Row 2, for example, takes the third attribute in DisplayOrder order.
				item.SubItems[1].Text = photoAttrList.AttrList.OrderBy(attr => attr.DisplayOrder).ElementAt(item.Index).Value + "                                                                                .";
			}
			lvAttributes.Invalidate();
		}

		private void lvAttributes_DrawItem(object sender, MidaDor.Controls.DrawListViewItemEventArgs e)
		{
			Utility.DrawSettingsItem(e, imageListAttributes.Images[(int)e.Item.Tag], null);
		}

		private void openValueEntry()
		{

			if (lvAttributes.SelectedIndices == null || lvAttributes.SelectedIndices.Count == 0) return;

			// The selected row index picks the attribute at that position in DisplayOrder order,
			// and the same object is passed as both attrFromList and attr.
			Attribute attributeFromList = photoAttrList.AttrList.OrderBy(attr => attr.DisplayOrder).ElementAt(lvAttributes.SelectedIndices[0]);

			frmValues myValuesForm = new frmValues() { listName = _photoAttrListName, attrFromList = attributeFromList, attr = attributeFromList };

			myValuesForm.ShowDialog();
			myValuesForm.Dispose();

			// Rereads every value after the dialog closes, so the rows show any edit.
			updateValues();
		}

		private void lvAttributes_ItemActivate(object sender, EventArgs e)
		{
			openValueEntry();
		}

		private void menuOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void frmAttributes_Load(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.Default;

			// Icons are 64 pixels square on high-DPI screens and 32 otherwise.
			imageListAttributes.ImageSize = new Size(Settings.highDPI ? 64 : 32, Settings.highDPI ? 64 : 32);

		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
		}

		private bool AllValuesEntered()
		{
			bool allEntered = true;
			foreach (Attribute attr in photoAttrList.AttrList)
			{
				// Stops at the first required attribute whose Value is empty.
				if (attr.Required && attr.Value.Equals(""))
				{
					allEntered = false;
					break;
				}
			}
			if (!allEntered)
			{
				MessageBox.Show("All required values are not entered.\n\nAny fields marked with an asterisk is required to have a value.",
					"Error",
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation,
					MessageBoxDefaultButton.Button1);
			}
			return allEntered;
		}

		private void frmAttributes_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Only an OK close is checked, so any other result closes without validation.
			if (this.DialogResult == DialogResult.OK && !AllValuesEntered())
			{
				e.Cancel = true;
			}
		}

		private void menuItem3_Click(object sender, EventArgs e)
		{
			frmAttributeLists myAttrListForm = new frmAttributeLists();
			myAttrListForm.ShowDialog();
			// When the list picker changed DefaultList, answering No restores the old name in
			// Settings, while Yes reloads this dialog through the property setter and drops the
			// current values.
			if (!Settings.DefaultList.Equals(_photoAttrListName))
			{
				if (DialogResult.No == MessageBox.Show("Are you sure you want to change forms?.\nAll current values will be lost.",
					"Warning",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1))
				{
					Settings.DefaultList = _photoAttrListName;
				}
				else
				{
					photoAttrListName = Settings.DefaultList;
				}
			}
		}

		private void menuHelp_Click(object sender, EventArgs e)
		{
			frmHelp myHelp = new frmHelp() { helpPage = "WM-HelpCameraAttributes.html" };
			myHelp.ShowDialog();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Mobile generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAttributes));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuOK = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.imageListAttributes = new System.Windows.Forms.ImageList();
			this.lblListName = new System.Windows.Forms.Label();
			this.lvAttributes = new MidaDor.Controls.ListViewOwnerDrawn();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuOK);
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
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
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuHelp);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.MenuItems.Add(this.menuItem3);
			this.menuItem2.Text = "Menu";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Text = "Help";
			this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Change List";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// imageListAttributes
			// 
			this.imageListAttributes.ImageSize = new System.Drawing.Size(32, 32);
			this.imageListAttributes.Images.Clear();
			this.imageListAttributes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageListAttributes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			// 
			// lblListName
			// 
			this.lblListName.BackColor = System.Drawing.Color.Yellow;
			this.lblListName.Location = new System.Drawing.Point(0, 0);
			this.lblListName.Name = "lblListName";
			this.lblListName.Size = new System.Drawing.Size(240, 20);
			this.lblListName.Text = "Form: 'Sample Demo'";
			this.lblListName.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// lvAttributes
			// 
			this.lvAttributes.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.lvAttributes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvAttributes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvAttributes.Location = new System.Drawing.Point(0, 0);
			this.lvAttributes.Name = "lvAttributes";
			this.lvAttributes.OwnerDraw = true;
			this.lvAttributes.Size = new System.Drawing.Size(240, 268);
			this.lvAttributes.SmallImageList = this.imageListAttributes;
			this.lvAttributes.TabIndex = 1;
			this.lvAttributes.View = System.Windows.Forms.View.Details;
			this.lvAttributes.DrawItem += new MidaDor.Controls.DrawListViewItemEventHandler(this.lvAttributes_DrawItem);
			this.lvAttributes.ItemActivate += new System.EventHandler(this.lvAttributes_ItemActivate);
			// 
			// frmAttributes
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.lvAttributes);
			this.Controls.Add(this.lblListName);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "frmAttributes";
			this.Text = "Enter Values";
			this.Load += new System.EventHandler(this.frmAttributes_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmAttributes_Closing);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
