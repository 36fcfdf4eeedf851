using System;
using System.Globalization;

namespace Galtetro.DTO
{
    /// <summary>
    /// A 64-bit identifier of a stored object (project, table, column, cell, chart). Two ids are
    /// equal when their values are, so an id can key a HashSet or a Dictionary.
    /// </summary>
    [Serializable]
    public struct Id64 : IEquatable<Id64>, IComparable<Id64>
    {
        public static readonly Id64 Empty = new Id64(0);

        public Id64(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public static Id64 Parse(string s)
        {
            return new Id64(long.Parse(s, CultureInfo.InvariantCulture));
        }

        public bool Equals(Id64 other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is Id64 && Equals((Id64)obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public int CompareTo(Id64 other)
        {
            return Value.CompareTo(other.Value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public static bool operator ==(Id64 a, Id64 b)
        {
            return a.Value == b.Value;
        }

        public static bool operator !=(Id64 a, Id64 b)
        {
            return a.Value != b.Value;
        }

        public static implicit operator Id64(long value)
        {
            return new Id64(value);
        }
    }
}
