namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that refers to a rectangle of cells, held by its corners.
    /// </summary>
    public class RangeOperand : Operand
    {
        public RangeOperand(Cell topLeft, Cell bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public Cell TopLeft { get; private set; }

        public Cell BottomRight { get; private set; }
    }
}
