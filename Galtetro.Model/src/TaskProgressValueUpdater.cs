namespace Galtetro.Model
{
    /// <summary>
    /// Hands the progress of a job that runs table by table (such as calculating every table of a
    /// project) on to the progress data a progress window shows.
    /// </summary>
    public class TaskProgressValueUpdater
    {
        private readonly ProgressRuntimeData _data;

        public TaskProgressValueUpdater(ProgressRuntimeData data)
        {
            _data = data;
        }

        public void Update(int done, int total)
        {
            _data.UpdateProgress(done, total);
        }
    }
}
