// Stands in for ComponentOne's C1.C1Excel.XLColumnCollection: the columns of a sheet, made when first reached.
using System.Collections.Generic;

namespace C1.C1Excel
{
    public class XLColumnCollection
    {
        private readonly List<XLColumn> _columns = new List<XLColumn>();

        public XLColumn this[int index]
        {
            get
            {
                while (_columns.Count <= index)
                    _columns.Add(new XLColumn());
                return _columns[index];
            }
        }

        internal int Count => _columns.Count;
    }
}
