// Stands in for ComponentOne's C1.C1Excel.XLRowCollection: the rows of a sheet, made when first reached.
using System.Collections.Generic;

namespace C1.C1Excel
{
    public class XLRowCollection
    {
        private readonly List<XLRow> _rows = new List<XLRow>();

        public XLRow this[int index]
        {
            get
            {
                while (_rows.Count <= index)
                    _rows.Add(new XLRow());
                return _rows[index];
            }
        }

        internal int Count => _rows.Count;
    }
}
