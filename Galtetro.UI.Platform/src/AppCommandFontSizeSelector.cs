using System.Globalization;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ribbon list of font sizes: a picked size runs FontSizeSelected with it.
    /// </summary>
    public class AppCommandFontSizeSelector : AppCommand
    {
        private static readonly float[] Sizes = { 8, 9, 10, 10.5f, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
        private bool _showing;

        /// <summary>
        /// The selector the editors show the font size of their selection in.
        /// </summary>
        public AppCommandFontSizeSelector FontSizeSelector
        {
            get { return this; }
        }

        private RibbonComboBox ComboBox
        {
            get { return (RibbonComboBox)RibbonItem; }
        }

        protected virtual void FontSizeSelected(FontSizeEventArgs e)
        {
        }

        protected override RibbonItem CreateRibbonItem()
        {
            var combo = new RibbonComboBox();
            foreach (var size in Sizes)
                combo.Items.Add(size.ToString(CultureInfo.InvariantCulture));
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!_showing && combo.SelectedIndex >= 0)
                    FontSizeSelected(new FontSizeEventArgs(Sizes[combo.SelectedIndex]));
            };
            return combo;
        }

        /// <summary>
        /// Shows the size without running FontSizeSelected.
        /// </summary>
        public void SelectFontSize(float fontSize)
        {
            if (ComboBox == null)
                return;
            var text = fontSize.ToString(CultureInfo.InvariantCulture);
            _showing = true;
            ComboBox.SelectedIndex = ComboBox.Items.IndexOf(text);
            ComboBox.Text = text;
            _showing = false;
        }
    }
}
