/*
 * Tests the attribute-list, value-entry and settings forms. It covers choosing the default list
 * from the main screen, editing attributes when a list's file order differs from its display
 * order, and saving a locked list. It also covers changing the camera folder through text entry,
 * the help pages and the laser screens. Several tests write .gseal list files by hand with Pick
 * into the lists directory and delete them in finally, so other tests see only the default list.
 * Entered values are checked by reading them back from the saved photo or reloaded settings, not
 * from the form fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Controls;
using Xunit;

namespace MidaDor.Tests
{
    public class FormsTests : TestBase
    {
        [Fact]
        public void ListChosenFromTheMainScreenIsTheAttributeFormsList()
        {
            // Starting from "none" means a DefaultList of the default list afterwards can only
            // come from the tap.
            Settings.DefaultList = "none";
            frmMain main = new frmMain();
            main.Show();

            Ui.Respond<frmAttributeLists>(() => Ui.Get<Button>(main, "btnLists").PerformClick(),
                lists => Ui.Tap(Ui.Get<ListView>(lists, "listView1"), AttributeList.DefaultList));

            Assert.Equal(AttributeList.DefaultList, Settings.DefaultList);
            // The value is overwritten and then reloaded, which shows the choice was saved and not
            // only held in memory.
            Settings.DefaultList = "none";
            Settings.LoadSettings();
            frmAttributes form = new frmAttributes() { photoAttrListName = Settings.DefaultList };
            // The form built from the reloaded list has one row for each of its five attributes.
            Assert.Equal(5, Ui.Get<ListViewOwnerDrawn>(form, "lvAttributes").Items.Count);
            form.Dispose();
        }

        /// <summary>
        /// Builds one AttributeListPick element with the given name, UniqueID, required flag,
        /// default value and display index; user input is always True, and each choice gets its
        /// position in choices as its ItemDisplayIndex.
        /// </summary>
        private static string Pick(string name, string id, int index, string required, string defaultValue, params string[] choices)
        {
            return "<AttributeListPick><ListPickName>" + name + "</ListPickName><ListPickDefaultValue>" + defaultValue + "</ListPickDefaultValue><ListPickUniqueID>" + id
                + "</ListPickUniqueID><ListPickRequired>" + required + "</ListPickRequired><ListPickUserInput>True</ListPickUserInput><ListPickDisplayIndex>" + index + "</ListPickDisplayIndex>"
                + string.Concat(choices.Select((c, i) => "<ListPickItem><ItemName>" + c + "</ItemName><ItemDisplayIndex>" + i + "</ItemDisplayIndex></ListPickItem>")) + "</AttributeListPick>";
        }

        [Fact]
        public void EachRowShowsAndEditsItsOwnAttributeWhenFileOrderDiffersFromDisplayOrder()
        {
            // Notes is first in the file but shown last, and the other attributes are shown by
            // index 0 to 3, so mixing up file and display order would show or edit the wrong
            // attribute.
            string list = Path.Combine(Utility.getListsDir(), "Tree Survey.gseal");
            File.WriteAllText(list, "<?xml version=\"1.0\"?><AttributeListPickCollection><AttributeListProperties><Locked>False</Locked><Name>Tree Survey</Name></AttributeListProperties>"
                + Pick("Notes", "Comment", 4, "False", "") + Pick("Plot No", "Memo01", 0, "True", "") + Pick("Species", "Memo02", 1, "True", "", "Pine", "Oak", "Birch")
                + Pick("Height", "Memo03", 2, "False", "") + Pick("Health", "Memo04", 3, "False", "Healthy", "Healthy", "Damaged", "Dead") + "</AttributeListPickCollection>");
            Settings.DefaultList = "Tree Survey";
            Settings.GroupPhotos = false;
            Settings.FilenameAttribute = UniqueIdEnum.None;
            try
            {
                Ui.Respond<frmAttributes>(() => Camera.take_picture(null, new GpsPoint()), form =>
                {
                    ListViewOwnerDrawn rows = Ui.Get<ListViewOwnerDrawn>(form, "lvAttributes");
                    // Health shows its default Healthy without anything being entered.
                    Assert.StartsWith("Healthy", rows.Items.Cast<ListViewItem>().Single(r => r.Text.StartsWith("Health ")).SubItems[1].Text);
                    // Tapping a row opens frmValues titled with that attribute's name, and P-17
                    // typed there must land in Memo01.
                    Ui.Respond<frmValues>(() => Ui.Tap(rows, "Plot No"), values =>
                    {
                        Assert.Equal("Plot No", values.Text);
                        Ui.Get<TextBox>(values, "tbCurValue").Text = "P-17";
                        Ui.Click(Ui.Get<MenuItem>(values, "menuOK"));
                    });
                    // Species has choices, so its value is picked by tapping Birch in the values
                    // list.
                    Ui.Respond<frmValues>(() => Ui.Tap(rows, "Species"), values => Ui.Tap(Ui.Get<ListView>(values, "listView1"), "Birch"));
                    Ui.Click(Ui.Get<MenuItem>(form, "menuOK"));
                });
                string name = Utility.cameraRoll.photoList.Keys.Single();
                AttributeList stored;
                GpsPoint point;
                Utility.getPictureAttributes(name, out stored, out point);
                Assert.Equal("P-17", stored.AttributeValue(UniqueIdEnum.Memo01));
                Assert.Equal("Birch", stored.AttributeValue(UniqueIdEnum.Memo02));
                Assert.Equal("Healthy", stored.AttributeValue(UniqueIdEnum.Memo04));

                // A later edit from the detail screen must change only Height, which is Memo03,
                // and keep P-17.
                frmPictureDetail detail = new frmPictureDetail() { PhotoFilename = name };
                detail.Show();
                Ui.Respond<frmValues>(() => Ui.Tap(Ui.Get<ListViewOwnerDrawn>(detail, "lvAttributes"), "Height"), values =>
                {
                    Assert.Equal("Height", values.Text);
                    Ui.Get<TextBox>(values, "tbCurValue").Text = "12";
                    Ui.Click(Ui.Get<MenuItem>(values, "menuOK"));
                });
                detail.Close();
                Utility.getPictureAttributes(name, out stored, out point);
                Assert.Equal("12", stored.AttributeValue(UniqueIdEnum.Memo03));
                Assert.Equal("P-17", stored.AttributeValue(UniqueIdEnum.Memo01));
            }
            finally
            {
                // The list is deleted and the default restored even when an assertion fails.
                File.Delete(list);
                Settings.DefaultList = AttributeList.DefaultList;
            }
        }

        [Fact]
        public void LockedListIsSavedLockedAgain()
        {
            string list = Path.Combine(Utility.getListsDir(), "Locked Survey.gseal");
            File.WriteAllText(list, "<?xml version=\"1.0\"?><AttributeListPickCollection><AttributeListProperties><Locked>True</Locked><Name>Locked Survey</Name></AttributeListProperties>"
                + Pick("Plot No", "Memo01", 0, "True", "") + "</AttributeListPickCollection>");
            string saved = Path.Combine(folder, "Locked Survey.gseal");
            try
            {
                // The list is loaded by name while its file still exists and then saved to a
                // separate path, and the saved copy must keep Locked True.
                new AttributeList("Locked Survey").ObjectToXml(saved);
            }
            finally
            {
                File.Delete(list);
            }
            Assert.Contains("<Locked>True</Locked>", File.ReadAllText(saved));
        }

        [Fact]
        public void TextEntryChangesTheCameraFolderOnlyOnOk()
        {
            frmSettings page = new frmSettings(frmSettings.SettingsPages.Camera);
            page.Show();
            ListViewOwnerDrawn list = Ui.Get<ListViewOwnerDrawn>(page, "listView");

            Ui.Respond<frmTextEntry>(() => Ui.Tap(list, "Camera Folder"), entry =>
            {
                // The entry opens with the current camera folder, which is the test folder.
                Assert.Equal(folder, entry.frmValue);
                entry.frmValue = "cancelled";
                // Cancel must discard the changed text.
                Ui.Click(Ui.Get<MenuItem>(entry, "menuCancel"));
            });
            Assert.Equal(folder, Settings.CameraFolder);

            string newFolder = folder + "2";
            Ui.Respond<frmTextEntry>(() => Ui.Tap(list, "Camera Folder"), entry =>
            {
                entry.frmValue = newFolder;
                Ui.Click(Ui.Get<MenuItem>(entry, "menuOK"));
            });
            Assert.Equal(newFolder, Settings.CameraFolder);
            // Reset in memory and then reloaded: getting newFolder back proves that OK also saved
            // the setting.
            Settings.CameraFolder = folder;
            Settings.LoadSettings();
            Assert.Equal(newFolder, Settings.CameraFolder);
            Settings.CameraFolder = folder;
        }

        [Fact]
        public void EveryHelpItemShowsItsPage()
        {
            // Each page must load as readable text longer than 40 characters with no "<" left from
            // markup.
            foreach (string page in new[] { "WM-HelpMain.html", "WM-HelpCamera.html", "WM-HelpCameraAttributes.html", "WM-HelpCameraRoll.html",
                "WM-HelpCloud.html", "WM-HelpPhotoView.html", "WM-HelpSettings.html", "WM-HelpSettingsAdvanced.html", "WM-HelpSettingsCamera.html", "WM-HelpValues.html" })
            {
                frmHelp help = new frmHelp() { helpPage = page };
                string text = Ui.Get<TextBox>(help, "tbHelp").Text;
                Assert.True(text.Length > 40, page);
                Assert.DoesNotContain("<", text);
                help.Dispose();
            }
        }

        [Fact]
        public void LaserConnectShowsThePortsError()
        {
            frmLaserConnect connect = new frmLaserConnect();
            connect.Show();
            // The test expects opening the serial port to fail here, so the label shows the port
            // error and the state reads Not connected.
            Ui.Get<Button>(connect, "btnConnect").PerformClick();
            Assert.StartsWith("Cannot open serial port - ", Ui.Get<Label>(connect, "lblMsg").Text);
            Assert.Equal("Not connected", Ui.Get<Label>(connect, "lblState").Text);
            connect.Close();
        }

        [Fact]
        public void PickedLaserReadingBecomesTheValue()
        {
            Settings.AltitudeFormat = Settings.AltitudeFormats.Meters;
            // The same Attribute is passed as both attrFromList and attr, so a value set on the
            // form is seen on attr.
            MidaDor.Attribute attr = new MidaDor.Attribute() { Name = "Height", Value = "", AllowTyping = true };
            frmValues values = new frmValues() { listName = "Trees", attrFromList = attr, attr = attr };
            values.Show();
            TextBox value = Ui.Get<TextBox>(values, "tbCurValue");

            Settings.laserData.ParseLaserNMEA("$PTNLA,HV,12.5,M,45.0,D,10.0,D,12.7,M*00");
            // UpdateLaserData is invoked by name as an event handler with a null sender, and it
            // opens frmLaser with the reading just parsed.
            Ui.Respond<frmLaser>(() => Ui.Call(values, "UpdateLaserData", null, EventArgs.Empty),
                laser => Ui.Tap(Ui.Get<ListView>(laser, "listView1"), "Azimuth"));
            // The picked azimuth 45.0 is shown with a degree sign and also written to the
            // attribute.
            Assert.Equal("45.0°", value.Text);
            Assert.Equal("45.0°", attr.Value);

            Settings.laserData.ParseLaserNMEA("$PTNLA,HV,20.0,M,90.0,D,10.0,D,20.3,M*00");
            Ui.Respond<frmLaser>(() => Ui.Call(values, "UpdateLaserData", null, EventArgs.Empty),
                laser => Ui.Tap(Ui.Get<ListView>(laser, "listView1"), "Horiz Dist"));
            // The horizontal distance 20.0 carries the metre unit chosen through AltitudeFormat.
            Assert.Equal("20.0 m", value.Text);
            values.Close();
        }
    }
}
