using System;
using System.Linq;
using System.Threading.Tasks;

namespace Galtetro.Model
{
    /// <summary>
    /// Recalculates every table of a project. Tables are calculated in the tree's order, twice,
    /// so a table that reads a later one sees that one's new values.
    /// </summary>
    public class FormulaManagerTransitional
    {
        private readonly Project _project;

        public FormulaManagerTransitional(Project project)
        {
            _project = project;
        }

        public Task CalculateAllTables(TaskProgressValueUpdater updater)
        {
            return CalculateAllTables(updater.Update);
        }

        /// <param name="report">Called after each table with the tables done and the total.</param>
        public Task CalculateAllTables(Action<int, int> report)
        {
            return Task.Run(() =>
            {
                var tables = _project.GetAllTableNodes().Select(n => n.Table).ToList();
                int total = tables.Count * 2;
                for (int i = 0; i < total; i++)
                {
                    tables[i % tables.Count].LoadAndReturn().TryApplyFormula(true);
                    report?.Invoke(i + 1, total);
                }
            });
        }
    }
}
