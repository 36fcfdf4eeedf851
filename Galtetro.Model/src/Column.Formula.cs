using System.Linq;

namespace Galtetro.Model
{
    public partial class Column
    {
        private static readonly RowRole[] RowsWithoutColumnFormula =
        {
            RowRole.Header, RowRole.Head, RowRole.Column, RowRole.ColumnHeader, RowRole.Title, RowRole.Footer, RowRole.Tail, RowRole.Comment,
            RowRole.Subtotal, RowRole.SubTotal, RowRole.Total, RowRole.AUTO_TOTAL, RowRole.USER_TOTAL
        };

        /// <summary>
        /// Evaluates the column formula at each data row and writes the results into the cells
        /// (header, title and total rows are left alone). A cell whose formula fails is emptied.
        /// </summary>
        /// <param name="throwOnError">Stop at the first formula error and throw it (a FormulaException).</param>
        /// <param name="keepManualInputValues">Leave the values typed over the formula.</param>
        /// <param name="keepCellFormulas">Leave the cells that have a formula of their own.</param>
        public void TryApplyFormula(bool throwOnError, bool keepManualInputValues, bool keepCellFormulas)
        {
            if (!HasFormula)
                return;
            FormulaEvaluator evaluator;
            try
            {
                evaluator = new FormulaEvaluator(Formula) { Env = Table.NewFormulaEnvironment(-1) };
            }
            catch (FormulaException)
            {
                if (throwOnError)
                    throw;
                return;
            }
            foreach (var row in Table.Rows.Where(r => !RowsWithoutColumnFormula.Contains(r.Role)).ToList())
            {
                var cell = Table[row.Index, Index];
                if ((keepCellFormulas && cell.HasFormula) || (keepManualInputValues && cell.IsExistManualInputValue))
                    continue;
                evaluator.Env.RowIndex = row.Index;
                try
                {
                    cell.UpdateValue(evaluator.EvaluateValue());
                }
                catch (FormulaException)
                {
                    if (throwOnError)
                        throw;
                    cell.UpdateValue(null);
                }
            }
        }
    }
}
