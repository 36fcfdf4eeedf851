using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A chart dashboard's node in a project's tree; the node and its chart share the id. The chart
    /// is read from its file on its first LoadAndReturn.
    /// </summary>
    public class TreeChartNode : TreeNodeBase
    {
        public TreeChartNode(Project project, Id64 id) : base(project, id)
        {
            Chart = new Chart(this);
        }

        public Chart Chart { get; }
    }
}
