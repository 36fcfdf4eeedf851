namespace Galtetro.Model
{
    /// <summary>
    /// A value a formula evaluates to. Values that are not text or a number read as empty text
    /// and as no number.
    /// </summary>
    public abstract class Operand
    {
        public virtual StringOperand ToStringOp()
        {
            return StringOperand.Empty;
        }

        /// <summary>
        /// The value as a number, or null when it is not one.
        /// </summary>
        public virtual NumberOperand ToNumber()
        {
            return null;
        }
    }
}
