using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The values of a list formula (ValueSetOperand) in a ListDropDown: a click picks one value,
    /// or, with check boxes, the ticked values make the text, joined by commas.
    /// </summary>
    public class DropDownSimpleList
    {
        private readonly DropDownEditor _editor;
        private readonly ListBox _list;
        private bool _isSettingInit;

        public DropDownSimpleList(DropDownEditor editor, bool isChecked)
        {
            _editor = editor;
            if (isChecked)
            {
                var checkedList = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None };
                checkedList.ItemCheck += (s, e) => BeginPickChecked();
                _list = checkedList;
            }
            else
            {
                _list = new ListBox { BorderStyle = BorderStyle.None };
                _list.MouseClick += (s, e) =>
                {
                    if (_list.SelectedItem != null) _editor.Pick(_list.SelectedItem.ToString(), true);
                };
            }
        }

        public Control View
        {
            get { return _list; }
        }

        public ValueSetOperand Op { get; set; }

        public void Populate()
        {
            _list.Items.Clear();
            foreach (var item in GetValues().Distinct())
            {
                _list.Items.Add(item);
            }
        }

        /// <summary>
        /// The values the list shows, from its operand.
        /// </summary>
        protected virtual IEnumerable<string> GetValues()
        {
            return Op?.Set == null ? Enumerable.Empty<string>() : Values(Op);
        }

        internal static IEnumerable<string> Values(ValueSetOperand op)
        {
            return op.Set.Select(t => t.Item2?.ToStringOp().Value ?? string.Empty);
        }

        /// <summary>
        /// Ticks the values in the comma-separated text.
        /// </summary>
        public void SetInitValue(string value)
        {
            var checkedList = _list as CheckedListBox;
            if (checkedList == null) return;
            var values = new HashSet<string>(Split(value));
            _isSettingInit = true;
            try
            {
                for (int i = 0; i < checkedList.Items.Count; i++)
                {
                    checkedList.SetItemChecked(i, values.Contains(checkedList.Items[i].ToString()));
                }
            }
            finally
            {
                _isSettingInit = false;
            }
        }

        /// <summary>
        /// True when the text is one of the values (with check boxes: each of its values is).
        /// </summary>
        public bool Contains(string text)
        {
            var items = _list.Items.Cast<object>().Select(o => o.ToString()).ToList();
            return _list is CheckedListBox ? Split(text).All(items.Contains) : items.Contains(text);
        }

        internal static IEnumerable<string> Split(string value)
        {
            return (value ?? string.Empty).Split(',').Select(v => v.Trim()).Where(v => v.Length > 0);
        }

        private void BeginPickChecked()
        {
            // ItemCheck comes before the tick changes, so the text is taken afterwards.
            if (_isSettingInit || !_list.IsHandleCreated) return;
            _list.BeginInvoke(new Action(() =>
                _editor.Pick(string.Join(",", ((CheckedListBox)_list).CheckedItems.Cast<object>()), false)));
        }
    }
}
