using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using HIDClass;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraviLor.Tests
{
    /// <summary>
    /// Drives FrmMain as a user would under Xvfb, with the stubs/winapi receiver plugged in
    /// through RECEIVER_FILE; the stand-in's stderr is sent to a file the tests read.
    /// </summary>
    sealed class Ui : IDisposable
    {
        static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dravilor-tests")).FullName;
        static readonly string Receiver = Path.Combine(Folder, "receiver");
        static readonly string Log = Path.Combine(Folder, "stderr.log");

        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int dup2(int oldfd, int newfd);

        static Ui()
        {
            Environment.SetEnvironmentVariable("RECEIVER_FILE", Receiver);
            // Mono keeps HKCU under ~/.mono/registry; the tests use a folder of their own.
            typeof(Microsoft.Win32.RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(Folder, "registry"));
            // The test host's folder is Application.StartupPath and holds no USBVP folder for a first
            // run to copy, so the tests start as a later run does, with the user's folder there.
            Directory.CreateDirectory(new Common().UserUSBVPFolderDir);
            File.WriteAllText(Log, "");
            dup2(open(Log, 0x401 /* O_WRONLY | O_APPEND */), 2);
        }

        public readonly FrmMain Form = new FrmMain();
        long logStart;

        /// <summary>Plugs in a receiver ("vvvv:pppp [ms]"), or unplugs it with null.</summary>
        public static void Plug(string receiver)
        {
            if (receiver == null) File.Delete(Receiver);
            else File.WriteAllText(Receiver, receiver + "\n");
        }

        /// <summary>Saves the language as the program reads it; null removes the settings key.</summary>
        public static void Language(string language)
        {
            if (language == null)
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Alvovo", false);
                return;
            }
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Alvovo\DraviLor\Settings"))
                key.SetValue("LANGUAGE", language);
        }

        public Ui(string receiver)
        {
            Plug(receiver);
            logStart = new FileInfo(Log).Length;
            Form.Show();
            Pump(100);
        }

        public T Get<T>(string name) => (T)Field(Form, name);

        public static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        public static object Call(object owner, string name, params object[] args) =>
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);

        public HIDClass.MyHID Hid => Get<HIDClass.MyHID>("_myHid");
        public Common Common => Get<Common>("_myCommon");

        public Image Background => Form.BackgroundImage;

        public bool Enabled(string control) => Get<Control>(control).Enabled;

        public static Color Pixel(Image image) => ((Bitmap)image).GetPixel(0, 0);

        public static Image Resource(string name) => (Image)typeof(FrmMain).Assembly.GetType("DraviLor.Properties.Resources")
            .GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        public void Click(string control)
        {
            Call(Get<Control>(control), "OnClick", EventArgs.Empty);
            Pump(50);
        }

        public static void Pump(int ms)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10))
                Application.DoEvents();
        }

        public void WaitFor(Func<bool> done, int ms = 3000)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); !done(); Pump(20))
                Assert.True(DateTime.Now < end, "timed out");
        }

        /// <summary>
        /// Clicks the control and answers the message boxes it shows: the first with answer, after
        /// running meanwhile, the others with OK. Returns their messages.
        /// </summary>
        public List<string> Answer(string control, DialogResult answer, Action meanwhile = null)
        {
            var messages = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.DialogResult == DialogResult.None).ToList())
                {
                    messages.Add((string)Field(box, "msgbox_text"));
                    if (messages.Count == 1) meanwhile?.Invoke();
                    box.DialogResult = messages.Count == 1 ? answer : DialogResult.OK;
                }
            };
            timer.Start();
            Click(control);
            timer.Dispose();
            return messages;
        }

        /// <summary>Sends the form the WM_DEVICECHANGE that Windows sends when the device is removed.</summary>
        public void Removed(string devicePathName)
        {
            IntPtr broadcast = Marshal.AllocHGlobal(28 + (devicePathName.Length + 1) * 2);
            Marshal.WriteInt32(broadcast, 0, 28 + (devicePathName.Length + 1) * 2);
            Marshal.WriteInt32(broadcast, 4, DeviceManagement.DBT_DEVTYP_DEVICEINTERFACE);
            Marshal.Copy((devicePathName + "\0").ToCharArray(), 0, broadcast + 28, devicePathName.Length + 1);
            Send(0x0219, (IntPtr)DeviceManagement.DBT_DEVICEREMOVECOMPLETE, broadcast);
            Marshal.FreeHGlobal(broadcast);
        }

        public void Send(int msg, IntPtr wParam, IntPtr lParam)
        {
            Call(Form, "WndProc", Message.Create(Form.Handle, msg, wParam, lParam));
            Pump(50);
        }

        /// <summary>The feature reports the program sent, since the last call.</summary>
        public List<string> SentReports() => TakeLog().Split('\n').Where(l => l.StartsWith("HidD_SetFeature ")).Select(l => l.Substring(16)).ToList();

        /// <summary>What the stand-in logged since the form was shown, or since the last call.</summary>
        public string TakeLog()
        {
            using (var stream = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = logStart;
                string text = new StreamReader(stream).ReadToEnd();
                logStart = stream.Length;
                return text;
            }
        }

        public void Dispose()
        {
            if (!Form.IsDisposed) Form.Close();
            Form.Dispose();
            Plug(null);
        }
    }
}
