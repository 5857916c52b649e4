/*
 * Starts the Windows Forms application on an STA thread, running form Main until it closes.
 */
using System;
using System.Windows.Forms;

namespace ramtemizleyici
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Main());
        }
    }
}
