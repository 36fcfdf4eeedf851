namespace Galtetro.DTO
{
    /// <summary>
    /// A binary column value (a BLOB) as the DAL classes map it.
    /// </summary>
    public class BinaryValue
    {
        public BinaryValue(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
