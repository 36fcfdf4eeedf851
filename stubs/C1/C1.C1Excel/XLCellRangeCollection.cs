// Stands in for ComponentOne's C1.C1Excel.XLCellRangeCollection: the merged ranges of a sheet,
// which may not overlap.
using System;
using System.Collections.ObjectModel;

namespace C1.C1Excel
{
    public class XLCellRangeCollection : Collection<XLCellRange>
    {
        /// <summary>A range that overlaps one already merged is refused, as Excel would refuse the file.</summary>
        protected override void InsertItem(int index, XLCellRange item)
        {
            if (item.RowTo < item.RowFrom || item.ColumnTo < item.ColumnFrom)
                throw new ArgumentException("The range is empty.");
            foreach (XLCellRange r in this)
                if (r.Intersects(item))
                    throw new ArgumentException("The range overlaps a merged range.");
            base.InsertItem(index, item);
        }
    }
}
