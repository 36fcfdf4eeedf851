using System.Collections.Generic;
using System.Linq;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The values of a multi-list formula (MultiListOperand) in a ListDropDown: the values of
    /// every list it holds, in order.
    /// </summary>
    public class DropDownMultiList : DropDownSimpleList
    {
        public DropDownMultiList(DropDownEditor editor, bool isChecked) : base(editor, isChecked)
        {
        }

        public new MultiListOperand Op { get; set; }

        protected override IEnumerable<string> GetValues()
        {
            if (Op?.Lists == null)
                return Enumerable.Empty<string>();
            return Op.Lists.Where(l => l.Value?.Set != null).SelectMany(l => Values(l.Value));
        }
    }
}
