// Stands in for ComponentOne's C1.C1Excel.XLCell: a cell's value, formula and style.
namespace C1.C1Excel
{
    public class XLCell
    {
        public object Value { get; set; }

        /// <summary>The formula, with or without its leading "="; it is written in place of the value.</summary>
        public string Formula { get; set; }

        public XLStyle Style { get; set; }

        public void SetValue(object value, XLStyle style)
        {
            Value = value;
            Style = style;
        }
    }
}
