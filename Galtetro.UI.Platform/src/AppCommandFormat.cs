/*
 * Defines ribbon buttons, toggles, numeric boxes and groups that turn user actions into calls on
 * the editors held by Program.MainForm. Most handlers read MainForm.State.ViewKind at the moment
 * of the click and route the action to the current document editor, the table editor or a ticket
 * component, doing nothing for views they do not list. Groups fill their Commands list in the
 * constructor from AppCommands members, sometimes wrapped in an AppCommandToolbar, and recompute
 * Visible in OnAppStateChanged whenever the application state changes. The print-scale group also
 * turns the two scale boxes on or off from the checked state of the ScalePageWidth and
 * ScalePageHeight commands.
 */
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using TipResource = Galtetro.UI.Controls.Properties.TipResource;

namespace Galtetro.UI.Platform
{   
    /// <summary>
    /// Calls FirstIndentDecrease on the current document editor, but only while the view kind is
    /// Document; in any other view the click does nothing.
    /// </summary>
    public class AppCommandUnindentFirstLine : AppCommandButton
    {
        public override Image LargeIcon
        {
            get { return Resources.Unindent1stLine; }
        }

        public override string Text  => "段首减缩进";

        public AppCommandUnindentFirstLine()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            if (viewKind == MainFormView.Document)
            {
                Program.MainForm.CurrentDocumentEditor.FirstIndentDecrease();
            }
        }
    }
    /// <summary>
    /// Same guard as the first-line command: the whole-paragraph indent reaches
    /// CurrentDocumentEditor.Indent only in Document view.
    /// </summary>
    public class AppCommandIndentParagraph : AppCommandButton
    {
        public override string Text => "整段增缩进";

        public override Image LargeIcon
        {
            get { return Resources.IndentPara; }
        }

        public AppCommandIndentParagraph()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            if (viewKind == MainFormView.Document)
            {
                Program.MainForm.CurrentDocumentEditor.Indent();
            }
        }
    }
    /// <summary>
    /// Counterpart of the indent command, calling Unindent on the current document editor and
    /// ignoring the click outside Document view.
    /// </summary>
    public class AppCommandUnindentParagraph : AppCommandButton
    {
        public override string Text => "整段减缩进";

        public override Image LargeIcon
        {
            get { return Resources.UnindentPara; }
        }

        public AppCommandUnindentParagraph()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            if (viewKind == MainFormView.Document)
            {
                Program.MainForm.CurrentDocumentEditor.Unindent();
            }
        }
    }
    
    /// <summary>
    /// Collects the preview, direct print and batch print commands; the order of the Add calls is
    /// their order in Commands.
    /// </summary>
    public class AppGroupPrintPreview : AppCommandGroup
    {
        public override string Text => "打印";

        public override Image Image
        {
            get { return Resources.PrintPreview; }
        }

        public AppGroupPrintPreview()
        {
            Commands.Add(AppCommands.TablePrintPreview);
            Commands.Add(AppCommands.TablePrint);
            Commands.Add(AppCommands.FileBatchPrint);
        }
    }
    /// <summary>
    /// Does not look at ViewKind: MainForm.Print is called in every view and decides for itself
    /// what to print.
    /// </summary>
    public class AppCommandTablePrint : AppCommandButton
    {
        public override string Text => "直接打印";

        public override Image LargeIcon
        {
            get { return Resources.Print; }
        }

        public AppCommandTablePrint()
        {}

        protected override void Clicked()
        {
            Program.MainForm.Print();
        }
    }
    public class AppCommandFileBatchPrint : AppCommandButton
    {
        public override string Text => "批量打印";

        public override Image LargeIcon
        {
            get { return Resources.BatchPrint; }
        }

        public AppCommandFileBatchPrint()
        {}

        /// <summary>
        /// Uses the asynchronous ClickedTask hook rather than Clicked, returning a lambda that
        /// awaits the batch print; the button's own caption is passed to BatchPrint_Click.
        /// </summary>
        protected override Func<Task> ClickedTask => async () =>
        {
            await Program.MainForm.BatchPrint_Click(Text);
        };
    }
    
    /// <summary>
    /// Holds the width and height scale boxes, each wrapped in an AppCommandToolbar together with
    /// its ScalePageWidth or ScalePageHeight command.
    /// </summary>
    public class AppGroupPrintScale : AppCommandGroup
    {
        public override string Text => "打印缩放";

        public override Image Image
        {
            get { return Resources.PrintZoom; }
        }

        public AppGroupPrintScale()
        {
            Commands.Add(new AppCommandToolbar(AppCommands.ScalePageWidth, AppCommands.WidthScale));
            Commands.Add(new AppCommandToolbar(AppCommands.ScalePageHeight, AppCommands.HeightScale));
        }

        public override void OnAppStateChanged(AppState state)
        {
            // Visible is assigned after the base call, so the view-based value set here is the one
            // left when the method returns.
            base.OnAppStateChanged(state);

            // Shown only in the Table, TablePreview, TicketInput and TicketPrint views, the same
            // four view kinds that the scale boxes' Changed handlers act on.
            Visible = state.ViewKind == MainFormView.Table ||
                        state.ViewKind == MainFormView.TablePreview ||
                        state.ViewKind == MainFormView.TicketInput ||
                        state.ViewKind == MainFormView.TicketPrint;

            // Manual scaling is allowed only while neither page command is checked, and checking
            // either one disables both boxes, not just the matching one. Example: ScalePageWidth
            // checked and ScalePageHeight unchecked gives enable = false, so the height box is
            // disabled as well. The value is recomputed only when this handler runs on a state
            // change.
            bool enable = !AppCommands.ScalePageWidth.IsChecked && !AppCommands.ScalePageHeight.IsChecked;
            AppCommands.WidthScale.Enabled = enable;
            AppCommands.HeightScale.Enabled = enable;
        }
    }
    
    /// <summary>
    /// Numeric box holding the horizontal scale factor as a decimal, where 1 stands for 100
    /// percent.
    /// </summary>
    public class AppCommandWidthScale : AppCommandNumericBox
    {
        public override string Text => "横向缩放";

        public override int Width
        {
            get { return 20; }
        }

        public AppCommandWidthScale()
        {}

        public override void GenerateRibbonItem()
        {
            base.GenerateRibbonItem();
            NumericBox.TextAreaWidth = 35;
            // Increment 0.1 steps the factor by ten percentage points, and the standard P0 format
            // shows it as a whole percentage, so a value of 1.2 is displayed as 120%. These
            // settings are applied after the base call has generated the ribbon item.
            NumericBox.Increment = 0.1M;
            NumericBox.Format = "P0";
        }

        /// <summary>
        /// Routes the new factor by view kind: both table views go to the preview's horizontal
        /// zoom, TicketInput to the ticket input editor, TicketPrint to the ticket printer, and
        /// every other view ignores the change.
        /// </summary>
        protected override void Changed(decimal value)
        {
            switch (Program.MainForm.State.ViewKind)
            {
                case MainFormView.Table:
                case MainFormView.TablePreview:
                {
                    Program.MainForm.Preview.ChangeHorizZoom((double)value);
                    // When the preview has WidthLock set, factors above 1 are pulled back to 1
                    // after the zoom call. Example: with the lock on, entering 1.3 first calls
                    // ChangeHorizZoom(1.3) and then sets Value to 1, while 0.8 is kept as entered.
                    // The ticket branches have no such cap.
                    if (Program.MainForm.Preview.WidthLock && value > 1M)
                    {
                        Value = 1M;
                    }
                    break;
                }
                    
                case MainFormView.TicketInput:
                {
                    Program.MainForm.TicketInputEditor.SetWidthScale((double)value);
                    break;
                }
                    
                case MainFormView.TicketPrint:
                {
                    Program.MainForm.TicketPrinter.SetWidthScale((double)value);
                    break;
                }
                    
            }
        }
    }
    
    /// <summary>
    /// Vertical counterpart of AppCommandWidthScale, with the same box setup and view routing but
    /// using ChangeVertZoom, HeightLock and the SetHeightScale methods.
    /// </summary>
    public class AppCommandHeightScale : AppCommandNumericBox
    {
        public override string Text => "纵向缩放";

        public override int Width
        {
            get { return 20; }
        }

        public AppCommandHeightScale()
        { }

        public override void GenerateRibbonItem()
        {
            base.GenerateRibbonItem();
            NumericBox.TextAreaWidth = 35;
            NumericBox.Increment = 0.1M;
            NumericBox.Format = "P0";
        }

        protected override void Changed(decimal value)
        {
            switch (Program.MainForm.State.ViewKind)
            {
                case MainFormView.Table:
                case MainFormView.TablePreview:
                {
                    Program.MainForm.Preview.ChangeVertZoom((double)value);
                    // HeightLock caps the factor at 1 the same way: with the lock on, 1.5 is
                    // passed to ChangeVertZoom and then Value is reset to 1.
                    if (Program.MainForm.Preview.HeightLock && value > 1M)
                    {
                        Value = 1M;
                    }
                    break;
                }
                    
                case MainFormView.TicketInput:
                {
                    Program.MainForm.TicketInputEditor.SetHeightScale((double)value);
                    break;
                }
                    
                case MainFormView.TicketPrint:
                {
                    Program.MainForm.TicketPrinter.SetHeightScale((double)value);
                    break;
                }
                    
            }
        }
    }
    
    /// <summary>
    /// Holds the table refresh and full-document refresh commands and is shown only in Document
    /// view.
    /// </summary>
    public class AppGroupReference : AppCommandGroup
    {
        public override string Text => "数据引用";

        public override Image Image
        {
            get { return Resources.Intelliref; }
        }

        public AppGroupReference()
        {
            Commands.Add(AppCommands.RefreshRefTable);
            Commands.Add(AppCommands.RefreshDocument);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
      
            Visible = state.ViewKind == MainFormView.Document;
        }
    }
    /// <summary>
    /// Calls ImportTable on the current document editor with no view check, and supplies its
    /// tooltip text from TipResource.
    /// </summary>
    public class AppCommandInsertRefTable : AppCommandButton
    {
        public override string Text => "引用表格";

        public override Image LargeIcon
        {
            get { return Resources.Intelliref; }
        }

        public AppCommandInsertRefTable()
        { }

        protected override void Clicked()
        {
            Program.MainForm.CurrentDocumentEditor.ImportTable();
        }

        protected override string Tooltip => TipResource.引用表格按钮;
    }
    /// <summary>
    /// Inserts a variable reference through the current document editor, with no view check and no
    /// tooltip override.
    /// </summary>
    public class AppCommandInsertVariable : AppCommandButton
    {
        public override string Text => "引用变量";

        public override Image LargeIcon
        {
            get { return Resources.ReferenceManager; }
        }

        public AppCommandInsertVariable()
        {}

        protected override void Clicked()
        {
            Program.MainForm.CurrentDocumentEditor.InsertVariable();
        }
    }
    /// <summary>
    /// Calls RefreshTableWithFormat on the current document editor with no view check; the tooltip
    /// comes from TipResource.
    /// </summary>
    public class AppCommandRefreshRefTable : AppCommandButton
    {
        public override string Text => "表格刷新";

        public override Image LargeIcon
        {
            get { return Resources.TableWholeReflush; }
        }

        public AppCommandRefreshRefTable()
        { }

        protected override void Clicked()
        {
            Program.MainForm.CurrentDocumentEditor.RefreshTableWithFormat();
        }

        protected override string Tooltip => TipResource.表格刷新按钮;
    }
    /// <summary>
    /// Runs the full refresh through ClickedTask so it is awaited, calling
    /// RefreshAllTablesAndFormulas on the current document editor.
    /// </summary>
    public class AppCommandRefreshDocument : AppCommandButton
    {
        public override string Text => "全文刷新";

        public override Image LargeIcon
        {
            get { return Resources.DocWholeRefresh; }
        }

        public AppCommandRefreshDocument()
        { }

        protected override Func<Task> ClickedTask => async () =>
        {
            await Program.MainForm.CurrentDocumentEditor.RefreshAllTablesAndFormulas();
        };

        protected override string Tooltip => TipResource.全文刷新按钮;
    }
    
    /// <summary>
    /// Builds the character-format group: font and size selectors each in its own toolbar wrapper,
    /// a separator, then six formatting commands in Add order.
    /// </summary>
    public class AppGroupTableCharFormat : AppCommandGroup
    {
        public override string Text => "字体样式";

        public override Image Image
        {
            get { return Resources.ForeColor; }
        }

        public AppGroupTableCharFormat()
        {
            Commands.Add(new AppCommandToolbar(AppCommands.TableFont));
            Commands.Add(new AppCommandToolbar(AppCommands.TableFontSize));
            Commands.Add(new AppCommandSeparator());
            Commands.Add(AppCommands.ForeColor);
            Commands.Add(AppCommands.Bold);
            Commands.Add(AppCommands.GrowFont);
            Commands.Add(AppCommands.BackColor);
            Commands.Add(AppCommands.Italic);
            Commands.Add(AppCommands.ShrinkFont);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);

            // Visible in Table view and while editing the column header, title or footer, the four
            // view kinds whose formatting handlers send changes to TableEditor.
            Visible = state.ViewKind == MainFormView.Table || 
                        state.ViewKind == MainFormView.EditingColHeader || 
                        state.ViewKind == MainFormView.EditingTitle || 
                        state.ViewKind == MainFormView.EditingFoot;
        }
    }
    /// <summary>
    /// Applies the chosen font family to TableEditor whatever the current view kind.
    /// </summary>
    public class AppCommandTableFont : AppCommandFontSelector
    {
        public AppCommandTableFont()
        { }

        protected override void FontSelected(FontFamilyEventArgs e)
        {
            Program.MainForm.TableEditor.SetFontFamily(e.FontFamily);
        }
    }
    /// <summary>
    /// Applies the chosen font size to TableEditor whatever the current view kind.
    /// </summary>
    public class AppCommandTableFontSize : AppCommandFontSizeSelector
    {
        public AppCommandTableFontSize()
        { }

        protected override void FontSizeSelected(FontSizeEventArgs e)
        {
            Program.MainForm.TableEditor.SetFontSize(e.FontSize);
        }
    }
    /// <summary>
    /// Sends the picked color to TableEditor.SetForeColor in every view; it does not split out the
    /// title or footer editor as the back-color command does.
    /// </summary>
    public class AppCommandForeColor : AppCommandColorPicker
    {
        public override Image Icon => Resources.ForeColor;

        public AppCommandForeColor()
        { }

        protected override void Clicked(Color color)
        {
            Program.MainForm.TableEditor.SetForeColor(color);
        }
    }
    /// <summary>
    /// Toggle whose pressed and released states map to SetBold(true) and SetBold(false) on the
    /// editor chosen by view kind.
    /// </summary>
    public class AppCommandBold : AppCommandToggleButton
    {
        public override Image SmallIcon => Resources.Bold;

        public AppCommandBold()
        {}

        protected override void Pressed()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            // Table view and the three table-part editing views share TableEditor, Document view
            // goes to the current document editor, and any other view leaves the bold state
            // unchanged.
            switch (viewKind)
            {
                case MainFormView.Table:
                case MainFormView.EditingColHeader:
                case MainFormView.EditingTitle:
                case MainFormView.EditingFoot:
                {
                    Program.MainForm.TableEditor.SetBold(true);
                    break;
                }
                case MainFormView.Document:
                {
                    Program.MainForm.CurrentDocumentEditor.SetBold(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of Pressed passing false, routed by the same view kinds.
        /// </summary>
        protected override void Unpressed()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            switch (viewKind)
            {
                case MainFormView.Table:
                case MainFormView.EditingColHeader:
                case MainFormView.EditingTitle:
                case MainFormView.EditingFoot:
                {
                    Program.MainForm.TableEditor.SetBold(false);
                    break;
                }
                case MainFormView.Document:
                {
                    Program.MainForm.CurrentDocumentEditor.SetBold(false);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Calls GrowFont on TableEditor for the four table view kinds or on the current document
    /// editor in Document view; other views ignore the click.
    /// </summary>
    public class AppCommandGrowFont : AppCommandButton
    {
        public override Image SmallIcon => Resources.GrowFont;

        public AppCommandGrowFont()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            switch (viewKind)
            {
                case MainFormView.Table:
                case MainFormView.EditingColHeader:
                case MainFormView.EditingTitle:
                case MainFormView.EditingFoot:
                {
                    Program.MainForm.TableEditor.GrowFont();
                    break;
                }
                case MainFormView.Document:
                {
                    Program.MainForm.CurrentDocumentEditor.GrowFont();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Back color is routed more finely than fore color: Table and EditingColHeader go to
    /// TableEditor, EditingTitle to its TitleEditor, and EditingFoot to its FootEditor.
    /// </summary>
    public class AppCommandBackColor : AppCommandColorPicker
    {
        public override Image Icon => Resources.BackColor;

        public AppCommandBackColor()
        { }

        protected override void Clicked(Color color)
        {
            // Document view matches none of the branches, so a back-color pick there does nothing.
            if (Program.MainForm.State.ViewKind == MainFormView.Table || Program.MainForm.State.ViewKind == MainFormView.EditingColHeader)
            {
                Program.MainForm.TableEditor.SetBackColor(color);
            }
            else if (Program.MainForm.State.ViewKind == MainFormView.EditingTitle)
            {
                Program.MainForm.TableEditor.TitleEditor.SetBackColor(color);
            }
            else if (Program.MainForm.State.ViewKind == MainFormView.EditingFoot)
            {
                Program.MainForm.TableEditor.FootEditor.SetBackColor(color);
            }
        }
    }
    /// <summary>
    /// Toggle mapping its pressed and released states to SetItalic(true) and SetItalic(false), with
    /// the same routing as AppCommandBold.
    /// </summary>
    public class AppCommandItalic : AppCommandToggleButton
    {
        public override Image SmallIcon => Resources.Italic;

        public AppCommandItalic()
        {}

        protected override void Pressed()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            switch (viewKind)
            {
                case MainFormView.Table:
                case MainFormView.EditingColHeader:
                case MainFormView.EditingTitle:
                case MainFormView.EditingFoot:
                {
                    Program.MainForm.TableEditor.SetItalic(true);
                    break;
                }
                case MainFormView.Document:
                {
                    Program.MainForm.CurrentDocumentEditor.SetItalic(true);
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of Pressed passing false; views outside the listed ones are left unchanged.
        /// </summary>
        protected override void Unpressed()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            switch (viewKind)
            {
                case MainFormView.Table:
                case MainFormView.EditingColHeader:
                case MainFormView.EditingTitle:
                case MainFormView.EditingFoot:
                {
                    Program.MainForm.TableEditor.SetItalic(false);
                    break;
                }
                case MainFormView.Document:
                {
                    Program.MainForm.CurrentDocumentEditor.SetItalic(false);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Calls ShrinkFont on TableEditor for the four table view kinds or on the current document
    /// editor in Document view; other views ignore the click.
    /// </summary>
    public class AppCommandShrinkFont : AppCommandButton
    {
        public override Image SmallIcon => Resources.ShrinkFont;

        public AppCommandShrinkFont()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            switch (viewKind)
            {
                case MainFormView.Table:
                case MainFormView.EditingColHeader:
                case MainFormView.EditingTitle:
                case MainFormView.EditingFoot:
                {
                    Program.MainForm.TableEditor.ShrinkFont();
                    break;
                }
                case MainFormView.Document:
                {
                    Program.MainForm.CurrentDocumentEditor.ShrinkFont();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Copies from the current document editor only in Document view; in table and ticket views the
    /// click is ignored.
    /// </summary>
    public class AppCommandCopy : AppCommandButton
    {
        public override Image LargeIcon
        {
            get { return Resources.Copy; }
        }

        public override string Text => "复制";

        public AppCommandCopy()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            if (viewKind == MainFormView.Document)
            {
                Program.MainForm.CurrentDocumentEditor.Copy();
            }
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            // Hidden only in DocFormatBrush view and visible in every other view, including those
            // where Clicked does nothing.
            Visible = state.ViewKind != MainFormView.DocFormatBrush;
        }
    }
    /// <summary>
    /// Cuts through the current document editor only in Document view, with the same DocFormatBrush
    /// visibility rule as copy.
    /// </summary>
    public class AppCommandCut : AppCommandButton
    {
        public override string Text => "剪切";

        public override Image LargeIcon
        {
            get { return Resources.Cut; }
        }

        public AppCommandCut()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            if (viewKind == MainFormView.Document)
            {
                Program.MainForm.CurrentDocumentEditor.Cut();
            }
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            Visible = state.ViewKind != MainFormView.DocFormatBrush;
        }
    }
    /// <summary>
    /// Pastes into the current document editor only in Document view, and like copy and cut it is
    /// hidden in DocFormatBrush view.
    /// </summary>
    public class AppCommandPaste : AppCommandButton
    {
        public override string Text => "粘贴";

        public override Image LargeIcon
        {
            get { return Resources.Paste; }
        }

        public AppCommandPaste()
        {}

        protected override void Clicked()
        {
            var viewKind = Program.MainForm.State.ViewKind;
            if (viewKind == MainFormView.Document)
            {
                Program.MainForm.CurrentDocumentEditor.Paste();
            }
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);
            Visible = state.ViewKind != MainFormView.DocFormatBrush;
        }
    }
    
    /// <summary>
    /// Gathers the four column commands for moving left and right and for widening and narrowing
    /// columns.
    /// </summary>
    public class AppGroupColumn : AppCommandGroup
    {
        public override string Text => "列操作";

        public override Image Image
        {
            get { return Resources.ColumnLeft; }
        }

        public AppGroupColumn()
        {
            Commands.Add(AppCommands.MoveLeftColumn);
            Commands.Add(AppCommands.MoveRightColumn);
            Commands.Add(AppCommands.IncreaseColumnWidth);
            Commands.Add(AppCommands.DecreaseColumnWidth);
        }

        public override void OnAppStateChanged(AppState state)
        {
            base.OnAppStateChanged(state);

            // Without the licence permission to modify table structure the group is limited to
            // Document view, and the early return skips the wider rule below. With the permission
            // it also appears in Table and EditingNote views. Example: in Table view without the
            // permission, Visible becomes false.
            if (!SoftwareLicenseManager.IsAllowModifyTableStruct())
            {
                Visible = state.ViewKind == MainFormView.Document;
                return;
            }
            
            Visible = state.ViewKind == MainFormView.Table ||
                      state.ViewKind == MainFormView.EditingNote ||
                      state.ViewKind == MainFormView.Document;
        }
    }
}
