using System.Drawing;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The main window's controller: owns the window (View) and what it shows.
    /// </summary>
    public class MainForm
    {
        public MainForm()
        {
            View = new C1RibbonForm
            {
                Text = "Galtetro",
                Size = new Size(1280, 800),
                StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen
            };
        }

        public C1RibbonForm View { get; }
    }
}
