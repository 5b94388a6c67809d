/*
 * Takes a photo with the Windows Mobile camera dialog and records it along with a GPS point. It
 * first makes sure the photo folder exists and stamps the point with a time, and that time also
 * sets the file name. Once a photo is taken, group mode just adds it to the group list in Settings
 * and saves it. Otherwise the user enters attributes, which are saved. The file may then be
 * renamed from one attribute, and the photo is added under a lock to the shared camera roll.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows.Forms;

using Microsoft.WindowsMobile.Forms;

namespace MidaDor
{
    static class Camera
    {
        
        public static void take_picture(Form owner, GpsPoint gpsPoint)
        {


            // Lock and Time are set on this new GpsPoint, not on the caller's object.
            GpsPoint point = new GpsPoint(gpsPoint);
            point.Lock = Settings.GPSLocked;


            // The folder must exist, because the dialog opens there and the rename moves the file
            // into it; if it can't be created, the method stops before the camera opens.
            if (!Directory.Exists(Settings.CameraFolder))
            {
                try
                {
                    Directory.CreateDirectory(Settings.CameraFolder);
                }
                catch (Exception)
                {
                    MessageBox.Show("Could not create photo director : \n\n" + Settings.CameraFolder, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    return;
                }
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();

            // DateTime.MinValue means the incoming point has no time, so the current UTC time is
            // used instead.
            point.Time = (gpsPoint.Time == DateTime.MinValue) ? DateTime.UtcNow : gpsPoint.Time;

            CameraCaptureDialog captureDialog;

            // Underscores stand in for colons, which Windows file names cannot contain; the same
            // timestamp is reused if the file is renamed.
            String timestamp = point.Time.ToLocalTime().ToString("yyyy-MM-dd HH_mm_ss");

            try
            {
                captureDialog = new CameraCaptureDialog
                {
                    Owner = owner,
                    DefaultFileName = Settings.FilenamePrefix + " " + timestamp + ".jpg",
                    InitialDirectory = Settings.CameraFolder,
                    StillQuality = CameraCaptureStillQuality.High,
                    Mode = CameraCaptureMode.Still,
                    Title = "MidaDor+"

                };
            }
            catch (Exception e)
            {
                MessageBox.Show("Could start camera : \n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            DialogResult result = captureDialog.ShowDialog();

            // If the capture is cancelled, nothing is recorded.
            if (result != DialogResult.OK)
            {
                return;
            }

            // In group mode the attribute form is skipped, and the photo keeps the dialog's file
            // name.
            if (Settings.GroupPhotos)
            {
                Settings.GroupPhotosList.Add(new PhotoInfo(Path.GetFileName(captureDialog.FileName), point));
                Settings.SaveSettings();
            }
            else
            {

                frmAttributes pic_form = new frmAttributes();

                pic_form.photoAttrListName = Settings.DefaultList;

                // If the form is cancelled, the photo stays on disk but is not added to the camera
                // roll.
                if (pic_form.ShowDialog() != DialogResult.OK)
                {
                    pic_form.Dispose();
                    return;
                }

                try
                {
                    Utility.savePictureAttributes(Path.GetFileName(captureDialog.FileName), pic_form.photoAttrList, point);

                    // Copies the entered list, so that later edits to the form's list don't change
                    // the retained values.
                    Settings.RetainValuesList = new AttributeList()
                    {
                        AttrListName = pic_form.photoAttrList.AttrListName,
                        AttrList = new List<Attribute>(pic_form.photoAttrList.AttrList)
                    };

                    // Rename the file if the Settings.FilenameAttribute isn't set to NONE

                    String fileSource = captureDialog.FileName;

                    if (Settings.FilenameAttribute != UniqueIdEnum.None)
                    {
                        String attrValue = pic_form.photoAttrList.AttributeValue(Settings.FilenameAttribute);

                        // An empty value keeps the dialog's name; for example, prefix "P" and
                        // value "Oak7" give "P Oak7 <timestamp>.jpg" in CameraFolder.
                        if (attrValue != "")
                        {
                            fileSource = Settings.CameraFolder + @"\" + Settings.FilenamePrefix + " " + attrValue + " " + timestamp + ".jpg";
                            File.Move(captureDialog.FileName, fileSource);

                        }

                    }

                    PhotoInfo photoInfo = new PhotoInfo(Path.GetFileName(fileSource), point);

                    // The photo is queued for upload only when auto-send is on, the provider is
                    // "DropBox" and that session is logged in.
                    if (Settings.Cloud_AutoSend && Settings.Cloud_Provider == "DropBox" && Utility.dropBox.LoggedIn)
                    {
                        photoInfo.cloudState = CloudStates.Queued;
                    }

                    // The entry is keyed by the final file name, after any rename.
                    lock (Utility.cameraRoll.photoList)
                        Utility.cameraRoll.photoList.Add(Path.GetFileName(fileSource), photoInfo);

                    Utility.loadAllThumbnailsInBackground();

                    GC.Collect();
                    GC.WaitForPendingFinalizers();


                }
                catch (Exception e)
                {

                    // Any failure while saving attributes, renaming or registering the photo ends
                    // up here; the form is still disposed afterwards.
                    MessageBox.Show("Could not save photo: \n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                pic_form.Dispose();

   


            }
        }
    }
}
