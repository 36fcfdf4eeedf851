/*
 * Keeps each cell's list of attached files in a dictionary keyed by the cell, and tells the owning
 * table of every add, remove or rename so that its attachments count as changed. A cell gets an
 * entry only when its first file is added. Removing its last file through RemoveAttachmentAt drops
 * the entry again.
 */
using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The per-cell extras of a table that live beside the cells: the attached files. Changes mark
    /// the table's attachments dirty.
    /// </summary>
    public class CellPropManager
    {
        private readonly Table _table;

        internal CellPropManager(Table table)
        {
            _table = table;
        }

        public Dictionary<Cell, CellAttachments> DicCellAttachments { get; } = new Dictionary<Cell, CellAttachments>();

        /// <summary>
        /// True when the cell has at least one attachment.
        /// </summary>
        public bool TryGetAttachments(Cell cell, out CellAttachments attachments)
        {
            // An entry holding an empty list also gives false, though attachments is still set to
            // that empty list.
            return DicCellAttachments.TryGetValue(cell, out attachments) && attachments.Attachments.Count > 0;
        }

        public void AddAttachment(Cell cell, CellAttachment attachment)
        {
            CellAttachments attachments;
            // Creates the entry on the first add, so a cell needs no setup before its first
            // attachment.
            if (!DicCellAttachments.TryGetValue(cell, out attachments))
                DicCellAttachments[cell] = attachments = new CellAttachments();
            attachments.Attachments.Add(attachment);
            _table.TagAttachmentsDirty();
        }

        public void RemoveAttachmentAt(Cell cell, int index)
        {
            // Throws KeyNotFoundException when the cell has no entry, and
            // ArgumentOutOfRangeException for an index outside its list.
            DicCellAttachments[cell].Attachments.RemoveAt(index);
            if (DicCellAttachments[cell].Attachments.Count == 0)
                DicCellAttachments.Remove(cell);
            _table.TagAttachmentsDirty();
        }

        public void RenameAttachmentAt(Cell cell, int index, string name)
        {
            DicCellAttachments[cell].Attachments[index].Name = name;
            _table.TagAttachmentsDirty();
        }

        public void RemoveAllAttachment(Cell cell)
        {
            // A cell with no entry leaves the dictionary unchanged, but the table is still marked
            // dirty.
            DicCellAttachments.Remove(cell);
            _table.TagAttachmentsDirty();
        }
    }
}
