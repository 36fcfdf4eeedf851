namespace Galtetro.Model
{
    /// <summary>
    /// A single value (text or number), as opposed to a table or a set of cells.
    /// </summary>
    public abstract class ValueOperand : Operand
    {
    }
}
