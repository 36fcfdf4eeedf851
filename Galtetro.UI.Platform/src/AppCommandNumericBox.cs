using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A number box on the ribbon: a changed value runs Changed with it.
    /// </summary>
    public class AppCommandNumericBox : AppCommand
    {
        private decimal _value = 1M;

        public virtual int Width
        {
            get { return 60; }
        }

        public RibbonNumericBox NumericBox
        {
            get { return (RibbonNumericBox)RibbonItem; }
        }

        /// <summary>
        /// The value shown; setting it goes through the box, so Changed runs when it differs.
        /// </summary>
        public decimal Value
        {
            get { return _value; }
            set
            {
                if (NumericBox != null)
                    NumericBox.Value = value;
                else
                    _value = value;
            }
        }

        protected virtual void Changed(decimal value)
        {
        }

        protected override RibbonItem CreateRibbonItem()
        {
            var box = new RibbonNumericBox { Value = _value };
            box.TextAreaWidth = Width;
            box.ValueChanged += (s, e) =>
            {
                _value = box.Value;
                Changed(_value);
            };
            return box;
        }
    }
}
