/*
 * Ribbon tab for document editing that gathers lock, clipboard, character format, paragraph
 * format, insert and find groups.
 */
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    public class AppTabDocument : AppCommandTab
    {
        public override string Text
        {
            get { return "文档编辑"; }
        }

        public AppTabDocument()
        {
            this.Groups.Add(AppCommandGroups.DocumentLock);
            this.Groups.Add(AppCommandGroups.Clipboard);
            this.Groups.Add(AppCommandGroups.DocumentCharFormat);
            this.Groups.Add(AppCommandGroups.ParagraphFormat);
            this.Groups.Add(AppCommandGroups.Insert);
            this.Groups.Add(AppCommandGroups.DocFind);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // Besides Document view, the tab stays up while a note is being edited or the document
            // format brush is active, so its groups remain reachable in those modes.
            this.Visible = state.ViewKind == MainFormView.Document
                || state.ViewKind == MainFormView.EditingNote
                || state.ViewKind == MainFormView.DocFormatBrush;
        }
    }
}
