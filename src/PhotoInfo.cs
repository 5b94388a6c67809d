using System;
using System.IO;
using MidaDor.Drawing;
using Newtonsoft.Json;

namespace MidaDor
{
    /// <summary>
    /// One photo of the camera roll: its file name in Settings.CameraFolder, the GPS point it was
    /// taken at, its cloud upload state and, once loaded, its thumbnail.
    /// </summary>
    public class PhotoInfo
    {
        public string fileName;
        public GpsPoint gpsPoint;
        public CloudStates cloudState;
        /// <summary>
        /// Loaded again after each start, so it is never saved with the settings.
        /// </summary>
        [JsonIgnore]
        public IImage thumbNail;

        public PhotoInfo()
        {
            gpsPoint = new GpsPoint();
        }

        public PhotoInfo(string fileName, GpsPoint point)
        {
            this.fileName = fileName;
            gpsPoint = point;
        }

        /// <summary>
        /// A photo found in the camera folder: its point is the one stored in the photo itself,
        /// or, for a photo without stored attributes, a point timed at the file's last write.
        /// </summary>
        public PhotoInfo(FileInfo info)
        {
            fileName = info.Name;
            AttributeList attributes;
            Utility.getPictureAttributes(fileName, out attributes, out gpsPoint);
            if (gpsPoint == null)
            {
                gpsPoint = new GpsPoint() { Time = info.LastWriteTimeUtc };
            }
        }

        public void loadThumbnail(uint size)
        {
            thumbNail = Utility.GetThumbnail(Path.Combine(Settings.CameraFolder, fileName), size);
        }
    }
}
