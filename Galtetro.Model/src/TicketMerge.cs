namespace Galtetro.Model
{
    /// <summary>
    /// A merged range of a foot or ticket grid, by row and column indexes.
    /// </summary>
    public class TicketMerge
    {
        public int TopRow { get; set; }
        public int LeftColumn { get; set; }
        public int BottomRow { get; set; }
        public int RightColumn { get; set; }

        public bool IntersectsWith(int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            return topRow <= BottomRow && bottomRow >= TopRow && leftColumn <= RightColumn && rightColumn >= LeftColumn;
        }
    }
}
