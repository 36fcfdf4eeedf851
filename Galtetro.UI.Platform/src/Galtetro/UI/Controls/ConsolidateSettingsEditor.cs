/*
 * Shows a modal dialog with three checked lists: the project's other tables as sources, this
 * table's columns to group by, and this table's columns to aggregate. Each list starts checked
 * from Table.ConsolidateSettings. On OK the chosen column ids are written first. Each checked
 * source is then loaded and matched by caption to those ids, and the table's settings are marked
 * dirty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Edits a table's consolidation settings: the source tables, the group columns and the
    /// aggregated columns. A source's columns are matched to the table's by caption.
    /// </summary>
    public class ConsolidateSettingsEditor
    {
        public Table Table { get; set; }

        public Task<DialogResult> ShowDialog()
        {
            var settings = Table.ConsolidateSettings;
            // Every table node except the one being edited. An index in this list is also the item
            // index in the sources list, which both the pre-check and the OK step rely on.
            var sourceNodes = Table.Project.GetAllTableNodes().Where(n => n.Table != Table).ToList();
            var sources = NewList(sourceNodes.Select(n => n.Name), i => settings.Sources.Any(s => s.TableId == sourceNodes[i].Id));
            var columns = Table.Columns.ToList();
            var groups = NewList(columns.Select(c => c.CaptionDisplay), i => settings.GroupDestId.Contains(columns[i].Id));
            var aggregates = NewList(columns.Select(c => c.CaptionDisplay), i => settings.AggregateDestId.Contains(columns[i].Id));
            using (var form = new Form { Text = "汇总设置", Size = new Size(640, 420), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
                layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 24));
                layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                var lists = new[] { sources, groups, aggregates };
                var titles = new[] { "来源表格", "分组列", "汇总列" };
                for (int i = 0; i < 3; i++)
                {
                    layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
                    layout.Controls.Add(new Label { Text = titles[i], Dock = DockStyle.Fill }, i, 0);
                    layout.Controls.Add(lists[i], i, 1);
                }
                var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(layout);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Runs modally; closing the window with its close box gives Cancel and leaves the
                // settings untouched.
                var result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // The group and aggregate ids are assigned before the sources are built
                    // because NewSource reads them from settings; in the other order the sources
                    // would match the old columns.
                    settings.GroupDestId = groups.CheckedIndices.Cast<int>().Select(i => columns[i].Id).ToList();
                    settings.AggregateDestId = aggregates.CheckedIndices.Cast<int>().Select(i => columns[i].Id).ToList();
                    // Unchecked sources are dropped; each checked one gets a new
                    // ConsolidateSource.
                    settings.Sources = sources.CheckedIndices.Cast<int>().Select(i => NewSource(sourceNodes[i], settings)).ToList();
                    Table.TagSettingsDirty();
                }
                // Everything above ran synchronously, so the returned task is already complete.
                return Task.FromResult(result);
            }
        }

        private static CheckedListBox NewList(IEnumerable<string> items, System.Func<int, bool> isChecked)
        {
            var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            foreach (var item in items)
                list.Items.Add(item, isChecked(list.Items.Count));
            return list;
        }

        // 来源表格里与分组列、汇总列同名的列。
        private ConsolidateSource NewSource(TreeTableNode node, ConsolidateSettings settings)
        {
            var source = node.Table.LoadAndReturn();
            return new ConsolidateSource
            {
                ProjectId = Table.Project.Id,
                TableId = node.Id,
                GroupSrcId = MatchColumns(source, settings.GroupDestId),
                DataSrcId = MatchColumns(source, settings.AggregateDestId)
            };
        }

        private List<Galtetro.DTO.Id64> MatchColumns(Table source, List<Galtetro.DTO.Id64> destIds)
        {
            // Each destination id becomes this table's column caption, which is looked up in the
            // source. A caption with no source column is left out. With group captions A, B and C
            // and a source holding only A and C, two ids come back.
            return destIds.Select(id => source.Columns.GetByCaption(Table.Columns.GetById(id).Caption))
                .Where(c => c != null).Select(c => c.Id).ToList();
        }
    }
}
