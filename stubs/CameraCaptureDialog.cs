// Stand-in for Microsoft.WindowsMobile.Forms.CameraCaptureDialog, the Windows Mobile camera dialog.
// There is no camera here: ShowDialog "takes" a picture at once by copying the JPEG that the
// environment variable MIDADOR_CAMERA_IMAGE names into the target folder, or, where it is not set,
// by writing a blank 640x480 JPEG made with System.Drawing. It always answers DialogResult.OK.

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    /// <summary>
    /// Picture quality asked of the camera. Settings indexes its strings by the value, so the order
    /// must stay Default, Low, Medium, High.
    /// </summary>
    public enum CameraCaptureStillQuality
    {
        Default,
        Low,
        Medium,
        High
    }

    /// <summary>
    /// What the camera captures; only still pictures are taken.
    /// </summary>
    public enum CameraCaptureMode
    {
        Still
    }

    /// <summary>
    /// Takes one still picture and saves it as InitialDirectory\DefaultFileName.
    /// </summary>
    public class CameraCaptureDialog
    {
        public Form Owner { get; set; }
        public string DefaultFileName { get; set; }
        public string InitialDirectory { get; set; }
        public CameraCaptureStillQuality StillQuality { get; set; }
        public CameraCaptureMode Mode { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Full path of the picture written by the last ShowDialog.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Writes the picture, sets FileName to its full path and returns OK. An existing file of
        /// the same name is replaced.
        /// </summary>
        public DialogResult ShowDialog()
        {
            string path = Path.GetFullPath(Path.Combine(InitialDirectory, DefaultFileName));
            string source = Environment.GetEnvironmentVariable("MIDADOR_CAMERA_IMAGE");

            if (!string.IsNullOrEmpty(source))
            {
                File.Copy(source, path, true);
            }
            else
            {
                using (Bitmap bitmap = new Bitmap(640, 480))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.Clear(Color.White);
                    }
                    bitmap.Save(path, ImageFormat.Jpeg);
                }
            }

            FileName = path;
            return DialogResult.OK;
        }
    }
}
