namespace Galtetro.DTO
{
    /// <summary>
    /// What the maker's and the checker's signatures in a table's foot say and which foot row
    /// (1-based, as text) they go in. The text may hold data references the project fills in.
    /// </summary>
    public class SignatureStyle
    {
        public string SignatureFormat { get; set; } = "编制人：";

        public string SignatureRow { get; set; } = "1";

        public string ReviewSignFormat { get; set; } = "复核人：";

        public string ReviewSignRow { get; set; } = "1";

        public SignAlign SignatureAlign { get; set; } = SignAlign.Left;

        public SignAlign ReviewSignAlign { get; set; } = SignAlign.Right;
    }
}
