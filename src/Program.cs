using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace DraviLor
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。另一个实例已在运行时，只把它的窗口调到前面。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Process instance = FrmMain.RunningInstance();
            if (instance != null)
            {
                FrmMain.HandleRunningInstance(instance);
                return;
            }
            Application.Run(FrmMain.DefaultInstance);
        }
    }
}
