/*
 * Gathers shared helpers for the forms: Win32 imports that clip a window to a rounded region and
 * let a borderless form be dragged, a recursive folder copy, an OS major-version check, and a
 * registry language lookup that picks localized step and button images. GetCurLanImage calls
 * GetLanguage and, for "Chinese" or "English", fills the fourteen public Image fields that forms
 * read afterwards, so those fields stay null until it has run. SetUSBVP builds a fixed list of ID
 * strings, and two path fields name a USBVP folder beside the executable and one under the current
 * user's roaming application data.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DraviLor
{
    /// <summary>
    /// Instance class: the image, language and folder fields belong to each instance, so a form
    /// sees only images loaded by GetCurLanImage on that same instance, while the imports are
    /// static.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Win32 window style bits; several names share one value (WS_TABSTOP and WS_MAXIMIZEBOX,
        /// WS_GROUP and WS_MINIMIZEBOX, WS_SIZEBOX and WS_THICKFRAME), so ToString or a switch
        /// cannot tell them apart, and without [Flags] they are combined by casting to int and
        /// using bitwise OR.
        /// </summary>
        public enum WindowStyle : int
        {
            WS_OVERLAPPED = 0x00000000,
            WS_MAXIMIZEBOX = 0x00010000,
            WS_TABSTOP = 0x00010000,
            WS_MINIMIZEBOX = 0x00020000,
            WS_GROUP = 0x00020000,
            WS_THICKFRAME = 0x00040000,
            WS_SIZEBOX = 0x00040000,
            WS_SYSMENU = 0x00080000,
            WS_HSCROLL = 0x00100000,
            WS_VSCROLL = 0x00200000,
            WS_DLGFRAME = 0x00400000,
            WS_BORDER = 0x00800000,
            /// <summary>
            /// WS_BORDER | WS_DLGFRAME: 0x00800000 | 0x00400000 = 0x00C00000.
            /// </summary>
            WS_CAPTION = 0x00C00000,
            WS_TILED = 0x00000000,
            WS_TILEDWINDOW = 0x00CF0000,
            /// <summary>
            /// Caption, system menu, thick frame, minimize and maximize boxes: 0xC00000 + 0x80000 +
            /// 0x40000 + 0x20000 + 0x10000 = 0xCF0000.
            /// </summary>
            WS_OVERLAPPEDWINDOW = 0x00CF0000,
            WS_MAXIMIZE = 0x01000000,
            WS_CLIPCHILDREN = 0x02000000,
            WS_CLIPSIBLINGS = 0x04000000,
            WS_DISABLED = 0x08000000,
            WS_VISIBLE = 0x10000000,

            WS_ICONIC = 0x20000000,
            WS_MINIMIZE = 0x20000000,
            WS_CHILD = 0x40000000,
            WS_CHILDWINDOW = 0x40000000
        }

        //保存图片
        public Image CurOne = null;//绑定-选择设备显示的图片
        /// <summary>
        /// Like CurOne, these stay null until GetCurLanImage assigns them; both language branches
        /// set all fourteen, and the Preed, Nexted, Finished and ChangeIDed fields hold the
        /// pressed-button pictures.
        /// </summary>
        public Image CurTwo = null;//绑定-下载固件显示的图片
        public Image CurThree = null;//绑定-进入工作电流测试显示的图片
        public Image CurFour = null;//绑定-设置四角中点显示的图片
        public Image CurFive = null;//绑定-重插USB显示的图片
        public Image CurPre = null;//绑定-上一步显示的图片
        public Image CurPreed = null;//绑定-上一布按下的按钮
        public Image CurNext = null;//绑定-下一步显示的图片
        public Image CurNexted = null;//绑定-下一步按下的按钮
        public Image CurEnterBind = null;//绑定-进入绑定显示的图片
        public Image CurFinish = null;//绑定-完成显示的图片
        public Image CurFinished = null;//绑定-完成按下的按钮
        public Image CurChangeID = null;//修改虚拟ID-修改虚拟ID显示的图片
        public Image CurChangeIDed = null;//修改虚拟ID-修改虚拟ID按下的按钮

        #region - 设置圆角窗体的方法、设置拖动窗体的方法
        //设置圆角的两个api
        [DllImport("gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        public static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int x3, int y3);

        /// <summary>
        /// CreateRoundRectRgn takes the rectangle corners, then the corner ellipse width and
        /// height, and returns the region handle that is passed here as hRgn; bRedraw true repaints
        /// the window at once.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowRgn")]
        public static extern int SetWindowRgn(IntPtr hwnd, int hRgn, bool bRedraw);

        //设置移动窗体的两个API
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Declared with int parameters to match the single message MoveForm sends.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        //调用该方法使窗体可拖动
        public void MoveForm(IntPtr handle)
        {
            // Call from a MouseDown handler while the button is held: releasing the capture the
            // control took on mouse down lets the system move loop track the mouse, then
            // WM_SYSCOMMAND (0x0112) with an SC_MOVE-based command (SC_MOVE is 0xF010) drags the
            // window as if by its title bar, and SendMessage returns only after the drag ends.
            ReleaseCapture();
            SendMessage(handle, 0x0112, 0xF011, 0);
        }
        #endregion

        #region - 复制文件夹到指定位置
        /// <summary>
        /// 复制文件夹到指定地址
        /// </summary>
        /// <param name="sPath">源路径</param>
        /// <param name="dPath">目标路径</param>
        public void CopyFolder(string sPath, string dPath)
        {
            //在目标目录下，创建源目录相同的文件名目录
            if (!Directory.Exists(dPath))
            {
                // CreateDirectory also builds missing parents; the destination is made before the
                // source is read, so a missing sPath throws DirectoryNotFoundException from
                // GetFiles after dPath already exists. Files are overwritten, and each subfolder
                // recurses with its own destination, so empty subfolders still appear.
                Directory.CreateDirectory(dPath);
            }
            //创建一个目录信息
            DirectoryInfo dir   = new DirectoryInfo(sPath);
            //得到目录下的文件
            FileInfo[]    file  = dir.GetFiles();
            //遍历文件列表
            foreach (FileInfo f in file)
            {
                //将原文件中的文件复制到目标路径
                //第一个参数为：源文件全名路径
                //第二个参数为：目标文件全名路径，如果文件存在，则覆盖
                f.CopyTo(dPath + @"\" + f.Name, true); 
            }
            //得到当前源目录下的所有子目录文件
            DirectoryInfo[] folder = dir.GetDirectories();
            //遍历该文件集
            foreach (DirectoryInfo f in folder)
            {
                //采用递归的方式根据源文件路径，创建源文件下的所有文件目录
                CopyFolder(f.FullName, dPath+"//"+f.Name);
            }
        }
        #endregion

        #region - 为适应不同的操作系统，窗体宽高不同，判断系统版本
        /// <summary>
        /// 判断操作系统是否是Windows7、Windows2008及其以上版本
        /// </summary>
        /// <returns></returns>
        public bool IsHighSystemVersion()
        {
            // Only the major number is checked: 6.1 returns true and 5.1 returns false, so every
            // 6.x, Vista and Server 2008 included, counts as high.
            OperatingSystem os      = Environment.OSVersion;
            //窗体的大小
            if (os.Version.Major >= 6)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region - 读取注册表确定语言
        /// <summary>
        /// 获取当前语言
        /// </summary>
        /// <returns></returns>
        public string GetLanguage()
        {
            // Any failure returns "", the same as an unset value: a missing key makes OpenSubKey
            // return null so GetValue throws, and opening for write without access throws as well,
            // so the result is never null.
            try
            {
                RegistryKey rk       = null;
                //默认的返回值为空
                string      language = null;
                //取得注册表中的值，即上次会话所用语言
                rk = Registry.CurrentUser.OpenSubKey(@"Software\Alvovo\DraviLor\Settings", true);
                // The value is read twice; one that exists is converted with ToString, so a
                // non-string value comes back as its text form.
                if (rk.GetValue("LANGUAGE") != null)
                {
                    language = rk.GetValue("LANGUAGE").ToString();
                    rk.Close();
                    return language;
                }
                // Reached when the key exists but holds no LANGUAGE value.
                rk.Close();
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion

        #region - 得到当前语言对应的图片
        /// <summary>
        /// Used when the registry yields "", so a first run with no saved setting shows the Chinese
        /// images.
        /// </summary>
        public string DefaultLanName = "Chinese";//默认语言
        /// <summary>
        /// Set by GetCurLanImage to whatever the registry returned, including names the switch does
        /// not handle.
        /// </summary>
        public string CurLanName     = string.Empty;//当前语言
        public void GetCurLanImage()
        {
            //读取注册表的语言选择
            CurLanName = GetLanguage();
            //判断注册表中是否有语言存在
            if (CurLanName == "")
            {
                // Only the empty string triggers the default; since GetLanguage turns every
                // failure into "", this also covers a missing key.
                CurLanName     = DefaultLanName;
            }
            //选择语言
            switch (CurLanName)
            {
                // Matching is exact and case-sensitive, so "english" falls through to default.
                case "Chinese":
                    //绑定-选择载具
                    CurOne              = Properties.Resources._1_CHN;
                    //绑定-下载固件
                    CurTwo              = Properties.Resources._2_CHN;
                    //绑定-进入工作电流测量
                    CurThree            = Properties.Resources._3_CHN;
                    //绑定-设置中点
                    CurFour             = Properties.Resources._4_CHN;
                    //绑定-重插USB
                    CurFive             = Properties.Resources._5_CHN;
                    //绑定-上一步
                    CurPre              = Properties.Resources.Pre_CHN;
                    //绑定-上一步按下
                    CurPreed            = Properties.Resources.Pre_D_CHN;
                    //绑定-下一步
                    CurNext             = Properties.Resources.Next_CHN;
                    //绑定-下一步按下
                    CurNexted           = Properties.Resources.Next_D_CHN;
                    //绑定-进入绑定
                    CurEnterBind        = Properties.Resources.EnterBind_CHN;
                    //绑定-完成
                    CurFinish           = Properties.Resources.Finish_CHN;
                    //绑定-完成按下
                    CurFinished         = Properties.Resources.Finish_D_CHN;
                    //修改虚拟ID-修改虚拟ID
                    CurChangeID         = Properties.Resources.ChangeID_CHN;
                    //修改虚拟ID-修改虚拟ID按下
                    CurChangeIDed       = Properties.Resources.ChangeID_D_CHN;
                    break;
                case "English":
                    //绑定-选择载具
                    CurOne              = Properties.Resources._1_ENG;
                    //绑定-下载固件
                    CurTwo              = Properties.Resources._2_ENG;
                    //绑定-进入工作电流测量
                    CurThree            = Properties.Resources._3_ENG;
                    //绑定-设置中点
                    CurFour             = Properties.Resources._4_ENG;
                    //绑定-重插USB
                    CurFive             = Properties.Resources._5_ENG;
                    //绑定-上一步
                    CurPre              = Properties.Resources.Pre_ENG;
                    //绑定-上一步按下
                    CurPreed            = Properties.Resources.Pre_D_ENG;
                    //绑定-下一步
                    CurNext             = Properties.Resources.Next_ENG;
                    //绑定-下一步按下
                    CurNexted           = Properties.Resources.Next_D_ENG;
                    //绑定-进入绑定
                    CurEnterBind        = Properties.Resources.EnterBind_ENG;
                    //绑定-完成
                    CurFinish           = Properties.Resources.Finish_ENG;
                    //绑定-完成按下
                    CurFinished         = Properties.Resources.Finish_D_ENG;
                    //修改虚拟ID-修改虚拟ID
                    CurChangeID         = Properties.Resources.ChangeID_ENG;
                    //修改虚拟ID-修改虚拟ID按下
                    CurChangeIDed       = Properties.Resources.ChangeID_D_ENG;
                    break;
                // An unknown name leaves every image field as it was, null on a first call, and
                // CurLanName keeps that name instead of falling back to DefaultLanName.
                default:
                    break;
            }
        }
        #endregion

        #region USB虚拟ID
        /// <summary>
        /// 判断USB标准输入设备是否是来自DraviLor输出
        /// </summary>
        /// <returns></returns>
        public ArrayList SetUSBVP()
        { 
            // A new ArrayList is built on each call, so callers may change it freely; it holds 60
            // strings of four hex digits, a colon and four more, in insertion order rather than
            // sorted and with lower-case letters, so a Contains lookup must use the same case and
            // format.
            ArrayList AL    = new ArrayList();
            AL.Add("1a81:1004");
            AL.Add("1a81:1005");
            AL.Add("1a81:1006");
            AL.Add("1a81:1007");
            AL.Add("1a81:1008");
            AL.Add("1a81:1009");
            AL.Add("1a81:100a");
            AL.Add("1a81:100b");
            AL.Add("1a81:100c");
            AL.Add("1a81:100d");
            AL.Add("1a81:100e");
            AL.Add("1a81:100f");
            AL.Add("1a81:1701");
            AL.Add("1a81:1702");
            AL.Add("1a81:1703");
            AL.Add("1a81:1704");
            AL.Add("1a81:1705");
            AL.Add("1a81:1706");
            AL.Add("1a81:1707");
            AL.Add("1a81:1708");
            AL.Add("1a81:1709");
            AL.Add("1a81:170a");
            AL.Add("1a81:170b");
            AL.Add("1a81:170c");
            AL.Add("1a81:170d");
            AL.Add("1a81:170e");
            AL.Add("1a81:170f");
            AL.Add("1a81:1010");
            AL.Add("1a81:1011");
            AL.Add("1a81:1012");
            AL.Add("1a81:1013");
            AL.Add("1a81:1014");
            AL.Add("1a81:1015");
            AL.Add("1a81:1016");
            AL.Add("1a81:1017");
            AL.Add("1a81:1018");
            AL.Add("1a81:1019");
            AL.Add("1a81:101a");
            AL.Add("1a81:101b");
            AL.Add("1a81:101c");
            AL.Add("1a81:101d");
            AL.Add("1a81:101e");
            AL.Add("1a81:101f");
            AL.Add("1a81:1710");
            AL.Add("1a81:1711");
            AL.Add("1a81:1712");
            AL.Add("1a81:1713");
            AL.Add("1a81:1714");
            AL.Add("1a81:1715");
            AL.Add("1a81:1716");
            AL.Add("1a81:1717");
            AL.Add("1a81:1718");
            AL.Add("1a81:1719");
            AL.Add("1a81:171a");
            AL.Add("1a81:171b");
            AL.Add("1a81:171c");
            AL.Add("1a81:171d");
            AL.Add("1a81:171e");
            AL.Add("1a81:171f");
            // The only entry whose part before the colon differs from all the others.
            AL.Add("046a:c090");
            return AL;
        }
        /// <summary>
        /// 工具的USBVP目录
        /// </summary>
        public string USBVPFolderDir        = Application.StartupPath + @"\USBVP";
        /// <summary>
        /// 该工具生成USBVP给应用程序使用的目录
        /// </summary>
        public string UserUSBVPFolderDir    = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DraviLor\\USBVP";
        #endregion
    }
}
