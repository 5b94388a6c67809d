using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace MidaDor
{
    static class Program
    {
        /// <summary>
        /// Loads the settings and the camera roll, starts the thumbnail and cloud upload threads,
        /// then runs the main screen. The camera folder must exist first, because the roll's reload
        /// on the thumbnail thread rethrows when it is missing.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Settings.LoadSettings();
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                Settings.highDPI = graphics.DpiX >= 192;
            }
            Directory.CreateDirectory(Settings.CameraFolder);
            CameraRoll.loadCameraRoll();
            Utility.loadAllThumbnailsInBackground();
            Utility.startCloudUploadThread();
            Application.Run(new frmMain());
        }
    }
}
