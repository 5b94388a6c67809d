using System;
using System.Windows.Forms;
using MidaDor;
using Xunit;

namespace MidaDor.Tests
{
    public class MainTests : TestBase
    {
        private static void Opens<T>(frmMain main, string button) where T : Form
        {
            Ui.Respond<T>(() => Ui.Get<Button>(main, button).PerformClick(), form => form.Close());
        }

        [Fact]
        public void EachButtonOpensItsScreen()
        {
            Settings.gps_port = "None";
            frmMain main = new frmMain();
            main.Show();
            Opens<frmGPS>(main, "btnCamera");
            Opens<frmCameraRoll>(main, "btnCameraRoll");
            Opens<frmAttributeLists>(main, "btnLists");
            Opens<frmSettings>(main, "btnSettings");
            Opens<frmHelp>(main, "btnHelp");
            main.Close();
        }
    }
}
