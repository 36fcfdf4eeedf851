using System;
using System.Xml.Serialization;

namespace Galtetro.Model
{
    [Serializable]
    public abstract class ComparisonFilter<T> : ByIndividualValueFilter where T : IComparable<T>
    {
        [XmlAttribute]
        public T Value { get; set; }

        public ComparisonFilter(int col, T value):base(col)
        {
            this.Value = value;
        }
        public ComparisonFilter():base()
        {
   
        }
    }
}
