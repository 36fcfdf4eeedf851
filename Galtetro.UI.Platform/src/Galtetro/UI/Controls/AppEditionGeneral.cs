using Galtetro.UI.Platform;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The general edition, the one this program runs as. Its tabs come in the order of the
    /// screens AppCommandGroups.cs places the groups on (A01 file, B01 ledgers, B02 document, B03
    /// print, calculation and formula, B04 format, text, advanced and ticket design); a group no
    /// tab lists joins the tab of its screen.
    /// </summary>
    public class AppEditionGeneral : AppEdition
    {
        public AppEditionGeneral()
        {
            AddTab(NewTab("文件", AppCommandGroups.Projects, AppCommandGroups.RecentProjects, AppCommandGroups.RecentTemplates,
                AppCommandGroups.UserManage, AppCommandGroups.FileManage, AppCommandGroups.ManageVariables, AppCommandGroups.System));
            AddTab(NewTab("账表", AppCommandGroups.MakeLedger, AppCommandGroups.ManageLedgers, AppCommandGroups.RecentLedgers,
                AppCommandGroups.LedgerQuery, AppCommandGroups.LedgerAnalysis, AppCommandGroups.FillFromLedger,
                AppCommandGroups.LedgerPrint, AppCommandGroups.Find));
            AddTab(Join(new AppTabDocument(), AppCommandGroups.TableStyleBrush));
            AddTab(NewTab("打印", AppCommandGroups.Paper, AppCommandGroups.PaperOrientation, AppCommandGroups.PrintScale,
                AppCommandGroups.Margin, AppCommandGroups.HeaderMargin, AppCommandGroups.Header, AppCommandGroups.PrintMisc,
                AppCommandGroups.PrintPreview, AppCommandGroups.Export));
            AddTab(Join(new AppTabCalculation(), AppCommandGroups.ApplyRange));
            AddTab(Join(new AppTabFormula(), AppCommandGroups.Help));
            AddTab(Join(new AppCommandTab("格式") { HiddenWithNothingOpen = true }, AppCommandGroups.TableStyle, AppCommandGroups.DisplayOptions, AppCommandGroups.DocTableStyle,
                AppCommandGroups.TableLock, AppCommandGroups.FormatBrush, AppCommandGroups.Row, AppCommandGroups.Column,
                AppCommandGroups.MergeCell, AppCommandGroups.TitleRow, AppCommandGroups.TitleColumn));
            AddTab(Join(new AppCommandTab("文字") { HiddenWithNothingOpen = true }, AppCommandGroups.TableCharFormat, AppCommandGroups.Align, AppCommandGroups.Indent,
                AppCommandGroups.DataFormat, AppCommandGroups.AuxEdit, AppCommandGroups.TicketMode));
            AddTab(Join(new AppTabAdvanced(), AppCommandGroups.MemberManage));
            AddTab(Join(new AppTabTicketDesign(), AppCommandGroups.TicketManage, AppCommandGroups.TicketRow,
                AppCommandGroups.TicketColumn, AppCommandGroups.TicketLock));
        }

        private static AppCommandTab NewTab(string text, params AppCommandGroup[] groups)
        {
            return Join(new AppCommandTab(text), groups);
        }

        private static AppCommandTab Join(AppCommandTab tab, params AppCommandGroup[] groups)
        {
            tab.Groups.AddRange(groups);
            return tab;
        }
    }
}
