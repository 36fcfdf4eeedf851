namespace Galtetro.Model
{
    /// <summary>
    /// An undoable change of a table, run through the table's CommandsManager.
    /// </summary>
    public abstract class TableCommand
    {
        public abstract void Execute();

        public abstract void Undo();
    }
}
