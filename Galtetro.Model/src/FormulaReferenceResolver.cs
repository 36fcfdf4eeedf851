using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// Finds the tables a formula refers to: by id (the stored form [k:tableId:…]) and by the
    /// name the display form writes before a reference ({name}[…]).
    /// </summary>
    public abstract class FormulaReferenceResolver
    {
        /// <summary>
        /// The table with the id, or null.
        /// </summary>
        public abstract Table GetTable(Id64 id);

        /// <summary>
        /// The table with the canonical name (or the plain node name), or null.
        /// </summary>
        public abstract Table GetTable(string name);
    }
}
