// Stands in for ComponentOne's C1.Win.C1FlexGrid.ValidateEditEventArgs: the edited cell before its
// new value is stored; Cancel keeps the editor open.
namespace C1.Win.C1FlexGrid
{
    public class ValidateEditEventArgs : RowColEventArgs
    {
        public ValidateEditEventArgs(int row, int col) : base(row, col)
        {
        }
    }
}
