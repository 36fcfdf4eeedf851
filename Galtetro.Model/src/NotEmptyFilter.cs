/*
 * Keeps cells with a non-null Value whose text is not empty; the text is not trimmed, so " "
 * passes.
 */
using System;

namespace Galtetro.Model
{
    [Serializable]
    public class NotEmptyFilter : ByIndividualValueFilter
    {
        public NotEmptyFilter(int col) : base(col)
        {
        }
        public NotEmptyFilter()
            : base()
        {

        }
        protected override Predicate<FilterValue> filter
        {
            get
            {
                return candidate => (candidate.Value != null && candidate.ToString()!=string.Empty);
            }
        }
    }
}
