/*
 * Gives each project its own formula manager and data reference manager.
 */
namespace Galtetro.Model
{
    public partial class Project
    {
        public FormulaManager FormulaManager { get; } = new FormulaManager();

        public DataReferenceManager DataReferenceManager { get; } = new DataReferenceManager();
    }
}
