/*
 * A borderless WinForms wizard that pairs a receiver with a keyboard and mouse by exchanging
 * 8-byte HID feature reports over the device handles held by MyHID. Load first loads the
 * current-language images, then builds the vendor/product list that MyHID searches with, then
 * starts the search. Next moves BStep from 0 to 1 (bind1Step, where timer2 polls until
 * _myHid.endthread clears) and then to 2 (bind2Step, which sends the bind command and lets timer1
 * poll for a reply during a 20-second countdown). WndProc sends device-change messages to MyHID
 * and drops back to step 1 if the device is lost during step 2; a custom message can shut the app
 * down or restore its window. Shutdown stops the HID thread and closes its handles.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using HIDClass; // For HIDClass
using Microsoft.Win32.SafeHandles; // For SafeFileHandle
using DraviLor.Properties;
using System.Threading;

namespace DraviLor
{
	public partial class FrmMain : Form
	{
		//************************************************************************************
        //---------- Request handles, buffers, and flags for accessing the device------------
		//************************************************************************************

        Common _myCommon = new Common();
        /// <summary>
        /// Holds the device state this form reads and writes throughout: the read/write handles,
        /// the endthread flag, isNewVer and the vid/pid list that FindTheHid searches with.
        /// </summary>
        MyHID _myHid = new MyHID();
        /// <summary>
        /// Writes and reads USBVP.xml in InitFile.
        /// </summary>
        XmlRW _myXml = new XmlRW();

        /// <summary>
        /// Static pointer to the live form, set in both FrmMain_Load and InitFile.
        /// </summary>
        public static FrmMain FrmMy;
        /// <summary>
        /// Window handle captured in FrmMain_Load. Once that has run, it matches the form's Handle.
        /// </summary>
        public IntPtr MainHandle;

        /***********************需要的变量************************/
        public string m_sUSBVPFolderDir = string.Empty;
        /// <summary>
        /// Full path of USBVP.xml, built in InitFile from m_sUSBVPFolderDir.
        /// </summary>
        public string m_sUSBVPFileDir = string.Empty;//usbvp.xml File Dir

        /// <summary>
        /// Wizard step: 0 after btnPrePro, 1 after bind1Step, 2 after bind2Step. btnNext_Click and
        /// the device-change branch of WndProc both branch on it.
        /// </summary>
        private byte BStep = 0; //in which step
        /// <summary>
        /// Set by timer1_Tick when the device answers the ID query. Cleared by the two bind
        /// commands in SetOutReports so each countdown starts fresh.
        /// </summary>
        public bool ConnectMouseSucceed = false; //是否完成绑定了
        /// <summary>
        /// Ticks left in the bind countdown. The bind commands reset it to 80, and at timer1's 250
        /// ms interval that is 20 seconds.
        /// </summary>
        public int TimeCount = 80;//计数器
        /****************入口***************/

        public FrmMain()
		{
			// Controls must exist before SetFrmStyle calls UpdateStyles, so the designer setup
			// runs first.
			InitializeComponent();
            SetFrmStyle();
		}
        ~FrmMain()
        {
        }
        private void SetFrmStyle()
        {
            // The form paints itself in WM_PAINT through an off-screen buffer and repaints on
            // resize. This keeps the full-window background image from flickering when the step
            // images are swapped.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.UpdateStyles();
        } 
       protected override CreateParams CreateParams
        {
            get
            {
                // Adds WS_EX_COMPOSITED (0x02000000) so that Windows paints the form and its child
                // controls together, bottom to top. It is skipped in the designer.
                CreateParams createParams = base.CreateParams;
                if (!this.DesignMode)
                {
                    createParams.ExStyle |= 0x02000000;
                }
                return createParams;
            }
        }
        private void InitFile()
        {
            // Also assigned in FrmMain_Load. Setting it here as well keeps InitFile usable on its
            // own.
            FrmMy = this;
            // Gives MyHID the window handle, which it needs before FindTheHid runs.
            _myHid.frmMainHandle = this.Handle;

            // Folder next to the application. On newer Windows versions it is only used as the
            // source for the first copy into the per-user folder.
            string sAppFolderDir = _myCommon.USBVPFolderDir;
            if (_myCommon.IsHighSystemVersion()) //if Vista/Win7
            {
                string sUserFolderDir = _myCommon.UserUSBVPFolderDir;
                // The application folder is copied only when the user folder does not exist yet.
                // Later changes to the application folder are therefore not copied again.
                if (!Directory.Exists(sUserFolderDir))
                {
                    Directory.CreateDirectory(sUserFolderDir);
                    _myCommon.CopyFolder(sAppFolderDir, sUserFolderDir);

                }
                // From here on, every path uses the per-user folder on newer systems and the
                // application folder otherwise.
                m_sUSBVPFolderDir = _myCommon.UserUSBVPFolderDir;
            }
            else
            {
                if (!Directory.Exists(sAppFolderDir))
                {
                    Directory.CreateDirectory(sAppFolderDir);

                }
                m_sUSBVPFolderDir = _myCommon.USBVPFolderDir;
            }
            m_sUSBVPFileDir = m_sUSBVPFolderDir + @"\USBVP.xml";
            // The built-in vid/pid list is passed to CreateUSBVPFile. The list is then read back
            // from the file, so MyHID gets whatever the file holds, not the list directly.
            ArrayList SupportVPArraylist = _myCommon.SetUSBVP();
            _myXml.CreateUSBVPFile(m_sUSBVPFileDir, SupportVPArraylist);
            ArrayList SupportiVPData = _myXml.GetUSBVP(m_sUSBVPFileDir);
            // Must be filled before FindTheHid. FrmMain_Load keeps that order by calling InitFile
            // first.
            _myHid.IntVidPid = strToInt(SupportiVPData);
          
        }
        private void MainBitmapRegion()
        {
            // Loads the current language's images into the Cur* properties, which every step
            // method reads later. It must run before any of them.
            _myCommon.GetCurLanImage();

            this.BackgroundImage = _myCommon.CurFive;
            picBack.Image = _myCommon.CurFive;
            btnNext.NormalImage = _myCommon.CurEnterBind;
            // Start-screen position of the Enter-bind button. btnPrePro moves it back to the same
            // spot.
            btnNext.Location = new Point(335, 350);
            ChangeID.BackgroundImage = _myCommon.CurChangeID;
        }
        private void FrmMain_Load(System.Object eventSender, System.EventArgs eventArgs)
        {
            // Order matters here. Images come first for the step screens, then the vid/pid list
            // that MyHID needs, and only then the device search.
            FrmMy = this;
            MainHandle = this.Handle;
            MainBitmapRegion();
            InitFile();
            _myHid.FindTheHid();
        }

        /// <summary>
        /// Turns entries of the form "VVVV?PPPP" into intvp pairs. Characters 0-3 are the hex
        /// vendor ID, character 4 is skipped, and characters 5-8 are the hex product ID. For
        /// example, "1234:ABCD" gives vid 4660 and pid 43981. An entry that is not a string, is too
        /// short or is not valid hex throws; it is caught and left out of the result. An empty
        /// input gives an empty list.
        /// </summary>
        private ArrayList strToInt(ArrayList Data)
        {

            ArrayList IntData = new ArrayList();
            foreach (object Strobj in Data)
            {
                intvp intv = new intvp();
                try
                {
                    string vid_pid = (string)Strobj;

                    string vid = vid_pid.Substring(0, 4);
                    string pid = vid_pid.Substring(5, 4);
                    intv.vid = Convert.ToInt32(vid, 16);
                    intv.pid = Convert.ToInt32(pid, 16);
                    IntData.Add(intv);
                }
                catch (Exception)
                {
                    // These zeros go to a local that is never added, so a bad entry leaves no
                    // trace in IntData.
                    intv.vid = 0;
                    intv.pid = 0;
                }


            }
            return IntData;
        }
        /// <summary>
        /// Looks for another process with the same name whose main module path equals this
        /// assembly's location, after forward slashes are turned into backslashes. It returns the
        /// first match, or null if there is none.
        /// </summary>
        public static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            //Loop through the running processes in with the same name 
            foreach (Process process in processes)
            {
                //Ignore the current process 
                if (process.Id != current.Id)
                {
                    //Make sure that the process is running from the exe file. 
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", @"\") == process.MainModule.FileName)
                    {
                        //Return the other process instance. 
                        return process;
                    }
                }
            }

            //No other instance was found, return null. 
            return null;
        }
        /// <summary>
        /// Shows the other instance's main window with show command 1, which in the Win32 API
        /// restores it from minimized, and then brings it to the foreground.
        /// </summary>
        public static void HandleRunningInstance(Process instance)
        {
            FileIO.ShowWindowAsync(instance.MainWindowHandle, 1);
            FileIO.SetForegroundWindow(instance.MainWindowHandle);
        }
        #region Default Instance

        private static FrmMain defaultInstance = null;
        /// <summary>
        /// Creates a form on first access and returns that same object every time after.
        /// </summary>
        internal static FrmMain DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FrmMain();
                }
                return defaultInstance;
            }
        }
        #endregion
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                // 0x0219 is WM_DEVICECHANGE and 0x0218 is WM_POWERBROADCAST. MyHID updates
                // myDeviceDetected from either message.
                if (m.Msg == 0x0219 || m.Msg == 0x0218)
                {
                    _myHid.OnDeviceChange(m);
                    // If the device disappears while the bind countdown is running, the countdown
                    // is stopped and the wizard returns to step 1. There timer2 polls for the
                    // device again.
                    if (BStep == 2 && !_myHid.myDeviceDetected)
                    {
                        timer1.Enabled = false;
                        bind1Step();
                    }
                }
                // WM_USER + 101 is a custom message. An lParam of 100 shuts down and ends the
                // process, and an lParam of 101 restores and activates the window. Any other value
                // is ignored.
                if (m.Msg == 0x0400 + 101)
                {
                    if (m.LParam.ToInt32() == 100)
                    {
                        // Close raises FormClosed, which calls Shutdown a second time. Kill then
                        // ends the process even if closing was cancelled.
                        Shutdown();
                        Close();
                        Process.GetCurrentProcess().Kill();
                    }
                    if (m.LParam.ToInt32() == 101)
                    {

                        this.ShowInTaskbar = true;
                        this.WindowState = FormWindowState.Normal;
                        this.Visible = true;
                        this.BringToFront();
                        this.Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to the application's thread-exception handler instead of escaping
                // the window procedure.
                Application.OnThreadException(ex);
            }
            // The base handler runs after the custom handling, even when that threw.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Packs a into the high 16 bits and b into the low 16 bits. For example, a = 1 and b = 2
        /// give 0x00010002 = 65538. Convert.ToUInt16 throws OverflowException for values outside
        /// 0-65535.
        /// </summary>
        private int MAKELONG(int a, int b)
        {
            ushort high = System.Convert.ToUInt16(a);
            ushort low = System.Convert.ToUInt16(b);
            return high << 16 | low;
        }
        #region Click Event
        private void btnMin_Click( System.Object sender, System.EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void btnClose_Click( System.Object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void Shutdown()
        {
            try
            {
                // Setting endthread asks the HID thread to stop. Join then blocks the UI thread
                // until it exits, so the handles below are closed only after the thread has
                // stopped using them.
                try
                { 
                    if (_myHid.myThread != null)
                    {
                        if (_myHid.myThread.IsAlive)
                        {
                            _myHid.endthread = true;
                            _myHid.myThread.Join();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while stopping the thread is swallowed so that handle cleanup
                    // still runs.
                    ex.ToString();
                }
                // Each handle is closed only if it exists and is still valid. Any of them may
                // never have been opened if no device was found.
                if (_myHid.hidHandle != null)
                {
                    if (!(_myHid.hidHandle.IsInvalid))
                    {
                        _myHid.hidHandle.Close();
                    }
                }
                if (_myHid.readHandle != null)
                {
                    if (!(_myHid.readHandle.IsInvalid))
                    {
                        _myHid.readHandle.Close();
                    }
                }
                if (_myHid.writeHandle != null)
                {
                    if (!(_myHid.writeHandle.IsInvalid))
                    {
                        _myHid.writeHandle.Close();
                    }
                }
                // Device notifications are unregistered only when a device was detected, because
                // the handle used here is tied to that case.
                if ((_myHid.myDeviceDetected))
                {
                    _myHid.MyDeviceManagement.StopReceivingDeviceNotifications(_myHid.deviceNotificationHandle);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        
        private void FrmMain_FormClosed(System.Object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            try
            {
                Shutdown();
            }
            catch (Exception err)
            {
                err.ToString();
                // Shutdown already catches its own exceptions, so this rethrow only fires for
                // failures outside those blocks.
                throw;
            }
        }

        private void btnpre_Click(System.Object sender, System.EventArgs e)
        {
            btnPrePro();
        }

        private void btnNext_Click(System.Object sender, System.EventArgs e)
        {
            // Refreshes isNewVer and the device state before deciding which step comes next.
            _myHid.IsNewDevice();
            // If endthread is still set, the device is not ready, so the wizard stays at the
            // waiting step (1). In step 2 the button shows Finish and returns to the start. From
            // step 0 or 1 it starts the bind.
            if (_myHid.endthread)//1
            {                
                bind1Step();
            }
            else if (BStep == 2)//3
            {
                btnPrePro();
            }
            else bind2Step();//2
        }
        /// <summary>
        /// 重置按钮
        /// </summary>
        private void btnPrePro()
        {
            // Returns the wizard to step 0 with the start image and the Enter-bind button. timer1
            // is stopped so no late tick can replace the images afterwards.
            BStep = 0;
            btnpre.Visible = false;
            btnNext.Visible = false;
            btnNext.Location = new Point(335, 350);
            btnNext.NormalImage = _myCommon.CurEnterBind;
            btnNext.Visible = true;
            btnNext.Enabled = true;
            this.BackgroundImage = _myCommon.CurFive;
            picBack.Image = _myCommon.CurFive;
            labTime.Visible = false;
            timer1.Enabled = false;
        }
        /// <summary>
        /// 第三步进行绑定操作
        /// </summary>
        private void bind2Step()
        {
            // Moves to step 2. Both buttons stay disabled until timer1_Tick reports success or the
            // countdown ends. Every report uses report ID 6 in byte 0. Older receivers use command
            // 2 to read the ID and 8 to write it; newer ones (isNewVer) use 194 and 200.
            byte[] OutputReportBuffer = new byte[8];
            byte[] byData = new byte[6];
            BStep = 2;
            btnpre.Visible = false;
            btnNext.Visible = false;
            btnpre.Location = new Point(288, 344);
            btnpre.NormalImage = _myCommon.CurPreed;
            btnpre.Visible = true;
            btnpre.Enabled = false;
            btnNext.Location = new Point(411, 344);
            btnNext.NormalImage = _myCommon.CurFinished;
            btnNext.Visible = true;
            btnNext.Enabled = false;
            this.BackgroundImage = _myCommon.CurThree;
            picBack.Image = _myCommon.CurThree;
            // Only Chinese and English have a countdown position. Any other language name keeps
            // the label where it was last placed.
            switch (_myCommon.CurLanName)
            {
                case "Chinese":
                    labTime.Location = new Point(111, 167);
                    break;
                case "English":
                    labTime.Location = new Point(400, 146);
                    break;
            }
            labTime.Visible = true;
            labTime.Text = "20";
         
            _myHid.IsNewDevice();
            if (!_myHid.isNewVer)
            {
                if (_myHid.writeHandle != null && !_myHid.writeHandle.IsInvalid)
                {
                    OutputReportBuffer[0] = 6;
                    OutputReportBuffer[1] = 2;//得到MID
                    //清除一下，所有buffer都置0
                    OutputReportBuffer[2] = 00;
                    OutputReportBuffer[3] = 00;
                    OutputReportBuffer[4] = 00;
                    OutputReportBuffer[5] = 00;
                    OutputReportBuffer[6] = 00;
                    OutputReportBuffer[7] = 00;
                    //Write a Feature report
                    Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);

                    // Waits 20 ms between the query and the read-back so the device can fill in
                    // its reply.
                    Thread.Sleep(20);

                    Hid.HidD_GetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                    // A zero in byte 2 means no ID came back. In that case the ID is not rewritten
                    // and the 50 ms pause is skipped.
                    if (OutputReportBuffer[2] != 0)
                    {
                        // 41,58,75
                        if (OutputReportBuffer[2] == 41 && OutputReportBuffer[3] == 58 && OutputReportBuffer[4] == 75 && OutputReportBuffer[7] == 205)
                        {
                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 8;//设置MID
                            // Setmidpro returns six distinct bytes, which fill bytes 2-7 of the
                            // report.
                            byData = Setmidpro();
                            for (int j = 0; j < 6; j++)
                            {
                                OutputReportBuffer[j + 2] = byData[j];
                            }

                            Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                        }
                        Thread.Sleep(50);
                    }
                }
                // Bind is requested even when the ID check was skipped. SetOutReports does nothing
                // without a valid write handle.
                SetOutReports("SetFeatureBind");
            }
            else
            {
                if (_myHid.writeHandle != null && !_myHid.writeHandle.IsInvalid)
                {
                    // Same sequence as the older-receiver branch, but with the newer command
                    // codes: 194 to read the ID and 200 to write it.
                    OutputReportBuffer[0] = 6;
                    OutputReportBuffer[1] = 194;
                    //清除一下，所有buffer都置0
                    OutputReportBuffer[2] = 00;
                    OutputReportBuffer[3] = 00;
                    OutputReportBuffer[4] = 00;
                    OutputReportBuffer[5] = 00;
                    OutputReportBuffer[6] = 00;
                    OutputReportBuffer[7] = 00;
                    //Write a Feature report
                    Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);

                    Thread.Sleep(20);

                    Hid.HidD_GetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                    if (OutputReportBuffer[2] != 0)
                    {
                        // 41,58,75
                        if (OutputReportBuffer[2] == 41 && OutputReportBuffer[3] == 58 && OutputReportBuffer[4] == 75 && OutputReportBuffer[7] == 205)
                        {
                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 200;//设置MID
                            byData = Setmidpro();
                            for (int j = 0; j < 6; j++)
                            {
                                OutputReportBuffer[j + 2] = byData[j];
                            }

                            Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                        }
                        Thread.Sleep(50);
                    }
                }
                // Also starts the 20-second countdown through SetOutReports.
                SetOutReports("SetFeatureNewBind");
            }
        }

        private void ChangeID_Click( System.Object sender, System.EventArgs e)
        {
            // If the device is not ready yet, the wizard goes to step 1 to wait for it and sets
            // changeFlag. timer2_Tick clears that flag once the device is found.
            if (_myHid.endthread)
            {
                bind1Step();
                changeFlag = true;
            }
            else
            {
                if (MessageBox.Show("If click YES, the receiver ID will be reset, and the keyboard and the mouse must be re-paired with the receiver before using.",
                    "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    _myHid.IsNewDevice();
                    // The ID write uses command 8 for older receivers and command 200 for newer
                    // ones. Success means only that HidD_SetFeature returned true.
                    if (!_myHid.isNewVer)
                    {
                        if (SetOutReports("Set_MID"))
                        {
                            // After one successful reset the button stays disabled with its done
                            // image for the rest of the session.
                            this.ChangeID.Enabled = false;
                            this.ChangeID.BackgroundImage = _myCommon.CurChangeIDed;

                            MessageBox.Show("The receiver ID is reset successfully, please re-pair your keyboard & mouse with the receiver.");
                        }
                        else
                        {
                            MessageBox.Show("Error,try again!");
                        }
                    }
                    else
                    {
                        if (SetOutReports("Set_NEWMID"))
                        {
                            this.ChangeID.Enabled = false;
                            this.ChangeID.BackgroundImage = _myCommon.CurChangeIDed;
                            MessageBox.Show("The receiver ID is reset successfully, please re-pair your keyboard & mouse with the receiver.");
                        }
                        else
                        {
                            MessageBox.Show("Error,try again!");
                        }
                    }
                }
            }
        }

        public byte[] Setmidpro() 
        {
            // The seed comes from the current tick count, truncated to an int.
            Random rd = new Random(unchecked((int)(DateTime.Now.Ticks)));
            byte[] midArray = new byte[6];
            byte nTemp = 0;           
            byte num1 = 0;
             byte num2 = 0;
            byte abyte = 0;
            for (int i = 0; i <= 5; i++)
            {
                // Random.Next excludes its upper bound, so num1 is 2-6, num2 is 9-13 and nTemp is
                // 1-8.
                num1 = System.Convert.ToByte(rd.Next(2, 7));
                  num2 = System.Convert.ToByte(rd.Next(9, 14));
                  nTemp = System.Convert.ToByte(rd.Next(1, 9));
                // An odd nTemp puts num1 in the high nibble; an even one puts num2 there. For
                // example, num1 = 3, num2 = 10 and nTemp = 5 give 0x3A = 58. Both nibbles are at
                // least 2, so a byte is never zero.
                if (nTemp % 2 == 1)
                {
                    abyte = System.Convert.ToByte(num1 << 4);
                    abyte |= System.Convert.ToByte(num2);
                }
                else
                {
                    abyte = System.Convert.ToByte(num2 << 4);
                    abyte |= System.Convert.ToByte(num1);
                }
                midArray[i] = abyte;
                // A byte equal to any earlier one is drawn again by stepping i back. With 50
                // possible values, six distinct bytes are always reachable.
                if (i > 0)
                {
                    for (int j = 0; j < i; j++)
                    {
                        if (midArray[i] == midArray[j])
                        {
                            i--;
                            break;
                        }
                    }
                }
            }
            return midArray;
        }
      /// <summary>
      /// 第二步进行连接开始操作
      /// </summary>
        private void bind1Step()
        {
            // Moves to step 1. Back is enabled and Next stays disabled until timer2_Tick sees
            // endthread clear. timer2 is started here and stops itself once that happens.
            BStep = 1;
            btnpre.Visible = false;
            btnNext.Visible = false;
            btnpre.Location = new Point(288, 344);
            btnpre.NormalImage = _myCommon.CurPre;
            btnpre.Visible = true;
            btnpre.Enabled = true;
            btnNext.Location = new Point(411, 344);
            btnNext.NormalImage = _myCommon.CurNexted;
            btnNext.Visible = true;
            btnNext.Enabled = false;
            this.BackgroundImage = _myCommon.CurFour;
            picBack.Image = _myCommon.CurFour;
            labTime.Visible = false;
            timer2.Enabled = true;

        }
        private void FrmMain_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // picBack fills the client area, so both the form and picBack send MouseDown here, and
            // a press anywhere passes the handle to _myCommon.MoveForm.
            _myCommon.MoveForm(this.Handle);
        }
        #endregion
        private void timer1_Tick(System.Object sender, System.EventArgs e)
        {
            // The label starts at "20" and drops by one every fourth 250 ms tick. TimeCount 76,
            // 72, … 0 gives twenty steps, so the label reaches 0 on the last tick. isNewVer is
            // refreshed at the same points.
            TimeCount--;
            if (TimeCount % 4 == 0)
            {
                labTime.Text = Convert.ToString(Convert.ToInt32(labTime.Text) - 1);
                _myHid.IsNewDevice();
            }
            // The device is queried on every tick. Any non-zero byte 2 in the reply counts as
            // paired and shows the finished screen with Finish enabled.
            if (!_myHid.isNewVer)
            {
                if (SetOutReports("SetFeatureGetMid"))
                {
                    ConnectMouseSucceed = true;
                    timer1.Enabled = false;
                    labTime.Visible = false;
                    btnpre.Visible = false;
                    btnNext.Visible = false;
                    btnpre.NormalImage = _myCommon.CurPreed;
                    btnpre.Visible = true;
                    btnpre.Enabled = false;
                    btnNext.NormalImage = _myCommon.CurFinish;
                    btnNext.Visible = true;
                    btnNext.Enabled = true;
                    this.BackgroundImage = _myCommon.CurOne;
                    picBack.Image = _myCommon.CurOne;
                  }
            }
            else
            {
                if (SetOutReports("SetFeatureNewGetMid"))
                {
                    ConnectMouseSucceed = true;
                    timer1.Enabled = false;
                    labTime.Visible = false;
                    btnpre.Visible = false;
                    btnNext.Visible = false;
                    btnpre.NormalImage = _myCommon.CurPreed;
                    btnpre.Visible = true;
                    btnpre.Enabled = false;
                    btnNext.NormalImage = _myCommon.CurFinish;
                    btnNext.Visible = true;
                    btnNext.Enabled = true;
                    this.BackgroundImage = _myCommon.CurOne;
                    picBack.Image = _myCommon.CurOne;
                }
            }
            // If the device's thread has ended, the countdown stops without changing the screen.
            if (_myHid.endthread)
            {
                timer1.Enabled = false;

            }
            // The countdown ran out without a reply. Finish stays disabled and only Back is
            // offered. A reply on the last tick still counts as success.
            if (TimeCount == 0 && !ConnectMouseSucceed)//绑定失败
            {
                timer1.Enabled = false;
                labTime.Visible = false;
                btnpre.Visible = false;
                btnNext.Visible = false;
                btnpre.NormalImage = _myCommon.CurPre;
                btnpre.Visible = true;
                btnpre.Enabled = true;
                btnNext.NormalImage = _myCommon.CurFinished;
                btnNext.Visible = true;
                btnNext.Enabled = false;
                this.BackgroundImage = _myCommon.CurTwo;
                picBack.Image = _myCommon.CurTwo;
            }
        }

        /// <summary>
        /// Set by ChangeID_Click while the device is not ready, and cleared by timer2_Tick once it
        /// is.
        /// </summary>
        public bool changeFlag = false;
        /// <summary>
        /// Runs every 200 ms while enabled. It keeps calling FindTheHid as long as endthread is
        /// set. On the first tick where endthread is clear, it stops itself and enables both Back
        /// and Next, so the next Next click starts bind2Step.
        /// </summary>
        private void timer2_Tick(System.Object sender, System.EventArgs e)
        {
            if (_myHid.endthread)
            {
                _myHid.FindTheHid();
            }
            else
            {
                this.timer2.Enabled = false;
                if (changeFlag)
                {
                    changeFlag = false;
                } 
                btnpre.Visible = false;
                btnNext.Visible = false;
                btnpre.NormalImage = _myCommon.CurPre;
                btnpre.Visible = true;
                btnpre.Enabled = true;
                btnNext.NormalImage = _myCommon.CurNext;
                btnNext.Visible = true;
                btnNext.Enabled = true;
            }
        }
        /// <summary>
        /// Builds and sends an 8-byte feature report for the named action through the write handle.
        /// It returns false without sending anything if that handle is missing or invalid, or if
        /// the action name is unknown. On an exception it returns whatever success had reached.
        /// </summary>
        private bool SetOutReports(string action)
        {
            byte[] byData = new byte[6];
            byte[] OutputReportBuffer = new byte[8];//Write a Feature report
            bool success = false;
            
            try
            {
              if (_myHid.writeHandle != null && !_myHid.writeHandle.IsInvalid)
                {         
                    // Bytes 3-7 start at zero for every action. The ID writes later overwrite them
                    // with the random ID.
                    OutputReportBuffer[3] = 00;
                    OutputReportBuffer[4] = 00;
                    OutputReportBuffer[5] = 00;
                    OutputReportBuffer[6] = 00;
                    OutputReportBuffer[7] = 00;
                    switch (action)
                    {
                        case "SetFeatureBind"://绑定的操作
                           
                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 7;//发了绑定命令
                            OutputReportBuffer[2] = 1;//打开绑定
                            // Byte 2 = 1 switches binding on. After a 100 ms pause, the countdown
                            // state is reset and timer1 is started. Because of that, any caller of
                            // the bind actions starts the 20-second poll.
                            success = Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);

                            System.Threading.Thread.Sleep(100);
                            ConnectMouseSucceed = false;
                            TimeCount = 80;
                            timer1.Enabled = true;
                            break;
                        case "SetFeatureNewBind"://绑定的操作                         
                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 199;//发了绑定命令
                            OutputReportBuffer[2] = 1;//打开绑定
                            success = Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);

                            System.Threading.Thread.Sleep(100);
                            ConnectMouseSucceed = false;
                            TimeCount = 80;
                            timer1.Enabled = true;
                            break;
                        case "SetFeatureGetMid": //读取中止符的操作

                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 2;
                            OutputReportBuffer[2] = 00;
                            // The result reports whether the device returned an ID in byte 2, not
                            // whether the HID calls succeeded.
                            success = Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                            System.Threading.Thread.Sleep(20);
                            success = Hid.HidD_GetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                           
                            
                            if (OutputReportBuffer[2] != 0)
                            {
                                return true;
                            }
                            return false;
                        case "SetFeatureNewGetMid": //读取中止符的操作

                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 194;
                            OutputReportBuffer[2] = 0;
                            success = Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                            System.Threading.Thread.Sleep(20);
                            success = Hid.HidD_GetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);


                            if (OutputReportBuffer[2] != 0)
                            {
                               return true;
                            }
                            else { return false; }
                        case "Set_MID" :
                            OutputReportBuffer[0] = 6;
                           OutputReportBuffer[1] = 8;//设置MID
                            // The ID write returns the result of HidD_SetFeature. Nothing is read
                            // back to confirm the new ID.
                            byData = Setmidpro();
                            for (int j = 0; j < 6; j++)
                            {
                                OutputReportBuffer[j + 2] = byData[j];
                            }

                            success = Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                            break;
                        case "Set_NEWMID":
                            OutputReportBuffer[0] = 6;
                            OutputReportBuffer[1] = 200;//设置MID
                            byData = Setmidpro();
                            for (int j = 0; j < 6; j++)
                            {
                                OutputReportBuffer[j + 2] = byData[j];
                            }

                            success = Hid.HidD_SetFeature(_myHid.writeHandle, OutputReportBuffer, OutputReportBuffer.Length);
                            break;
                      
                    }
                }
                // For the bind and ID-write actions, this is the result of the last
                // HidD_SetFeature call.
                return success;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return success;
            }
        }

       }
      }
