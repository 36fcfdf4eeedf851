using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A timer that ticks once a second for things that blink; Display turns on and off with each
    /// tick, before the other handlers run.
    /// </summary>
    public static class SecondTrigger
    {
        public static Timer Trigger { get; } = CreateTrigger();

        public static bool Display { get; private set; } = true;

        static Timer CreateTrigger()
        {
            var timer = new Timer { Interval = 1000 };
            timer.Tick += (s, e) => Display = !Display;
            timer.Start();
            return timer;
        }
    }
}
