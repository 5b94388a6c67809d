/*
 * Exercises the cloud features against a stub DropBox server: choosing the provider from the
 * settings list, upload failures that return false, automatic upload of a new photo under the
 * cloud path and an attribute-named subfolder, saving a fetched Dropbox file, queuing a photo from
 * the camera roll menu, and refused account activation. Each test sets the Settings and Utility
 * statics it relies on, and several put them back at the end, because those statics are shared by
 * every test in the process. Forms are driven through the Ui helpers, which look up controls by
 * name and then tap, click or answer the dialogs a call opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Cloud.DropBox.Models;
using MidaDor.Controls;
using Xunit;

namespace MidaDor.Tests
{
    /// <summary>
    /// Uses folder, the camera folder that photos are written to, and messages, the titles of
    /// message boxes shown, both of which come from TestBase.
    /// </summary>
    public class CloudTests : TestBase
    {
        /// <summary>
        /// The stub server keeps uploads in stubs/dropbox of the checkout.
        /// </summary>
        private static readonly string uploads = Path.GetFullPath(Path.Combine(Utility.getHomeDir(), "../../../../../stubs/dropbox"));

        [Fact]
        public void ChoosingDropBoxLogsIn()
        {
            // Starting logged out means a true LoggedIn afterwards can only come from the tap.
            Utility.dropBox.LoggedIn = false;
            frmSettings provider = new frmSettings(frmSettings.SettingsPages.Cloud_Provider);
            provider.Show();

            // One tap on the DropBox row both logs in and stores the provider name.
            Ui.Tap(Ui.Get<ListViewOwnerDrawn>(provider, "listView"), "DropBox");

            Assert.True(Utility.dropBox.LoggedIn);
            Assert.Equal("DropBox", Settings.Cloud_Provider);
            // A fresh Cloud page is built so it reads the new state: its first row's second column
            // must name the provider followed by a space and no longer ask for a log in.
            frmSettings cloud = new frmSettings(frmSettings.SettingsPages.Cloud);
            ListViewItem row = Ui.Get<ListViewOwnerDrawn>(cloud, "listView").Items[0];
            Assert.StartsWith("DropBox ", row.SubItems[1].Text);
            Assert.DoesNotContain("Log in required", row.SubItems[1].Text);
        }

        [Fact]
        public void UploadFailuresAreReportedNotThrown()
        {
            // Logging in first means the failure below can only come from the missing file, not
            // from a missing session.
            Utility.dropBox.Login();
            Assert.False(Utility.dropBox.UploadFile("missing.jpg", "MidaDor"));

            string address = Settings.Cloud_DropBoxAddress;
            // With the address moved to a local port where the connection fails, the upload fails
            // even though a.jpg exists in the camera folder.
            Settings.Cloud_DropBoxAddress = "http://127.0.0.1:1";
            File.WriteAllText(Path.Combine(folder, "a.jpg"), "x");
            Assert.False(Utility.dropBox.UploadFile("a.jpg", "MidaDor"));
            // Restored so later tests reach the stub server again.
            Settings.Cloud_DropBoxAddress = address;
        }

        [Fact]
        public void NewPhotoIsSentUnderCloudPathAndSubfolderAtStartTheUpdateIsChecked()
        {
            // Cleared so that the later value 3 can only come from the update check made when the
            // upload thread starts.
            Settings.Update_Minor = "";
            Settings.Cloud_Provider = "DropBox";
            Settings.Cloud_AutoSend = true;
            Settings.Cloud_Path = "MidaDor\\Tests";
            // With Memo01 as the subfolder attribute, the site value typed on the attribute form
            // becomes a folder under Cloud_Path.
            Settings.Cloud_SubFolder = UniqueIdEnum.Memo01;
            Settings.GroupPhotos = false;
            Settings.FilenameAttribute = UniqueIdEnum.None;
            Utility.dropBox.Login();
            Utility.startCloudUploadThread();
            // A unique site name keeps this run's upload folder apart from files left by earlier
            // runs.
            string site = "site " + Guid.NewGuid().ToString("N");

            // take_picture opens the attribute form; Respond fills it with the site while the form
            // is shown, so the call can return.
            Ui.Respond<frmAttributes>(() => Camera.take_picture(null, new GpsPoint()), form => Ui.FillAttributes(form, site));

            PhotoInfo photo = Utility.cameraRoll.photoList.Values.Single();
            // The photo is Queued right after it is taken, before the upload thread has sent it.
            Assert.Equal(CloudStates.Queued, photo.cloudState);
            Ui.WaitFor(() => photo.cloudState == CloudStates.Uploaded, 40);
            // The backslash in Cloud_Path becomes the nested folders MidaDor and Tests on the
            // server, followed by the site folder, and the bytes sent must equal the local file
            // exactly.
            byte[] sent = File.ReadAllBytes(Path.Combine(uploads, "MidaDor", "Tests", site, photo.fileName));
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, photo.fileName)), sent);
            Assert.Equal("3", Settings.Update_Minor);
            Assert.True(Settings.Update_Available);
            // Reset so later tests start with auto-send off and no subfolder.
            Settings.Cloud_AutoSend = false;
            Settings.Cloud_SubFolder = UniqueIdEnum.None;
        }

        [Fact]
        public void DropboxFileThatCannotBeMovedIntoPlaceThrows()
        {
            // SaveFile moves the local file into place; because the target's directory does not
            // exist, the IOException must reach the caller.
            string fetched = Path.Combine(folder, "fetched.jpg");
            File.WriteAllText(fetched, "x");
            DropboxFile file = new DropboxFile() { LocalFileInfo = new FileInfo(fetched) };

            Assert.ThrowsAny<IOException>(() => file.SaveFile(Path.Combine(folder, "missing", "a.jpg")));
        }

        [Fact]
        public void CloudUploadQueuesTheChosenPhoto()
        {
            // Provider None shows that the menu queues the photo even when no provider is chosen.
            Settings.Cloud_Provider = "None";
            File.WriteAllText(Path.Combine(folder, "a.jpg"), "x");
            // The photo starts as Uploaded, so a state of Queued afterwards proves the menu action
            // set it.
            Utility.cameraRoll.photoList.Add("a.jpg", new PhotoInfo("a.jpg", new GpsPoint()) { cloudState = CloudStates.Uploaded });
            frmCameraRoll roll = new frmCameraRoll();
            roll.Show();
            ListViewOwnerDrawn list = Ui.Get<ListViewOwnerDrawn>(roll, "listView");
            // Both Selected and Focused are set so the row counts as the chosen one.
            list.Items[0].Selected = true;
            list.Items[0].Focused = true;

            Ui.Click(Ui.Get<MenuItem>(roll, "menuItem5"));

            Assert.Equal(CloudStates.Queued, Utility.cameraRoll.photoList["a.jpg"].cloudState);
            roll.Close();
        }

        [Fact]
        public void ActivationIsRefusedAndLeavesTheAccountInactive()
        {
            Settings.AccountActivated = false;
            // The three answers are given in the order the activation prompts ask for them: name,
            // email and serial number.
            Queue<string> answers = new Queue<string>(new[] { "Field Worker", "field@example.com", "SN-1234" });
            // The prompts are modal, so this WinForms timer, ticking inside their message loop,
            // finds the visible text entry and answers it with OK; Dequeue throws if a fourth
            // prompt appears.
            Timer entries = new Timer() { Interval = 100 };
            entries.Tick += (sender, e) =>
            {
                frmTextEntry entry = Application.OpenForms.OfType<frmTextEntry>().FirstOrDefault(f => f.Visible);
                if (entry != null)
                {
                    entry.frmValue = answers.Dequeue();
                    Ui.Click(Ui.Get<MenuItem>(entry, "menuOK"));
                }
            };
            entries.Start();
            frmMain main = new frmMain();
            main.Show();

            Ui.Click(Ui.Get<MenuItem>(main, "menuActivate"));
            entries.Dispose();

            // All three prompts were answered, exactly one message box titled Activate appeared,
            // and the serial number is kept even though activation failed.
            Assert.Empty(answers);
            Assert.Equal("Activate", messages.Single());
            Assert.False(Settings.AccountActivated);
            Assert.Equal("SN-1234", Settings.AccountSerialNumber);
            // A direct call returns a message starting "Unable to activate", and VerifyMidaDor
            // afterwards still leaves the account inactive.
            Assert.StartsWith("Unable to activate", Activation.ActivateMidaDor());
            Activation.VerifyMidaDor();
            Assert.False(Settings.AccountActivated);
        }
    }
}
