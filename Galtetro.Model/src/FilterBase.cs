using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galtetro.Model
{
    [Serializable]
    public abstract class FilterBase
    {
        protected internal abstract List<int> Apply(Dictionary<int, FilterValue> values );
        [XmlAttribute]
        public FilterRelation relation { get; set; }
        [XmlAttribute]
        public int col{ get; set; }

        /// <summary>
        /// The id of the table column the filter is on, as text; col is its place in the grid.
        /// </summary>
        [XmlAttribute]
        public string ColumnId { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public FilterRelation Relation
        {
            get { return relation; }
        }

        /// <summary>
        /// The filter as a formula condition on the column reference; a filter with no formula
        /// form (a pick of values, a sample) throws NotSupportedException.
        /// </summary>
        public virtual string ToFormula(string column)
        {
            if (this is EmptyFilter)
                return column + "=\"\"";
            if (this is NotEmptyFilter)
                return column + "<>\"\"";
            throw new NotSupportedException(GetType().Name);
        }

        public FilterBase(int col)
        {
            this.col = col;
        }
        public FilterBase()
        {

        }
    }
}
