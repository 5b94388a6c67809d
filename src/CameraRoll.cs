#region Using directives

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using System.Collections.Generic;
using MidaDor.Cloud;

#endregion

namespace MidaDor
{
    public class CameraRoll
    {
		public CameraRoll()
		{
			photoList = new PhotoInfoList();
		}

		#region Declarations
        public PhotoInfoList photoList;
		public System.EventHandler updateDataHandler;
		public Form updateForm;
		#endregion
		
        /// <summary>
        /// One line per photo, comma separated, so file names containing a comma will not read back
        /// correctly.
        /// </summary>
        static readonly string cameraRollFile = Path.Combine(Settings.AppDataPath, "CameraRoll.csv");
        static readonly RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"System\State\Hardware");
		
        public static void loadCameraRoll()
        {
			// The list is replaced before reading, so a missing or unreadable file leaves an empty
			// camera roll.
			Utility.cameraRoll.photoList = new PhotoInfoList();
            if (!File.Exists(CameraRoll.cameraRollFile)) return;
			
            try
            {
                using (StreamReader sr = new StreamReader(CameraRoll.cameraRollFile))
                {
                    while (!sr.EndOfStream)
                    {
						try
						{
							// Columns follow the order written by saveCameraRoll: name, ticks,
							// cloud state, latitude, longitude, fix.
							string[] line = sr.ReadLine().Split(',');
							PhotoInfo pi = new PhotoInfo
							{
								fileName = line[0],
								cloudState = (CloudStates)int.Parse(line[2]),
								gpsPoint = { 
									Time = new DateTime(long.Parse(line[1])),	// time
									Lat = line[3].Equals("NaN") ? double.NaN : double.Parse(line[3], CultureInfo.InvariantCulture),	// lattitude
									Lon = line[4].Equals("NaN") ? double.NaN : double.Parse(line[4], CultureInfo.InvariantCulture),	// Longitude
									Fix = int.Parse(line[5])	// Fix
								}
							};
							// A malformed line or a duplicate file name throws here and only that
							// line is skipped.
							Utility.cameraRoll.photoList.Add(pi.fileName, pi);
						}	
						catch 
						{}
                    }
                }
            }
            catch (Exception) 
			{
			}       
        }

 
        public static void saveCameraRoll()
        {
            try
            {
				if (!Directory.Exists(Settings.AppDataPath))
				{
					try { Directory.CreateDirectory(Settings.AppDataPath); }
					catch (Exception) 
					{ 
					}
				}
				
                using (StreamWriter sw = new StreamWriter(CameraRoll.cameraRollFile))
                lock (Utility.cameraRoll.photoList)
                {
					foreach (System.Collections.Generic.KeyValuePair<string,PhotoInfo> photo in Utility.cameraRoll.photoList)
					{
						// Invariant culture keeps a dot in the coordinates, so no comma splits a column.
						sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}",
										 photo.Value.fileName,
										 photo.Value.gpsPoint == null ? 0 : photo.Value.gpsPoint.Time.Ticks,
										 (int)photo.Value.cloudState,
										 		   photo.Value.gpsPoint == null ? double.NaN : photo.Value.gpsPoint.Lat, 	// lattitude
										 		   photo.Value.gpsPoint == null ? double.NaN : photo.Value.gpsPoint.Lon,	// Longitude
										 		   photo.Value.gpsPoint == null ? 0 : photo.Value.gpsPoint.Fix	// Fix
										 ));
					}
                }      
            }
            catch (Exception) 
			{
			}         
        }


        // check every photo in camera roll to see if the thumbnail is loaded
        public void reloadAllThumbnails()
        {
			// add any new images to the camera roll
			reloadCameraRoll();
			
			lock (photoList)
        	foreach(KeyValuePair<string,PhotoInfo> photo in this.photoList.Where(photo => photo.Value.thumbNail == null))
        	{   // higher res thumbnails for the high dpi/resolution screens
				photo.Value.loadThumbnail(Settings.highDPI?(uint)56:(uint)28);       		
        	}
        }

		public void reloadCameraRoll()
		{
			List<string> notFound = new List<string>();
			lock (photoList)
			try
			{
			// check for pictures that have been deleted from folder
		    // get array of files from folder
			string[] files = Directory.GetFiles(Settings.CameraFolder, "*.jpg");
			// reload camera roll
			foreach (KeyValuePair<string, PhotoInfo> photo in this.photoList)
			{
				// Keys are bare file names, so they are compared against the file name part of
				// each path.
				if (!files.Any(file => photo.Key.Equals(Path.GetFileName(file))))
					notFound.Add(photo.Key);
			}
			// any photo files not found are removed from the camera roll
			foreach (string photoFile in notFound)
					photoList.Remove(photoFile);
			
			// check for pics added since last camera roll save
			foreach (string file in files)
			{
				string fileName = Path.GetFileName(file);
				// look for file in camera roll
				if (!this.photoList.ContainsKey(fileName))
				{
					// not found in camera roll, add it
					FileInfo info = new FileInfo(file);
					// Photos found in the folder but not in the list are added with the state
					// PhotoInfo gives a new file.
					PhotoInfo picInfo = new PhotoInfo(info);
					this.photoList.Add(fileName, picInfo);
				}
			}
			// save updated camera roll
			Settings.SaveCameraRoll();
			}
			catch (SystemException)
            {
                throw;
            }
		}
		
        public static bool isWiFi()
        {
            // With no hardware state key, WiFi is assumed to be present.
            if (reg == null)
                return true;
            int wifiValue = (int)reg.GetValue("Wifi", 0);
            // Only the values 19 and 23 of the Wifi state count as connected.
            return ((wifiValue == 19) || (wifiValue == 23));
        }

        #region cloudUploadThread

        // This thread uploads needed pictures to the cloud.
        // Each cloud provider must have a unique method so they can be customized.
        public static void CloudUploadThread()
        {
        	// Delays start-up work so the app can finish loading before network calls begin.
        	Thread.Sleep(5000);
        	if (Utility.hasInternet())
        	{
        		Activation.VerifyMidaDor();
	        	Activation.CheckForUpdate(
	        	    ref Settings.Update_Notes,
	        	    ref Settings.Update_Link,
	        	    ref Settings.Update_Major,
	        	    ref Settings.Update_Minor,
	        	    ref Settings.Update_Build,
	        	    ref Settings.Update_Check,
	        	    ref Settings.Update_Available);
	        	Settings.SaveSettings();
        	}
        	Thread.Sleep(5000);
            
            while (true)
            {
                try
                {
                    // The camera and the thumbnail reload change the list on other threads, so
                    // this thread walks a copy taken under the list's lock.
                    KeyValuePair<string,PhotoInfo>[] photos;
                    lock (Utility.cameraRoll.photoList)
                        photos = Utility.cameraRoll.photoList.ToArray();
                    if ((Settings.Cloud_Provider == "DropBox") && Utility.dropBox.LoggedIn )
                        foreach (KeyValuePair<string,PhotoInfo> photo in photos)	
                        {
                            // Internet is checked per photo, so a lost connection leaves the
                            // remaining photos queued for a later pass.
                            if ((photo.Value.cloudState == CloudStates.Queued) && Utility.hasInternet())
                            {   // set up cloud path
                                string cloudPath = Settings.Cloud_Path;	// origin folder for uploads				
                                // A subfolder setting of None means uploads go straight into the
                                // cloud path.
                                if (Settings.Cloud_SubFolder != UniqueIdEnum.None)
                                {
                                    AttributeList attributes;
                                    GpsPoint gps;
                                    Utility.getPictureAttributes(
                                        photo.Value.fileName,
                                        out attributes,
                                        out gps);

                                        // get attribute value matching upoad subfolder selection
                                        string attrVal = attributes?.AttributeValue(Settings.Cloud_SubFolder);
                                        
                                        // Photos with no stored attributes, or no value for the
                                        // chosen attribute, go into the base folder instead of an
                                        // empty subfolder.
                                        if (!string.IsNullOrEmpty(attrVal))
                                            cloudPath += "\\" + attrVal;	// construst upload path
                                        
                                }

							// Marked Uploading before the call so the UI can show progress while
							// the upload blocks this thread.
							photo.Value.cloudState = CloudStates.Uploading;
                            try
                            {
                                // update UI
                                if ((Utility.cameraRoll.updateForm != null) && !Utility.cameraRoll.updateForm.IsDisposed &&
                                		(Utility.cameraRoll.updateDataHandler != null))
                                    Utility.cameraRoll.updateForm.Invoke(Utility.cameraRoll.updateDataHandler);

                                // Any upload that returns false or throws becomes Error and is not
                                // retried, since only Queued photos are picked up.
                                photo.Value.cloudState = Utility.dropBox.UploadFile(
                                          photo.Value.fileName,
                                          cloudPath)?CloudStates.Uploaded:CloudStates.Error;	// add correct subfolder
                            }
                            catch (Exception)
                            {
                                // A throw from the upload or the UI update must not leave the
                                // photo Uploading, which nothing picks up again.
                                photo.Value.cloudState = CloudStates.Error;
                            }
							
                           	// update UI
                            if ((Utility.cameraRoll.updateForm != null) && !Utility.cameraRoll.updateForm.IsDisposed &&
                            		(Utility.cameraRoll.updateDataHandler != null))
                                Utility.cameraRoll.updateForm.Invoke(Utility.cameraRoll.updateDataHandler);
	                        // Saved after each photo so a crash loses at most the state of the
	                        // current upload.
	                        Settings.SaveCameraRoll();
                            }
                        }

                }
                catch (Exception)
                	{
                	}
                
                // Polls every two seconds for newly queued photos.
                Thread.Sleep(2000);
            }
        }    
        #endregion
    }
}
