// Stands in for ComponentOne's C1.C1Excel.XLSheetCollection: the sheets of a book, in order.
using System;
using System.Collections.Generic;

namespace C1.C1Excel
{
    public class XLSheetCollection
    {
        private readonly List<XLSheet> _sheets = new List<XLSheet>();

        public int Count => _sheets.Count;

        public XLSheet this[int index] => _sheets[index];

        /// <summary>Adds a sheet named SheetN, N the first number no sheet uses.</summary>
        public XLSheet Add()
        {
            int n = _sheets.Count + 1;
            while (IndexOf("Sheet" + n) >= 0)
                n++;
            var sheet = new XLSheet("Sheet" + n);
            _sheets.Add(sheet);
            return sheet;
        }

        /// <summary>The index of the sheet of that name (any case), or -1.</summary>
        public int IndexOf(string name)
        {
            return _sheets.FindIndex(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal IEnumerable<XLSheet> All => _sheets;
    }
}
