using System.Globalization;
using System.Text.RegularExpressions;

namespace Galtetro.Model
{
    /// <summary>
    /// The series two values start, for a sequence fill: two numbers give an arithmetic series;
    /// two texts that differ only in their last number ("第1组", "第3组") give that number's
    /// series, zero-padded to the first text's width.
    /// </summary>
    public class SequenceInfo
    {
        private static readonly Regex LastNumber = new Regex(@"^(.*?)(\d+)(\D*)$");

        private string _prefix;
        private string _suffix;
        private int _width;
        private double _start;
        private double _step;

        /// <summary>
        /// The series of the two values, or null when they start none.
        /// </summary>
        public static SequenceInfo GetSequenceInfo(string first, string second)
        {
            double a, b;
            if (double.TryParse(first, NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                && double.TryParse(second, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                return new SequenceInfo { _start = a, _step = b - a };
            var m1 = LastNumber.Match(first ?? string.Empty);
            var m2 = LastNumber.Match(second ?? string.Empty);
            if (!m1.Success || !m2.Success || m1.Groups[1].Value != m2.Groups[1].Value || m1.Groups[3].Value != m2.Groups[3].Value)
                return null;
            long n1 = long.Parse(m1.Groups[2].Value), n2 = long.Parse(m2.Groups[2].Value);
            return new SequenceInfo { _prefix = m1.Groups[1].Value, _suffix = m1.Groups[3].Value, _width = m1.Groups[2].Value.Length, _start = n1, _step = n2 - n1 };
        }

        /// <summary>
        /// The n-th value, the first value being the 0th: a number, or the text.
        /// </summary>
        public object GetNth(int n)
        {
            double value = _start + n * _step;
            if (_prefix == null)
                return value;
            string number = ((long)value).ToString(CultureInfo.InvariantCulture);
            return _prefix + (value < 0 ? number : number.PadLeft(_width, '0')) + _suffix;
        }
    }
}
