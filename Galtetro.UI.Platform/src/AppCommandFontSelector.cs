using System;
using System.Drawing;
using System.Linq;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ribbon list of the installed font families: a picked family runs FontSelected with it.
    /// </summary>
    public class AppCommandFontSelector : AppCommand
    {
        private bool _showing;

        /// <summary>
        /// The selector the editors show the font of their selection in.
        /// </summary>
        public AppCommandFontSelector FontSelector
        {
            get { return this; }
        }

        private RibbonComboBox ComboBox
        {
            get { return (RibbonComboBox)RibbonItem; }
        }

        protected virtual void FontSelected(FontFamilyEventArgs e)
        {
        }

        protected override RibbonItem CreateRibbonItem()
        {
            var combo = new RibbonComboBox();
            foreach (var family in FontFamily.Families)
                combo.Items.Add(family.Name);
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!_showing && combo.SelectedIndex >= 0)
                    FontSelected(new FontFamilyEventArgs((string)combo.Items[combo.SelectedIndex]));
            };
            return combo;
        }

        /// <summary>
        /// Shows the family without running FontSelected; a family not installed here selects
        /// nothing.
        /// </summary>
        public void SelectFontFamily(string fontFamily)
        {
            var family = FontFamily.Families.FirstOrDefault(f => string.Equals(f.Name, fontFamily, StringComparison.OrdinalIgnoreCase));
            var name = family?.Name ?? string.Empty;
            if (ComboBox == null)
                return;
            _showing = true;
            ComboBox.SelectedIndex = ComboBox.Items.IndexOf(name);
            ComboBox.Text = name;
            _showing = false;
        }
    }
}
