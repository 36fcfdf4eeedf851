// Stands in for ComponentOne's C1.Win.C1SplitContainer.C1SplitterPanelCollection: the panels of a
// split container, in the order they take their space.
using System.Collections.ObjectModel;

namespace C1.Win.C1SplitContainer
{
    public class C1SplitterPanelCollection : Collection<C1SplitterPanel>
    {
        private readonly C1SplitContainer _owner;

        internal C1SplitterPanelCollection(C1SplitContainer owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, C1SplitterPanel item)
        {
            base.InsertItem(index, item);
            _owner.Controls.Add(item);
            _owner.PerformLayout();
        }

        protected override void RemoveItem(int index)
        {
            C1SplitterPanel item = this[index];
            base.RemoveItem(index);
            _owner.Controls.Remove(item);
            _owner.PerformLayout();
        }
    }
}
