namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The general edition, the one this program runs as.
    /// </summary>
    public partial class AppEditionGeneral : AppEdition
    {
    }
}
