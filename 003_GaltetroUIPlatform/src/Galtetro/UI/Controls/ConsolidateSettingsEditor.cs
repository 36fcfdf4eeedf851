using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Edits a table's consolidation settings: the source tables, the group columns and the
    /// aggregated columns.
    /// </summary>
    public class ConsolidateSettingsEditor
    {
        public Table Table { get; set; }
    }
}
