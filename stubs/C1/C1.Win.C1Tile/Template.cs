// Stands in for ComponentOne's C1.Win.C1Tile.Template: a named set of elements that draws a tile.
namespace C1.Win.C1Tile
{
    public class Template
    {
        public string Name { get; set; }
        public ElementCollection Elements { get; } = new ElementCollection();
    }
}
