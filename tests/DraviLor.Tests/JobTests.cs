using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DraviLor.Tests
{
    /// <summary>One test a job, through FrmMain as the program shows it.</summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsTheStartScreenAndLoadsTheSupportedReceivers()
        {
            DateTime shown = DateTime.Now.AddSeconds(-1);
            using (var ui = new Ui(null))
            {
                Assert.Same(ui.Common.CurFive, ui.Background);
                Assert.Equal(new Point(335, 350), ui.Get<Control>("btnNext").Location);
                string file = ui.Get<string>("m_sUSBVPFileDir");
                Assert.True(File.GetLastWriteTime(file) >= shown);
                Assert.Equal(60, new XmlRW().GetUSBVP(file).Count);
                Assert.Equal(60, ui.Hid.IntVidPid.Count);
                Assert.True(ui.Hid.endthread);
            }
        }

        [Theory]
        [InlineData("English", "_5_ENG", "ChangeID_ENG", 400, 146)]
        [InlineData("", "_5_CHN", "ChangeID_CHN", 111, 167)]
        [InlineData(null, "_5_CHN", "ChangeID_CHN", 111, 167)]
        public void TheSavedLanguageChoosesTheImagesAndTheCountdownPlace(string language, string background, string changeId, int x, int y)
        {
            Ui.Language(language);
            using (var ui = new Ui("1a81:1004"))
            {
                Assert.Equal(Ui.Pixel(Ui.Resource(background)), Ui.Pixel(ui.Background));
                Image button = ui.Get<Control>("ChangeID").BackgroundImage;
                Assert.Same(ui.Common.CurChangeID, button);
                Assert.Equal(Ui.Pixel(Ui.Resource(changeId)), Ui.Pixel(button));
                ui.Click("btnNext");
                Assert.Equal(new Point(x, y), ui.Get<Control>("labTime").Location);
            }
        }

        [Fact]
        public void TheWindowMinimisesDragsAndClosesShuttingTheReceiverDown()
        {
            using (var ui = new Ui("1a81:1004"))
            {
                ui.TakeLog();
                ui.Click("btnMin");
                ui.WaitFor(() => ui.Form.WindowState == FormWindowState.Minimized);
                Ui.Call(ui.Form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                Assert.Contains("ReleaseCapture\nSendMessage", ui.TakeLog());
                HIDClass.MyHID hid = ui.Hid;
                Thread thread = hid.myThread;
                ui.Click("btnClose");
                Assert.True(ui.Form.IsDisposed);
                Assert.False(thread.IsAlive);
                Assert.True(hid.hidHandle.IsClosed && hid.readHandle.IsClosed && hid.writeHandle.IsClosed);
                Assert.Contains("UnregisterDeviceNotification", ui.TakeLog());
            }
        }

        [Fact]
        public void WithoutAReceiverEnterBindWaitsUntilOneIsPluggedIn()
        {
            using (var ui = new Ui(null))
            {
                ui.Click("btnNext");
                Assert.Same(ui.Common.CurFour, ui.Background);
                Assert.False(ui.Enabled("btnNext"));
                Ui.Plug("1a81:1004");
                ui.WaitFor(() => ui.Enabled("btnNext"), 1000);
                ui.Click("btnpre");
                Assert.Same(ui.Common.CurFive, ui.Background);
            }
        }

        [Theory]
        [InlineData("1a81:1004", 2, 8, 7)]
        [InlineData("1a81:1701", 194, 200, 199)]
        public void PairingReplacesTheFactoryIdBindsAndFinishes(string receiver, int read, int write, int bind)
        {
            using (var ui = new Ui(receiver + " 300"))
            {
                ui.TakeLog();
                ui.Click("btnNext");
                Assert.Same(ui.Common.CurThree, ui.Background);
                ui.WaitFor(() => ui.Background == ui.Common.CurOne);
                Assert.True(ui.Enabled("btnNext"));
                var reports = ui.SentReports();
                Assert.Equal($"6 {read} 0 0 0 0 0 0", reports[0]);
                Assert.StartsWith($"6 {write} ", reports[1]);
                Assert.Equal($"6 {bind} 1 0 0 0 0 0", reports[2]);
                Assert.All(reports.Skip(3), report => Assert.Equal(reports[0], report));
                ui.Click("btnNext");
                Assert.Same(ui.Common.CurFive, ui.Background);

                // The receiver no longer has the factory ID, so no new one is written.
                ui.Click("btnNext");
                Assert.Equal($"6 {bind} 1 0 0 0 0 0", ui.SentReports()[1]);
            }
        }

        [Fact]
        public void WhenNothingPairsTheCountdownEndsOnTheFailScreen()
        {
            using (var ui = new Ui("1a81:1004"))
            {
                ui.Click("btnNext");
                ui.Form.TimeCount = 8;
                ui.WaitFor(() => !ui.Get<System.Windows.Forms.Timer>("timer1").Enabled);
                Assert.Same(ui.Common.CurTwo, ui.Background);
                Assert.True(ui.Enabled("btnpre"));
                Assert.False(ui.Enabled("btnNext"));
                ui.Click("btnpre");
                Assert.Same(ui.Common.CurFive, ui.Background);
            }
        }

        [Theory]
        [InlineData("1a81:1004", 8)]
        [InlineData("1a81:1701", 200)]
        public void ResetIdWritesANewIdOnce(string receiver, int write)
        {
            using (var ui = new Ui(receiver))
            {
                ui.TakeLog();
                var messages = ui.Answer("ChangeID", DialogResult.Yes);
                Assert.StartsWith($"6 {write} ", ui.SentReports().Single());
                Assert.StartsWith("The receiver ID is reset successfully", messages[1]);
                Assert.False(ui.Enabled("ChangeID"));
                Assert.Same(ui.Common.CurChangeIDed, ui.Get<Control>("ChangeID").BackgroundImage);
            }
        }

        [Fact]
        public void ResetIdSendsNothingOnNoReportsARefusedWriteAndNeedsAReceiver()
        {
            using (var ui = new Ui("1a81:1004"))
            {
                ui.TakeLog();
                ui.Answer("ChangeID", DialogResult.No);
                Assert.Empty(ui.SentReports());
                var messages = ui.Answer("ChangeID", DialogResult.Yes, () => Ui.Plug(null));
                Assert.Equal("Error,try again!", messages[1]);
                Assert.True(ui.Enabled("ChangeID"));
                ui.WaitFor(() => ui.Hid.endthread, 1000);
                ui.Click("ChangeID");
                Assert.Same(ui.Common.CurFour, ui.Background);
            }
        }

        [Fact]
        public void ARemovedReceiverIsNoticedAndFoundAgain()
        {
            using (var ui = new Ui("1a81:1004"))
            {
                Ui.Plug(null);
                ui.WaitFor(() => ui.Hid.endthread, 1000);
                ui.Click("btnNext");
                Assert.Same(ui.Common.CurFour, ui.Background);
                Ui.Plug("1a81:1004");
                ui.WaitFor(() => ui.Enabled("btnNext"), 1000);

                ui.Click("btnNext");
                Assert.Same(ui.Common.CurThree, ui.Background);
                ui.Removed(ui.Hid.myDevicePathName);
                Assert.Same(ui.Common.CurFour, ui.Background);
                Assert.False(ui.Get<System.Windows.Forms.Timer>("timer1").Enabled);
            }
        }

        [Fact]
        public void AnotherProgramCanRestoreTheWindow()
        {
            using (var ui = new Ui(null))
            {
                ui.Click("btnMin");
                ui.WaitFor(() => ui.Form.WindowState == FormWindowState.Minimized);
                ui.Send(0x0400 + 101, IntPtr.Zero, (IntPtr)101);
                Assert.Equal(FormWindowState.Normal, ui.Form.WindowState);
            }
        }
    }
}
