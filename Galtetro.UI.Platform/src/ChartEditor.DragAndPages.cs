/*
 * Lets the user move and resize chart panels with the mouse on the grid-laid main panel, and
 * handles the page-level commands of the chart editor. Each drag-move event enters through
 * _mainPanel_DragMovingHandle, which picks moving or resizing from _chartPanelSizeChangeMode. The
 * panel is first placed in pixels, then the grid cell under its visible corner is written back to
 * the ChartCard found through _chartDic, and the card is flagged dirty only when a cell value
 * changes. Both drag paths read the drag-start fields (_dragStartCursorPosition,
 * _dragStartChartControlPosition, _dragStartChartControlSize and the two corner cell indices) but
 * never assign them. The remaining methods change the title, show or hide the page and title
 * panels, switch chart style, insert a chart through two dialogs, name, add and remove pages, and
 * reload the chart.
 */
using C1.Win.C1Command;
using Galtetro.Model;
using static Galtetro.Model.Chart;
using Galtetro.UI.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{

	public partial class ChartEditor : ISetTheme
	{

		/// <summary>
		/// Handles every drag-move event from the main panel; any exception raised while handling
		/// it is caught here and not passed on to the event source.
		/// </summary>
		void _mainPanel_DragMovingHandle(object sender, Control dragTarget, MouseEventArgs args)
		{
			try
			{
				// Without event args there is no cursor position to apply.
				if (args == null)
				{
					return;
				}

				//检查鼠标左键是否松开
				if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
				{
					// Control.MouseButtons reads the live button state, so a move that arrives
					// after the left button was released ends the drag through FinishDrag instead
					// of applying it.
					_mainPanel.FinishDrag();
					return;
				}

				// None means the drag did not start on a border area, so the whole panel moves;
				// any border area means a resize.
				if (_chartPanelSizeChangeMode == ChartPanelBase.BorderDragArea.None)
				{
					OnDragControlPostion(dragTarget, args);
					return;
				}

				OnDragControlSize(dragTarget, args);
			}

			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Moves the panel so it follows the cursor, scrolling the main panel while the cursor is
		/// above or below it, then converts the panel's pixel position into grid cells on the card.
		/// </summary>
		void OnDragControlPostion(Control dragTarget, MouseEventArgs args)
		{
			if (dragTarget == null)
			{
				return;
			}

			// Only ChartPanelBase controls that have a card in _chartDic can be moved; anything
			// else is ignored.
			ChartPanelBase chartPanel = dragTarget as ChartPanelBase;
			if(chartPanel == null)
			{
				return;
			}

			ChartCard targetSettting;
			if (_chartDic.TryGetValue(chartPanel, out targetSettting) == false)
			{
				return;
			}

			// Pixels scrolled per move event while the cursor is outside the panel vertically.
			int autoScrollOffset = 10;
			if (args.Y > _mainPanel.Height)
			{
				_mainPanel.SuspendDrawing();
				try
				{
					bool isScrollOnBottom = false;

					int maxScrollPos = 0;
					if (_mainPanel.VerticalScroll.Visible)
					{
						//最大位置应该再减去一页
						maxScrollPos = _mainPanel.VerticalScroll.Maximum - _mainPanel.VerticalScroll.LargeChange + 1;

						// Maximum - LargeChange + 1 is the largest Value the scroll bar can reach,
						// because the thumb covers one page; e.g. Maximum 999 and LargeChange 400
						// give 600.
						isScrollOnBottom = _mainPanel.VerticalScroll.Value >= maxScrollPos;
					}
					else
					{
						// With no visible scroll bar all content fits, so this counts as being at
						// the bottom, and the panel height is used as the limit.
						isScrollOnBottom = true;

						maxScrollPos = _mainPanel.Height;
					}

					if (isScrollOnBottom)
					{
						// Scrolling past the bottom cannot be done through AutoScrollPosition, so
						// the placeholder control is moved 10 pixels past the limit (600 becomes
						// 610) to enlarge the scroll area.
						int newYPos = maxScrollPos + autoScrollOffset;

						//虽然可以向下滚动，但被隐藏的控件还未完全显示出来，这种情况下不会像上面那样向上滚动，所以这里要将拖动控件设为占位控件
						SetMainPanelControlLogicalPositionY(_holderPlaceControl,newYPos);

						// Layout must run first so the scroll range already includes the
						// placeholder's new position when ScrollControlIntoView scrolls to it.
						_mainPanel.PerformLayout();
						_mainPanel.ScrollControlIntoView(_holderPlaceControl);
					}
					else
					{
						// The AutoScrollPosition getter returns negative offsets while the setter
						// takes positive ones, hence the sign flip; e.g. offset 200 with a limit
						// of 600 scrolls to 210.
						int currentPos = -_mainPanel.AutoScrollPosition.Y;
						int maxPoaitionY = _mainPanel.VerticalScroll.Maximum - _mainPanel.VerticalScroll.LargeChange + 1;
						int newYPos = Math.Min(currentPos + autoScrollOffset, maxPoaitionY);
						_mainPanel.AutoScrollPosition = new Point(-_mainPanel.AutoScrollPosition.X, newYPos);
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					_mainPanel.ResumeDrawing();
				}
			}
			else if(args.Y < 0 && _mainPanel.VerticalScroll.Visible && _mainPanel.VerticalScroll.Value!= 0)
			{
				// Upward scrolling happens only when the cursor is above the panel and there is
				// scroll offset left; Math.Max keeps the result at 0 or more.
				_mainPanel.SuspendDrawing();
				try
				{
					int currentPos = -_mainPanel.AutoScrollPosition.Y;
					int newYPos = Math.Max(currentPos - autoScrollOffset, 0);
					_mainPanel.AutoScrollPosition = new Point(-_mainPanel.AutoScrollPosition.X, newYPos);
				}
				catch (Exception ex)
				{
				}
				finally
				{
					_mainPanel.ResumeDrawing();
				}
			}

			// Layout stays suspended while the position changes, and ResumeLayout(false) in
			// finally ends the suspension without forcing a layout pass.
			_mainPanel.SuspendDrawing();
			_mainPanel.SuspendLayout();

			try
			{
				// The old cell location is kept so a move that stays within the same cell does not
				// mark the card dirty.
				int oldX = targetSettting.LocationX;
				int oldY = targetSettting.LocationY;

				// The cursor offset since drag start is added to the panel's start position, so
				// the grab point stays under the cursor; e.g. start cursor (100,50), panel start
				// (80,40), cursor now (130,70) give offset (30,20) and a panel at (110,60).
				Point dragTargetPosition = GetMainPanelLogicalPosition(new Point(args.X, args.Y));
				int offsetX = dragTargetPosition.X - this._dragStartCursorPosition.X;
				int offsetY = dragTargetPosition.Y - this._dragStartCursorPosition.Y;

				int leftX = this._dragStartChartControlPosition.X + offsetX;
				int topY = this._dragStartChartControlPosition.Y + offsetY;
				int rightX = leftX + dragTarget.Width;

				// BorderOutSideSpace is a margin outside the panel's visible area, so clamping
				// uses the inner edges; the control itself may extend past the client edge by that
				// margin.
				int logicalLeft = leftX + chartPanel.BorderOutSideSpace;
				int logicalRight = rightX - chartPanel.BorderOutSideSpace;

				// Inside the client width the panel follows the cursor; past the left side its
				// visible left edge is pinned at 0; past the right side its visible right edge is
				// pinned at the client width. When both sides overflow, the left pin wins.
				if (logicalLeft >= 0 && logicalRight <= _mainPanel.ClientSize.Width)
				{
					SetMainPanelControlLogicalPositionX(chartPanel,leftX);
				}
				else if (logicalLeft <= 0)
				{
					SetMainPanelControlLogicalPositionX(chartPanel,- chartPanel.BorderOutSideSpace);
				}
				else if(logicalRight >= _mainPanel.ClientSize.Width)
				{
					SetMainPanelControlLogicalPositionX(chartPanel,_mainPanel.ClientSize.Width + chartPanel.BorderOutSideSpace - chartPanel.Width);
				}

				// Only the top is clamped; there is no lower limit, because moving downward grows
				// the scroll area.
				int topYLogicalPosition = topY + chartPanel.BorderOutSideSpace;

				//左上角越界的时候，退回到0的位置，而不能自动的往左上角滚动，因有控件可能还未显示出来，在内部自动计算系统已经越界没办法。控制工具栏在背景里面也会丢失掉
				if (topYLogicalPosition >= 0)
				{
					SetMainPanelControlLogicalPositionY(chartPanel,topY);
				}
				else if (topYLogicalPosition <= 0)
				{
					SetMainPanelControlLogicalPositionY(chartPanel,-chartPanel.BorderOutSideSpace);
				}

				//然后再根据位置计算Index
				Point dragTargetNewIndex = _mainPanel.GetGridCellIndex(GetMainPanelControlLogicalPositionX(chartPanel) + chartPanel.BorderOutSideSpace, GetMainPanelControlLogicalPositionY(chartPanel) + chartPanel.BorderOutSideSpace);

				// The cell under the visible top-left corner becomes the location, but X is taken
				// only if the card's full width fits; e.g. with 12 columns and Width 4, column 9
				// gives rightIndex 12, so LocationX stays unchanged while the control has still
				// moved in pixels.
				int rightIndex = dragTargetNewIndex.X + targetSettting.Width - 1;

				if (dragTargetNewIndex.X >= 0 && rightIndex < _mainPanel.GridCellHorizontalCount)
				{
					targetSettting.LocationX = dragTargetNewIndex.X;
				}

				// Any non-negative row is accepted, since rows have no upper limit.
				if (dragTargetNewIndex.Y >= 0)
				{
					targetSettting.LocationY = dragTargetNewIndex.Y;
				}

				if (oldX != targetSettting.LocationX || oldY != targetSettting.LocationY)
				{
					targetSettting.FlagSettingDirty();
				}
			}
			finally
			{
				_mainPanel.ResumeLayout(false);
				_mainPanel.ResumeDrawing();
			}
		}

		/// <summary>
		/// Resizes the panel from the edge or corner in _chartPanelSizeChangeMode. The horizontal
		/// and vertical switches run independently, so a corner mode matches one case in each and
		/// an edge mode matches one case in only one of them.
		/// </summary>
		void OnDragControlSize(Control dragTarget,MouseEventArgs args)
		{
			if (dragTarget == null || _chartPanelSizeChangeMode == ChartPanelBase.BorderDragArea.None)
			{
				return;
			}

			if (dragTarget == null)
			{
				return;
			}

			ChartPanelBase chartPanel = dragTarget as ChartPanelBase;
			if (chartPanel == null)
			{
				return;
			}

			ChartCard chartSetting;
			if (_chartDic.TryGetValue(chartPanel, out chartSetting) == false)
			{
				return;
			}

			// The old values are kept so the card is flagged dirty only when a cell value changes.
			int oldX = chartSetting.LocationX;
			int oldY = chartSetting.LocationY;
			int oldWidth = chartSetting.Width;
			int oldHeight = chartSetting.Height;

			// The minimum pixel size is n cells plus the n-1 gaps between them; e.g. a minimum of
			// 2 cells, cell width 100 and gap 10 give 2*110-10 = 210.
			int minWidthPix = chartPanel.GetMinWidth() * (_mainPanel.GridCellWidth + _mainPanel.GridHorizontalSpace) - _mainPanel.GridHorizontalSpace;
			int minHeightPix = chartPanel.GetMinHeight() * (_mainPanel.GridCellHeight + _mainPanel.GridVerticalSpace) - _mainPanel.GridVerticalSpace;

			Point dragTargetPosition = GetMainPanelLogicalPosition(new Point(args.X, args.Y));
			int offsetX = dragTargetPosition.X - this._dragStartCursorPosition.X;
			int offsetY = dragTargetPosition.Y - this._dragStartCursorPosition.Y;

			_mainPanel.SuspendDrawing();
			_mainPanel.SuspendLayout();

			try
			{
				switch (_chartPanelSizeChangeMode)
				{
					// The left-side modes keep the right edge at its drag-start position and move
					// the left edge; the width is forced up to the minimum, the left edge is
					// pinned at 0, or the left edge follows the cursor.
					case ChartPanelBase.BorderDragArea.LeftEdge:
					case ChartPanelBase.BorderDragArea.LeftTopCorner:
					case ChartPanelBase.BorderDragArea.LeftBottomCorner:
						{
							int leftX = this._dragStartChartControlPosition.X + offsetX;
							int rightX = this._dragStartChartControlPosition.X + this._dragStartChartControlSize.Width;
							int newWidth = rightX - leftX - 2 * chartPanel.BorderOutSideSpace;
							if (newWidth <= minWidthPix)
							{
								// Worked case: start X 100, width 320, margin 5 and offset +150
								// give leftX 250, rightX 420 and newWidth 160; with a 210 minimum
								// the width becomes 220 and X becomes 200, so the right edge stays
								// at 420.
								dragTarget.Width = minWidthPix + 2 * chartPanel.BorderOutSideSpace;
								SetMainPanelControlLogicalPositionX(dragTarget, rightX - dragTarget.Width);
							}
							else if (leftX + chartPanel.BorderOutSideSpace <= 0)
							{
								SetMainPanelControlLogicalPositionX(dragTarget,0 - chartPanel.BorderOutSideSpace);
								dragTarget.Width = rightX - GetMainPanelControlLogicalPositionX(dragTarget);
							}
							else
							{
								SetMainPanelControlLogicalPositionX(dragTarget, leftX);
								dragTarget.Width = rightX - GetMainPanelControlLogicalPositionX(dragTarget);
							}

							Point newLTCornerCell = _mainPanel.GetGridCellIndex(GetMainPanelControlLogicalPositionX(dragTarget) + chartPanel.BorderOutSideSpace, GetMainPanelControlLogicalPositionY(dragTarget));
							chartSetting.LocationX = newLTCornerCell.X;
							// The width counts cells inclusively from the new left column to the
							// right column recorded at drag start; e.g. right 7 and new left 5
							// give 3.
							chartSetting.Width = _dragStartRightBottomCornerCellIndex.X - newLTCornerCell.X + 1;
							break;
						}
					case ChartPanelBase.BorderDragArea.RightEdge:
					case ChartPanelBase.BorderDragArea.RightTopCorner:
					case ChartPanelBase.BorderDragArea.RightBottomCorner:
						{
							// The right-side modes keep the left edge fixed and move the right
							// edge with the cursor.
							int rightX = this._dragStartChartControlPosition.X + this._dragStartChartControlSize.Width + offsetX;
							int leftX = this._dragStartChartControlPosition.X;
							//先重新计算Width，再根据Width计算出Index
							int newWidth = rightX - leftX - 2 * chartPanel.BorderOutSideSpace;
							if (newWidth <= minWidthPix)
							{
								dragTarget.Width = minWidthPix + 2 * chartPanel.BorderOutSideSpace;
								SetMainPanelControlLogicalPositionX(dragTarget, leftX);
							}
							else if (rightX - chartPanel.BorderOutSideSpace >= _mainPanel.ClientSize.Width)
							{
								SetMainPanelControlLogicalPositionX(dragTarget,leftX);
								// Pins the visible right edge at the client width, so the control
								// extends past it by exactly the margin.
								dragTarget.Width = _mainPanel.ClientSize.Width + chartPanel.BorderOutSideSpace - GetMainPanelControlLogicalPositionX(dragTarget);
							}
							else
							{
								SetMainPanelControlLogicalPositionX(dragTarget,leftX);
								dragTarget.Width = rightX - GetMainPanelControlLogicalPositionX(dragTarget);
							}

							// The column under the visible right edge sets the width, counted
							// inclusively from the left column recorded at drag start and capped
							// at the column count; only X of the result is used.
							Point newRTCornerCell = _mainPanel.GetGridCellIndex(GetMainPanelControlLogicalPositionX(dragTarget) + dragTarget.Width - chartPanel.BorderOutSideSpace, GetMainPanelControlLogicalPositionY(dragTarget) - 1);
							chartSetting.Width = Math.Min(_mainPanel.GridCellHorizontalCount, newRTCornerCell.X - _dragStartLeftTopCornerCellIndex.X + 1);
							break;
						}
				}

				switch (_chartPanelSizeChangeMode)
				{
					case ChartPanelBase.BorderDragArea.TopEdge:
					case ChartPanelBase.BorderDragArea.LeftTopCorner:
					case ChartPanelBase.BorderDragArea.RightTopCorner:
						{
							// The top modes mirror the left-side case vertically, keeping the
							// bottom edge at its drag-start position.
							int topY = _dragStartChartControlPosition.Y + offsetY;
							int bottomY = _dragStartChartControlPosition.Y + this._dragStartChartControlSize.Height;
							int newHeight = bottomY - topY - 2 * chartPanel.BorderOutSideSpace;
							//先重新计算高度，再根据高度计算出Index
							if (newHeight <= minHeightPix)
							{
								dragTarget.Height = minHeightPix + 2 * chartPanel.BorderOutSideSpace;
								SetMainPanelControlLogicalPositionY(dragTarget, bottomY - dragTarget.Height);
							}
							else if (topY + chartPanel.BorderOutSideSpace <= 0)
							{
								SetMainPanelControlLogicalPositionY(dragTarget, 0 - chartPanel.BorderOutSideSpace);
								dragTarget.Height = bottomY - GetMainPanelControlLogicalPositionY(dragTarget);
							}
							else
							{
								SetMainPanelControlLogicalPositionY(dragTarget, topY);
								dragTarget.Height = bottomY - GetMainPanelControlLogicalPositionY(dragTarget);
							}

							Point newLTCornerCell = _mainPanel.GetGridCellIndex(GetMainPanelControlLogicalPositionX(dragTarget), GetMainPanelControlLogicalPositionY(dragTarget) + chartPanel.BorderOutSideSpace);
							chartSetting.LocationY = newLTCornerCell.Y;
							// LocationY becomes the row under the visible top edge, and the height
							// counts rows inclusively down to the bottom row recorded at drag
							// start.
							chartSetting.Height = this._dragStartRightBottomCornerCellIndex.Y - newLTCornerCell.Y + 1;
							break;
						}
					case ChartPanelBase.BorderDragArea.BottomEdge:
					case ChartPanelBase.BorderDragArea.LeftBottomCorner:
					case ChartPanelBase.BorderDragArea.RightBottomCorner:
						{
							// The bottom modes keep the top fixed and have no lower limit, so the
							// panel can grow downward past the visible area.
							int bottomY = _dragStartChartControlPosition.Y + this._dragStartChartControlSize.Height + offsetY;
							int topY = _dragStartChartControlPosition.Y;
							int newHeight = bottomY - topY - 2*chartPanel.BorderOutSideSpace;
							if (newHeight <= minHeightPix)
							{
								SetMainPanelControlLogicalPositionY(dragTarget,topY);
								dragTarget.Height = minHeightPix + 2 * chartPanel.BorderOutSideSpace;
							}
							else
							{
								SetMainPanelControlLogicalPositionY(dragTarget,topY);
								dragTarget.Height = bottomY - GetMainPanelControlLogicalPositionY(dragTarget);
							}

							// Subtracting 1 selects the last pixel inside the visible bottom edge
							// rather than the first pixel below it, and the height counts rows
							// inclusively from the top row recorded at drag start.
							Point newRTCornerCell = _mainPanel.GetGridCellIndex(GetMainPanelControlLogicalPositionX(dragTarget), GetMainPanelControlLogicalPositionY(dragTarget) + dragTarget.Height - chartPanel.BorderOutSideSpace - 1);
							chartSetting.Height = newRTCornerCell.Y - _dragStartLeftTopCornerCellIndex.Y + 1;
							break;
						}
				}

				// Final clamps keep the card inside the grid columns and on non-negative rows; the
				// width is trimmed rather than the location moved, e.g. 12 columns, LocationX 10
				// and Width 4 give Width 2.
				if(chartSetting.LocationX < 0)
				{
					chartSetting.LocationX = 0;
				}
				if(chartSetting.LocationX + chartSetting.Width > _mainPanel.GridCellHorizontalCount)
				{
					chartSetting.Width = _mainPanel.GridCellHorizontalCount - chartSetting.LocationX;
				}

				if (chartSetting.LocationY < 0)
				{
					chartSetting.LocationY = 0;
				}

				if (oldX != chartSetting.LocationX || oldY != chartSetting.LocationY || oldWidth != chartSetting.Width || oldHeight != chartSetting.Height)
				{
					chartSetting.FlagSettingDirty();
				}

				// When resizing, scrolling is left to StartAutoScroll once the cursor nears the
				// top or bottom of the window container, not done inline as when moving.
				if(IsNeedAutoScrollToDown() || IsNeedAutoScrollToUp())
				{
					StartAutoScroll();
				}
			}
			finally
			{
				_mainPanel.ResumeLayout(false);
				_mainPanel.ResumeDrawing();
			}
		}

		bool IsNeedAutoScrollToDown()
		{
			// Cursor.Position is in screen coordinates, so it is converted into container client
			// coordinates; a cursor below the container gives a negative difference and also
			// counts.
			Point inWindowContainer = _windowContainer.PointToClient(Cursor.Position);
			if(_windowContainer.Height - inWindowContainer.Y <= _autoScrollOffset)
			{
				return true;
			}
			return false;
		}

		bool IsNeedAutoScrollToUp()
		{
			// Scrolling up needs a visible scroll bar with a non-zero value; then a cursor within
			// _autoScrollOffset pixels of the top, or above it, counts.
			if(_mainPanel.VerticalScroll.Visible == false)
			{
				return false;
			}

			if(Math.Abs(this._mainPanel.VerticalScroll.Value)<=0)
			{
				return false;
			}

			Point inWindowContainer = _windowContainer.PointToClient(Cursor.Position);
			if (inWindowContainer.Y <= _autoScrollOffset)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 获取图表控件区域底部右侧的最大值，也就是距离主容器离最远的垂直区域。
		/// </summary>
		/// <returns></returns>
		private int GetChartControlBottomEdgeMaxValue()
		{
			// Starting at 0 means an empty _chartDic returns 0, and panels are compared by their
			// logical bottom edge.
			int maxY = 0;

			foreach (ChartPanelBase chartPanel in _chartDic.Keys)
			{
				Point panelPosition = GetMainPanelControlLogicalPosition(chartPanel);
				int panelBottomEdge = panelPosition.Y + chartPanel.Height;
				if(panelBottomEdge>maxY)
				{
					maxY = panelBottomEdge;
				}
			}

			return maxY;
		}

		private Rectangle GetGridCellRectByIndex(int xIndex, int yIndex)
		{
			return _mainPanel.GetGridCellRectangleInScrollArea(xIndex, yIndex);
		}

		public void SetTheme()
		{
			// The theme is applied to the view and toolbar, then two colours and each toolbar
			// command image are taken from the selected theme.
			Theme.SetCurrentObject(View);
			Theme.SetCurrentObject(_tbr);

			JalrorioTheme theme = Theme.SelectedJalrorioTheme;
			if (theme != null)
			{
				_tileHotBorderColor = theme.GetC1Theme().GetColor(@"C1TileControl\Tiles\HotBorderColor");
				GroupTextColor = theme.GetC1Theme().GetColor(@"C1FlexGrid\Styles\Normal\Border\Color");

				ImageStrategy imageStrategy = null;

				if (Theme.SelectedJalrorioTheme.ThemeFlags.HasFlag(ThemeEnum.White))
				{
					imageStrategy = new WhiteImageStrategy();
				}
				else
				{
					imageStrategy = new DefaultImageStrategy();
				}

				foreach (C1CommandLink link in _tbr.CommandLinks)
				{
					var adapter = new C1CommandAdapter(link.Command);
					// Each command image goes through the strategy chosen by the White flag,
					// falling back to GetOrignImage when GetImage returns null.
					adapter.SetImage(imageStrategy.ProcessImage(adapter.GetImage() ?? adapter.GetOrignImage()));
				}
			}
		}

		protected void ModifyChartTitle()
		{
			// The title can be changed only with edit permission and while a page is showing.
			if(IsHasEditPermission == false)
			{
				return;
			}

			if(_inShowingPage == null)
			{
				return;
			}

			// A null title is offered to the input form as an empty string; a null result leaves
			// everything unchanged.
			string result = InputForm.Text("标题输入框","请输入要显示的标题内容", this._inShowingPage.PageTitle == null ?string.Empty : this._inShowingPage.PageTitle,350);
			if (result != null)
			{
				// The page is flagged dirty only when the text differs, but the title panel is
				// refreshed with the result either way.
				if(this._inShowingPage.PageTitle != result)
				{
					_inShowingPage.PageTitle = result;
					_inShowingPage.FlagSettingDirty();
				}
	
				_chartTitlePanel.TitleText = result;
				_chartTitlePanel.Invalidate();
			}
		}

		/// <summary>
		/// The checkbox and panel visibility are always updated; the model flag, the dirty mark and
		/// the page panel rebuild happen only when the flag was false.
		/// </summary>
		public void ShowChartPage()
		{
			SetControlVisible_ChartPagePanel(true);
			_showChartPage.Checked = true;

			if (Chart != null)
			{
				if(Chart.ShowChartPage == false)
				{
					Chart.ShowChartPage = true;
					Chart.FlagSettingDirty();

					PopulateChartPagePanel(false);
				}
			}
		}

		public void HideChartPage()
		{
			// Mirrors ShowChartPage but does not rebuild the page panel.
			SetControlVisible_ChartPagePanel(false);
			_showChartPage.Checked = false;

			if (Chart != null)
			{
				if (Chart.ShowChartPage == true)
				{
					Chart.ShowChartPage = false;
					Chart.FlagSettingDirty();
				}
			}
		}

		public void ShowChartTitle()
		{
			SetControlVisible_ChartTitlePanel(true);
			_showChartTitle.Checked = true;

			// The title panel is rebuilt whenever a page is showing, even if ShowTitle was already
			// true.
			if (_inShowingPage != null)
			{
				if (_inShowingPage.ShowTitle == false)
				{
					_inShowingPage.ShowTitle = true;
					_inShowingPage.FlagSettingDirty();
				}

				PopulateChartTitlePanel(_inShowingPage,false);
			}
		}

		public void HideChartTitle()
		{
			SetControlVisible_ChartTitlePanel(false);
			_showChartTitle.Checked = false;
			
			if (_inShowingPage != null)
			{
				if (_inShowingPage.ShowTitle == true)
				{
					_inShowingPage.ShowTitle = false;
					_inShowingPage.FlagSettingDirty();
				}

				PopulateChartTitlePanel(_inShowingPage, false);
			}
		}

		public void SetChartStyle()
		{
			if(Chart == null)
			{
				return;
			}

			// A new form is created and subscribed on each call.
			ChartStyleEditForm form = new ChartStyleEditForm();
			form.SetSelectedStyle(Chart.ChartStyleId);
			form.AfterSelectedStyleChanged += Form_AfterSelectedStyleChanged;

			// Panel cache data is captured before the dialog opens, and the same list is reused
			// for every AfterSelectedStyleChanged raised by this form.
			_chartPanelCacheDataListOnChangeChartStyle = GenerateChartPanelCacheData();

			form.ShowDialog();
		}

		private void Form_AfterSelectedStyleChanged(object sender, int e)
		{
			// Receives the newly selected style id in e, applies the style's background colour,
			// and re-renders every chart panel.
			_mainPanel.SuspendDrawing();
			_mainPanel.SuspendLayout();

			try
			{
				if (Chart.ChartStyleId != e)
				{
					//设置id
					Chart.ChartStyleId = e;
					Chart.FlagSettingDirty();
				}

				_mainPanel.BackColor = ChartStyleManager.GetNotNullChartStyleSetting(Chart.ChartStyleId).ColorPalette.ContainerPanelBackgroundColor;

				foreach (ChartPanelBase chartCtrl in _chartDic.Keys)
				{
					// Each panel drops its previous render data, then gets its cached data matched
					// by card Id for a single RefreshChartPanelControl call, after which the
					// card's reference is set back to null.
					chartCtrl.ClearPreviousRenderData();


					ChartCard chart = _chartDic[chartCtrl];
					chart.RenderPanelInitCacheData = FindChartPanelCacheData(this._chartPanelCacheDataListOnChangeChartStyle, chart.Id.Value);

					RefreshChartPanelControl(chartCtrl, chart, false);

					chart.RenderPanelInitCacheData = null;
				}

				// Layout is resumed before the page and title panels are rebuilt.
				_mainPanel.ResumeLayout();

				PopulateChartPagePanel(false);
				PopulateChartTitlePanel(this._inShowingPage,false);
			}
			catch (Exception ex)
			{
			}
			finally
			{
				_mainPanel.ResumeDrawing();
			}

		}

		/// <summary>
		/// 查找之前离开视图界面时缓存的数据
		/// </summary>
		/// <param name="cacheDataList"></param>
		/// <param name="chartId"></param>
		/// <returns></returns>
		object FindChartPanelCacheData(List<ChartCardPanelCacheData> cacheDataList, long chartId)
		{
			// Returns null for a null list or an unmatched id; with duplicate ids the first match
			// wins.
			if(cacheDataList== null)
			{
				return null;
			}

			ChartCardPanelCacheData cacheItem = cacheDataList.FirstOrDefault(u => u.ChartId == chartId);
			if(cacheItem == null)
			{
				return null;
			}

			return cacheItem.UserData;
		}

		public void InsertChart()
		{
			// No chart can be inserted while IsEditingFormula is set.
			if (IsEditingFormula)
			{
				return;
			}

			ChartCreateForm form = new ChartCreateForm();
			form.ShowDialog();
			if (form.DialogResult != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			try
			{
				// The card is created from the type chosen in the modal ChartCreateForm and given
				// a unique name before its editor is built.
				ChartCard newChartItem = ChartTypeManager.CreateChartElement(form.SelectedCharType);
				if (newChartItem == null)
				{
					return;
				}

				MakeChartNameUnique(newChartItem);

				ChartSettingEditFormBase editorForm = CreateChartSettingEditForm(newChartItem);
				if (editorForm == null)
				{
					return;
				}

				// The settings editor is shown without blocking; the card is placed only later,
				// from OnNewInsertChartSettingEditorClosed.
				editorForm.CloseHandle = OnNewInsertChartSettingEditorClosed;


				// Hover checking is stopped and formula editing begins before the editor opens;
				// the editor is kept in _openingChartSettingEditor.
				StopMouseHoverChecking();

				editorForm.FormClosed += EditorForm_FormClosed;

				_openingChartSettingEditor = editorForm;

				BeginEditFormula();

				InvalidNeedRenderStringOnDragArea();

				//这里首先独立编辑区域窗口
				editorForm.ShowEditor(Program.MainForm.View);
			}
			catch (Exception ex)
			{
				LogWriter.Log(ex);
			}
		}

		/// <summary>
		/// 插入图表的设置编辑窗口关闭的时候的回调函数。
		/// </summary>
		/// <param name="editorForm"></param>
		/// <param name="dialogResult"></param>
		private void OnNewInsertChartSettingEditorClosed(ChartSettingEditFormBase editorForm, System.Windows.Forms.DialogResult dialogResult)
		{
			// Only an OK result with a non-null card is placed.
			if (dialogResult != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			ChartCard vb = editorForm.GetInputResult();
			if (vb == null)
			{
				return;
			}

			_mainPanel.SuspendDrawing();
			try
			{
				// The default size is 4x4 cells; RoundLeftDisplay gets 2x4 and BarH2 gets 4x2. The
				// size is set before FindAblePutChartGridCell so the search uses the card's real
				// footprint.
				int chartWidth = 4;
				int chartHeight = 4;
				switch (vb.ChartCardType)
				{
					case ChartCardType.RoundLeftDisplay: chartWidth = 2; chartHeight = 4; break;
					case ChartCardType.BarH2: chartWidth = 4; chartHeight = 2; break;
				}

				vb.Width = chartWidth;
				vb.Height = chartHeight;
				Point cell = FindAblePutChartGridCell(vb);
				vb.LocationX = cell.X;
				vb.LocationY = cell.Y;

				AddChartCard(vb,true);

				// After the card is added, chart dependencies are rebuilt for the current page's
				// cards and an input listener is attached for the new card.
				UpdateChartElementDependReferences(_inShowingPage.CardList);
				AttachInputValueChangeListener(vb.ChartGuid);
			}
			catch (Exception ex)
			{
				LogWriter.Log(ex);
			}
			finally
			{
				_mainPanel.ResumeDrawing();
			}
		}

		public void OnLeaveView()
		{
			// Resize handling is resumed on both leaving and entering the view; leaving also stops
			// hover checking and auto scrolling.
			_isSuspendResizeEvent = false;  

			StopMouseHoverChecking();
			StopAutoScroll();
		}

		public void OnEnterView()
		{
			_isSuspendResizeEvent = false;  //恢复Resize

			StartMouseHoverChecking();
		}

		public bool IsInShowingChartTitile()
		{
			if(_inShowingPage == null)
			{
				return false;
			}

			// False when no page is showing.
			return this._inShowingPage.ShowTitle;
		}

		public bool IsInShowingChartPage()
		{
			if (Chart == null)
			{
				return false;
			}
			// False when no chart is loaded.
			return Chart.ShowChartPage;
		}

		/// <summary>
		/// 记录当前显示的页面，并缓存该页面的数据
		/// </summary>
		public void SaveChartCacheData()
		{
			if(Chart == null)
			{
				return;
			}

			// The showing page's guid is recorded only if that page is still in PageList;
			// otherwise the stored guid is cleared and nothing is cached.
			if (_inShowingPage == null || Chart.PageList.FirstOrDefault(u => u.PageGuid == this._inShowingPage.PageGuid)==null)
			{
				Chart.LastShowingChartPageGuid = null;
			}
			else
			{
				Chart.LastShowingChartPageGuid = _inShowingPage.PageGuid;
				SaveChartPageCachedata(_inShowingPage);
			}
		}

		/// <summary>
		/// 生成缓存数据
		/// </summary>
		/// <returns></returns>
		protected List<ChartCardPanelCacheData> GenerateChartPanelCacheData()
		{
			// Only panels that have a ChartSetting and return non-null cache data contribute,
			// keyed by the card's Id.Value.
			List<ChartCardPanelCacheData> cacheDataList = new List<ChartCardPanelCacheData>();
			foreach (ChartPanelBase chartCtrl in _chartDic.Keys)
			{
				ChartCard chartSetting = chartCtrl.ChartSetting;
				if (chartSetting != null)
				{
					object cacheData = chartCtrl.GetCacheDataOnLeaveChartView();
					if (cacheData != null)
					{
						cacheDataList.Add(new ChartCardPanelCacheData
						{
							ChartId = chartSetting.Id.Value,
							UserData = cacheData
						});
					}
				}
			}

			return cacheDataList;
		}

		/// <summary>
		/// 清空图表之间的引用关系
		/// </summary>
		protected void ClearChartDependReferences()
		{
			// A new empty list is assigned rather than clearing the old one, so any holder of the
			// previous list keeps its items.
			this._chartDependReferecnes = new List<ChartDependChartData>();
		}

		#region 操作单个块列表

		/// <summary>
		/// Tries suffixes 1 to 9999 and returns the first unused one, e.g. 3 when 1 and 2 are
		/// taken; with no chart, or all taken, it returns suffix 1 even if that name exists.
		/// </summary>
		protected string GenerateChartPageName()
		{
			string template = "新页面{0}";
			if(Chart == null)
			{
				return string.Format(template, 1); 
			}

			for(int i=1;i< 10000;i++)
			{
				string targetName = string.Format(template, i);
				if(IsChartPageNameExist(targetName) == false)
				{
					return targetName;
				}
			}

			return string.Format(template, 1);
		}

		bool IsChartPageNameExist(string name)
		{
			if(Chart == null)
			{
				return false;
			}

			// The comparison is ordinal and case-sensitive.
			return Chart.PageList.Any(u => u.PageName == name);
		}

		protected string GenerateChartPageTitle()
		{
			// Uses the same numbering scheme as GenerateChartPageName, checked against page titles
			// instead of names.
			string template = "新图表看板{0}";
			if (Chart == null)
			{
				return string.Format(template, 1);
			}

			for (int i = 1; i < 10000; i++)
			{
				string targetName = string.Format(template, i);
				if (IsChartPageTitleExist(targetName) == false)
				{
					return targetName;
				}
			}

			return string.Format(template, 1);
		}

		bool IsChartPageTitleExist(string name)
		{
			if (Chart == null)
			{
				return false;
			}

			return Chart.PageList.Any(u => u.PageTitle == name);
		}

		protected ChartPage AddNewChartPage(bool isNeedRefreshPagePanel = true)
		{
			// Chart must be non-null here; the name and title are numbered independently, so their
			// suffixes can differ.
			ChartPage page = new ChartPage();
			page.PageName = GenerateChartPageName();
			page.PageTitle = GenerateChartPageTitle();
			Chart.AddPage(page);

			if (isNeedRefreshPagePanel)
			{
				PopulateChartPagePanel(false);
			}

			return page;
		}

		/// <summary>
		/// Removes the page whose PageGuid matches, or does nothing if none does, and then switches
		/// to a neighbouring page.
		/// </summary>
		protected void RemovePage(ChartPage target)
		{
			int index = Chart.PageList.FindIndex(u => u.PageGuid == target.PageGuid);
			if (index < 0)
			{
				return;
			}

			ChartPage switchToPage = null;
			// The previous page is chosen, or the second page when the first one is removed; e.g.
			// in [A,B,C] removing A switches to B and removing C switches to B.
			if (Chart.PageList.Count > 1)
			{
				if (index == 0)
				{
					switchToPage = Chart.PageList[1];
				}
				else
				{
					switchToPage = Chart.PageList[index - 1];
				}
			}

			Chart.RemovePage(Chart.PageList[index]);
			if(Chart.PageList.Count == 0)
			{
				// Removing the only page leaves the list empty, so a fresh page is added without a
				// panel refresh, because the page panel is rebuilt just below.
				switchToPage = AddNewChartPage(false);
			}

			this.SwitchToChartPage(switchToPage);

			PopulateChartPagePanel(false);
			PopulateChartTitlePanel(this._inShowingPage, true);
		}

		#endregion

		public void ReloadFromDb()
		{
			if(Chart == null)
			{
				return;
			}

			// _isLoaded is cleared before LoadAndReturn, and Populate then rebuilds the editor
			// from the reloaded chart.
			Chart._isLoaded = false;
			Chart.LoadAndReturn();

			Populate();
		}

	}
}
