// Stands in for ComponentOne's C1.Win.C1Tile.ElementCollection: the elements of a template, drawn in order.
using System.Collections.ObjectModel;

namespace C1.Win.C1Tile
{
    public class ElementCollection : Collection<BaseElement>
    {
    }
}
