/*
 * Static helpers shared across the program: global GPS points and managers, background thread
 * startup, device folder lookup, image and thumbnail loading, connectivity probes, owner-drawn
 * list rows, and saving and loading a photo's attribute trailer. savePictureAttributes builds an
 * XML list of attributes in memory, encrypts it and appends it to the photo file, followed by a
 * run of marker chars and a size. Before appending, truncateGseSection cuts off any earlier
 * trailer. getPictureAttributes finds the marker from the end of the file, decrypts the XML and
 * rebuilds an AttributeList and a GpsPoint from it. The public draw helpers paint the row
 * background and text first and then place the images on top.
 */
namespace MidaDor
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Drawing.Imaging;
    using System.Drawing;
    using MidaDor.Maps;
    using System.Runtime.CompilerServices;
    
    using MidaDor.Controls;
    using MidaDor.Drawing;
    using System.IO;
    using System.Reflection;
    using MidaDor.Cloud.DropBox;
    using System.Threading;
    using System.Xml;
    using System.Security;

    internal static class Utility
    {
        /// <summary>
        /// Process-wide points held in static fields, so every caller reads and changes the same
        /// two instances.
        /// </summary>
        public static GpsPoint CurPoint = new GpsPoint();
        public static GpsPoint AvgPoint = new GpsPoint();
        public static CameraRoll           cameraRoll = new CameraRoll();
        public static DropBox              dropBox = new DropBox();
        public static MapManager           mapManager = new MapManager();

        /// <summary>
        /// Epoch shared by the writer and the reader: times are saved as milliseconds since this
        /// moment and restored by adding ticks to it.
        /// </summary>
        private static readonly DateTime JanFirst1970 = new DateTime(1970, 1, 1);
        /// <summary>
        /// Marker written after the encrypted section. Readers look for it 12 bytes before the end
        /// of the file: 8 single-byte chars plus the 4-byte size that follows.
        /// </summary>
        private static readonly char[] magicNumber = new char[] { '\0', '\0', '\0', 'G', 'S', 'E', '0', '1' };
        private static readonly Brush selectedFontBrush = new SolidBrush(Color.White);
        private static readonly Brush fontBrush = new SolidBrush(Color.Black);
        private static readonly Font fontBold = new Font("Tahoma", 9, FontStyle.Bold);
        private static readonly Font fontBoldCameraRoll = new Font("Tahoma", 8, FontStyle.Bold);
        private static readonly Font fontRegular = new Font("Tahoma", 8, FontStyle.Regular);
        private static readonly Pen lineSep = new Pen(Color.Silver);

        /// <summary>
        /// Held in a static field so other code can reach the upload thread; each
        /// startCloudUploadThread call replaces the reference with a new thread.
        /// </summary>
        public static System.Threading.Thread cloudUploadThread;

        /// <summary>
        /// P/Invoke into the device's core library, which fills lpszPath with the path of the
        /// special folder named by nFolder.
        /// </summary>
        [DllImport("coredll.dll")]
        static extern int SHGetSpecialFolderPath(
            IntPtr hwndOwner,
            StringBuilder lpszPath,
            int nFolder,
            int fCreate);

        public static void loadAllThumbnailsInBackground()
        {
            // The thread is not kept. Being a background thread, it does not keep the process
            // alive at exit, and BelowNormal priority lets the UI thread run first.
            Thread t = new Thread(cameraRoll.reloadAllThumbnails)
            {
                IsBackground = true,
                Name = "reloadAllThumbnails",
                Priority = ThreadPriority.BelowNormal
            };

            t.Start();
        }
        public static void startCloudUploadThread()
        {
            // Same background, low-priority setup as the thumbnail loader, but the thread is
            // stored in cloudUploadThread.
            cloudUploadThread = new Thread(CameraRoll.CloudUploadThread)
            {
                IsBackground = true,
                Name = "cloudUploadThread",
                Priority = ThreadPriority.BelowNormal
            };

            cloudUploadThread.Start();
        }
   
        public static string getProgramFilesPath()
        {
            // The 255-char capacity is the buffer size the native call writes into; fCreate 0 asks
            // it not to create the folder.
            StringBuilder path = new StringBuilder(255);
            Utility.SHGetSpecialFolderPath(IntPtr.Zero, path, 0x26, 0);
            return path.ToString();
        }

        public static string getPicturesPath()
        {
            StringBuilder path = new StringBuilder(255);
            Utility.SHGetSpecialFolderPath(IntPtr.Zero, path, 0x27, 0);
            return path.ToString();
        }

        public static string getHomeDir()
        {
            // CodeBase is a URI of the executing assembly; its local path's folder is the one the
            // program runs from.
            return System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
        }

        public static string getListsDir()
        {
            // Subfolder of the program's run folder; it is not checked for existence here.
            return System.IO.Path.Combine(getHomeDir(), "Lists");
        }

        public static string getHelpDir()
        {
            return System.IO.Path.Combine(getHomeDir(), "Help");
        }

        public static IImage GetImage(string fileName)
        {
            // Every exception from the imaging factory is swallowed, so a missing or undecodable
            // file yields null rather than a throw.
            IImage pImage = null;
            try
            {
                IImagingFactory pImagingFactory = ImagingFactory.GetImaging();
                pImagingFactory.CreateImageFromFile(fileName, out pImage);
            }
            catch (Exception)     /* suppress exceptions */
            {
            }
            return pImage;
        }
 
        public static bool hasInternet()
        {
            try
            {
                // A successful name lookup counts as online. Any exception, such as no network or
                // failed resolution, returns false.
                System.Net.Dns.GetHostEntry ( "www.google.com" ) ;
                return true ;
            }
            catch
            {
                return false ;
            }
        }
        public static bool HasInternetConnection()
        {
            try
            {
                // Unlike hasInternet, this makes a full HTTP request with a 30-second timeout and
                // succeeds only when the response status is OK.
                System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://www.fieldphoto.example");
                req.Timeout = 30000;
                if (req.Credentials == null)
                {
                    req.Credentials = System.Net.CredentialCache.DefaultCredentials;
                }
                // Default credentials are filled in only where none are set, so credentials
                // configured elsewhere are kept.
                if (req.Proxy != null && req.Proxy.Credentials == null )
                {
                    req.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                }
                System.Net.HttpWebResponse res = (System.Net.HttpWebResponse)req.GetResponse();
                if (res != null && (res.StatusCode.ToString().Equals("OK")))
                {
                    res.Close();
                    return true;
                }
            }
            catch
            {
                // Every failure, including timeouts and non-success statuses that raise
                // WebException, falls through to false.
                ;
            }
            return false;
        }
       public static IImage GetImage(byte[] buf)
        {
            IImagingFactory pImagingFactory = ImagingFactory.GetImaging();
            IImage pImage;
            // Unlike the file overload, failures here are not caught and reach the caller, and a
            // null buf throws on buf.Length before the call.
            pImagingFactory.CreateImageFromBuffer(buf, (uint)buf.Length, BufferDisposalFlag.BufferDisposalFlagGlobalFree, out pImage);
            return pImage;
        }
        public static IImage GetThumbnail(string fileName, uint size)
        {
            // GetImage returns null for a missing or unreadable file, which gives no thumbnail.
            IImage pImage = GetImage(fileName);
            IImage thumbnail;
            if (pImage == null)
                return null;
            try
            {
                // Thumbnail is square, size by size pixels.
                pImage.GetThumbnail(size, size, out thumbnail);
            }
            finally
            {
                // The full image is released whether or not GetThumbnail throws. The caller owns
                // only the returned thumbnail.
                if (Marshal.IsComObject(pImage))
                    Marshal.ReleaseComObject(pImage);
            }
            return thumbnail;
        }

        public static void savePictureAttributes(string photoName, AttributeList attrList, GpsPoint point)
        {
            // The photo must already exist in the camera folder, because truncateGseSection opens
            // it without creating it.
            string full_name = Path.Combine(Settings.CameraFolder, photoName);

            // write the XML
            StringBuilder sb = new StringBuilder();
            // The XML is built in a string builder so the whole document can be encrypted as a
            // single string.
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("PhotoAttributeCollection");

                // first write our special attributes
                if (attrList.AttrListName != null)
                {
                    writeDataAttribute(writer, "ListName", attrList.AttrListName);
                }
                if (point != null)
                {
                    // NaN marks an unknown reading, and that attribute is then left out. Eight
                    // optional decimals turn 47.123456789 into 47.12345679.
                    if (!double.IsNaN ( point.Lat ))
                    {
                        writeDataAttribute(writer, "Latitude", string.Format("{0:0.########}", point.Lat));
                    }
                    if (!double.IsNaN(point.Lon))
                    {
                        writeDataAttribute(writer, "Longitude", string.Format("{0:0.########}", point.Lon));
                    }
                    if (!double.IsNaN(point.Elev))
                    {
                        writeDataAttribute(writer, "Altitude", string.Format("{0:0.##}", point.Elev));
                    }
                    // Milliseconds since the epoch: a Time of 1970-01-01 00:00:01.5 is written as
                    // 1500.
                    writeDataAttribute(writer, "Time", string.Format("{0}", (long)(point.Time - JanFirst1970).TotalMilliseconds));
                    writeDataAttribute(writer, "Lock", string.Format("{0}", point.Lock ? 1 : 0));
                    if (!double.IsNaN(point.Heading) || !double.IsNaN(point.LaserDirection))
                    {
                        // LaserDirection wins over Heading when both are known. On load this value
                        // comes back into Heading.
                        writeDataAttribute(writer, "ImageDirection", string.Format("{0:0.##}", ! double.IsNaN(point.LaserDirection) ? point.LaserDirection : point.Heading));
                    }
                    if (!double.IsNaN(point.LaserDistance) )
                    {
                        writeDataAttribute(writer, "DestinationDistance", string.Format("{0:0.##}", point.LaserDistance));
                    }
                    if (!double.IsNaN(point.LaserDirection))
                    {
                        writeDataAttribute(writer, "DestinationBearing", string.Format("{0:0.##}", point.LaserDirection));
                    }
                    writeDataAttribute(writer, "Diff", string.Format("{0}", point.Diff ? 1 : 0));
                    writeDataAttribute(writer, "Fix", string.Format("{0}", point.Fix));
                    if (!double.IsNaN(point.Pdop))
                    {
                        writeDataAttribute(writer, "HorizontalAccuracy", string.Format("{0:0.##}", point.Pdop));
                    }
                }
                // Uses the point's time unless there is no point or its time is MinValue, and then
                // falls back to now. The result is converted to local time before the millisecond
                // count.
                writeDataAttribute(writer, "LocalTime", string.Format("{0}", (long)((((point != null && point.Time != DateTime.MinValue ) ? point.Time : DateTime.Now).ToLocalTime() - JanFirst1970).TotalMilliseconds)));

                // add program version
                AssemblyName myAssemblyName = Assembly.GetExecutingAssembly().GetName();
                writeDataAttribute(writer, "MidaDor+ Version", myAssemblyName.Version.Major + "." + myAssemblyName.Version.Minor + "." + myAssemblyName.Version.Build);
                // Account fields that are null produce no element, because writeAttribute skips
                // null values.
                writeDataAttribute(writer, "PricePoint", Settings.AccountIdentifier);
                writeDataAttribute(writer, "MachineCode", Settings.AccountMachineCode);
                writeDataAttribute(writer, "SkinId", Settings.AccountSkinID);
                writeDataAttribute(writer, "Platform", getOSVers());
                writeDataAttribute(writer, "SerialNumber", Settings.AccountSerialNumber);
                writeDataAttribute(writer, "UserName", Settings.AccountName);
                writeDataAttribute(writer, "UserEmail", Settings.AccountEmail);
                writeDataAttribute(writer, "GUID", Guid.NewGuid().ToString());
                foreach (Attribute attr in attrList.AttrList)
                {
                    writeAttribute(writer, attr);
                }

                writer.WriteEndElement();
            }

            // Removes the previous trailer first, so saving twice replaces the attributes instead
            // of stacking two sections.
            truncateGseSection(full_name);
 
            FileStream fs = new FileStream(full_name, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            BinaryWriter bw = new BinaryWriter(fs);

            // The 5-char prefix travels with the ciphertext. The reader takes chars 3 to 4 ("01")
            // as the key and everything from index 5 as the ciphertext.
            string sCryptoString = "GSE01" + Encryption.EncryptString(sb.ToString(), "01");

            // write our end of file section
            bw.Write(sCryptoString);
            // After the length-prefixed string come the marker chars and then the trailer size.
            // With a 300-char string the size is 300 + 4 + 8 = 312.
            bw.Write(magicNumber);
            bw.Write(sCryptoString.Length + 4 + magicNumber.Length);

            // Closing the BinaryWriter also closes fs; the second Close has no further effect.
            bw.Close();
            fs.Close();
        }

        private static void writeDataAttribute(XmlWriter textWriter, string name, string value)
        {
            var attr = new MidaDor.Attribute()
            {
                Name = name,
                Value = value,
                UniqueID = MidaDor.UniqueIdEnum.None

            };
            writeAttribute(textWriter, attr);
        }

        private static void writeAttribute(XmlWriter textWriter, MidaDor.Attribute attr)
        {
            // An attribute with a missing name or value writes nothing at all, not even an empty
            // element.
            if (attr == null || attr.Name == null || attr.Value == null)
            {
                return;
            }
            // write all of our attributes

            textWriter.WriteStartElement("Attribute");
            textWriter.WriteStartElement("Name");
            textWriter.WriteString(attr.Name);
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Value");
            textWriter.WriteString(attr.Value);
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("UniqueID");
            // With no unique id the name itself is written, so the reader can map it back through
            // NameToUniqueID.
            textWriter.WriteString(attr.UniqueID == UniqueIdEnum.None ? attr.Name : attr.UniqueID.ToString());
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("DisplayIndex");
            textWriter.WriteString(string.Format("{0}", attr.DisplayOrder));
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Visible");
            // Visible is always written as 1 and is never read back by getPictureAttributes.
            textWriter.WriteString("1");
            textWriter.WriteEndElement();
            textWriter.WriteEndElement();
        }

        public static void truncateGseSection(string fileName)
        {
            // The file is opened outside the try, so a missing or locked file throws to the
            // caller. Only errors after opening are swallowed.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

            // seek to end of file
            fs.Seek(0, SeekOrigin.End);

            BinaryReader br = new BinaryReader(fs);

            try
            {

                // find our end of file attribute
                br.BaseStream.Seek(-(4 + magicNumber.Length), SeekOrigin.End);
                // If the file is shorter than 12 bytes, the seek throws and the exception is
                // swallowed. After the marker, the int size is read and the file is cut by size +
                // 2 bytes: for a size of 312 it shrinks by 314.
                char[] c = br.ReadChars(magicNumber.Length);
                // The loop compares the marker chars up to the one before last. A mismatch means
                // there is no trailer, and the file is left untouched.
                for (int i = 0; i < magicNumber.Length - 1; i++)
                {
                    if (c[i] != magicNumber[i])
                    {
                        return;
                    }
                }
                // we have our magic number, read size of GSE section
                Int32 size = br.ReadInt32();

                // truncate
                fs.SetLength(fs.Length - size - 2);
            }
            catch (Exception)   /* suppress exceptions since we really don't care */
            {

            }
            finally
            {
                // Closing the reader also closes the shared stream.
                br.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Both outputs stay null when the file has no marker, and are reset to null on any
        /// exception. Otherwise they hold the parsed list and point.
        /// </summary>
        public static void getPictureAttributes(string filename, out AttributeList attrList, out GpsPoint gpsPoint)
        {
            attrList = null;
            gpsPoint = null;
            string full_name = Path.Combine(Settings.CameraFolder, filename);
            try
            {
                FileStream fs = new FileStream(full_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                BinaryReader br = new BinaryReader(fs);

                try
                {
                    // find our end of file attribute
                    br.BaseStream.Seek(-(4 + magicNumber.Length), SeekOrigin.End);
                    // Same trailer check as truncateGseSection: the marker sits 12 bytes from the
                    // end, and the Int32 size follows it.
                    char[] c = br.ReadChars(magicNumber.Length);
                    for (int i = 0; i < magicNumber.Length - 1; i++)
                    {
                        if (c[i] != magicNumber[i])
                        {
                            return;
                        }
                    }
                    // we have our magic number, read size of GSE section
                    Int32 size = br.ReadInt32();

                    // read GSE section
                    fs.Seek(-size, SeekOrigin.End);
                    // Seeking back size bytes lands at the first char of the stored string, past
                    // its length prefix. Reading size - 12 chars stops before the marker. For size
                    // 312 that is 300 chars.
                    char[] xml = br.ReadChars(size - (4 + magicNumber.Length));
                    string sXml = new string(xml);
                    // Splits the "GSE01" prefix: chars 3 and 4 become the key, and the rest after
                    // index 5 is decrypted to XML.
                    sXml = Encryption.DecryptString(sXml.Substring(5), sXml.Substring(3, 2));

                    // create an XML document
                    XmlDocument xmlDoc = new XmlDocument();
                    // Malformed XML or a failed decryption throws here and ends in the outer catch
                    // with both outputs null.
                    xmlDoc.LoadXml(sXml);
                    attrList = new AttributeList();
                    gpsPoint = new GpsPoint();

                    // navigate all of the XML
                    XmlNodeList attributeCollectionNode = xmlDoc.GetElementsByTagName("PhotoAttributeCollection");
                    foreach (XmlNode attributeNode in attributeCollectionNode)
                    {
                        foreach (XmlNode childNode in attributeNode.ChildNodes)
                        {
                            if (childNode.Name == "Attribute")
                            {
                                MidaDor.Attribute attr = null;
                                // Children are read in document order, and one attribute is built
                                // across them. A Name or Value that comes after DisplayIndex would
                                // land on a fresh object that is never stored.
                                foreach (XmlNode node in childNode.ChildNodes)
                                {
                                    if (attr == null)
                                    {
                                        attr = new MidaDor.Attribute();
                                    }

                                    if (node.Name == "Name")
                                    {
                                        attr.Name = node.InnerText;
                                    }
                                    if (node.Name == "Value")
                                    {
                                        attr.Value =  node.InnerText;
                                    }
                                    if (node.Name == "UniqueID")
                                    {
                                        attr.UniqueID = AttributeList.NameToUniqueID(node.InnerText);
                                    }
                                    if (node.Name == "DisplayIndex")
                                    {
                                        // DisplayIndex is the trigger that finishes an attribute.
                                        // The writer emits it after Name, Value and UniqueID, so
                                        // those are already set when the switch runs.
                                        attr.DisplayOrder = int.Parse(node.InnerText);


                                        // Known names go back into GpsPoint or the list name
                                        // instead of the attribute list. A non-numeric value makes
                                        // Parse throw and discards the whole result.
                                        switch (attr.Name )
                                        {
                                            case "ListName":
                                                attrList.AttrListName = attr.Value;
                                                break;
                                            case "Latitude":
                                                gpsPoint.Lat = double.Parse(attr.Value);
                                                break;
                                            case "Longitude":
                                                gpsPoint.Lon = double.Parse(attr.Value);
                                                break;
                                            case "Altitude":
                                                gpsPoint.Elev = double.Parse(attr.Value);
                                                break;
                                            case "Time":
                                                // Reverses the save: 1500 ms becomes 15,000,000
                                                // ticks past the epoch, marked as UTC.
                                                gpsPoint.Time = new DateTime( (long.Parse ( attr.Value ) * 10000) + JanFirst1970.Ticks, DateTimeKind.Utc );
                                                break;
                                            case "Lock":
                                                // Only the exact text "1" means true, matching the 1
                                                // or 0 written on save.
                                                gpsPoint.Lock = attr.Value == "1" ;
                                                break;
                                            case "Diff":
                                                gpsPoint.Diff = attr.Value == "1";
                                                break;
                                            case "HorizontalAccuracy":
                                                gpsPoint.Pdop = double.Parse (attr.Value);
                                                break;
                                            case "DestinationBearing":
                                                gpsPoint.LaserDirection = double.Parse(attr.Value);
                                                break;
                                            case "DestinationDistance":
                                                gpsPoint.LaserDistance = double.Parse(attr.Value);
                                                break;
                                            case "Fix":
                                                gpsPoint.Fix = int.Parse (attr.Value);
                                                break;
                                            case "ImageDirection":
                                                gpsPoint.Heading = double.Parse(attr.Value);
                                                break;
                                            default:
                                                // Other attributes are kept only when NameToUniqueID
                                                // gave a unique id other than None.
                                                if (attr.UniqueID != UniqueIdEnum.None)
                                                {
                                                    attrList.AttrList.Add(attr);
                                                }
                                                break;
                                        }
                                        // Resetting means the trailing Visible child starts a new
                                        // attribute that is never stored.
                                        attr = null;
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The finally closes the reader and the stream on every exit path, including
                    // the early return when the marker does not match.
                    if (br != null)
                    {
                        br.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            catch (Exception)   /* suppress exceptions since we really don't care */
            {
                // Clears any partly filled results, so callers see either a complete parse or
                // nulls.
                attrList = null;
                gpsPoint = null;
            }
        }

        private static void DrawRow_CameraRoll(DrawListViewItemEventArgs e, int imageWidth, int fix )
        {
            // A selected row gets a rounded blue gradient with 8-pixel corners. Other rows get a
            // horizontal gradient from white.
            if (e.Item.Selected)
            {
                Rectangle r = new Rectangle(1, e.Bounds.Top, e.Bounds.Width - 1, e.Bounds.Height);
                GraphicsExtension.DrawGradientRoundedRectangle(e.Graphics, r, Color.FromArgb(132, 178, 222), Color.FromArgb(0, 101, 189), Color.FromArgb(0, 101, 189), new Size(8, 8));
            }
            else
            {
                // A fix of 0 tints the unselected row's gradient end reddish instead of grey.
                GraphicsExtension.FillGradientRectangle(e.Graphics, e.Bounds, Color.White, fix == 0 ? Color.FromArgb(255, 245, 245) : Color.FromArgb(245, 245, 245), FillDirection.Horizontal);
            }

            // Line height is measured with fontBold even though the text is drawn with
            // fontBoldCameraRoll. The second line starts that height plus 2 pixels below the
            // first.
            SizeF fontBoldSize = e.Graphics.MeasureString(e.Item.Text, fontBold);
            int fontTopOffset = 2;

            int offsetFromImage = 8 + imageWidth;
            Rectangle textRectLine1 = new Rectangle(e.Bounds.Left + offsetFromImage, e.Bounds.Top + fontTopOffset, e.Bounds.Width - offsetFromImage, (int)fontBoldSize.Height);
            fontTopOffset += (int)fontBoldSize.Height + 2;
            Rectangle textRectLine2 = new Rectangle(e.Bounds.Left + offsetFromImage, e.Bounds.Top + fontTopOffset, e.Bounds.Width - offsetFromImage, (int)fontBoldSize.Height);

            if (!e.Item.Selected)
            {
                e.Graphics.DrawString(e.Item.Text, fontBoldCameraRoll, fontBrush,
                    textRectLine1, new StringFormat(StringFormatFlags.NoWrap));
                // Each item must have at least two subitems, because SubItems[1] supplies the
                // second line.
                e.Graphics.DrawString(e.Item.SubItems[1].Text, fontRegular, fontBrush,
                    textRectLine2);
            }
            else
            {
                e.Graphics.DrawString(e.Item.Text, fontBoldCameraRoll, selectedFontBrush,
                    textRectLine1, new StringFormat(StringFormatFlags.NoWrap));
                e.Graphics.DrawString(e.Item.SubItems[1].Text, fontRegular, selectedFontBrush,
                    textRectLine2);
            }
        }

        private static void DrawSettingsRow(DrawListViewItemEventArgs e) 
        {
            // The background rectangle is inset 1 pixel at the top and bottom, which leaves room
            // for the separator drawn along the row bottom.
            Rectangle r = new Rectangle ( 1, e.Bounds.Top  + 1, e.Bounds.Width - 1, e.Bounds.Height - 2 ) ;
            if (e.Item.Selected)
            {
                GraphicsExtension.DrawGradientRoundedRectangle(e.Graphics, r, Color.FromArgb(132, 178, 222), Color.FromArgb(0, 101, 189), Color.FromArgb(0, 101, 189), new Size(8, 8));
            }
            else
            {
                // Unselected rows are filled with selectedFontBrush, which is white.
                e.Graphics.FillRectangle(selectedFontBrush, 1, e.Bounds.Top + 1, e.Bounds.Width - 1, e.Bounds.Height - 2);
            }
            e.Graphics.DrawLine(lineSep, 0, e.Bounds.Bottom, e.Bounds.Right, e.Bounds.Bottom);

            SizeF fontBoldSize = e.Graphics.MeasureString(e.Item.Text, fontBold);
            int fontTopOffset = 2;

            // is this an option?  Set offset to fit the check circle, otherwise set left edge to fit small jot icon
            int offsetFromImage = e.Item.Tag != null ? (Settings.highDPI ? 72 : 40) : 6;
            // Example: a row with a Tag on a high-DPI screen starts its text at left + 72; a row
            // without a Tag starts at left + 6.
            Rectangle textRectLine1 = new Rectangle(e.Bounds.Left + offsetFromImage, e.Bounds.Top + fontTopOffset, e.Bounds.Width - offsetFromImage, (int)fontBoldSize.Height);
            fontTopOffset += (int)fontBoldSize.Height +2;
            Rectangle textRectLine2 = new Rectangle(e.Bounds.Left + offsetFromImage, e.Bounds.Top + fontTopOffset, e.Bounds.Width - offsetFromImage, (int)fontBoldSize.Height);

            if (!e.Item.Selected)
            {
                e.Graphics.DrawString(e.Item.Text, fontBold, fontBrush, textRectLine1, new StringFormat(StringFormatFlags.NoWrap));
                e.Graphics.DrawString(e.Item.SubItems[1].Text, fontRegular, fontBrush, textRectLine2, new StringFormat(StringFormatFlags.NoWrap));
            }
            else
            {
                e.Graphics.DrawString(e.Item.Text, fontBold, selectedFontBrush, textRectLine1, new StringFormat(StringFormatFlags.NoWrap));
                e.Graphics.DrawString(e.Item.SubItems[1].Text, fontRegular, selectedFontBrush, textRectLine2, new StringFormat(StringFormatFlags.NoWrap));
            }
        }

        public static void DrawItem_CameraRoll(DrawListViewItemEventArgs e, IImage thumbNail, Image icon, int imageWidth, int fix)
        {
            // The background and text are painted first, so the thumbnail and icon drawn
            // afterwards sit on top of them.
            DrawRow_CameraRoll(e, imageWidth, fix);

            if (thumbNail != null)
            {
                // The thumbnail is drawn at x = 4, 2 pixels below the row top, to the left of the
                // text offset computed by DrawRow_CameraRoll.
                GraphicsExtension.DrawImageAlphaChannel(e.Graphics, thumbNail, 4, e.Bounds.Top + 2);
            }
            if (icon != null)
            {
                // The icon sits in the bottom-right corner with a 2-pixel margin.
                GraphicsExtension.DrawImageTransparent(e.Graphics, icon, new Rectangle(e.Bounds.Right - 2 - icon.Width , e.Bounds.Bottom - 2 - icon.Height, icon.Width , icon.Height));
            }

        }
        public static void DrawSettingsItem(DrawListViewItemEventArgs e, Image image, Image icon)
        {
            // The row background comes first; both images are drawn over it.
            DrawSettingsRow(e);

            // draw the first image
            if (image != null)
            {
                GraphicsExtension.DrawImageTransparent(e.Graphics, image, new Rectangle(4, e.Bounds.Top + 2, image.Width, image.Height));
            }
            // draw the second image
            if (icon != null)
            {
                // The icon is centred vertically: for a row height of 40 and an icon height of 16
                // it sits at top + 12, with a 2-pixel right margin.
                GraphicsExtension.DrawImageTransparent(e.Graphics, icon, new Rectangle(e.Bounds.Right - 2 - icon.Width,
                    e.Bounds.Top + e.Bounds.Height / 2 - icon.Height / 2, icon.Width, icon.Height));
            }
        }

        public static string getOSName()
        {
            // Only the platform enum name, without version numbers.
            return Environment.OSVersion.Platform.ToString();
        }
        public static string getOSVers()
        {
            // The full platform and version string; savePictureAttributes stores this value as the
            // Platform attribute.
            return Environment.OSVersion.ToString();
        }
    }
}
