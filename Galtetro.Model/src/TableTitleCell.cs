/*
 * Holds one cell of a table's title or foot: a value or formula, its format, its list choices and
 * its look. Clone copies a cell's settings to a new cell, and GetDisplayValue formats the value
 * the same way table cells do.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A cell of a table's title or foot: a value or formula with its own format and look.
    /// </summary>
    public class TableTitleCell
    {
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public object Value { get; set; } = string.Empty;
        public string Formula { get; set; }
        public DataFormat DataFormat { get; set; } = new DataFormat(DataFormatType.General);
        public string ComboList { get; set; }
        public bool MultiComboList { get; set; }
        public bool IgnoreComboList { get; set; }
        public string Comment { get; set; }
        public string DefaultValue { get; set; }
        public CellTextAlign Align { get; set; } = CellTextAlign.MiddleLeft;
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Empty;
        public string FontFamily { get; set; } = "宋体";
        public float FontSize { get; set; } = 10.5f;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }
        public int Margin { get; set; }

        public TableTitleCell Clone()
        {
            // The copy is shallow, so the clone and the original share the same DataFormat object.
            // TableFoot.InsertRow relies on Clone to copy a row's look, then clears Value, Formula
            // and Comment on the copy.
            return (TableTitleCell)MemberwiseClone();
        }

        public string GetDisplayValue()
        {
            return Cell.GetDisplayValueImpl(Value, DataFormat, true);
        }
    }
}
