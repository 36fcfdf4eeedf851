using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// One formula's references into other objects: the host (the cell or column whose formula
    /// it is, in its table) and the ids of the cells and columns it refers to.
    /// </summary>
    public class FormulaDependency
    {
        public Id64 HostTable { get; set; }

        public FormulaDependencyObjectKind HostKind { get; set; }

        /// <summary>
        /// The id of the cell or column that holds the formula.
        /// </summary>
        public Id64 HostObject { get; set; }

        internal HashSet<Id64> RefCells { get; } = new HashSet<Id64>();

        internal HashSet<Id64> RefColumns { get; } = new HashSet<Id64>();
    }
}
