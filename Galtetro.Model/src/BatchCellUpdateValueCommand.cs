using System;
using System.Collections.Generic;
using System.Linq;

namespace Galtetro.Model
{
    /// <summary>
    /// Sets many cells' values as one step (fill, paste, clear): undo restores them all.
    /// </summary>
    public class BatchCellUpdateValueCommand : TableCommand
    {
        private readonly List<CellUpdateValueCommand> _commands;

        public BatchCellUpdateValueCommand(Table table, List<Tuple<Cell, object>> values)
        {
            _commands = values.Select(v => new CellUpdateValueCommand(v.Item1, v.Item2)).ToList();
        }

        /// <summary>
        /// The manual-input flag every cell of the batch gets.
        /// </summary>
        public bool IsExistManualInputValue { get; set; }

        public override void Execute()
        {
            foreach (var command in _commands)
            {
                command.IsExistManualInputValue = IsExistManualInputValue;
                command.Execute();
            }
        }

        public override void Undo()
        {
            for (int i = _commands.Count - 1; i >= 0; i--)
                _commands[i].Undo();
        }
    }
}
