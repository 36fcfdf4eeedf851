using System;

namespace Galtetro.Model
{
    /// <summary>
    /// What a copy puts on the clipboard besides the text: the table and the active cell, so a
    /// paste inside the program finds its source.
    /// </summary>
    [Serializable]
    public class ClipboardCell
    {
        public long TableId { get; set; }

        public long CellId { get; set; }
    }
}
