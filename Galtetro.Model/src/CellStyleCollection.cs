using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's interned styles: equal styles are one object, so cells, columns and the table
    /// share them and the file stores each once.
    /// </summary>
    public class CellStyleCollection : IEnumerable<CellStyle>
    {
        private readonly Table _table;
        private readonly List<CellStyle> _styles = new List<CellStyle>();

        internal CellStyleCollection(Table table)
        {
            _table = table;
        }

        /// <summary>
        /// A copy of baseStyle (or an empty style) changed by mutate, interned: an equal style
        /// already in the table is returned instead of the copy.
        /// </summary>
        public CellStyle MutateAndGet(CellStyle baseStyle, Action<CellStyle> mutate)
        {
            var style = new CellStyle();
            if (baseStyle != null)
                style.CopyFrom(baseStyle);
            mutate?.Invoke(style);
            return Intern(style);
        }

        /// <summary>
        /// The same as MutateAndGet.
        /// </summary>
        public CellStyle Get(CellStyle baseStyle, Action<CellStyle> mutate)
        {
            return MutateAndGet(baseStyle, mutate);
        }

        internal CellStyle Intern(CellStyle style)
        {
            if (style == null)
                return null;
            var existing = _styles.FirstOrDefault(s => s.Equals(style));
            if (existing != null)
                return existing;
            style.Id = _styles.Count == 0 ? 1 : _styles.Max(s => s.Id) + 1;
            _styles.Add(style);
            _table.TagStructureDirty();
            return style;
        }

        /// <summary>
        /// Whether the style is one of this table's (null counts as one: it inherits).
        /// </summary>
        public bool Contains(CellStyle style)
        {
            return style == null || _styles.Any(s => ReferenceEquals(s, style));
        }

        internal CellStyle GetById(long id)
        {
            return id == 0 ? null : _styles.First(s => s.Id == id);
        }

        internal void Load(CellStyle style)
        {
            _styles.Add(style);
        }

        internal void Clear()
        {
            _styles.Clear();
        }

        public IEnumerator<CellStyle> GetEnumerator()
        {
            return _styles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
