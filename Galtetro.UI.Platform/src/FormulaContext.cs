using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The target of the formula being edited: its kind and the table, cell, column, title/foot
    /// cell or chart dashboard it belongs to.
    /// </summary>
    public class FormulaContext
    {
        public FormulaContextKind Kind { get; set; }

        public Table Table { get; set; }

        public Cell Cell { get; set; }

        public Column Column { get; set; }

        public Project Project { get; set; }

        /// <summary>
        /// The chart dashboard whose card's formula is edited.
        /// </summary>
        public Chart Chart { get; set; }

        public TableTitleCell TitleOrFoot { get; set; }

        public int TitleOrFootRow { get; set; }

        public int TitleOrFootCol { get; set; }

        /// <summary>
        /// The ledger virtual table a ledger-collect formula is shown against (none here: no
        /// ledger is kept locally).
        /// </summary>
        public object LegderVirtualTableSetting { get; set; }

        public FormulaContext Clone()
        {
            return (FormulaContext)MemberwiseClone();
        }
    }
}
