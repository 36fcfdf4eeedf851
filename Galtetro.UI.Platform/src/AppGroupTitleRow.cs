/*
 * Ribbon group of three title row-height commands (increase, decrease, unify) that uses the RowUp
 * image and shows only while the title or the foot is being edited.
 */
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppGroupTitleRow : AppCommandGroup
    {
        public AppGroupTitleRow()
        {
            this.Commands.Add(AppCommands.TitleIncreaseRowHeight);
            this.Commands.Add(AppCommands.TitleDecreaseRowHeight);
            this.Commands.Add(AppCommands.TitleUnifyRowHeight);
        }

        public override string Text
        {
            get { return "行操作"; }
        }
        public override System.Drawing.Image Image
        {
            get { return Resources.RowUp; }
        }
        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // Title editing and foot editing share this one group, so either view kind makes it
            // visible.
            this.Visible = state.ViewKind == MainFormView.EditingTitle || state.ViewKind == MainFormView.EditingFoot;
        }
    }
}
