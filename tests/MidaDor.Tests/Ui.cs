using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MidaDor;
using MidaDor.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MidaDor.Tests
{
    /// <summary>
    /// Each test gets an empty camera folder and an empty camera roll. Message boxes are closed as
    /// they appear, their captions kept in messages and their texts in messageTexts; a test that
    /// expects none gets none.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "midador-" + Guid.NewGuid().ToString("N"));
        protected readonly List<string> messages = new List<string>();
        protected readonly List<string> messageTexts = new List<string>();
        private readonly Timer messageBoxes = new Timer() { Interval = 100 };

        protected TestBase()
        {
            Directory.CreateDirectory(folder);
            Settings.CameraFolder = folder;
            Utility.cameraRoll.photoList = new PhotoInfoList();
            messageBoxes.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && Ui.IsMessageBox(f)).ToList())
                {
                    messages.Add(box.Text);
                    messageTexts.Add(Ui.Get<string>(box, "msgbox_text"));
                    box.Close();
                }
            };
            messageBoxes.Start();
        }

        public virtual void Dispose()
        {
            messageBoxes.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Drives the program's screens as a user would: modal dialogs are answered from a timer that
    /// runs inside their own message loop.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Runs trigger, which shows a modal dialog; once a visible form of type T is open,
        /// respond is called on it (and must close it).
        /// </summary>
        public static void Respond<T>(Action trigger, Action<T> respond, Func<T, bool> which = null) where T : Form
        {
            bool shown = false;
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
                if (form != null && !shown)
                {
                    shown = true;
                    timer.Stop();
                    respond(form);
                }
            };
            timer.Start();
            try
            {
                trigger();
            }
            finally
            {
                timer.Stop();
            }
            Assert.True(shown, typeof(T).Name + " was not shown");
        }

        public static bool IsMessageBox(Form form)
        {
            return form.GetType().Name == "MessageBoxForm";
        }

        public static void WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(target, args);
        }

        /// <summary>
        /// Selects the row whose text starts with text and activates it, as a tap does.
        /// </summary>
        public static void Tap(ListView list, string text)
        {
            ListViewItem item = list.Items.Cast<ListViewItem>().First(i => i.Text.StartsWith(text));
            list.SelectedIndices.Clear();
            item.Selected = true;
            item.Focused = true;
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Fills the attribute form as a user does: the required Site ID is typed, the Feature is
        /// picked from its list, then OK.
        /// </summary>
        public static void FillAttributes(frmAttributes form, string siteId)
        {
            ListViewOwnerDrawn rows = Get<ListViewOwnerDrawn>(form, "lvAttributes");
            Respond<frmValues>(() => Tap(rows, "Site ID"), values =>
            {
                Get<TextBox>(values, "tbCurValue").Text = siteId;
                Click(Get<MenuItem>(values, "menuOK"));
            });
            Respond<frmValues>(() => Tap(rows, "Feature"), values => Tap(Get<ListView>(values, "listView1"), "Fence"));
            Click(Get<MenuItem>(form, "menuOK"));
        }

        public static void Click(MenuItem item)
        {
            item.PerformClick();
        }

        /// <summary>
        /// Raises a control's Click as a tap on it does.
        /// </summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }
    }
}
