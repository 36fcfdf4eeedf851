namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Shows the help tips of the table editor (column headers, tool bar buttons) one at a time.
    /// </summary>
    public class TooltipManager
    {
        private readonly TooltipBox _box = new TooltipBox();

        /// <summary>
        /// Whether help tips are shown at all.
        /// </summary>
        public bool ShouldDisplay { get; set; } = true;

        public void Hide()
        {
            _box.Hide();
        }
    }
}
