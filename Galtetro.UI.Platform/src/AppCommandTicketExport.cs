using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Exports the table's records as tickets to an Excel workbook.
    /// </summary>
    public class AppCommandTicketExport : AppCommandButton
    {
        public override string Text
        {
            get { return "导出表单"; }
        }

        public override System.Drawing.Image LargeIcon
        {
            get { return Resources.ExportExcel; }
        }

        protected override void Clicked()
        {
            Program.MainForm.TicketInputEditor.ExportRecords();
        }
    }
}
