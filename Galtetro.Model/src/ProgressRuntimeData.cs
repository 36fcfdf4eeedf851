namespace Galtetro.Model
{
    /// <summary>
    /// The state of a long job that a progress window shows: the step's caption and the fraction
    /// done (0 to 1). The job sets it from any thread; the window reads it on a timer.
    /// </summary>
    public class ProgressRuntimeData
    {
        private volatile string _step = string.Empty;
        private volatile float _progress;

        public string Step => _step;

        public float Progress => _progress;

        /// <summary>
        /// Starts a new step: its caption shows and the fraction starts again from 0.
        /// </summary>
        public void NextStep(string caption)
        {
            _step = caption;
            _progress = 0;
        }

        public void UpdateProgress(float fraction)
        {
            _progress = fraction < 0 ? 0 : fraction > 1 ? 1 : fraction;
        }

        public void UpdateProgress(int done, int total)
        {
            UpdateProgress(total <= 0 ? 1 : (float)done / total);
        }
    }
}
