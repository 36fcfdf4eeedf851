using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The value of a formula that gives a tree of values (TreeList()).
    /// </summary>
    public class TreeListOperand : Operand
    {
        public List<TreeListNode> Roots { get; private set; }

        public TreeListOperand(List<TreeListNode> roots)
        {
            Roots = roots;
        }
    }
}
