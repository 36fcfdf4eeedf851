/*
 * One DropDownEditor is added to the grid and shared by eight list objects, a plain and a checked
 * variant of four kinds. Setting ViewKind picks which list's View the editor shows, and Validate
 * checks the editor's text against that same list. The editor's TextChanged handler reopens the
 * list while it has focus; SkipTextChanged lets a caller write text without that.
 */
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The list editor of a grid's list cells: one DropDown editor and the lists it can show, the
    /// one in use chosen by ViewKind.
    /// </summary>
    public class ListDropDown
    {
        /// <summary>
        /// Kept so Validate checks against the list that is being shown.
        /// </summary>
        private DropDownViewKind _viewKind;

        public ListDropDown(C1FlexGridEx grid)
        {
            DropDown = new DropDownEditor();
            // The second argument is false for the plain variant and true for the checked variant
            // of each kind; every list is built around the shared editor.
            SimpleList = new DropDownSimpleList(DropDown, false);
            SimpleCheckedList = new DropDownSimpleList(DropDown, true);
            TreeList = new DropDownTreeList(DropDown, false);
            TreeCheckedList = new DropDownTreeList(DropDown, true);
            TableList = new DropDownTableList(DropDown, false);
            TableCheckedList = new DropDownTableList(DropDown, true);
            MultiList = new DropDownMultiList(DropDown, false);
            MultiCheckedList = new DropDownMultiList(DropDown, true);
            grid.Controls.Add(DropDown);
            // Typing in the editor opens the list again, except for the text the grid puts back
            // when it commits an edit.
            DropDown.TextChanged += (s, e) =>
            {
                // Focused stops text set while the editor is not focused from opening the list.
                if (!SkipTextChanged && DropDown.Focused) DropDown.ShowList();
            };
        }

        public DropDownEditor DropDown { get; }

        public DropDownSimpleList SimpleList { get; }

        public DropDownSimpleList SimpleCheckedList { get; }

        public DropDownTreeList TreeList { get; }

        public DropDownTreeList TreeCheckedList { get; }

        public DropDownTableList TableList { get; }

        public DropDownTableList TableCheckedList { get; }

        public DropDownMultiList MultiList { get; }

        public DropDownMultiList MultiCheckedList { get; }

        /// <summary>
        /// A caller sets this around text it writes into the editor so that text does not reopen
        /// the list; while it stays set, typing never opens the list either.
        /// </summary>
        public bool SkipTextChanged { get; set; }

        public DropDownViewKind ViewKind
        {
            get { return _viewKind; }
            set
            {
                _viewKind = value;
                // A kind and its check variant map to different list objects; for example
                // TreeCheckList shows TreeCheckedList.View, not TreeList.View. Any value outside
                // the eight cases shows no list.
                switch (value)
                {
                    case DropDownViewKind.SimpleList: DropDown.List = SimpleList.View; break;
                    case DropDownViewKind.SimpleCheckList: DropDown.List = SimpleCheckedList.View; break;
                    case DropDownViewKind.TreeList: DropDown.List = TreeList.View; break;
                    case DropDownViewKind.TreeCheckList: DropDown.List = TreeCheckedList.View; break;
                    case DropDownViewKind.TableList: DropDown.List = TableList.View; break;
                    case DropDownViewKind.TableCheckList: DropDown.List = TableCheckedList.View; break;
                    case DropDownViewKind.MultiList: DropDown.List = MultiList.View; break;
                    case DropDownViewKind.MultiCheckList: DropDown.List = MultiCheckedList.View; break;
                    default: DropDown.List = null; break;
                }
            }
        }

        /// <summary>
        /// True when the edited text is empty or one of the list's values.
        /// </summary>
        public bool Validate()
        {
            string text = DropDown.Text;
            // Empty text passes whatever the kind, so a cell can be cleared without matching an
            // item.
            if (string.IsNullOrEmpty(text)) return true;
            switch (_viewKind)
            {
                case DropDownViewKind.SimpleList: return SimpleList.Contains(text);
                case DropDownViewKind.SimpleCheckList: return SimpleCheckedList.Contains(text);
                case DropDownViewKind.TreeList: return TreeList.Contains(text);
                case DropDownViewKind.TreeCheckList: return TreeCheckedList.Contains(text);
                case DropDownViewKind.TableList: return TableList.Contains(text);
                case DropDownViewKind.TableCheckList: return TableCheckedList.Contains(text);
                case DropDownViewKind.MultiList: return MultiList.Contains(text);
                case DropDownViewKind.MultiCheckList: return MultiCheckedList.Contains(text);
                // With no list chosen there is nothing to check against, so any text passes.
                default: return true;
            }
        }
    }
}
