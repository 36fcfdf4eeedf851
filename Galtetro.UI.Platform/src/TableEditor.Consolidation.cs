/*
 * Decides whether the current user may edit rows, cells and columns of the table, and rebuilds a
 * consolidation (summary) table from the selected source tables. The permission checks go from
 * project-level rules (creator, membership, Written role) down to table, column, row and cell
 * rules, with CanEditCell calling CanEditRow and CanEditColumn. Consolidation first reshapes the
 * columns, then groups and sums each source's rows by key, then adds or removes summary rows to
 * match the keys, and finally writes values in a batch before refreshing the grid.
 */
using C1.Win.C1FlexGrid;
using Galtetro.Model;
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid.Util;
using C1.Win.C1Command;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.Drawing.Text;

namespace Galtetro.UI.Platform
{
	partial class TableEditor : ISetTheme
	{
		#region Flexgrid相关事件处理

		#region  权限判断
		/// <summary>
		/// The project creator is always allowed, and a user not listed in the project's Users is
		/// always refused.
		/// </summary>
		public bool CanEditRow(Model.Row row)
		{
			if (this._owner.CurrentProject.Creator.Id == Model.User.Current.Id)
			{
				return true;
			}
			var userIn = this._owner.CurrentProject.Users.Any(kv => kv.Key.Id == Model.User.Current.Id);
			if (!userIn)
			{
				return false;
			}
			// The Any check above means First finds a match here and does not throw.
			var u = this._owner.CurrentProject.Users.First(kv => kv.Key.Id == Model.User.Current.Id);
			var userRole = u.Value;
			if (userRole == DTO.UserRole.Written)
			{
				return true;
			}
			// RowOwnerExclusive is tested before RowOwnerLoad, so when both are set only the row's
			// creator, or a pair that RowOwnerLoadShare accepts, may edit.
			if (Table.RowOwnerExclusive)
			{
				return row.Creator == Model.User.Current.Id || Table.RowOwnerLoadShare.Exists(row.Creator, Model.User.Current.Id);
			}
			else if (Table.RowOwnerLoad)
			{
				return true;
			}
			else
			{
				return row.Permissions.CanWrite();
			}
		}

		/// <summary>
		/// 保证 isTableExistFillFormula 和 ignoreProp只在批量判断时候使用
		/// </summary>
		private bool CanEditCell(Model.Cell cell, bool isTableExistFillFormula, bool ignoreProp = false)
		{
			// Refusals that need no lookup come first, then the permission checks.
			if (!cell.IsEditable)
			{
				return false;
			}
			// A column-formula cell is refused only when the caller reports user fill formulas in
			// the table; otherwise the checks go on.
			if (cell.HasColumnFormula())
			{
				if (isTableExistFillFormula)//但是整个表还有用户填充的计算规则，导致列是不可修改的
				{
					return false;
				}
			}
			// If column write is restricted but the current user holds it, the method returns true
			// at once and skips every later check, headers and attachments included.
			if (!cell.Column.Permissions.Write.GrantAll)
			{
				if (cell.Column.Permissions.CanWrite())
				{
					return true;
				}
			}
			//以下是二次判断
			if (!CanEditRow(cell.Row))
			{
				return false;
			}
			if (!CanEditColumn(cell.Column))
			{
				return false;
			}
			if (!cell.Row.Table.IsControlFormulaAllowEditRow(cell.Row))
			{
				return false;
			}
			// Header rows are editable only while _isSelectingHeaderCell is set.
			if (cell.Row.Role == Model.RowRole.Header)
			{
				if (!_isSelectingHeaderCell)
				{
					return false;
				}
			}
			if (cell.Column.CrossAttributes.Role != Model.CrossRole.None)
			{
				return false;
			}
			Model.CellAttachments attCollection;
			// Unless ignoreProp is set, any cell with attachments in CellPropManager is refused.
			if (!ignoreProp)
			{
				if (Table.CellPropManager.TryGetAttachments(cell, out attCollection))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the same rules as CanEditColumn; both read Model.Project.Current, while CanEditRow
		/// reads _owner.CurrentProject.
		/// </summary>
		public static bool IsCurrentUserCanEditColumn(Model.Column column)
		{
			if (Model.Project.Current.Creator.Id == Model.User.Current.Id)
			{
				return true;
			}
			var userIn = Model.Project.Current.Users.Any(kv => kv.Key.Id == Model.User.Current.Id);
			if (!userIn)
			{
				return false;
			}
			var u = Model.Project.Current.Users.First(kv => kv.Key.Id == Model.User.Current.Id);
			var userRole = u.Value;
			if (userRole == DTO.UserRole.Written)
			{
				return true;
			}
			return column.Permissions.CanWrite();
		}

		public bool CanEditColumn(Model.Column column)
		{
			if (Model.Project.Current.Creator.Id == Model.User.Current.Id)
			{
				return true;
			}
			var userIn = Model.Project.Current.Users.Any(kv => kv.Key.Id == Model.User.Current.Id);
			if (!userIn)
			{
				return false;
			}
			var u = Model.Project.Current.Users.First(kv => kv.Key.Id == Model.User.Current.Id);
			var userRole = u.Value;
			if (userRole == DTO.UserRole.Written)
			{
				return true;
			}
			return column.Permissions.CanWrite();
		}
		#endregion

		#region 汇总操作taskdialog执行代码

		/// <summary>
		/// 执行汇总impl
		/// </summary>
		private void ExecuteConsolidateImpl(bool showDataCols)
		{
			// Paired with _grid.EndUpdate at the end of the method.
			_grid.BeginUpdate();
			var selected = Table.ConsolidateSettings.Sources.Where(s => s.Selected).ToList();
			// Runs backward so that removing column i does not shift the columns still to be
			// visited. Group and aggregate columns that have left the settings keep their place
			// and lose only their attributes. Source columns whose source is no longer selected
			// are deleted.
			for (int i = Table.Columns.Count - 1; i >= 0; i--)
			{
				var column = Table.Columns[i];
				var ca = column.ConsolidateAttributes;
				if (ca != null)
				{
					if (ca.Role == ConsolidateRole.GroupDataCol)
					{
						if (Table.ConsolidateSettings.GroupDest.Contains(column))
						{
							continue;
						}
						else
						{
							column.UpdateConsolidateAttribs(null);
						}
					}
					else if (ca.Role == ConsolidateRole.SrcCol)
					{
						if (selected.Any(src => src.ProjectId == ca.ProjectId
							&& src.TableId == ca.TableId
							&& src.DataSrcId.Any(ds => ds == ca.ColumnId)))
						{
							continue;
						}
						else
						{
							Table.Columns.Remove(i, 1);
							continue;
						}
					}
					else if (ca.Role == ConsolidateRole.AggregateDestCol)
					{
						if (Table.ConsolidateSettings.AggregateDest.Contains(column))
						{
							continue;
						}
						else
						{
							column.UpdateConsolidateAttribs(null);
						}
					}
				}
			}

			//汇总属性列相关实现
			var captionDests = Table.ConsolidateSettings.AggregateDest.Select(c => c.CaptionDisplay).ToList();
			// Each selected source's DataSrcId is indexed from 0 to dataSrcCount - 1, so it needs
			// at least that many entries.
			int dataSrcCount = Table.ConsolidateSettings.AggregateDest.Count;
			// Filled source by source and, within each source, aggregate by aggregate, so entry j
			// * dataSrcCount + k holds source j's column for aggregate k.
			var dataDestCols = new List<Model.Column>();

			//第一个核心for循环体，主要是算出 汇总目标列的关键属性
			for (int j = 0; j < selected.Count; j++)
			{
				var src = selected[j];
				for (int i = 0; i < dataSrcCount; i++)
				{
					// An existing source column is found by project, table and source column id.
					// Each pass puts the column just before the aggregate column it feeds, so
					// later sources push earlier ones leftward.
					var existing = Table.Columns.FirstOrDefault(c => c.ConsolidateAttributes != null
					&& c.ConsolidateAttributes.Role == ConsolidateRole.SrcCol
					&& c.ConsolidateAttributes.ProjectId == src.ProjectId
					&& c.ConsolidateAttributes.TableId == src.TableId
					&& c.ConsolidateAttributes.ColumnId == src.DataSrcId[i]);
					var srcDataCol = Table.ConsolidateSettings.AggregateDest[i];
					// Read again on each pass, because the inserts and moves before it shift the
					// aggregate column.
					int newDataColIdx = srcDataCol.Index;
					if (existing == null)
					{
						// Inserting at the aggregate column's index moves that column one place
						// right, so the new source column lands just before it.
						Table.Columns.Insert(newDataColIdx, 1);
						existing = Table.Columns[newDataColIdx];
						string caption = captionDests[i] + "_" + src.Project.Name;
						// For example, an aggregate "Total" with project "P1" gives "Total_P1",
						// and "Total_P1 Sheet2" when P1 has more than one selected source.
						if (selected.Count(ce => ce.ProjectId == src.ProjectId) > 1)
						{
							caption += " " + src.Table.TreeNode.Name;
						}
						existing.UpdateCaption(caption);
						existing.UpdateStyle(srcDataCol.Style);
						existing.UpdateConsolidateAttribs(new Model.ConsolidateAttributes
						{
							Role = ConsolidateRole.SrcCol,
							ProjectId = src.ProjectId,
							TableId = src.TableId,
							ColumnId = src.DataSrcId[i],
						});
						dataDestCols.Add(existing);
					}
					else
					{
						Table.Columns.Move(existing.Index, 1, newDataColIdx - 1);
						existing.UpdateStyle(srcDataCol.Style);
						dataDestCols.Add(existing);
					}
				}
			}

			// Tagging the aggregate and group columns with roles lets the cleanup loop above
			// recognise them on the next run.
			for (int i = 0; i < Table.ConsolidateSettings.AggregateDest.Count; i++)
			{
				var col = Table.ConsolidateSettings.AggregateDest[i];
				if (col.ConsolidateAttributes == null || col.ConsolidateAttributes.Role != ConsolidateRole.AggregateDestCol)
				{
					col.UpdateConsolidateAttribs(new Model.ConsolidateAttributes
					{
						Role = ConsolidateRole.AggregateDestCol
					});
				}
			}
			int groupCount = Table.ConsolidateSettings.GroupDest.Count;
			for (int i = 0; i < groupCount; i++)
			{
				var col = Table.ConsolidateSettings.GroupDest[i];
				if (col.ConsolidateAttributes == null || col.ConsolidateAttributes.Role != ConsolidateRole.GroupDataCol)
				{
					col.UpdateConsolidateAttribs(new Model.ConsolidateAttributes
					{
						Role = ConsolidateRole.GroupDataCol
					});
				}
			}

			//到这步为止，已经把汇总表的表结构添加好了，接下来是key 处理 and 将待汇总的表数据 转换成 哈希表
			int cnt = selected.Count;
			var selectedData = selected.Select(src =>
			   src.Table.Rows.Where(r => r.Role == RowRole.Normal).GroupBy(
				row1 => row1.GetCells().Where(c => src.GroupSrc.Contains(c.Column)).Select(c => (object)c.Value).ToList(),
				row1 => row1.GetCells().Where(c => src.DataSrc.Contains(c.Column)).Select(c => (object)c.Value).ToList(),
				(key, groupRows) => new
				{
					key,
					data = groupRows.Aggregate((list1, list2) => list1.Zip(list2,
						(first, second) => (object)(Model.Cell.ToDoubleOr0(first) + Model.Cell.ToDoubleOr0(second))).ToList())
				},
				SequenceEqualsComparer<List<object>, object>.Instance)
			   .ToDictionary(tup => tup.key, tup => tup.data, SequenceEqualsComparer<List<object>, object>.Instance)
			).ToList();//每个来源表 ，计算出 新表的key和 对应的 数据内容（key 由目标表数据位置列决定的）
					   //下面代码相当于一个分组求和的操作 将所有相同key中的行的value 进行相加
			var keys = selectedData.SelectMany(d => d.Keys).
				GroupBy(k => k, SequenceEqualsComparer<List<object>, object>.Instance).ToList();
			// Pairs each existing data row with its current group-column values. The list is then
			// reversed so rows are removed from the bottom up.
			var rows = Table.Rows.Where(r => r.Role == RowRole.Normal
			|| r.Role == RowRole.MachData || r.Role == RowRole.LinkData)
				.Select(r => Tuple.Create(r, Table.ConsolidateSettings.GroupDest.Select(c => (object)Table[r.Index, c.Index].Value).ToList())).ToList();
			rows.Reverse();
			//通过上面一个表和新表的 key差值计算，得到 应该删除的 行索引,并删除
			foreach (var row in rows)
			{
				// Rows whose key no source produces any more are removed. Such rows are never
				// matched in the reuse step below.
				if (!keys.Any(g => g.Key.SequenceEqual(row.Item2)))
				{
					row.Item1.Remove();
				}
			}
			//看看当前共有多少用户自定义行
			var lastRow = Table.Rows.FirstOrDefault(r => r.Role == RowRole.ControlFormula || r.Role == RowRole.MachFormula);
			if (lastRow != null)
			{
				if (lastRow.Index == 0 && lastRow.IsLocked)
				{
					lastRow = null;
				}
			}
			var newRowIdx = lastRow == null ? Table.Rows.Count : lastRow.Index;
			var newRows = new Model.Row[keys.Count];
			for (int i = 0; i < keys.Count; i++)
			{
				// A row whose group values match a key is reused. Otherwise a row is inserted at
				// newRowIdx, which then moves down one.
				var existing = rows.FirstOrDefault(tup => tup.Item2.SequenceEqual(keys[i].Key));
				if (existing == null)
				{
					Table.Rows.Insert(newRowIdx, 1);
					newRows[i] = Table.Rows[newRowIdx];
					++newRowIdx;
				}
				else
				{
					newRows[i] = existing.Item1;
				}
			}
			int newRowCnt = keys.Count;
			if (newRowCnt > Table.Rows.Count)
			{
				Table.Rows.Insert(newRowIdx, newRowCnt - Table.Rows.Count);
			}

			//到这为止，模板新表的表结构 和 各行的 位置设置 已经处理好了。
			BeginBatchUpdateValue();
			for (int i = 0; i < keys.Count; i++)
			{
				int rowIndex = newRows[i].Index;
				// Key part k is written to GroupDest[k], in the same column order that the
				// source's GroupSrc cells had.
				for (int k = 0; k < keys[i].Key.Count; k++)//数据位置列的数据 从 key值中获取
				{
					Table[rowIndex, Table.ConsolidateSettings.GroupDest[k].Index].UpdateValue(keys[i].Key[k]);
				}
				for (int j = 0; j < cnt; j++)//这个j 控制待汇总数据 正常填充，无匹配的数据为null
				{
					// A source with no rows under this key puts empty strings in its columns.
					var records = selectedData[j].TryGetValue(keys[i].Key, out var val1);
					for (int k = 0; k < dataSrcCount; k++)
					{
						Table[rowIndex, dataDestCols[j * dataSrcCount + k].Index]
							.UpdateValue(records ? val1[k] : string.Empty);
					}
				}
				// 对每个聚合结果列，累加所有数据源中匹配记录的对应值，并更新到对应的单元格中
				for (int j = 0; j < dataSrcCount; j++)
				{
					// The aggregate sums every source that has the key; sources without it add
					// nothing. For example, values 3 and "x" give 3.
					double sum = 0;
					for (int k = 0; k < cnt; k++)
					{
						if (selectedData[k].TryGetValue(keys[i].Key, out var records))
						{
							sum += Model.Cell.ToDoubleOr0(records[j]);
						}
					}
					Table[rowIndex, Table.ConsolidateSettings.AggregateDest[j].Index].UpdateValue(sum);
				}
			}
			EndBatchUpdateValue();

			// The per-source columns are shown or hidden according to showDataCols, and the
			// Populate calls rebuild the grid from the changed model.
			foreach (var col in dataDestCols)
			{
				col.UpdateVisible(showDataCols);
			}
			PopulateColumns();
			PopulateRows();
			_grid.EndUpdate();
		}
		#endregion

		#region 单元格备注悬浮事件

		private void ShowCommentTooltip()
		{
			// Any exception from the tooltip is logged and goes no further.
			try
			{
				ShowCommentTooltipImpl();
			}
			catch (Exception ee)
			{
				LogWriter.Log(ee, null);
			}
		}
		#endregion
		#endregion
	}
}
