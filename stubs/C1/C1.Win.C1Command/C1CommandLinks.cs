// Stands in for ComponentOne's C1.Win.C1Command.C1CommandLinks: the links of a menu or toolbar,
// an ArrayList that tells its owner when it changes.
using System;
using System.Collections;

namespace C1.Win.C1Command
{
    public class C1CommandLinks : ArrayList
    {
        private readonly Action _changed;

        internal C1CommandLinks(Action changed)
        {
            _changed = changed;
        }

        public override int Add(object value)
        {
            int index = base.Add((C1CommandLink)value);
            _changed?.Invoke();
            return index;
        }

        public override void AddRange(ICollection c)
        {
            foreach (object link in c)
                base.Add((C1CommandLink)link);
            _changed?.Invoke();
        }

        public override void Insert(int index, object value)
        {
            base.Insert(index, (C1CommandLink)value);
            _changed?.Invoke();
        }

        public override void Remove(object obj)
        {
            base.Remove(obj);
            _changed?.Invoke();
        }

        public override void RemoveAt(int index)
        {
            base.RemoveAt(index);
            _changed?.Invoke();
        }

        public override void Clear()
        {
            base.Clear();
            _changed?.Invoke();
        }
    }
}
