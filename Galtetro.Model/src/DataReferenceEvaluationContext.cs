namespace Galtetro.Model
{
    /// <summary>
    /// Where data references ({项目名称}, {表格名称}, …) are read: the project and the tree node
    /// the text belongs to.
    /// </summary>
    public class DataReferenceEvaluationContext
    {
        public Project Project { get; set; }

        public TreeNodeBase CurrentTreeNode { get; set; }
    }
}
