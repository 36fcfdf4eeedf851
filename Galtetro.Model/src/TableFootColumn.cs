using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// A column of a table's foot: Width is its share of the foot, WidthDisplay its width in
    /// pixels after the last TableFoot.Resize.
    /// </summary>
    public class TableFootColumn
    {
        public int Width { get; set; } = 100;

        [JsonIgnore]
        public int WidthDisplay { get; set; } = 100;
    }
}
