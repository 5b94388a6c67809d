/*
 * Runs the program's main screen, where each button opens its screen as a modal dialog and the
 * main screen waits until that dialog closes. On load, a pending update notice is shown once its
 * reminder time has passed. Activate collects the name, e-mail and serial number one prompt at a
 * time through frmTextEntry, saves them and then calls Activation. Deactivate calls Activation
 * and, when an error is reported, offers to force the deactivation. Activation's methods signal
 * success with an empty string and failure with the text to show.
 */
using System;
using System.Windows.Forms;

namespace MidaDor
{
    /// <summary>
    /// The main screen: one large button for each of the program's screens, and the licence's
    /// Activate and Deactivate in its menu.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {
        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An update found by the check at start is told once, then again a day later.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            if (Settings.Update_Available && Settings.Update_RemindTime <= DateTime.Now)
            {
                MessageBox.Show(String.Format("MidaDor+ {0}.{1}.{2} is available.\n\n{3}\n\n{4}", Settings.Update_Major, Settings.Update_Minor, Settings.Update_Build, Settings.Update_Notes, Settings.Update_Link),
                    "Update", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                // Moving the reminder a day ahead and saving it stops the notice from reappearing
                // at each start until then, while Update_Available itself is left unchanged.
                Settings.Update_RemindTime = DateTime.Now.AddDays(1);
                Settings.SaveSettings();
            }
        }

        private void btnCamera_Click(object sender, EventArgs e)
        {
            new frmGPS().ShowDialog();
        }

        private void btnCameraRoll_Click(object sender, EventArgs e)
        {
            new frmCameraRoll().ShowDialog();
        }

        private void btnLists_Click(object sender, EventArgs e)
        {
            new frmAttributeLists().ShowDialog();
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            new frmSettings(frmSettings.SettingsPages.Main).ShowDialog();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            frmHelp helpForm = new frmHelp();
            helpForm.helpPage = "WM-HelpMain.html";
            helpForm.ShowDialog();
        }

        /// <summary>
        /// Asks for one account value; the setting changes only when the user confirms with OK.
        /// </summary>
        private static bool GetAccountValue(string frmName, string frmSubName, ref string frmValue)
        {
            // The box starts out holding the value currently stored in Settings, so pressing OK
            // without editing keeps that value.
            frmTextEntry frmTextEntry = new frmTextEntry() { frmName = frmName, frmSubName = frmSubName, frmValue = frmValue };
            if (frmTextEntry.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            // Because the argument is passed by ref, this assignment writes straight into the
            // Settings field the caller named.
            frmValue = frmTextEntry.frmValue;
            return true;
        }

        private void menuActivate_Click(object sender, EventArgs e)
        {
            // The prompts run in order and stop at the first Cancel, and values confirmed before
            // that Cancel stay in the Settings fields, but SaveSettings is not reached here and no
            // activation is attempted.
            if (!GetAccountValue("Activate", "Enter your name", ref Settings.AccountName) ||
                !GetAccountValue("Activate", "Enter your e-mail address", ref Settings.AccountEmail) ||
                !GetAccountValue("Activate", "Enter your serial number", ref Settings.AccountSerialNumber))
            {
                return;
            }
            // Saving before the activation call means the entered details are kept even when the
            // activation fails.
            Settings.SaveSettings();

            // The activation call runs on the UI thread and blocks it, so the wait cursor is shown
            // until the call returns.
            Cursor.Current = Cursors.WaitCursor;
            string message = Activation.ActivateMidaDor();
            Cursor.Current = Cursors.Default;

            MessageBox.Show(message == string.Empty ? "MidaDor+ is activated." : message, "Activate", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Where the licence server reports an error, the user may force the deactivation.
        /// </summary>
        private void menuDeactivate_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            string message = Activation.DeactivateMidaDor();
            Cursor.Current = Cursors.Default;

            // Any non-empty message is shown with a Yes/No question whose default button is No, so
            // the forced deactivation runs only after an explicit Yes.
            if (message == string.Empty)
            {
                MessageBox.Show("MidaDor+ is deactivated.", "Deactivate", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
            else if (DialogResult.Yes == MessageBox.Show(message + "\n\nForce the deactivation?", "Deactivate", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                // The forced deactivation follows the same rule, where an empty string means
                // success.
                message = Activation.ForceDeactivateMidaDor();
                MessageBox.Show(message == string.Empty ? "MidaDor+ is deactivated." : message, "Deactivate", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }

        #region Designer Construction

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuActivate;
        private System.Windows.Forms.MenuItem menuDeactivate;
        private Button btnCamera;
        private Button btnCameraRoll;
        private Button btnLists;
        private Button btnSettings;
        private Button btnHelp;

        /// <summary>
        /// Builds one 110 x 80 tile with its picture above its text. Placing the tiles at x 7 and
        /// 123 and y 6, 92 and 178 leaves 6-pixel gaps, since 7 + 110 + 6 = 123 and 6 + 80 + 6 =
        /// 92. The last row ends at 258, inside the client area's height of 268.
        /// </summary>
        private static Button CreateButton(string text, System.Drawing.Image image, int x, int y, EventHandler click)
        {
            Button button = new Button();
            button.Image = image;
            button.Text = text;
            button.TextImageRelation = TextImageRelation.ImageAboveText;
            button.Location = new System.Drawing.Point(x, y);
            button.Size = new System.Drawing.Size(110, 80);
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Positions and sizes are given in 96-DPI units, and AutoScaleMode.Dpi scales them on
        /// screens with a different DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuActivate = new System.Windows.Forms.MenuItem();
            this.menuDeactivate = new System.Windows.Forms.MenuItem();
            this.btnCamera = CreateButton("Camera", Properties.Resources.btnCameraLarge, 7, 6, this.btnCamera_Click);
            this.btnCameraRoll = CreateButton("Camera Roll", Properties.Resources.btnCameraRollLarge, 123, 6, this.btnCameraRoll_Click);
            this.btnLists = CreateButton("Lists", Properties.Resources.btnAttributeListsLarge, 7, 92, this.btnLists_Click);
            this.btnSettings = CreateButton("Settings", Properties.Resources.btnSettingsLarge, 123, 92, this.btnSettings_Click);
            this.btnHelp = CreateButton("Help", Properties.Resources.btnHelpLarge, 7, 178, this.btnHelp_Click);
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.menuActivate);
            this.menuItem1.MenuItems.Add(this.menuDeactivate);
            this.menuItem1.Text = "Menu";
            // 
            // menuActivate
            // 
            this.menuActivate.Text = "Activate";
            this.menuActivate.Click += new System.EventHandler(this.menuActivate_Click);
            // 
            // menuDeactivate
            // 
            this.menuDeactivate.Text = "Deactivate";
            this.menuDeactivate.Click += new System.EventHandler(this.menuDeactivate_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.btnCamera);
            this.Controls.Add(this.btnCameraRoll);
            this.Controls.Add(this.btnLists);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnHelp);
            this.Menu = this.mainMenu1;
            this.Name = "frmMain";
            this.Text = "MidaDor+";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
