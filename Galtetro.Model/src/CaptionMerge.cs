namespace Galtetro.Model
{
    /// <summary>
    /// A merged range of the column header: r1..r2 caption rows, c1..c2 table columns.
    /// </summary>
    public class CaptionMerge
    {
        public int r1;
        public int c1;
        public int r2;
        public int c2;
    }
}
