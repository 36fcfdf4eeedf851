/*
 * Defines the document-validation ribbon group and its main button. The group gathers three
 * command instances from AppCommands and is shown only in Document view. The button starts
 * validation on the current document editor through an asynchronous task rather than a plain click
 * handler. Both use the ValidateDocument image, and the button's tooltip comes from TipResource.
 */
using Galtetro.UI.Controls.Properties;
using Galtetro.UI.Platform.Properties;
using System;
using System.Threading.Tasks;


namespace Galtetro.UI.Platform
{
    public class AppGroupValidateDocument : AppCommandGroup
    {
        public override string Text
        {
            get
            {
                return "文档校验";
            }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                return Resources.ValidateDocument;
            }
        }

        public AppGroupValidateDocument()
        {
            // Validation comes first in the list, followed by the previous-error and next-error
            // document commands.
            this.Commands.Add(AppCommands.ValidateDocument);
            this.Commands.Add(AppCommands.DocPreviousError);
            this.Commands.Add(AppCommands.DocNextError);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // This sets Visible, not Enabled, so outside Document view the whole group leaves the
            // ribbon.
            this.Visible = state.ViewKind == MainFormView.Document;
        }
    }

    public class AppCommandValidateDocument : AppCommandButton
    {
        public override string Text
        {
            get
            {
                return "当前文档校验";
            }
        }
        public override System.Drawing.Image LargeIcon
        {
            get
            {
                return Resources.ValidateDocument;
            }
        }
        public AppCommandValidateDocument()
        {
        }
        protected override Func<Task> ClickedTask
        {
            get
            {
                // Program.MainForm.CurrentDocumentEditor is read when the lambda runs, not when
                // the property is read, so validation targets whichever editor is current at click
                // time.
                return async () => await Program.MainForm.CurrentDocumentEditor.StartValidate();
            }
        }

        protected override string Tooltip
        {
            get
            {
                return TipResource.当前文档校验;
            }
        }
    }

}
