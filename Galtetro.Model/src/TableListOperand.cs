namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that gives a list shown as a table (TableList()): the rows of the
    /// table, the value picked being the one in column ValueColumn.
    /// </summary>
    public class TableListOperand : Operand
    {
        public TableListOperand(DataTableOperand table, int valueColumn)
        {
            Table = table;
            ValueColumn = valueColumn;
        }

        public DataTableOperand Table { get; private set; }

        public int ValueColumn { get; private set; }
    }
}
