using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// One node of a TreeListOperand: its text, its value and the nodes under it.
    /// </summary>
    public class TreeListNode
    {
        public string Text { get; set; }
        public Operand Value { get; set; }
        public List<TreeListNode> Children { get; set; } = new List<TreeListNode>();
    }
}
