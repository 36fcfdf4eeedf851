namespace Galtetro.Model
{
    /// <summary>
    /// How the values of a fill formula are ordered: ascending, descending, or as they come.
    /// </summary>
    public class IsFillFormula
    {
        public bool IsLqAsc { get; set; }
        public bool IsLqDesc { get; set; }
    }
}
