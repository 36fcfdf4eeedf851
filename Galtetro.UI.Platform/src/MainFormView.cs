namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The views of the main window; None, 0, is the window with nothing open.
    /// </summary>
    public enum MainFormView
    {
        None,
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
