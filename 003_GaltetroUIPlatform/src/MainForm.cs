using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using Galtetro.Model;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The main window's controller: owns the window (View), the ribbon of the current edition
    /// and the view state that the ribbon follows.
    /// </summary>
    public class MainForm
    {
        public MainForm()
        {
            View = new C1RibbonForm
            {
                Text = "Galtetro",
                Size = new Size(1280, 800),
                StartPosition = FormStartPosition.CenterScreen
            };
            CurrentEdition = new AppEditionGeneral();
            View.Controls.Add(CurrentEdition.Ribbon);
            SwitchStateTo(MainFormView.Table);
        }

        public C1RibbonForm View { get; }

        public AppEdition CurrentEdition { get; }

        public AppState State { get; private set; }

        /// <summary>
        /// Changes the view; every tab, group and command of the ribbon follows it.
        /// </summary>
        public void SwitchStateTo(MainFormView view)
        {
            State = new AppState(view);
            CurrentEdition.OnAppStateChanged(State);
        }

        // The table editor joins the window in a later step; until then the table commands below
        // have no editor to hand on to.
        public void Undo()
        {
        }

        public void Redo()
        {
        }

        public void Test()
        {
        }

        public Task ValidateAll()
        {
            return Task.FromResult(0);
        }

        public void ValidateCurrentTable()
        {
        }

        public void PreviousError()
        {
        }

        public void NextError()
        {
        }

        public void TitleIncreaseRowHeight()
        {
        }

        public void TitleDecreaseRowHeight()
        {
        }

        public void TitleUnifyRowHeight()
        {
        }

        public void AlterInfo()
        {
            using (var form = new UserInfoForm(User.Current))
                form.ShowDialog(View);
        }

        public void AlterPwd()
        {
            using (var form = new UserPasswordForm())
                form.ShowDialog(View);
        }

        /// <summary>
        /// The sign-in stand-in knows one organisation, the current one.
        /// </summary>
        public void SwitchTeam()
        {
            MessageBox.Show(View, "没有可切换的其他组织。", "切换组织");
        }
    }
}
