/*
 * Starts the desktop program: sets the visual styles, creates the main window, opens the sample
 * project in it and runs the message loop on the window's view until that view closes.
 */
using System;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.PlatformResource;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The program's start: creates the main window and runs it.
    /// </summary>
    public static class Program
    {
        public static MainForm MainForm { get; internal set; }

        public static PlatformType ClientPlatformType { get; set; }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Both calls must come before any window exists, so they precede creating MainForm.
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm = new MainForm();
            MainForm.OpenOrSwitchToProject(SampleProject.EnsureCreated().Id);
            Application.Run(MainForm.View);
        }
    }
}
