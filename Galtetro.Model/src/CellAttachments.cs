using System.Collections.Generic;

namespace Galtetro.Model
{
    /// <summary>
    /// The files attached to one cell, in the order they were added.
    /// </summary>
    public class CellAttachments
    {
        public List<CellAttachment> Attachments { get; } = new List<CellAttachment>();
    }
}
