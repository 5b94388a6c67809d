/*
 * Shows a live GPS position, fix quality, accuracy and laser rangefinder readings, and takes
 * photos tagged with either the current or the averaged position. Fixes arrive in one of two ways:
 * from WindowsGPS events when Settings.gps_port is "Internal", or as NMEA text on the serial port.
 * Both paths write into the shared Utility.CurPoint and then call Invoke with updateDataHandler,
 * so updateGPSData and updateDisplay run on the UI thread. The Settings flags GPSLocked and
 * GPSAveraged decide whether new fixes are ignored and whether a running mean is kept in
 * Utility.AvgPoint. Load resets this state and starts the GPS, and Closing detaches the handlers.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using System.Globalization;
using ppc = Microsoft.WindowsCE.Forms;
using MidaDor;
using MidaDor.Location;

using System.Linq;

namespace MidaDor
{
	public class frmGPS : System.Windows.Forms.Form {
		private MainMenu mainMenu1;
		private bool takingPicture = false;

		/// <summary>
		/// Thresholds that frmGPS_Load picks from Settings.RequiredAccuracy; a reading passes when
		/// cur_accuracy is no larger than the chosen one.
		/// </summary>
		const Double ACC_HIGH = 5, ACC_MED = 10, ACC_LOW = 20;

		/// <summary>
		/// Stays 9999 when RequiredAccuracy matches none of the three cases; the None setting also
		/// bypasses the check in updateDisplay and takePicture.
		/// </summary>
		private Double req_accuracy = 9999;
		/// <summary>
		/// Latest accuracy estimate, NaN until one is available; a NaN always fails the
		/// required-accuracy check.
		/// </summary>
		private Double cur_accuracy = Double.NaN;

		private WindowsGPS gps;

		/// <summary>
		/// Passed to Invoke from the GPS and serial event threads so that label updates run on the
		/// UI thread.
		/// </summary>
		private EventHandler updateDataHandler;
		/// <summary>
		/// Last device state from the internal GPS; receiving a new state also forces a display
		/// refresh.
		/// </summary>
		private GpsDeviceState device;
		/// <summary>
		/// Spinner frames, advanced one step per display update so the Sats title shows that
		/// updates keep arriving.
		/// </summary>
		private string[] twisterChars = new string[] { "|", "/", "–", "\\" };
		private int twisterPos = 0;
		/// <summary>
		/// Serial read buffer; each Read is capped at 4*1024 characters, which fits inside it.
		/// </summary>
		private char[] dataBuffer = new char[4 * 1024 + 1];
		/// <summary>
		/// Sentence-assembly state kept between DataReceived events: a sentence starts at '$' and
		/// ends at CR or LF, so partial sentences carry over from one event to the next.
		/// </summary>
		bool hasStarted = false;

		private Panel panel1;

		string data = "";
		private SerialPort serialGPS;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		private Label lblSatsTitle;
		private Label lblLat;
		private Label lblLon;
		private Label lblAltitude;
		private Label lblDateTime;
		private Label lblSats;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label lblMsg;
		private Label lblAccuracy;
		private Label label7;
		private Label lblLaserTitle;
		private Label lblLaser;
		private MenuItem menuItem3;
		private MenuItem menuItem4;
		private Label lblMisc;
		private Label lblGroupByPhoto;
		private Button btnGroupByPhoto;
		private MenuItem menuHelp;
		private MenuItem menuItem7;
		private MenuItem menuItem5;
		private MenuItem menuCameraRoll;
		private MenuItem menuGroupBy;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmGPS() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void frmGPS_Load(object sender, EventArgs e) {
		// Settings.RequiredAccuracyValues.None falls through the switch and leaves req_accuracy at
		// its initial value.
		switch (Settings.RequiredAccuracy) {
			case Settings.RequiredAccuracyValues.High:
				req_accuracy = ACC_HIGH;
				break;
			case Settings.RequiredAccuracyValues.Medium:
				req_accuracy = ACC_MED;
				break;
			case Settings.RequiredAccuracyValues.Low:
				req_accuracy = ACC_LOW;
				break;
		}

		

		updateDataHandler = new EventHandler(updateGPSData);
		// The laser object calls back into this form, and frmGPS_Closing clears both references
		// again.
		Settings.laserData.updateDataHandler = new EventHandler(UpdateLaserData);
		Settings.laserData.updateForm = this;

		// Fresh points and a zero count here mean every visit to this screen starts with no
		// position, no lock and no running average.
		Utility.CurPoint = new GpsPoint();
		Utility.AvgPoint = new GpsPoint();
		Settings.GPSAveraged = false;
		Settings.GPSLocked = false;
		Settings.GPSAveragePoints = 0;
		startGPS();
		// Draws the labels once before any GPS or laser data arrives, so they start with
		// placeholder values.
		UpdateLaserData(null, null);

		updateGPSData(null, null);
		

		UpdateGroupByPhotoData();
		}

		private void UpdateGroupByPhotoData()
		{
			lblGroupByPhoto.Visible = Settings.GroupPhotos;
			btnGroupByPhoto.Visible = Settings.GroupPhotos;
			// The End Group button is enabled only while grouping is on and at least one photo has
			// been collected.
			btnGroupByPhoto.Enabled = Settings.GroupPhotos && Settings.GroupPhotosList.Count > 0;
			
			lblGroupByPhoto.Text = "Group Photos: " + Settings.GroupPhotosList.Count;
		}

		private void UpdateLaserData(object sender, EventArgs args)
		{
			lblLaser.Visible = Settings.laserData.laserConnected;
			lblLaserTitle.Visible = Settings.laserData.laserConnected;

			if (Settings.laserData.laserConnected && Settings.laserData.hasDist)
			{
				// While averaging, the laser reading is stored on AvgPoint because that is the
				// point takePicture hands to the camera.
				if (Settings.GPSAveraged)
				{
					Utility.AvgPoint.LaserDistance   = Settings.laserData.horiz_distance;
					Utility.AvgPoint.LaserDirection  = Settings.laserData.azimuth;
				}
				else
				{
					Utility.CurPoint.LaserDistance   = Settings.laserData.horiz_distance;
					Utility.CurPoint.LaserDirection  = Settings.laserData.azimuth;
				}

				lblLaser.Text = Settings.FormatLaserDistance(Settings.laserData.horiz_distance) + " @ " + Settings.FormatLaserDirection(Settings.laserData.azimuth);
			}
			else
				lblLaser.Text = Settings.FormatLaserDistance(Double.NaN) + " @ " + Settings.FormatLaserDirection(Double.NaN);
		}
		
		/// <summary>
		/// Position labels show AvgPoint while averaging, but time, fix, satellites and accuracy
		/// always come from CurPoint.
		/// </summary>
		private void updateGPSData(object sender, EventArgs args) {
			GpsPoint point = Settings.GPSAveraged ? Utility.AvgPoint : Utility.CurPoint;

			lblLat.Text = Settings.FormatLat(point.Lat);
			lblLon.Text = Settings.FormatLon(point.Lon);
			lblAltitude.Text = Settings.FormatAltitude(point.Elev);

			lblSatsTitle.Text = "Sats " + twisterChars[twisterPos];
			twisterPos = (twisterPos + 1) % twisterChars.Count();
			// DateTime.MinValue marks a missing time; gps_LocationChanged tags time as UTC, so
			// ToLocalTime converts it for display.
			lblDateTime.Text = Utility.CurPoint.Time == DateTime.MinValue ? "---/--/---- --:--:--" : Utility.CurPoint.Time.ToLocalTime().ToString(CultureInfo.InvariantCulture);
			lblSats.Text = Utility.CurPoint.Pdop.ToString(CultureInfo.InvariantCulture);

			// Without a receiver accuracy, one is estimated as HDOP times 1.7 with a differential
			// fix or 5.4 without; e.g. HDOP 1.2 without differential gives 6.48, which fails High
			// (5) but passes Medium (10).
			if (Double.IsNaN(Utility.CurPoint.Accuracy) && !Double.IsNaN(Utility.CurPoint.Hdop) && Utility.CurPoint.Hdop > 0.1 && Utility.CurPoint.Fix > 0.5) {
				cur_accuracy = Utility.CurPoint.Hdop * (Utility.CurPoint.Diff ? 1.7 : 5.4);
			}
			else
				cur_accuracy = Utility.CurPoint.Accuracy;

			// A leading "~" marks an accuracy estimated from HDOP rather than reported directly.
			lblAccuracy.Text = (!Double.IsNaN(cur_accuracy) && Double.IsNaN(Utility.CurPoint.Accuracy)) ? "~" : "";
			lblAccuracy.Text += Settings.FormatAltitude(cur_accuracy);
			if (!Double.IsNaN(Utility.CurPoint.Hdop) && Utility.CurPoint.Hdop > 0.1 && Utility.CurPoint.Fix > 0.5)
				lblAccuracy.Text += " (hdop " + String.Format("{0:0.0} ", Utility.CurPoint.Hdop) + ")";

			// Fix values 1–3 give the fix dimension and 4 shows "Average"; any other value,
			// including 0, shows "no fix".
			switch (Utility.CurPoint.Fix) {
				case 1 :
					lblSats.Text  = "1d";
					lblSats.Text += Utility.CurPoint.Diff ? " diff" : " fix  ";
					break;
				case 2 :
					lblSats.Text  = "2d";
					lblSats.Text += Utility.CurPoint.Diff ? " diff" : " fix  ";
					break;
				case 3 :
					lblSats.Text  = "3d";
					lblSats.Text += Utility.CurPoint.Diff ? " diff" : " fix ";
					break;
				case 4 :
					lblSats.Text  = "Average";
					break;
				default :
					lblSats.Text  = "no fix";
					break;
			}
			if (Settings.GPSAveraged)
				lblMisc.Text = "Points Averaged = " + Settings.GPSAveragePoints;
			else
				lblMisc.Text = "";
			// A count of -1 means unknown and prints as "-"; e.g. 7 tracked with an unknown
			// in-view count gives " - sats : 7/-".
			if (Utility.CurPoint.SatInTrack >= 0 || Utility.CurPoint.SatInView >= 0) {
				lblSats.Text += " - sats : " + (Utility.CurPoint.SatInTrack < 0 ? "-" : Utility.CurPoint.SatInTrack.ToString(CultureInfo.InvariantCulture)) + "/" + (Utility.CurPoint.SatInView < 0 ? "-" : Utility.CurPoint.SatInView.ToString(CultureInfo.InvariantCulture));
			}

			updateDisplay();
		}

		/// <summary>
		/// Raised on the GPS event thread, not the UI thread.
		/// </summary>
		protected void gps_LocationChanged(object sender, LocationChangedEventArgs args)
		{
			// While locked or during picture capture, updates are dropped so CurPoint stays
			// frozen.
			if (Settings.GPSLocked || args.Position == null || takingPicture)	// Ignore GPS.
				return;

			GpsPosition pos = args.Position;

			if(pos.LatitudeValid && pos.LongitudeValid) {
				Utility.CurPoint.Lat = pos.Latitude;
				Utility.CurPoint.Lon = pos.Longitude;
				// Fix dimension is inferred from altitude validity: 3 when sea-level altitude is
				// valid, otherwise 2.
				Utility.CurPoint.Fix = pos.SeaLevelAltitudeValid ? 3 : 2;
				Utility.CurPoint.Diff = pos.DifferentialInUse;
				Utility.CurPoint.Elev = pos.SeaLevelAltitudeValid ? pos.SeaLevelAltitude : Double.NaN;
				if (Settings.GPSAveraged)
					updateAvg();
			}
			else
			{
				// An invalid position sets Fix 0, which shows "no fix" and turns the info labels
				// red.
				Utility.CurPoint.Lat = Double.NaN;
				Utility.CurPoint.Lon = Double.NaN;
				Utility.CurPoint.Fix = 0;
				Utility.CurPoint.Diff = false;
				Utility.CurPoint.Elev = Double.NaN;
			}

			Utility.CurPoint.Heading = pos.HeadingValid ? pos.Heading : Double.NaN;
			Utility.CurPoint.Hdop = pos.HorizontalDilutionOfPrecisionValid ? pos.HorizontalDilutionOfPrecision : Double.NaN;
			Utility.CurPoint.Pdop = pos.PositionDilutionOfPrecisionValid ? pos.PositionDilutionOfPrecision : Double.NaN;
			// -1 marks a satellite count the receiver did not report.
			Utility.CurPoint.SatInFix = pos.SatellitesInSolutionValid && pos.GetSatellitesInSolution() != null ? pos.GetSatellitesInSolution().Length : -1;
			Utility.CurPoint.SatInView = pos.SatellitesInViewValid && pos.GetSatellitesInView() != null ? pos.GetSatellitesInView().Length : -1;
			Utility.CurPoint.SatInTrack = pos.SatelliteCountValid ? pos.SatelliteCount : -1;
			Utility.CurPoint.Time = pos.TimeValid ? DateTime.SpecifyKind(pos.Time, DateTimeKind.Utc) : DateTime.MinValue;
			// Any exception thrown by Invoke, for example while the form is being torn down, is
			// discarded.
			if (!this.IsDisposed) {
				try {
					this.Invoke(updateDataHandler);
				}
				catch {}
			}
		}

		private void gps_DeviceStateChanged(object sender, DeviceStateChangedEventArgs args)
		{
			device = args.DeviceState;
			if (!this.IsDisposed) {
				try {
					this.Invoke(updateDataHandler);
				}
				catch {}
			}
		}


		/// <summary>
		/// Raised on the serial port's thread, not the UI thread.
		/// </summary>
		private void serialGPS_DataReceived(object sender, SerialDataReceivedEventArgs e) 
		{
			// The lock keeps overlapping events from interleaving reads into dataBuffer and the
			// shared sentence state.
			lock(this) {
				if (!serialGPS.IsOpen)
					return;
				// While locked, during capture, or with more than 2000 bytes queued, pending input
				// is thrown away rather than parsed, so the display is not left working through a
				// stale backlog.
				if (Settings.GPSLocked || takingPicture || serialGPS.BytesToRead > 2000) {
					try { serialGPS.DiscardInBuffer(); } 
					catch {}
					return;
				}

				bool processed = false;
				try {
					while(serialGPS.IsOpen && serialGPS.BytesToRead > 0) {
						int n = serialGPS.Read(dataBuffer, 0, Math.Min(4*1024, serialGPS.BytesToRead));
						for (int c=0; c<n; c++) {
							// Characters before the first '$' of a sentence are skipped.
							if (!hasStarted && dataBuffer[c] == '$') {
								hasStarted = true;
								data = "";
							}
							if (hasStarted) {
								if (dataBuffer[c] == '\r' || dataBuffer[c] == '\n') {
									if (!takingPicture) {
										Utility.CurPoint.ParseNMEA(data);
										processed = true;
										// Averaging steps once per $GPRMC sentence, so each fix is
										// counted once even though it spans several sentences.
										if (Settings.GPSAveraged && data.StartsWith("$GPRMC"))
											updateAvg();
									}
									data = "";
									hasStarted = false;
								}
								else
									data += dataBuffer[c];
							}
						}
					}
					// The UI is refreshed only when at least one complete sentence was parsed.
					if (!this.IsDisposed)
						if (processed)
							this.Invoke(updateDataHandler);
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Running mean: new = (old*n + x)/(n+1). E.g. an average of 10.0 over n=2 with a new value
		/// of 10.3 gives (20+10.3)/3 = 10.1. The first sample is copied as-is and marked Fix 4
		/// ("Average").
		/// </summary>
		private static void updateAvg() {
			if (Double.IsNaN(Utility.CurPoint.Lat) || Double.IsNaN(Utility.CurPoint.Lon))
				return;

			if (Settings.GPSAveragePoints == 0) {
				Utility.AvgPoint.Lat = Utility.CurPoint.Lat;
				Utility.AvgPoint.Lon = Utility.CurPoint.Lon;
				Utility.AvgPoint.Elev = Utility.CurPoint.Elev;
				Utility.AvgPoint.Fix = 4;
				Utility.AvgPoint.Diff = false;
			}
			else {
				Utility.AvgPoint.Lat = (Utility.AvgPoint.Lat*Settings.GPSAveragePoints + Utility.CurPoint.Lat) / (Settings.GPSAveragePoints+1);
				Utility.AvgPoint.Lon = (Utility.AvgPoint.Lon*Settings.GPSAveragePoints + Utility.CurPoint.Lon) / (Settings.GPSAveragePoints+1);
				// Elevation blends only samples that have an altitude, but it still divides by the
				// overall point count. If the average has no elevation yet, it is seeded with the
				// current one, so the blend returns that same value.
				if (!Double.IsNaN(Utility.CurPoint.Elev)) {
					if (Double.IsNaN(Utility.AvgPoint.Elev))
						Utility.AvgPoint.Elev = Utility.CurPoint.Elev;
					Utility.AvgPoint.Elev = (Utility.AvgPoint.Elev*Settings.GPSAveragePoints + Utility.CurPoint.Elev) / (Settings.GPSAveragePoints+1);
				}
			}

			// Counts accepted samples; it is reset to 0 by the lock and average toggles and after
			// each picture.
			Settings.GPSAveragePoints++;
		}
		
		private void menuItem1_Click(object sender, EventArgs e) {
			takePicture();
			UpdateGroupByPhotoData();
		}

		/// <summary>
		/// Colours, in priority order: locked is light blue; no fix is white on red; failing the
		/// required accuracy (when not averaging) is white on dark red; averaging paints the
		/// position labels white on dark blue.
		/// </summary>
		private void updateDisplay() {
			menuItem3.Checked = Settings.GPSLocked;
			menuItem4.Checked = Settings.GPSAveraged;

			menuGroupBy.Checked = Settings.GroupPhotos;
			Color colText = Color.Green, colBack = Color.White, colPosText, colPosColor;
			if (Settings.GPSLocked) {
				colText = Color.Green;
				colBack = Color.LightBlue;
				colPosText = Color.Green;
				colPosColor = Color.LightBlue;
			}
			else {
				if (Utility.CurPoint.Fix < 1) {
					colText = Color.White;
					colBack = Color.Red;
				}
				else if (Settings.RequiredAccuracy != Settings.RequiredAccuracyValues.None) {
					if (Double.IsNaN(cur_accuracy) || req_accuracy < cur_accuracy) {
						if (!Settings.GPSAveraged) {
							colText = Color.White;
							colBack = Color.DarkRed;
						}
					}
				}
				if (Settings.GPSAveraged) {
					colPosText = Color.White;
					colPosColor = Color.DarkBlue;			
				}
				else {
					colPosText = colText;
					colPosColor = colBack;			
				}
			}
			SetInfoTextColor(colText);
			SetInfoTextBackColor(colBack);
			SetPosTextColor(colPosText);
			SetPosTextBackColor(colPosColor);
		}

		private void SetPosTextColor(Color color)
		{
			lblLat.ForeColor =  color;
			lblLon.ForeColor =  color;
			lblAltitude.ForeColor =  color;
		}

		private void SetInfoTextColor(Color color)
		{
			lblAccuracy.ForeColor =  color;
			lblDateTime.ForeColor =  color;
			lblSats.ForeColor =  color;
		}

		private void SetTextColor(Color color)
		{
			SetPosTextColor(color);
			SetInfoTextColor(color);
		}

		private void SetPosTextBackColor(Color color)
		{
			lblLat.BackColor =  color;
			lblLon.BackColor =  color;
			lblAltitude.BackColor =  color;
		}

		private void SetInfoTextBackColor(Color color)
		{
			lblAccuracy.BackColor =  color;
			lblDateTime.BackColor =  color;
			lblSats.BackColor =  color;
		}

		private void SetTextBackColor(Color color)
		{
			SetPosTextBackColor(color);
			SetInfoTextBackColor(color);
		}

		private void menuItem2_Click(object sender, EventArgs e) {
		}

		private void frmGPS_Closed(object sender, EventArgs e) {
		}

		private void menuItem3_Click(object sender, EventArgs e) {
			// Lock and averaging are mutually exclusive: toggling the lock always ends averaging
			// and resets the sample count.
			Settings.GPSLocked = !Settings.GPSLocked;
			Settings.GPSAveraged = false;
			Settings.GPSAveragePoints = 0;

			updateGPSData(null, null);
		}

		private void takePicture() {
			// Refuses to shoot when an accuracy is required and the current one is unknown or
			// worse; an averaged position skips this check.
			if (Settings.RequiredAccuracy != Settings.RequiredAccuracyValues.None && (Double.IsNaN(cur_accuracy) || req_accuracy < cur_accuracy) && !Settings.GPSAveraged) {
				String msg = String.Format("Position accuracy is worse than the Required Accuracy:\n{0}",
					Settings.RequiredAccuracySubStr[(Int32)Settings.RequiredAccuracy]
					);
				MessageBox.Show(msg, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return;
			}

			// takingPicture makes both GPS paths ignore input during capture, and DoEvents lets
			// pending UI messages run before the camera takes over.
			takingPicture = true;
			Application.DoEvents();
			Camera.take_picture(this, Settings.GPSAveraged ? Utility.AvgPoint : Utility.CurPoint);
			takingPicture = false;
			// After each shot the average restarts from zero, and the lock is released when
			// Settings.ClearLock is set.
			Settings.GPSAveragePoints = 0;
            Utility.AvgPoint = new GpsPoint();
			if (Settings.ClearLock)
				Settings.GPSLocked = false;
			updateGPSData(null, null);
		}

		private void btnGroupByPhoto_Click(object sender, EventArgs e) {
			EnterGroupByPhotoAttributes();
		}


		/// <summary>
		/// Save values to retain for next picture
		/// </summary>
		void EnterGroupByPhotoAttributes()
		{
			frmAttributes frm = new frmAttributes();
			frm.photoAttrListName = Settings.DefaultList;
			// Cancelling leaves the collected group untouched for a later attempt.
			if (frm.ShowDialog() != DialogResult.OK)
				return;

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				
				// A copy of the entered attributes is kept in Settings.RetainValuesList.
				Settings.RetainValuesList = new AttributeList() { AttrListName = frm.photoAttrList.AttrListName, AttrList = new List<Attribute>(frm.photoAttrList.AttrList)};
				foreach (PhotoInfo pi in Settings.GroupPhotosList)
				{
					//set attributes
					Utility.savePictureAttributes(pi.fileName, frm.photoAttrList, pi.gpsPoint);

					//rename
					string oldFullFilename = System.IO.Path.Combine(Settings.CameraFolder, pi.fileName);
					// The file is renamed only when a filename attribute is configured and its
					// value is non-empty, e.g. prefix + " " + value + " 2020-01-31 14_05_09.jpg",
					// using the GPS time or, if absent, the file creation time.
					string fullFilename = oldFullFilename;

					if (Settings.FilenameAttribute != UniqueIdEnum.None)
					{
						// Use the picture tooltip
						string filename = frm.photoAttrList.AttributeValue(Settings.FilenameAttribute);

						if (filename != "")
						{
							System.IO.FileInfo f = new System.IO.FileInfo(fullFilename);
							DateTime creationTime = (pi.gpsPoint != null && pi.gpsPoint.Time != DateTime.MinValue) ? pi.gpsPoint.Time : f.CreationTime;
							DateTime dt = creationTime.ToLocalTime();
							string timestr = dt.ToString("yyyy-MM-dd HH_mm_ss");
							fullFilename = System.IO.Path.Combine(Settings.CameraFolder, Settings.FilenamePrefix + " " + filename + " " + timestr + ".jpg");
							System.IO.File.Move(oldFullFilename, fullFilename);
						}
					}

					pi.fileName = System.IO.Path.GetFileName(fullFilename);
					if (Settings.Cloud_AutoSend && Settings.Cloud_Provider == "DropBox" && Utility.dropBox.LoggedIn)
						pi.cloudState = CloudStates.Queued;


					// The camera-roll entry is stored under the final file name while holding a
					// lock on the shared list.
					lock (Utility.cameraRoll.photoList)
						Utility.cameraRoll.photoList[System.IO.Path.GetFileName(fullFilename)] = pi;
				}
			}
			catch (Exception e)
			{
				// An exception stops the loop; photos already processed keep their new attributes
				// and names.
				MessageBox.Show("Could not save group photos: \n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			}
			finally
			{
				// The group list is cleared and settings are saved even after an error, so any
				// photos not yet processed drop out of the group.
				try
				{
					Settings.GroupPhotosList.Clear();
					Settings.SaveSettings();
					Settings.SaveCameraRoll();
					UpdateGroupByPhotoData();
				}
				finally
				{
					Utility.loadAllThumbnailsInBackground();
					GC.Collect();
					GC.WaitForPendingFinalizers();
					Cursor.Current = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// The internal GPS is closed, while the serial port only loses its handler here and stays
		/// open.
		/// </summary>
		private void stopGPS()
		{
			try {
				if (gps != null) {
					gps.DeviceStateChanged -= gps_DeviceStateChanged;
					gps.LocationChanged -=  gps_LocationChanged;
					gps.Close();
				}
				if (serialGPS != null) {
					serialGPS.DataReceived -= serialGPS_DataReceived;
				}
			} catch (Exception) { }
		}

		private void startGPS()
		{
			try {
				// The internal GPS subscribes its handlers only when the object is first created;
				// reopening reuses it.
				if (Settings.gps_port == "Internal") {
					if (gps == null) {
						gps = new WindowsGPS();
						gps.DeviceStateChanged += gps_DeviceStateChanged;
						gps.LocationChanged += gps_LocationChanged;
					}
					if (!gps.Opened)
						gps.Open();
				} else {
					serialGPS.BaudRate = Settings.gps_baud;
					serialGPS.PortName = Settings.gps_port;
					serialGPS.ReadTimeout = 250;
					serialGPS.DataReceived += serialGPS_DataReceived;
					
					if (!serialGPS.IsOpen) {
						serialGPS.Open();
						// Input already buffered when the port opens is discarded before parsing
						// starts.
						serialGPS.DiscardInBuffer();
					}
				}
			} catch (System.Exception e) {
				// Start-up failures are shown in lblMsg instead of being thrown.
				lblMsg.Text = "Error : " + e.Message;
			}
		}

		/// <summary>
		/// Handlers are detached so GPS and laser events no longer call into this form once it
		/// closes, and the internal GPS is closed.
		/// </summary>
		private void frmGPS_Closing(object sender, CancelEventArgs e)
		{
			stopGPS();
			Settings.laserData.updateDataHandler = null;
			Settings.laserData.updateForm = null;
		}

		private void menuHelp_Click(object sender, EventArgs e)
		{
			frmHelp frm = new frmHelp();
			frm.helpPage = "WM-HelpCamera.html";
			frm.ShowDialog();
		}

		private void menuCameraRoll_Click(object sender, EventArgs e)
		{
			(new frmCameraRoll()).ShowDialog();
		}

		private void menuItem4_Click(object sender, EventArgs e)
		{
			// Toggling averaging always restarts the sample count and releases any lock.
			Settings.GPSAveraged = !Settings.GPSAveraged;
			Settings.GPSAveragePoints = 0;
			Settings.GPSLocked = false;

			updateGPSData(null, null);
		}

		private void menuGroupBy_Click(object sender, EventArgs e)
		{
			// The grouping choice is saved immediately and the group label and button are
			// refreshed.
			Settings.GroupPhotos = !Settings.GroupPhotos;
			Settings.SaveSettings();
			UpdateGroupByPhotoData();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// serialGPS was created inside the components container, so it is disposed along with
			// it.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGPS));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuGroupBy = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuCameraRoll = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblMsg = new System.Windows.Forms.Label();
			this.serialGPS = new System.IO.Ports.SerialPort(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblSatsTitle = new System.Windows.Forms.Label();
			this.lblLat = new System.Windows.Forms.Label();
			this.lblLon = new System.Windows.Forms.Label();
			this.lblAltitude = new System.Windows.Forms.Label();
			this.lblDateTime = new System.Windows.Forms.Label();
			this.lblSats = new System.Windows.Forms.Label();
			this.lblAccuracy = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lblLaserTitle = new System.Windows.Forms.Label();
			this.lblLaser = new System.Windows.Forms.Label();
			this.lblMisc = new System.Windows.Forms.Label();
			this.lblGroupByPhoto = new System.Windows.Forms.Label();
			this.btnGroupByPhoto = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Take Picture";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuHelp);
			this.menuItem2.MenuItems.Add(this.menuItem7);
			this.menuItem2.MenuItems.Add(this.menuGroupBy);
			this.menuItem2.MenuItems.Add(this.menuItem3);
			this.menuItem2.MenuItems.Add(this.menuItem4);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.MenuItems.Add(this.menuCameraRoll);
			this.menuItem2.Text = "Menu";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Text = "Help";
			this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Text = "-";
			// 
			// menuGroupBy
			// 
			this.menuGroupBy.Text = "Group Photos";
			this.menuGroupBy.Click += new System.EventHandler(this.menuGroupBy_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Lock GPS";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "Average GPS";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuCameraRoll
			// 
			this.menuCameraRoll.Text = "Camera Roll";
			this.menuCameraRoll.Click += new System.EventHandler(this.menuCameraRoll_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lblMsg);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 41);
			// 
			// lblMsg
			// 
			this.lblMsg.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.lblMsg.ForeColor = System.Drawing.Color.DarkRed;
			this.lblMsg.Location = new System.Drawing.Point(4, 4);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(223, 37);
			this.lblMsg.Text = "Click \'Take Picture\' when the GPS has a fix";
			// 
			// serialGPS
			// 
			this.serialGPS.BaudRate = 4800;
			this.serialGPS.PortName = "COM4";
			this.serialGPS.ReadTimeout = 500;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(70, 20);
			this.label1.Text = "Latitude";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 71);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(70, 20);
			this.label2.Text = "Longitude";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 94);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(70, 20);
			this.label3.Text = "Altitude";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(4, 117);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(70, 20);
			this.label4.Text = "Date/Time";
			// 
			// lblSatsTitle
			// 
			this.lblSatsTitle.Location = new System.Drawing.Point(4, 140);
			this.lblSatsTitle.Name = "lblSatsTitle";
			this.lblSatsTitle.Size = new System.Drawing.Size(70, 20);
			this.lblSatsTitle.Text = "Sats";
			// 
			// lblLat
			// 
			this.lblLat.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblLat.Location = new System.Drawing.Point(70, 48);
			this.lblLat.Name = "lblLat";
			this.lblLat.Size = new System.Drawing.Size(160, 20);
			// 
			// lblLon
			// 
			this.lblLon.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblLon.Location = new System.Drawing.Point(70, 71);
			this.lblLon.Name = "lblLon";
			this.lblLon.Size = new System.Drawing.Size(160, 20);
			// 
			// lblAltitude
			// 
			this.lblAltitude.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblAltitude.Location = new System.Drawing.Point(70, 94);
			this.lblAltitude.Name = "lblAltitude";
			this.lblAltitude.Size = new System.Drawing.Size(160, 20);
			// 
			// lblDateTime
			// 
			this.lblDateTime.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblDateTime.Location = new System.Drawing.Point(70, 117);
			this.lblDateTime.Name = "lblDateTime";
			this.lblDateTime.Size = new System.Drawing.Size(160, 20);
			// 
			// lblSats
			// 
			this.lblSats.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblSats.Location = new System.Drawing.Point(70, 140);
			this.lblSats.Name = "lblSats";
			this.lblSats.Size = new System.Drawing.Size(160, 20);
			// 
			// lblAccuracy
			// 
			this.lblAccuracy.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblAccuracy.Location = new System.Drawing.Point(70, 163);
			this.lblAccuracy.Name = "lblAccuracy";
			this.lblAccuracy.Size = new System.Drawing.Size(160, 20);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(4, 163);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(70, 20);
			this.label7.Text = "Accuracy";
			// 
			// lblLaserTitle
			// 
			this.lblLaserTitle.Location = new System.Drawing.Point(4, 186);
			this.lblLaserTitle.Name = "lblLaserTitle";
			this.lblLaserTitle.Size = new System.Drawing.Size(70, 20);
			this.lblLaserTitle.Text = "Laser";
			// 
			// lblLaser
			// 
			this.lblLaser.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.lblLaser.Location = new System.Drawing.Point(70, 186);
			this.lblLaser.Name = "lblLaser";
			this.lblLaser.Size = new System.Drawing.Size(160, 20);
			// 
			// lblMisc
			// 
			this.lblMisc.Location = new System.Drawing.Point(4, 210);
			this.lblMisc.Name = "lblMisc";
			this.lblMisc.Size = new System.Drawing.Size(226, 20);
			this.lblMisc.Text = "Misc Data";
			// 
			// lblGroupByPhoto
			// 
			this.lblGroupByPhoto.Location = new System.Drawing.Point(4, 234);
			this.lblGroupByPhoto.Name = "lblGroupByPhoto";
			this.lblGroupByPhoto.Size = new System.Drawing.Size(148, 20);
			this.lblGroupByPhoto.Text = "Group By Data";
			// 
			// btnGroupByPhoto
			// 
			this.btnGroupByPhoto.Location = new System.Drawing.Point(158, 234);
			this.btnGroupByPhoto.Name = "btnGroupByPhoto";
			this.btnGroupByPhoto.Size = new System.Drawing.Size(73, 20);
			this.btnGroupByPhoto.TabIndex = 18;
			this.btnGroupByPhoto.Text = "End Group";
			this.btnGroupByPhoto.Click += new System.EventHandler(this.btnGroupByPhoto_Click);
			// 
			// frmGPS
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.btnGroupByPhoto);
			this.Controls.Add(this.lblGroupByPhoto);
			this.Controls.Add(this.lblMisc);
			this.Controls.Add(this.lblLaser);
			this.Controls.Add(this.lblLaserTitle);
			this.Controls.Add(this.lblAccuracy);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.lblSats);
			this.Controls.Add(this.lblDateTime);
			this.Controls.Add(this.lblAltitude);
			this.Controls.Add(this.lblLon);
			this.Controls.Add(this.lblLat);
			this.Controls.Add(this.lblSatsTitle);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "frmGPS";
			this.Text = "GPS Status";
			this.Load += new System.EventHandler(this.frmGPS_Load);
			this.Closed += new System.EventHandler(this.frmGPS_Closed);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmGPS_Closing);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

	}
}
