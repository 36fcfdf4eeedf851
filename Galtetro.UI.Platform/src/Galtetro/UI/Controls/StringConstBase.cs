namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Words the program shows that an edition may name differently; Current is the edition's.
    /// </summary>
    public class StringConstBase
    {
        public static StringConstBase Current { get; } = new StringConstBase();

        public virtual string Manager
        {
            get { return "项目经理"; }
        }

        public virtual string Assistant
        {
            get { return "项目助理"; }
        }

        public virtual string Project
        {
            get { return "项目"; }
        }

        /// <summary>
        /// The name of a table's note, as the ribbon's link to it reads.
        /// </summary>
        public virtual string TableNote
        {
            get { return "底稿说明"; }
        }
    }
}
