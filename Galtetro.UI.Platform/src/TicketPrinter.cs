namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The ticket printer: the scale a ticket is printed at, set from the ribbon's scale boxes.
    /// </summary>
    public class TicketPrinter
    {
        public double WidthScale { get; private set; } = 1;

        public double HeightScale { get; private set; } = 1;

        public void SetWidthScale(double scale)
        {
            WidthScale = scale;
        }

        public void SetHeightScale(double scale)
        {
            HeightScale = scale;
        }
    }
}
