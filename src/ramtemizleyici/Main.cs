using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bunifu.Framework.UI;

namespace ramtemizleyici
{
    public class Main : Form
    {
        /// <summary>
        /// Returns nonzero on success. The handle needs query and set-quota access to the target
        /// process.
        /// </summary>
        [DllImport("psapi", EntryPoint = "EmptyWorkingSet")]
        public static extern int EmptyWorkingSet(IntPtr handle);

        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();

        private IContainer components;

        private ListBox Log;

        /// <summary>
        /// This is a Windows Forms timer, so Tick runs on the UI thread and a long trimming pass
        /// blocks the form.
        /// </summary>
        private Timer tmrFree;

        private ProgressBar pbRAM;

        private ProgressBar pbCPU;

        private Label label3;

        private Label label4;

        private PerformanceCounter ram;

        /// <summary>
        /// A processor-time counter returns 0 on its first NextValue call, because it needs two
        /// samples to compute a rate.
        /// </summary>
        private PerformanceCounter islemci;

        private Timer tmrDeger;

        private Label label1;

        private Label label2;

        private Button button30;

        private Button button29;

        private BunifuCheckbox chkFree;

        private BunifuCustomLabel bunifuCustomLabel1;

        private BunifuFlatButton btnFree;
    }
}
