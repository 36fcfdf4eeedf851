// Stands in for ComponentOne's C1.Win.C1Input.C1TextBox: a WinForms TextBox bound to a typed
// value, shown in its display format and edited in its edit format.
using System;
using System.Globalization;
using System.Windows.Forms;

namespace C1.Win.C1Input
{
    public class C1TextBox : TextBox
    {
        private readonly FormatInfo _displayFormat = new FormatInfo();
        private object _value;
        private string _shownText = string.Empty;

        /// <summary>The format used while the box has the focus.</summary>
        public FormatInfo EditFormat { get; } = new FormatInfo();

        public ErrorInfo ErrorInfo { get; } = new ErrorInfo();

        /// <summary>The display format's type, used while the box has no focus.</summary>
        public FormatTypeEnum FormatType
        {
            get { return _displayFormat.FormatType; }
            set { _displayFormat.FormatType = value; ShowValue(); }
        }

        /// <summary>The display format's string.</summary>
        public string CustomFormat
        {
            get { return _displayFormat.CustomFormat; }
            set { _displayFormat.CustomFormat = value; ShowValue(); }
        }

        /// <summary>The type the text is parsed into; null or object keeps the text.</summary>
        public Type DataType { get; set; }

        /// <summary>The input mask (0 a required digit, 9 an optional one, others literal).</summary>
        public string Mask { get; set; }

        /// <summary>Only digits, a sign and a decimal point can be typed.</summary>
        public bool NumericInput { get; set; }

        public VerticalAlignEnum VerticalAlign { get; set; }

        /// <summary>Raised to parse the text into the value; a handler that succeeds gives it.</summary>
        public event ParseEventHandler Parsing;

        /// <summary>The value; text typed since it was set is parsed into DataType.</summary>
        public object Value
        {
            get
            {
                if (Text != _shownText)
                {
                    _value = ParseText(Text);
                    _shownText = Text;
                }
                return _value;
            }
            set
            {
                _value = value;
                ShowValue();
            }
        }

        private void ShowValue()
        {
            Text = (Focused && EditFormat.FormatType == FormatTypeEnum.CustomFormat ? EditFormat : _displayFormat).Format(_value);
            _shownText = Text;
        }

        private object ParseText(string text)
        {
            var e = new ParseEventArgs(text);
            Parsing?.Invoke(this, e);
            if (e.Succeeded)
                return e.Value;
            if (Parsing != null)
                return ParseFailed(text);
            if (DataType == null || DataType == typeof(object) || DataType == typeof(string))
                return text;
            if (text.Length == 0)
                return DBNull.Value;
            if (DataType == typeof(DateTime))
            {
                DateTime d;
                string format = EditFormat.CustomFormat ?? CustomFormat;
                if ((format != null && DateTime.TryParseExact(text, format, null, DateTimeStyles.None, out d)) || DateTime.TryParse(text, out d))
                    return d;
                return ParseFailed(text);
            }
            try
            {
                return Convert.ChangeType(text, DataType, CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return ParseFailed(text);
            }
        }

        /// <summary>Text that does not parse keeps the last value.</summary>
        private object ParseFailed(string text)
        {
            if (ErrorInfo.ShowErrorMessage)
                MessageBox.Show(this, "Cannot read \"" + text + "\".", Name);
            return _value;
        }

        protected override void OnEnter(EventArgs e)
        {
            if (Text == _shownText)
                ShowValue();
            base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            _value = Value;
            base.OnLeave(e);
            ShowValue();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !AcceptsChar(e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }

        private bool AcceptsChar(char c)
        {
            if (NumericInput && !(char.IsDigit(c) || c == '-' || c == '+' || c == '.' || c == ','))
                return false;
            if (string.IsNullOrEmpty(Mask))
                return true;
            // The character goes where the caret is, which must be a place of the mask that
            // takes it; a digit typed at a literal place gets the literal put in before it.
            int pos = SelectionStart;
            if (pos < Mask.Length && Mask[pos] != '0' && Mask[pos] != '9' && Mask[pos] != c && char.IsDigit(c))
            {
                SelectedText = Mask[pos].ToString();
                pos++;
            }
            if (pos >= Mask.Length)
                return false;
            return Mask[pos] == '0' || Mask[pos] == '9' ? char.IsDigit(c) : Mask[pos] == c;
        }
    }
}
