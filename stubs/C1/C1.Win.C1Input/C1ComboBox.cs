// Stands in for ComponentOne's C1.Win.C1Input.C1ComboBox: a drop-down text box whose list of
// items drops down on a click (or Alt+Down) and sets the text to the item chosen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Input
{
    public class C1ComboBox : C1DropDownControl
    {
        private int _selectedIndex = -1;
        private ToolStripDropDown _dropDown;

        public ComboBoxItemList Items { get; } = new ComboBoxItemList();

        /// <summary>The index of the item shown, -1 for none.</summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= Items.Count)
                    throw new ArgumentOutOfRangeException(nameof(value));
                _selectedIndex = value;
                Value = value < 0 ? null : Items[value]?.ToString();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && (ReadOnly || e.X >= Width - SystemInformation.VerticalScrollBarWidth))
                ShowDropDown();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Down && e.Alt)
                ShowDropDown();
        }

        private void ShowDropDown()
        {
            if (!Enabled || Items.Count == 0)
                return;
            var list = new ListBox { IntegralHeight = false, BorderStyle = BorderStyle.None, Font = Font };
            foreach (object item in Items)
                list.Items.Add(item);
            list.SelectedIndex = _selectedIndex;
            list.Size = new Size(Width, Math.Min(Items.Count, 12) * list.ItemHeight + 4);
            _dropDown?.Dispose();
            _dropDown = new ToolStripDropDown { Padding = Padding.Empty };
            _dropDown.Items.Add(new ToolStripControlHost(list) { Padding = Padding.Empty, AutoSize = false, Size = list.Size });
            list.MouseClick += (s, e) =>
            {
                if (list.SelectedIndex >= 0)
                    SelectedIndex = list.SelectedIndex;
                _dropDown.Close();
            };
            _dropDown.Show(this, new Point(0, Height));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _dropDown?.Dispose();
            base.Dispose(disposing);
        }
    }
}
