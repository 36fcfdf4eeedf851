// Stands in for ComponentOne's C1.Win.C1Input.ComboBoxItemList: the items of a C1ComboBox.
using System.Collections.ObjectModel;

namespace C1.Win.C1Input
{
    public class ComboBoxItemList : Collection<object>
    {
    }
}
