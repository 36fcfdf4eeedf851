namespace Galtetro.Model
{
    /// <summary>
    /// Sets one cell's value, converted to the cell's data type (typed text becomes a number,
    /// date, … where it reads as one), and its manual-input flag; undo restores both.
    /// </summary>
    public class CellUpdateValueCommand : TableCommand
    {
        private readonly Cell _cell;
        private readonly object _value;
        private object _oldValue;
        private bool _oldIsExistManualInputValue;

        public CellUpdateValueCommand(Cell cell, object value)
        {
            _cell = cell;
            _value = value;
            IsExistManualInputValue = cell.IsExistManualInputValue;
        }

        /// <summary>
        /// The manual-input flag the cell gets; by default the one it has.
        /// </summary>
        public bool IsExistManualInputValue { get; set; }

        public override void Execute()
        {
            _oldValue = _cell.Value;
            _oldIsExistManualInputValue = _cell.IsExistManualInputValue;
            _cell.UpdateValue(Cell.ChangeDataTypeImpl(_value, _cell.DisplayDataType));
            _cell.IsExistManualInputValue = IsExistManualInputValue;
        }

        public override void Undo()
        {
            _cell.UpdateValue(_oldValue);
            _cell.IsExistManualInputValue = _oldIsExistManualInputValue;
        }
    }
}
