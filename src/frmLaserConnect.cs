/*
 * Lets the user pick the laser's serial port, saved to settings each time the choice changes, and
 * open or close it with Connect and Disconnect. While the form is open it registers itself and
 * UpdateLaserData on Settings.laserData, so lines from the laser refresh the status, model and
 * version labels on the UI thread. Load sets up the list and this hook, and Closing clears the
 * hook again. The port choice is never applied here directly; Connect reads it from Settings.
 */
using System;
using System.Windows.Forms;

namespace MidaDor
{
    /// <summary>
    /// Chooses the laser rangefinder's serial port and connects or disconnects it through
    /// Settings.laserData. It shows the message Connect or Disconnect returned, whether the port
    /// is open, and the model and version once the laser has sent its ID sentence. While open it
    /// is the form laser updates are sent to.
    /// </summary>
    public class frmLaserConnect : System.Windows.Forms.Form
    {
        public frmLaserConnect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The port list is COM0 to COM9, the serial entries of Settings.gps_portStr (from index
        /// 2). The saved port is selected before the change handler is attached, so opening the
        /// form does not save settings.
        /// </summary>
        private void frmLaserConnect_Load(object sender, EventArgs e)
        {
            for (int i = 2; i < Settings.gps_portStr.Length; i++)
            {
                cbPort.Items.Add(Settings.gps_portStr[i]);
            }
            // If the saved port is not one of the listed names, IndexOf returns -1 and the box
            // opens with no port selected.
            cbPort.SelectedIndex = cbPort.Items.IndexOf(Settings.LaserComPort);
            cbPort.SelectedIndexChanged += new System.EventHandler(this.cbPort_SelectedIndexChanged);

            // LaserData invokes this handler on updateForm; both stay set only between Load and
            // Closing.
            Settings.laserData.updateDataHandler = new System.EventHandler(this.UpdateLaserData);
            Settings.laserData.updateForm = this;

            // Fills the labels at once, because no laser line may arrive while the form is open,
            // for instance when the port is closed.
            UpdateLaserData(null, null);
        }

        /// <summary>
        /// Unhooks the laser callback so later serial lines no longer Invoke onto this form.
        /// </summary>
        private void frmLaserConnect_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Settings.laserData.updateDataHandler = null;
            Settings.laserData.updateForm = null;
        }

        /// <summary>
        /// Called on the UI thread after each line from the laser, and after Connect and
        /// Disconnect.
        /// </summary>
        private void UpdateLaserData(object sender, EventArgs args)
        {
            // Only laserConnected drives this label; the model and version are shown exactly as
            // laserData holds them.
            lblState.Text = Settings.laserData.laserConnected ? "Connected" : "Not connected";
            lblModel.Text = Settings.laserData.laserModel;
            lblVersion.Text = Settings.laserData.laserVersion;
        }

        private void cbPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list is drop-down only, so SelectedItem is always one of the port strings added
            // in Load. Saving at once keeps the choice even if the form closes without connecting.
            Settings.LaserComPort = (string)cbPort.SelectedItem;
            Settings.SaveSettings();
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // The labels are refreshed after Connect returns, since it may change the connected
            // state without a line from the laser.
            lblMsg.Text = Settings.laserData.Connect();
            UpdateLaserData(null, null);
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            lblMsg.Text = Settings.laserData.Disconnect();
            UpdateLaserData(null, null);
        }

        private void menuDone_Click(object sender, EventArgs e)
        {
            // Closing the dialog raises Closing, which unhooks the laser callback from this form.
            this.DialogResult = DialogResult.OK;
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
        private System.Windows.Forms.MenuItem menuDone;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbPort;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblModel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblMsg;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuDone = new System.Windows.Forms.MenuItem();
            this.lblTitle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbPort = new System.Windows.Forms.ComboBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblState = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblModel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblMsg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuDone);
            // 
            // menuDone
            // 
            this.menuDone.Text = "Done";
            this.menuDone.Click += new System.EventHandler(this.menuDone_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Yellow;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(240, 20);
            this.lblTitle.Text = "Laser Rangefinder";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 20);
            this.label1.Text = "Port";
            // 
            // cbPort
            // 
            this.cbPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPort.Location = new System.Drawing.Point(80, 28);
            this.cbPort.Name = "cbPort";
            this.cbPort.Size = new System.Drawing.Size(150, 22);
            this.cbPort.TabIndex = 0;
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(4, 60);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(110, 24);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Location = new System.Drawing.Point(120, 60);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(110, 24);
            this.btnDisconnect.TabIndex = 2;
            this.btnDisconnect.Text = "Disconnect";
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(70, 20);
            this.label2.Text = "Status";
            // 
            // lblState
            // 
            this.lblState.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblState.Location = new System.Drawing.Point(80, 96);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(150, 20);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 119);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 20);
            this.label3.Text = "Model";
            // 
            // lblModel
            // 
            this.lblModel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblModel.Location = new System.Drawing.Point(80, 119);
            this.lblModel.Name = "lblModel";
            this.lblModel.Size = new System.Drawing.Size(150, 20);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 142);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 20);
            this.label4.Text = "Version";
            // 
            // lblVersion
            // 
            this.lblVersion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblVersion.Location = new System.Drawing.Point(80, 142);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(150, 20);
            // 
            // lblMsg
            // 
            this.lblMsg.ForeColor = System.Drawing.Color.DarkRed;
            this.lblMsg.Location = new System.Drawing.Point(4, 172);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(226, 90);
            // 
            // frmLaserConnect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblModel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblState);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.cbPort);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblTitle);
            this.Menu = this.mainMenu1;
            this.Name = "frmLaserConnect";
            this.Text = "Laser Connect";
            this.Load += new System.EventHandler(this.frmLaserConnect_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmLaserConnect_Closing);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
