/*
 * Shows a one-line text prompt whose properties read and write its controls directly, so values
 * set before ShowDialog appear in the form and values read afterwards are whatever the controls
 * hold.
 */
using System;
using System.Windows.Forms;

namespace MidaDor
{
    /// <summary>
    /// Asks for one line of text. frmName is the title, frmSubName the prompt above the box and
    /// frmValue the text in the box, both the starting text and the result. OK closes with
    /// DialogResult.OK and Cancel with DialogResult.Cancel; the caller reads frmValue only after
    /// OK.
    /// </summary>
    public class frmTextEntry : System.Windows.Forms.Form
    {
        public frmTextEntry()
        {
            InitializeComponent();
        }

        public string frmName
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public string frmSubName
        {
            get { return lblSubName.Text; }
            set { lblSubName.Text = value; }
        }

        /// <summary>
        /// No separate copy is kept, so reading this after Cancel still returns the edited text,
        /// which is why callers check for OK first.
        /// </summary>
        public string frmValue
        {
            get { return tbValue.Text; }
            set { tbValue.Text = value; }
        }

        private void menuOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, and that value becomes the return
            // value of ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// InitializeComponent never assigns components, so the null check skips it, and
        /// base.Dispose disposes the form's controls.
        /// </summary>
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
        private System.Windows.Forms.MenuItem menuOK;
        private System.Windows.Forms.MenuItem menuCancel;
        private System.Windows.Forms.Label lblSubName;
        private System.Windows.Forms.TextBox tbValue;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuOK = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.lblSubName = new System.Windows.Forms.Label();
            this.tbValue = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuOK);
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuOK
            // 
            this.menuOK.Text = "OK";
            this.menuOK.Click += new System.EventHandler(this.menuOK_Click);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // lblSubName
            // 
            this.lblSubName.Location = new System.Drawing.Point(6, 6);
            this.lblSubName.Name = "lblSubName";
            this.lblSubName.Size = new System.Drawing.Size(228, 36);
            this.lblSubName.Text = "Enter value";
            // 
            // tbValue
            // 
            this.tbValue.Location = new System.Drawing.Point(6, 45);
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(228, 21);
            this.tbValue.TabIndex = 0;
            // 
            // frmTextEntry
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.lblSubName);
            this.Menu = this.mainMenu1;
            this.Name = "frmTextEntry";
            this.Text = "Enter Text";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
