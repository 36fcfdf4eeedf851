using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Recalculates a table's formulas after values were written in one batch.
    /// </summary>
    public class TableCalcEngine
    {
        public static TableCalcEngine Handler { get; } = new TableCalcEngine();

        public void Populate(Table table, ProgressRuntimeData progress)
        {
            table.TryApplyFormula(true);
        }
    }
}
