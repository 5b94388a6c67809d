/*
 * Checks the main screen. Each button opens its own screen, and an available update is announced
 * once with its version, notes and link. After the notice, a saved reminder time a day ahead keeps
 * a second main screen from showing it again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MidaDor;
using Xunit;

namespace MidaDor.Tests
{
    public class MainTests : TestBase
    {
        private static void Opens<T>(frmMain main, string button) where T : Form
        {
            // The form of type T that the button opens is closed at once, so the next button can
            // be tried.
            Ui.Respond<T>(() => Ui.Get<Button>(main, button).PerformClick(), form => form.Close());
        }

        [Fact]
        public void EachButtonOpensItsScreen()
        {
            // Port None lets the camera screen open without a GPS source.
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

        [Fact]
        public void AvailableUpdateIsToldOnceWhenTheMainScreenOpens()
        {
            Settings.Update_Available = true;
            Settings.Update_Major = "2";
            Settings.Update_Minor = "0";
            Settings.Update_Build = "1";
            Settings.Update_Notes = "Faster averaging.";
            Settings.Update_Link = "http://www.ValleZo.com/downloads/MidaDor.cab";
            // A default reminder time is already past, so the first main screen shows the notice.
            Settings.Update_RemindTime = default(DateTime);

            new frmMain().Show();
            Assert.Equal("Update", messages.Single());
            // The message gives the name with major.minor.build, then the notes, then the link,
            // separated by blank lines.
            Assert.Equal("MidaDor+ 2.0.1 is available.\n\nFaster averaging.\n\nhttp://www.ValleZo.com/downloads/MidaDor.cab", messageTexts.Single());
            // Reloaded to show the reminder time was saved at least 23 hours ahead.
            Settings.LoadSettings();
            Assert.True(Settings.Update_RemindTime > DateTime.Now.AddHours(23));

            new frmMain().Show();
            // A second main screen within the reminder period adds no message.
            Assert.Single(messages);
            Settings.Update_Available = false;
        }
    }
}
