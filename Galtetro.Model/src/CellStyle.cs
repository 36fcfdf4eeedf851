/*
 * Holds a style's optional settings, compares two styles setting by setting so that equal ones can
 * be interned, and turns a style into compact JSON text and back. Serialize writes only the
 * properties that are set. Deserialize leaves every missing key null, so a property that was unset
 * is still unset after a round trip.
 */
using System;
using System.Drawing;
using Newtonsoft.Json.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// A cell, column or table style. Every property is nullable: null inherits (cell, then
    /// column, then the table's default style). Styles are interned per table through
    /// Table.CellStyles and must not be changed once they are in use; MutateAndGet gives a
    /// changed copy.
    /// </summary>
    public class CellStyle : IEquatable<CellStyle>
    {
        /// <summary>
        /// The style's number in its table's style list; 0 until it is interned.
        /// </summary>
        public long Id { get; internal set; }

        public CellTextAlign? Align { get; set; }
        public Color? BackColor { get; set; }
        public Color? ForeColor { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public bool? Underline { get; set; }
        public string FontFamily { get; set; }
        public float? FontSize { get; set; }
        public DataFormat? Format { get; set; }
        public Type DataType { get; set; }
        public int? Margin { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Copies every property except Id, so the copy keeps Id 0 until CellStyleCollection
        /// interns it.
        /// </summary>
        public void CopyFrom(CellStyle other)
        {
            Align = other.Align;
            BackColor = other.BackColor;
            ForeColor = other.ForeColor;
            Bold = other.Bold;
            Italic = other.Italic;
            Underline = other.Underline;
            FontFamily = other.FontFamily;
            FontSize = other.FontSize;
            Format = other.Format?.Clone();
            DataType = other.DataType;
            Margin = other.Margin;
            Comment = other.Comment;
        }

        public bool Equals(CellStyle other)
        {
            // Every property except Id is compared, so a fresh copy with the same settings equals
            // the interned style, and interning can return the existing object.
            return other != null && Align == other.Align && Nullable.Equals(BackColor, other.BackColor) && Nullable.Equals(ForeColor, other.ForeColor)
                && Bold == other.Bold && Italic == other.Italic && Underline == other.Underline && FontFamily == other.FontFamily
                && FontSize == other.FontSize && Equals(Format, other.Format) && DataType == other.DataType && Margin == other.Margin
                && Comment == other.Comment;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CellStyle);
        }

        public override int GetHashCode()
        {
            // Only four properties feed the hash, and equal styles agree on all four, so it stays
            // consistent with Equals. Two styles that differ only in Bold get the same hash but
            // are still kept apart by Equals.
            return (FontFamily ?? string.Empty).GetHashCode() ^ (Format?.GetHashCode() ?? 0) ^ (Align?.GetHashCode() ?? 0) ^ (BackColor?.ToArgb() ?? 0);
        }

        /// <summary>
        /// The style as stored text; colours as ARGB numbers, the data type by its name.
        /// </summary>
        public string Serialize()
        {
            var o = new JObject();
            if (Align.HasValue) o["Align"] = Align.Value.ToString();
            // Colours are stored as ARGB integers. Color.FromArgb in Deserialize restores the same
            // ARGB value, but a named colour comes back as an unnamed one.
            if (BackColor.HasValue) o["BackColor"] = BackColor.Value.ToArgb();
            if (ForeColor.HasValue) o["ForeColor"] = ForeColor.Value.ToArgb();
            if (Bold.HasValue) o["Bold"] = Bold.Value;
            if (Italic.HasValue) o["Italic"] = Italic.Value;
            if (Underline.HasValue) o["Underline"] = Underline.Value;
            if (FontFamily != null) o["FontFamily"] = FontFamily;
            if (FontSize.HasValue) o["FontSize"] = FontSize.Value;
            if (Format != null) o["Format"] = JObject.FromObject(Format.Value);
            // The assembly-qualified name is what Type.GetType reads in Deserialize. Its true
            // argument makes an unknown name throw instead of leaving DataType null.
            if (DataType != null) o["DataType"] = DataType.AssemblyQualifiedName;
            if (Margin.HasValue) o["Margin"] = Margin.Value;
            if (Comment != null) o["Comment"] = Comment;
            return o.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static CellStyle Deserialize(string text)
        {
            var o = JObject.Parse(text);
            var s = new CellStyle();
            // Enum.Parse reads back the name that ToString wrote. An unknown name throws
            // ArgumentException.
            if (o["Align"] != null) s.Align = (CellTextAlign)Enum.Parse(typeof(CellTextAlign), (string)o["Align"]);
            if (o["BackColor"] != null) s.BackColor = Color.FromArgb((int)o["BackColor"]);
            if (o["ForeColor"] != null) s.ForeColor = Color.FromArgb((int)o["ForeColor"]);
            // Casting a missing token to a nullable type gives null, so these lines need no
            // presence check. The colour, enum and type lines check first because they call
            // methods on the value.
            s.Bold = (bool?)o["Bold"];
            s.Italic = (bool?)o["Italic"];
            s.Underline = (bool?)o["Underline"];
            s.FontFamily = (string)o["FontFamily"];
            s.FontSize = (float?)o["FontSize"];
            s.Format = o["Format"]?.ToObject<DataFormat>();
            if (o["DataType"] != null) s.DataType = Type.GetType((string)o["DataType"], true);
            s.Margin = (int?)o["Margin"];
            s.Comment = (string)o["Comment"];
            return s;
        }
    }
}
