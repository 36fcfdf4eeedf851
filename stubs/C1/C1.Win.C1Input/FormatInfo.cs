// Stands in for ComponentOne's C1.Win.C1Input.FormatInfo: a format type and custom format string.
using System;

namespace C1.Win.C1Input
{
    public class FormatInfo
    {
        public FormatTypeEnum FormatType { get; set; }
        public string CustomFormat { get; set; }

        /// <summary>The value as text in this format.</summary>
        internal string Format(object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            var formattable = value as IFormattable;
            if (FormatType == FormatTypeEnum.CustomFormat && !string.IsNullOrEmpty(CustomFormat) && formattable != null)
                return formattable.ToString(CustomFormat, null);
            return value.ToString();
        }
    }
}
