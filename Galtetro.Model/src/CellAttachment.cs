using System;

namespace Galtetro.Model
{
    /// <summary>
    /// A file attached to a cell: the file's id in the project's file store and its name.
    /// </summary>
    public class CellAttachment
    {
        public Guid FileId { get; set; }

        public string Name { get; set; }
    }
}
