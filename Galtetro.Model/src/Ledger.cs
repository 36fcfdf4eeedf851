namespace Galtetro.Model
{
    // Stand-in: a ledger (账套) lives on the finance server, which is not rebuilt here. A ledger
    // is only named as the source a cell collection reads; it holds no data.
    /// <summary>
    /// An accounting ledger that cells collect amounts from.
    /// </summary>
    public class Ledger
    {
    }
}
