namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The views of the main window.
    /// </summary>
    public enum MainFormView
    {
        Table,
        TablePreview,
        Document,
        DocFormatBrush,
        EditingColHeader,
        EditingTitle,
        EditingFoot,
        EditingNote,
        EditingFormula,
        EditingValidation,
        TicketInput,
        TicketPrint,
        TicketFormula,
        TicketDesign,
        ChartInput
    }
}
