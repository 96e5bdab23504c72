using System;
using System.Drawing;
using System.IO;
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
    }
}
