using System.Linq;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// Resolves formula references against the tables of a project, reading a table from its
    /// file when first referred to.
    /// </summary>
    public class FormulaReferenceModelResolver : FormulaReferenceResolver
    {
        private readonly Project _project;

        public FormulaReferenceModelResolver(Project project)
        {
            _project = project;
        }

        public override Table GetTable(Id64 id)
        {
            return _project?.GetTableById(id);
        }

        public override Table GetTable(string name)
        {
            var node = _project?.GetAllTableNodes().FirstOrDefault(n => n.Table.GetCanonicalName() == name)
                ?? _project?.GetAllTableNodes().FirstOrDefault(n => n.Name == name);
            return node?.Table.LoadAndReturn();
        }
    }
}
