using System;
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The values a batch update changed (see Table.BeginBatchUpdateValue), recorded as one
    /// step: undo puts back each cell's value and manual-input flag from before the batch.
    /// </summary>
    public class BatchValuesCommand : TableCommand
    {
        private readonly List<Tuple<Cell, object, bool>> _before;
        private readonly List<Tuple<Cell, object, bool>> _after = new List<Tuple<Cell, object, bool>>();

        public BatchValuesCommand(List<Tuple<Cell, object, bool>> before)
        {
            _before = before;
            foreach (var t in before)
                _after.Add(Tuple.Create(t.Item1, t.Item1.Value, t.Item1.IsExistManualInputValue));
        }

        public override void Execute()
        {
            Apply(_after);
        }

        public override void Undo()
        {
            Apply(_before);
        }

        private static void Apply(List<Tuple<Cell, object, bool>> values)
        {
            foreach (var t in values)
            {
                t.Item1.UpdateValue(t.Item2);
                t.Item1.IsExistManualInputValue = t.Item3;
            }
        }
    }
}
