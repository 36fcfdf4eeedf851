using System.Drawing;

namespace Galtetro.DTO
{
    /// <summary>
    /// The colours that mark cells by what they are (formula, check result, locked, row role) and
    /// the height of title and foot rows.
    /// </summary>
    public class TableStyle
    {
        public Color FormalaColor { get; set; } = Color.FromArgb(235, 245, 255);

        public Color AllowManualInputFormulaColor { get; set; } = Color.FromArgb(240, 255, 240);

        public Color CheckPassColor { get; set; } = Color.FromArgb(200, 240, 200);

        public Color CheckFailColor { get; set; } = Color.FromArgb(255, 200, 200);

        public Color LockAreaColor { get; set; } = Color.FromArgb(235, 235, 235);

        public Color RowTotalColor { get; set; } = Color.FromArgb(255, 245, 220);

        public Color RowAmongColor { get; set; } = Color.FromArgb(255, 250, 235);

        public Color RowMinusColor { get; set; } = Color.FromArgb(250, 235, 245);

        public Color RowFixedColor { get; set; } = Color.FromArgb(245, 245, 250);

        public int SubTitleHeight { get; set; } = 24;
    }
}
