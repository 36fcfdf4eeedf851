using System.Collections.Generic;
using Galtetro.DTO;

namespace Galtetro.Model
{
    /// <summary>
    /// A table's undo and redo history: a command run through ExecuteCommand can be undone, an
    /// undone one redone; a new command clears what could be redone. After each, the table's
    /// formulas are applied again, as on opening, when it has no more rows than the user's
    /// RowsApplyFormulaAuto.
    /// </summary>
    public class CommandsManager
    {
        private readonly Stack<TableCommand> _undo = new Stack<TableCommand>();
        private readonly Stack<TableCommand> _redo = new Stack<TableCommand>();
        private readonly Table _table;

        /// <summary>
        /// A command was run, undone or redone and the formulas applied again.
        /// </summary>
        public event System.Action Executed;

        public CommandsManager(Table table)
        {
            _table = table;
        }

        public void ExecuteCommand(TableCommand command)
        {
            command.Execute();
            _undo.Push(command);
            _redo.Clear();
            ApplyFormulas();
        }

        /// <summary>
        /// Puts a change already made on the undo stack.
        /// </summary>
        internal void Record(TableCommand command)
        {
            _undo.Push(command);
            _redo.Clear();
            ApplyFormulas();
        }

        public void Undo()
        {
            if (_undo.Count == 0)
                return;
            var command = _undo.Pop();
            command.Undo();
            _redo.Push(command);
            ApplyFormulas();
        }

        public void Redo()
        {
            if (_redo.Count == 0)
                return;
            var command = _redo.Pop();
            command.Execute();
            _undo.Push(command);
            ApplyFormulas();
        }

        private void ApplyFormulas()
        {
            if (_table.Rows.Count <= UserSet.Config.RowsApplyFormulaAuto)
                _table.TryApplyFormula(true);
            Executed?.Invoke();
        }

        internal void Clear()
        {
            _undo.Clear();
            _redo.Clear();
        }
    }
}
