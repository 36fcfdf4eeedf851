using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// The project's formula dependencies: which cell and column formulas refer to which cells
    /// and columns, for the tables whose dependencies were loaded (Table.LoadFormulaDependencies).
    /// </summary>
    public class FormulaManager
    {
        private readonly Dictionary<Id64, List<FormulaDependency>> _byTable = new Dictionary<Id64, List<FormulaDependency>>();

        /// <summary>
        /// Reads the dependencies of the table's column and cell formulas anew; a formula that
        /// does not parse has none.
        /// </summary>
        public void Load(Table table)
        {
            var list = new List<FormulaDependency>();
            foreach (var column in table.Columns.Where(c => c.HasFormula))
                Add(list, table, FormulaDependencyObjectKind.ColumnFormula, column.Id, column.Formula);
            foreach (var cell in table.Cells.Where(c => c.HasFormula))
                Add(list, table, FormulaDependencyObjectKind.CellFormula, cell.Id, cell.Formula);
            _byTable[table.Id] = list;
        }

        private static void Add(List<FormulaDependency> list, Table table, FormulaDependencyObjectKind kind, Id64 host, string formula)
        {
            FormulaEvaluator evaluator;
            try
            {
                evaluator = new FormulaEvaluator(formula);
            }
            catch (FormulaException)
            {
                return;
            }
            var dependency = new FormulaDependency { HostTable = table.Id, HostKind = kind, HostObject = host };
            foreach (var r in FormulaEvaluator.References(evaluator.Root).Where(r => r.Ids != null))
                (r.Kind == 2 || r.Kind == 4 ? dependency.RefColumns : dependency.RefCells).UnionWith(r.Ids);
            if (dependency.RefCells.Count + dependency.RefColumns.Count > 0)
                list.Add(dependency);
        }

        /// <summary>
        /// The formulas (other than those of the cells themselves) that refer to any of the cells.
        /// </summary>
        public IEnumerable<FormulaDependency> GetCellsReferrer(Id64 tableId, IEnumerable<Id64> cellIds)
        {
            var ids = new HashSet<Id64>(cellIds);
            return _byTable.Values.SelectMany(l => l).Where(d => !(d.HostTable == tableId && ids.Contains(d.HostObject)) && d.RefCells.Overlaps(ids)).ToList();
        }

        /// <summary>
        /// The formulas (other than those of the columns themselves) that refer to any of the
        /// columns.
        /// </summary>
        public IEnumerable<FormulaDependency> GetColumnsReferrer(Id64 tableId, IEnumerable<Id64> columnIds)
        {
            var ids = new HashSet<Id64>(columnIds);
            return _byTable.Values.SelectMany(l => l).Where(d => !(d.HostTable == tableId && ids.Contains(d.HostObject)) && d.RefColumns.Overlaps(ids)).ToList();
        }
    }
}
