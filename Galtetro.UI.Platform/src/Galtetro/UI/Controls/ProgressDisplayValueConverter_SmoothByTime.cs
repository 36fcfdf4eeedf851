using System;
using System.Diagnostics;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Turns the progress a job reports, which jumps, into the value a progress bar shows, which
    /// glides: each reading closes the gap to the reported value in proportion to the time since
    /// the last reading, taking about <c>seconds</c> for the whole gap.
    /// </summary>
    public class ProgressDisplayValueConverter_SmoothByTime
    {
        private readonly float _seconds;
        private readonly Stopwatch _clock = new Stopwatch();
        private float _shown;

        public ProgressDisplayValueConverter_SmoothByTime(float seconds)
        {
            _seconds = seconds;
        }

        public float Convert(float reported)
        {
            var elapsed = (float)_clock.Elapsed.TotalSeconds;
            _clock.Restart();
            _shown += (reported - _shown) * Math.Min(1f, _seconds <= 0 ? 1f : elapsed / _seconds);
            return _shown;
        }
    }
}
