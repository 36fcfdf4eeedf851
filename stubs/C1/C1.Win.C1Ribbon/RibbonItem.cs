// Stands in for ComponentOne's C1.Win.C1Ribbon.RibbonItem and the item kinds the program adds:
// each item is shown by a WinForms control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    public abstract class RibbonItem
    {
        private static readonly ToolTip Tips = new ToolTip();
        private string _toolTip;
        private bool _visible = true;

        protected RibbonItem(Control control)
        {
            Control = control;
        }

        internal Control Control { get; }

        /// <summary>
        /// The group the item sits in (an item of a tool bar has none).
        /// </summary>
        public RibbonGroup Group { get; internal set; }

        public virtual string Text
        {
            get { return Control.Text; }
            set { Control.Text = value; }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                Tips.SetToolTip(Control, value);
            }
        }

        /// <summary>
        /// The item's own setting; the control shows only while its group and tab do too.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Control.Visible = value;
            }
        }

        public bool Enabled
        {
            get { return Control.Enabled; }
            set { Control.Enabled = value; }
        }
    }

    public class RibbonButton : RibbonItem
    {
        public RibbonButton() : this(new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageAboveText, FlatStyle = FlatStyle.Flat })
        {
        }

        protected RibbonButton(ButtonBase control) : base(control)
        {
            control.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Click;

        public Image LargeImage { get; set; }

        public Image SmallImage
        {
            get { return ((ButtonBase)Control).Image; }
            set { ((ButtonBase)Control).Image = value; }
        }
    }

    public class RibbonToggleButton : RibbonButton
    {
        public RibbonToggleButton() : base(new CheckBox { Appearance = Appearance.Button, AutoSize = true, FlatStyle = FlatStyle.Flat })
        {
            // Mono draws a flat check box button alike pressed or not, so a pressed one is shaded.
            ((CheckBox)Control).CheckedChanged += (s, e) =>
            {
                Control.BackColor = Pressed ? SystemColors.ControlDark : Color.Empty;
                PressedChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public event EventHandler PressedChanged;

        public bool Pressed
        {
            get { return ((CheckBox)Control).Checked; }
            set { ((CheckBox)Control).Checked = value; }
        }
    }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparator() : base(new Label { Width = 2, Height = 60, BorderStyle = BorderStyle.Fixed3D })
        {
        }
    }

    public class RibbonNumericBox : RibbonItem
    {
        private readonly Label _label = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly NumericUpDown _box = new NumericUpDown { Width = 60, DecimalPlaces = 2, Maximum = 100, Minimum = 0 };

        public RibbonNumericBox() : base(new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) })
        {
            Control.Controls.Add(_label);
            Control.Controls.Add(_box);
            _box.ValueChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The caption beside the box.
        /// </summary>
        public override string Text
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public event EventHandler ValueChanged;

        public decimal Value
        {
            get { return _box.Value; }
            set { _box.Value = Math.Max(_box.Minimum, Math.Min(_box.Maximum, value)); }
        }

        public decimal Increment
        {
            get { return _box.Increment; }
            set { _box.Increment = value; }
        }

        /// <summary>
        /// A .NET format string for the shown value ("P0" in AppCommandFormat.cs); the box keeps it
        /// but still shows plain decimals.
        /// </summary>
        public string Format { get; set; }

        public int TextAreaWidth
        {
            get { return _box.Width; }
            set { _box.Width = value + 20; }
        }
    }

    public class RibbonColorPicker : RibbonButton
    {
        public RibbonColorPicker()
        {
            Click += (s, e) =>
            {
                using (var dialog = new ColorDialog { Color = Color })
                {
                    if (dialog.ShowDialog(Control.FindForm()) != DialogResult.OK)
                        return;
                    Color = dialog.Color;
                    SelectedColorChanged?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler SelectedColorChanged;

        public Color Color { get; set; } = Color.Black;
    }

    public class RibbonComboBox : RibbonItem
    {
        public RibbonComboBox() : base(new ComboBox { Width = 100, DropDownStyle = ComboBoxStyle.DropDown })
        {
            ComboBox.SelectedIndexChanged += (s, e) => SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        internal ComboBox ComboBox
        {
            get { return (ComboBox)Control; }
        }

        public event EventHandler SelectedIndexChanged;

        public ComboBox.ObjectCollection Items
        {
            get { return ComboBox.Items; }
        }

        public int SelectedIndex
        {
            get { return ComboBox.SelectedIndex; }
            set { ComboBox.SelectedIndex = value; }
        }

        public override string Text
        {
            get { return ComboBox.Text; }
            set { ComboBox.Text = value; }
        }
    }

    /// <summary>
    /// A row of small items inside a group.
    /// </summary>
    public class RibbonToolBar : RibbonItem
    {
        public RibbonToolBar() : base(new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) })
        {
            Items = new RibbonItemCollection(null, Control);
        }

        public RibbonItemCollection Items { get; }
    }
}
