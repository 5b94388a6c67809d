using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MidaDor
{
    /// <summary>
    /// Shows one page from the help folder. The page is HTML, but it is shown as plain text in a
    /// read-only box, because a WebBrowser draws nothing under Mono.
    /// </summary>
    public class frmHelp : System.Windows.Forms.Form
    {
        private string _helpPage;

        public frmHelp()
        {
            InitializeComponent();
        }

        /// <summary>
        /// File name of the page in Utility.getHelpDir(), e.g. "WM-HelpMain.html". Setting it
        /// loads the page into the text box at once.
        /// </summary>
        public string helpPage
        {
            get { return _helpPage; }
            set
            {
                _helpPage = value;
                string html = File.ReadAllText(Path.Combine(Utility.getHelpDir(), _helpPage));
                tbHelp.Text = HtmlToText(html);
                // An empty selection made now keeps the box from selecting all its text when it
                // first gets the focus, so the page opens at the top with nothing selected.
                tbHelp.Select(0, 0);
            }
        }

        /// <summary>
        /// Turns the page into text: the head is dropped, block tags end a line (paragraphs and
        /// headings leave a blank line after them), list items start with "- ", all other tags
        /// are removed and entities such as &amp;amp; are decoded. Lines end in CR LF for the
        /// text box.
        /// </summary>
        private static string HtmlToText(string html)
        {
            string text = Regex.Replace(html, @"<head.*?</head>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Line breaks in the source are only layout, as in a browser.
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<li[^>]*>", "\n- ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(p|h\d|ul|ol)>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br[^>]*>|</?(p|h\d|ul|ol|div|tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @" *\n *", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n");
            return text.Trim().Replace("\n", "\r\n");
        }

        private void menuClose_Click(object sender, EventArgs e)
        {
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
        private System.Windows.Forms.MenuItem menuClose;
        private System.Windows.Forms.TextBox tbHelp;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.tbHelp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuClose);
            // 
            // menuClose
            // 
            this.menuClose.Text = "Close";
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // tbHelp
            // 
            this.tbHelp.BackColor = System.Drawing.Color.White;
            this.tbHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbHelp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.tbHelp.Location = new System.Drawing.Point(0, 0);
            this.tbHelp.Multiline = true;
            this.tbHelp.Name = "tbHelp";
            this.tbHelp.ReadOnly = true;
            this.tbHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbHelp.Size = new System.Drawing.Size(240, 268);
            this.tbHelp.TabIndex = 0;
            // 
            // frmHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.tbHelp);
            this.Menu = this.mainMenu1;
            this.Name = "frmHelp";
            this.Text = "Help";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
