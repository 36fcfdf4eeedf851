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
        /// The group the item sits in.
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
        public RibbonButton() : base(new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageAboveText, FlatStyle = FlatStyle.Flat })
        {
            Control.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Click;

        public Image LargeImage { get; set; }

        public Image SmallImage
        {
            get { return ((ButtonBase)Control).Image; }
            set { ((ButtonBase)Control).Image = value; }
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
        private readonly NumericUpDown _box;

        public RibbonNumericBox() : base(new NumericUpDown { Width = 60, DecimalPlaces = 2, Maximum = 100, Minimum = 0 })
        {
            _box = (NumericUpDown)Control;
            _box.ValueChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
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
}
