using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that gives several lists, each under its own heading (MultiList()).
    /// </summary>
    public class MultiListOperand : Operand
    {
        public MultiListOperand(IEnumerable<KeyValuePair<string, ValueSetOperand>> lists)
        {
            Lists = lists;
        }

        public IEnumerable<KeyValuePair<string, ValueSetOperand>> Lists { get; private set; }
    }
}
