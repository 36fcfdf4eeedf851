using System;
using System.Drawing;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A ribbon button of the table view that runs the action it is given, for the table editor's
    /// members that need no command of their own.
    /// </summary>
    public class AppCommandAction : AppCommandButton
    {
        private readonly string _text;
        private readonly Image _icon;
        private readonly Action _action;

        public AppCommandAction(string text, Image icon, Action action)
        {
            _text = text;
            _icon = icon;
            _action = action;
        }

        public override string Text
        {
            get { return _text; }
        }

        public override Image LargeIcon
        {
            get { return _icon; }
        }

        protected override void Clicked()
        {
            _action();
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            Visible = state.ViewKind == MainFormView.Table;
        }
    }
}
