namespace Galtetro.Model
{
    /// <summary>
    /// What a column is in a cross table.
    /// </summary>
    public class CrossAttributes
    {
        public CrossRole Role { get; set; }
    }
}
