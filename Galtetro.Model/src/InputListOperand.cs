using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that gives a list to pick from while typing (InputList()).
    /// </summary>
    public class InputListOperand : Operand
    {
        public InputListOperand(IEnumerable<string> items)
        {
            Items = items;
        }

        public IEnumerable<string> Items { get; private set; }
    }
}
