// Stands in for ComponentOne's C1.Win.C1Command.C1CommandMenu: a command that opens a submenu of
// command links, built as WinForms menu items each time it is shown.
using System;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public class C1CommandMenu : C1Command
    {
        public C1CommandMenu()
        {
            CommandLinks = new C1CommandLinks(null);
        }

        public C1CommandLinks CommandLinks { get; }

        /// <summary>When false, the submenu stays open after one of its items is clicked.</summary>
        public bool CloseOnItemClick { get; set; } = true;

        /// <summary>Raised before the menu's items are built to be shown.</summary>
        public event EventHandler Popup;

        internal void OnPopup()
        {
            Popup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fills the items with the visible links, asking each command's state first. A delimiter
        /// gives a separator, except before the first item shown.
        /// </summary>
        internal void FillItems(ToolStripItemCollection items)
        {
            items.Clear();
            foreach (C1CommandLink link in CommandLinks)
            {
                C1Command cmd = link.Command;
                if (cmd == null)
                    continue;
                cmd.QueryState();
                if (!cmd.Visible)
                    continue;
                if (link.Delimiter && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                items.Add(CreateItem(cmd));
            }
        }

        private ToolStripMenuItem CreateItem(C1Command cmd)
        {
            var item = new ToolStripMenuItem(cmd.Text, cmd.Image) { Enabled = cmd.Enabled, Checked = cmd.Checked };
            var sub = cmd as C1CommandMenu;
            if (sub == null)
            {
                item.Click += (s, e) =>
                {
                    cmd.Invoke();
                    item.Checked = cmd.Checked;
                };
                return item;
            }
            // The submenu's items are built now so that the item shows its arrow, and built again
            // after its Popup handlers have run, when it opens.
            sub.FillItems(item.DropDownItems);
            item.DropDownOpening += (s, e) =>
            {
                sub.OnPopup();
                sub.FillItems(item.DropDownItems);
            };
            item.DropDown.Closing += (s, e) =>
            {
                if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && !sub.CloseOnItemClick)
                    e.Cancel = true;
            };
            return item;
        }
    }
}
