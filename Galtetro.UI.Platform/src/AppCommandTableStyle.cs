using System.Drawing;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// One of the table's five line styles (TableBorderStyle.InternalNumber); they act as one
    /// choice, the pressed one being the table's.
    /// </summary>
    public class AppCommandTableStyle : AppCommandToggleButton
    {
        private readonly string _text;
        private readonly Image _icon;

        public AppCommandTableStyle(int internalNumber, string text, Image icon)
        {
            InternalNumber = internalNumber;
            _text = text;
            _icon = icon;
        }

        public int InternalNumber { get; }

        public override string Text
        {
            get { return _text; }
        }

        public override Image LargeIcon
        {
            get { return _icon; }
        }

        /// <summary>
        /// Shows this style as the table's, without applying it.
        /// </summary>
        public void Select()
        {
            foreach (var style in new[] { AppCommands.TableStyle0, AppCommands.TableStyle1, AppCommands.TableStyle2, AppCommands.TableStyle3, AppCommands.TableStyleNoLine })
                style.IsPressed = style == this;
        }

        protected override void Pressed()
        {
            Select();
            Program.MainForm.SetTableStyle(InternalNumber);
        }

        /// <summary>
        /// A style is left by picking another, so pressing the chosen one again keeps it.
        /// </summary>
        protected override void Unpressed()
        {
            IsPressed = true;
        }
    }
}
