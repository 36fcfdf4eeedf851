using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Compares lists of cells by the values the cells hold, so rows with the same keys group
    /// together.
    /// </summary>
    public class CellListByValueEqualsComparer : IEqualityComparer<List<Cell>>
    {
        public static readonly CellListByValueEqualsComparer Instance = new CellListByValueEqualsComparer();

        public bool Equals(List<Cell> x, List<Cell> y)
        {
            return SequenceEqualsComparer<IEnumerable<object>, object>.Instance.Equals(x.Select(c => c.Value), y.Select(c => c.Value));
        }

        public int GetHashCode(List<Cell> cells)
        {
            return SequenceEqualsComparer<IEnumerable<object>, object>.Instance.GetHashCode(cells.Select(c => c.Value));
        }
    }
}
