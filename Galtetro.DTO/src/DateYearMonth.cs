using System;

namespace Galtetro.DTO
{
    /// <summary>
    /// A year and a month (the first day of the month is kept in Date). ToStringFormat is the
    /// date format the value prints with.
    /// </summary>
    [Serializable]
    public class DateYearMonth : IEquatable<DateYearMonth>, IComparable<DateYearMonth>
    {
        /// <summary>
        /// The current month.
        /// </summary>
        public DateYearMonth() : this(DateTime.Today)
        {
        }

        public DateYearMonth(DateTime date)
        {
            Date = new DateTime(date.Year, date.Month, 1);
        }

        public DateTime Date { get; }

        public string ToStringFormat { get; set; } = "yyyy-MM";

        public bool Equals(DateYearMonth other)
        {
            return other != null && Date == other.Date;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DateYearMonth);
        }

        public override int GetHashCode()
        {
            return Date.GetHashCode();
        }

        public int CompareTo(DateYearMonth other)
        {
            return other == null ? 1 : Date.CompareTo(other.Date);
        }

        public override string ToString()
        {
            return Date.ToString(ToStringFormat);
        }
    }
}
