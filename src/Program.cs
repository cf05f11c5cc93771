/*
 * Runs the main window on a Windows Forms message loop with visual styles.
 */
using System;
using System.Windows.Forms;

namespace EVTANEX
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Multi_Device());
        }
    }
}
