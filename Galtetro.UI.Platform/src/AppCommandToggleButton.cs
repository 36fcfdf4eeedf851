using System.Drawing;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ribbon button that stays pressed: pressing it runs Pressed, releasing it Unpressed.
    /// </summary>
    public class AppCommandToggleButton : AppCommand
    {
        private bool _pressed;
        private bool _showingPressed;

        public virtual Image LargeIcon
        {
            get { return null; }
        }

        public virtual Image SmallIcon
        {
            get { return null; }
        }

        /// <summary>
        /// Shows the button pressed or not without running Pressed or Unpressed; the editors set it
        /// to show the state of their selection.
        /// </summary>
        public bool IsPressed
        {
            get { return _pressed; }
            set
            {
                _pressed = value;
                var button = RibbonItem as RibbonToggleButton;
                if (button == null)
                    return;
                _showingPressed = true;
                button.Pressed = value;
                _showingPressed = false;
            }
        }

        protected virtual void Pressed()
        {
        }

        protected virtual void Unpressed()
        {
        }

        protected override RibbonItem CreateRibbonItem()
        {
            var button = new RibbonToggleButton { LargeImage = LargeIcon, SmallImage = SmallIcon ?? LargeIcon, Pressed = _pressed };
            button.PressedChanged += (s, e) =>
            {
                if (!_showingPressed)
                    Toggle(button.Pressed);
            };
            return button;
        }

        /// <summary>
        /// Runs the command as pressing or releasing its ribbon button does.
        /// </summary>
        public void Toggle(bool pressed)
        {
            IsPressed = pressed;
            if (pressed)
                Pressed();
            else
                Unpressed();
        }
    }
}
