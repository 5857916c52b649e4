/*
 * Runs a borderless window that shows system RAM and CPU use each second and trims process working
 * sets on demand or every 30 seconds. tmrDeger polls two performance counters into the progress
 * bars and the percent labels. The button and tmrFree both call Temizle, which calls
 * EmptyWorkingSet on each process whose handle it can get, logs that process's name, and then
 * trims the cleaner itself. The checkbox switches tmrFree on and off, and because there is no
 * title bar, dragging the form's background moves the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bunifu.Framework.UI;

namespace ramtemizleyici
{
    public class Main : Form
    {
        /// <summary>
        /// Asks Windows to remove as many pages as possible from the working set of the given
        /// process. A nonzero result means success.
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

        private Timer tmrFree;

        private ProgressBar pbRAM;

        private ProgressBar pbCPU;

        private Label label3;

        private Label label4;

        private PerformanceCounter ram;

        private PerformanceCounter islemci;

        private Timer tmrDeger;

        private Label label1;

        private Label label2;

        private Button button30;

        private Button button29;

        private BunifuCheckbox chkFree;

        private BunifuCustomLabel bunifuCustomLabel1;

        private BunifuFlatButton btnFree;

        public Main()
        {
            InitializeComponent();
            // Clips the window to a rectangle with 20-pixel rounded corners. This runs after
            // InitializeComponent so that Width and Height already hold the borderless 360 by 305
            // size.
            Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, Width, Height, 20, 20));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit on the counters and SuspendLayout hold back their setup until the matching
        /// EndInit and ResumeLayout calls at the end.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            Log = new ListBox();
            tmrFree = new Timer(components);
            pbRAM = new ProgressBar();
            pbCPU = new ProgressBar();
            label3 = new Label();
            label4 = new Label();
            ram = new PerformanceCounter();
            islemci = new PerformanceCounter();
            tmrDeger = new Timer(components);
            label1 = new Label();
            label2 = new Label();
            button30 = new Button();
            button29 = new Button();
            chkFree = new BunifuCheckbox();
            bunifuCustomLabel1 = new BunifuCustomLabel();
            btnFree = new BunifuFlatButton();
            ((ISupportInitialize)ram).BeginInit();
            ((ISupportInitialize)islemci).BeginInit();
            SuspendLayout();
            // button30, button29
            button30.FlatStyle = FlatStyle.Flat;
            button30.Location = new Point(325, 5);
            button30.Name = "button30";
            button30.Size = new Size(30, 25);
            button30.Text = "X";
            button30.Click += button30_Click;
            button29.FlatStyle = FlatStyle.Flat;
            button29.Location = new Point(292, 5);
            button29.Name = "button29";
            button29.Size = new Size(30, 25);
            button29.Text = "_";
            button29.Click += button29_Click;
            // label3, pbRAM, label1: RAM
            label3.AutoSize = true;
            label3.Location = new Point(20, 40);
            label3.Name = "label3";
            label3.Text = "RAM Kullanımı";
            pbRAM.Location = new Point(20, 60);
            pbRAM.Name = "pbRAM";
            pbRAM.Size = new Size(270, 20);
            label1.AutoSize = true;
            label1.Location = new Point(300, 62);
            label1.Name = "label1";
            label1.Text = "-";
            // label4, pbCPU, label2: CPU
            label4.AutoSize = true;
            label4.Location = new Point(20, 90);
            label4.Name = "label4";
            label4.Text = "İşlemci Kullanımı";
            pbCPU.Location = new Point(20, 110);
            pbCPU.Name = "pbCPU";
            pbCPU.Size = new Size(270, 20);
            label2.AutoSize = true;
            label2.Location = new Point(300, 112);
            label2.Name = "label2";
            label2.Text = "-";
            // ram, islemci
            ram.CategoryName = "Memory";
            ram.CounterName = "% Committed Bytes In Use";
            islemci.CategoryName = "Processor";
            islemci.CounterName = "% Processor Time";
            islemci.InstanceName = "_Total";
            // tmrDeger, tmrFree
            tmrDeger.Enabled = true;
            tmrDeger.Interval = 1000;
            tmrDeger.Tick += tmrDeger_Tick;
            tmrFree.Interval = 30000;
            tmrFree.Tick += tmrFree_Tick;
            // btnFree, chkFree, bunifuCustomLabel1
            btnFree.Location = new Point(20, 145);
            btnFree.Name = "btnFree";
            btnFree.Size = new Size(150, 35);
            btnFree.Text = "RAM'i Temizle";
            btnFree.Click += btnFree_Click;
            chkFree.Location = new Point(190, 153);
            chkFree.Name = "chkFree";
            chkFree.Size = new Size(20, 20);
            chkFree.CheckedChanged += chkFree_CheckedChanged;
            bunifuCustomLabel1.AutoSize = true;
            bunifuCustomLabel1.Location = new Point(212, 155);
            bunifuCustomLabel1.Name = "bunifuCustomLabel1";
            bunifuCustomLabel1.Text = "Otomatik temizle";
            // Log
            Log.Location = new Point(20, 195);
            Log.Name = "Log";
            Log.Size = new Size(320, 95);
            // Main
            ClientSize = new Size(360, 305);
            Controls.AddRange(new Control[] { button30, button29, label3, pbRAM, label1, label4, pbCPU, label2, btnFree, chkFree, bunifuCustomLabel1, Log });
            FormBorderStyle = FormBorderStyle.None;
            Name = "Main";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "RAM Temizleyici";
            MouseDown += Main_MouseDown;
            ((ISupportInitialize)ram).EndInit();
            ((ISupportInitialize)islemci).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private void tmrDeger_Tick(object sender, EventArgs e)
        {
            // The processor counter is rate based, so its first NextValue returns 0 and the CPU
            // bar shows real values from the next tick. The cast truncates, turning 37.9 into 37.
            int ramDeger = (int)ram.NextValue();
            int islemciDeger = (int)islemci.NextValue();
            // Each ProgressBar keeps its default range of 0 to 100, which matches these
            // percentages.
            pbRAM.Value = ramDeger;
            pbCPU.Value = islemciDeger;
            label1.Text = "%" + ramDeger;
            label2.Text = "%" + islemciDeger;
        }

        /// <summary>
        /// Trims the working set of every running process, lists each one in Log, then trims the
        /// cleaner itself.
        /// </summary>
        private void Temizle()
        {
            // The cleaner's own process is in this list too, so it is trimmed here and again by
            // FlushMemory below.
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    // Reading process.Handle is what throws for exited or protected processes, so
                    // a name is added to Log only when a handle was obtained.
                    EmptyWorkingSet(process.Handle);
                    // Log is never cleared, so each run appends the full list of names again.
                    Log.Items.Add(process.ProcessName);
                }
                catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
                {
                    // The process has ended or its handle is refused: skip it.
                }
            }
            MemoryManagement.FlushMemory();
        }

        private void btnFree_Click(object sender, EventArgs e)
        {
            Temizle();
        }

        private void tmrFree_Tick(object sender, EventArgs e)
        {
            Temizle();
        }

        private void chkFree_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box starts the 30-second timer and unchecking stops it. The first
            // automatic trim comes one full interval after the box is checked.
            tmrFree.Enabled = chkFree.Checked;
        }

        private void button30_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button29_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
        }

        private void Main_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left-button press starts a drag.
            if (e.Button == MouseButtons.Left)
            {
                // The form holds mouse capture after the press, and releasing it lets the system
                // take over the move.
                ReleaseCapture();
                // 0xA1 is WM_NCLBUTTONDOWN and 2 is HTCAPTION, so Windows treats the press as one
                // on a title bar and moves the window with the mouse.
                SendMessage(Handle, 0xA1, 2, 0);
            }
        }
    }
}
