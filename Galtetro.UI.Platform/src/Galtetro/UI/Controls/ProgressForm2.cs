using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A modal window that runs a job and shows its progress: the step's caption over a bar,
    /// read from the job's ProgressRuntimeData on a timer. It closes when the job ends; an
    /// exception of the job is thrown again to the caller.
    /// </summary>
    public class ProgressForm2 : Form
    {
        private readonly ProgressDisplayValueConverter_SmoothByTime _converter;
        private readonly Label _caption = new Label { Left = 12, Top = 12, Width = 376, Height = 20 };
        private readonly ProgressBar _bar = new ProgressBar { Left = 12, Top = 40, Width = 376, Height = 20, Maximum = 1000 };
        private readonly Timer _timer = new Timer { Interval = 50 };
        private ProgressRuntimeData _data;

        public ProgressForm2(ProgressDisplayValueConverter_SmoothByTime converter)
        {
            _converter = converter;
            Text = "请稍候";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 72);
            Controls.Add(_caption);
            Controls.Add(_bar);
            _timer.Tick += (s, e) => ShowProgress(_data);
        }

        private void ShowProgress(ProgressRuntimeData data)
        {
            _caption.Text = data.Step;
            _bar.Value = (int)(_converter.Convert(data.Progress) * _bar.Maximum);
        }

        /// <summary>
        /// Runs <paramref name="work"/> on a worker thread while the window shows, and returns when
        /// it has ended.
        /// </summary>
        public void ShowDialog(ProgressRuntimeData data, Action<ProgressForm2> work)
        {
            Exception error = null;
            // The window closes through BeginInvoke, as the job ends on the worker thread.
            Shown += (s, e) => Task.Run(() => work(this)).ContinueWith(t =>
            {
                error = t.Exception?.InnerException;
                BeginInvoke(new Action(Close));
            });
            Run(data);
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Starts <paramref name="work"/> on the calling (UI) thread; the window shows only when the
        /// work is still running after <paramref name="showDelay"/> milliseconds.
        /// </summary>
        public async Task ShowDialog(ProgressRuntimeData data, Func<Task> work, int showDelay)
        {
            var task = work();
            if (await Task.WhenAny(task, Task.Delay(showDelay)) != task)
            {
                // An error of the job is thrown to the caller below, once the window has closed.
                Shown += (s, e) => task.ContinueWith(t => BeginInvoke(new Action(Close)));
                Run(data);
            }
            await task;
        }

        private void Run(ProgressRuntimeData data)
        {
            _data = data;
            ShowProgress(data);
            _timer.Start();
            try
            {
                ShowDialog();
            }
            finally
            {
                _timer.Stop();
            }
        }
    }
}
