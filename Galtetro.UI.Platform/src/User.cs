/*
 * Ribbon group and buttons for the user account. The group holds the user-info and change-password
 * commands. The switch-team button is defined here but is not added to that group. Each button
 * passes its click straight to a Program.MainForm method, and the user-info and change-password
 * buttons take their tooltips from TipResource.
 */
using Galtetro.UI.Controls.Properties;
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    public class AppGroupUserManage : AppCommandGroup
    {
        public AppGroupUserManage()
        {
            // AppCommandSwitchTeam is not in this list, so this group never shows it.
            this.Commands.Add(AppCommands.UserInfo);
            this.Commands.Add(AppCommands.ChangePassword);
        }

        public override string Text
        {
            get { return "用户资料"; }
        }
        public override System.Drawing.Image Image
        {
            get { return Resources.Users; }
        }
    }

    public class AppCommandUserInfo : AppCommandButton
    {
        public override string Text
        {
            get { return "用户资料"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.SwitchUser; }
        }
        protected override void Clicked()
        {
            // The button does no work itself; AlterInfo on the main form handles the user-info
            // action.
            Program.MainForm.AlterInfo();
        }

        protected override string Tooltip
        {
            get
            {
                return TipResource.用户资料按钮;
            }
        }
    }

    public class AppCommandSwitchTeam : AppCommandButton
    {
        public override System.Drawing.Image LargeIcon
        {
            get
            {
                return Resources.largeSwitchTeam;
            }
        }

        public override string Text
        {
            get
            {
                return "切换组织";
            }
        }
        public AppCommandSwitchTeam()
        {
        }
        protected override void Clicked()
        {
            // Switching teams is done entirely by Program.MainForm.SwitchTeam; this class only
            // supplies the caption, the largeSwitchTeam icon and the click forwarding.
            Program.MainForm.SwitchTeam();
        }

        protected override string Tooltip
        {
            get
            {
                return string.Empty;
            }
        }
    }

    public class AppCommandChangePassword : AppCommandButton
    {
        public override string Text
        {
            get { return "修改密码"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.PwdEdit; }
        }
        protected override void Clicked()
        {
            // AlterPwd on the main form handles the password change; this button only forwards the
            // click.
            Program.MainForm.AlterPwd();
        }

        protected override string Tooltip
        {
            get
            {
                return TipResource.密码修改按钮;
            }
        }
    }
}
