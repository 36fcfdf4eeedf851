/*
 * Shows the chart types supplied by ChartTypeManager as tiles in a dialog, one tile group per
 * group name. Clicking a tile stores its type id, sets DialogResult to OK and closes the form,
 * after which callers read SelectedCharType. The constructor runs the designer layout first, then
 * builds the tile control, then applies the theme and the icon. Each tile carries its
 * ChartCardType in Tag, and every handler casts it back. The check and uncheck handlers, once
 * subscribed through AttachEvent, keep a single tile checked and detach themselves while they
 * change Checked.
 */
using System;
using System.Drawing;
using System.Linq;
using C1.Win.C1Tile;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 图表类型选择对话框
    /// </summary>
    internal class ChartCreateForm : C1.Win.C1Ribbon.C1RibbonForm
    {
        /// <summary>
        /// 选择的图表类型
        /// </summary>
        ChartCardType _selectChartType;

        /// <summary>
        /// Key under which CreateTileTemplate names the template and under which Initialize fetches
        /// it again; both places must use this same constant.
        /// </summary>
        private const string TT_CHART_TYPE = "TT_CHART_TYPE"; //Tile模板
        /// <summary>
        /// Built at the start of Initialize, before CreateTileTemplate reads its Width, so the
        /// order of those two calls matters.
        /// </summary>
        private ChartCreateTileSetting tileSetting;

        protected C1TileControl _tileControl;

        /// <summary>
        /// Returns the type set by a tile click or check; if neither happened it is the enum's
        /// default value.
        /// </summary>
        public ChartCardType SelectedCharType
        {
            get
            {
                return _selectChartType;
            }
        }

        public ChartCreateForm()
        {
            // Designer setup comes first so the client size, font and title are in place before
            // the tile control is docked to fill the form.
            this.InitializeComponent();

            this.Initialize();

            Theme.SetCurrentObject(this);
            // When the current theme has the ColorMask__ flag, the icon bitmap goes through
            // GetThemedBitmap first; otherwise the raw resource is used, and both paths build the
            // Icon from a handle made by GetHicon.
            if (Theme.SelectedJalrorioTheme.ThemeFlags.HasFlag(Galtetro.UI.Controls.ThemeEnum.ColorMask__))
            {
                var iconBmp = Theme.SelectedJalrorioTheme.GetThemedBitmap(Resources.chartTypeSelectForm);
                this.Icon = System.Drawing.Icon.FromHandle(iconBmp.GetHicon());
            }
            else
                this.Icon = System.Drawing.Icon.FromHandle(Resources.chartTypeSelectForm.GetHicon());
            this.ShowInTaskbar = false;
        }
        
        /// <summary>
        /// 初始化
        /// </summary>
        void Initialize()
        {
            this.tileSetting = new ChartCreateTileSetting();

            this._tileControl = new C1.Win.C1Tile.C1TileControl();
            this._tileControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tileControl.AllowChecking = true;
            // With the default settings each cell is 90 by 90 pixels; the template's 64-pixel
            // image plus its 25-pixel caption make 89, which fits that height.
            this._tileControl.CellWidth = tileSetting.Width;
            this._tileControl.CellHeight = tileSetting.Height;
            this._tileControl.Font = new System.Drawing.Font("微软雅黑", tileSetting.FontSize);
            // Reads a colour from Program.MainForm.ChartEditor, so the main form and its chart
            // editor must exist before this dialog is constructed.
            this._tileControl.HotBorderColor = Program.MainForm.ChartEditor.TileHotBorderColor;
            this._tileControl.Orientation = LayoutOrientation.Vertical;
            this._tileControl.Padding = new System.Windows.Forms.Padding(0);
            this._tileControl.TileForeColor = tileSetting.FontColor;
            this._tileControl.TileBorderColor = Color.Transparent; //系统默认颜色为浅灰，改为透明
            this._tileControl.TileBackColor = Color.Transparent; //默认为半透明白
            this._tileControl.CheckBorderColor = Color.Red; //选择方块的边框颜色
            this._tileControl.CheckMarkColor = Color.Blue; //选择方块的打勾颜色
            this._tileControl.Margin = System.Windows.Forms.Padding.Empty;
            this._tileControl.GroupTextSize = 10; //分组标签的字体大小
            this._tileControl.GroupPadding = new System.Windows.Forms.Padding(0, 40, 0, 0);
            this._tileControl.GroupTextX = 5;
            this._tileControl.GroupTextY = 5;
            this._tileControl.GroupSpacing = 30;
            this._tileControl.GroupFont = new System.Drawing.Font("微软雅黑", 12, System.Drawing.FontStyle.Bold);
            this._tileControl.ForeColor = System.Drawing.Color.FromArgb(255, 80, 80, 80);
            // The template has to be added here, before the lookup by name below, or tiles would
            // get no template.
            this._tileControl.Templates.Add(this.CreateTileTemplate());
            this.Controls.Add(this._tileControl);

            C1.Win.C1Tile.Template chartTypeTemplate = this._tileControl.Templates[ChartCreateForm.TT_CHART_TYPE];

            //分组获取图表类型
            var groupList = ChartTypeManager.GetAllChartType().GroupBy(u => u.GroupName);

            // BeginUpdate holds layout while the groups are rebuilt, and the finally makes
            // EndUpdate run even if reading a chart type throws partway.
            this._tileControl.BeginUpdate();
            this._tileControl.Groups.Clear();
            try
            {
                // GroupBy keeps groups in order of first appearance, so with the current
                // registrations the 图表 group of 10 tiles comes before the 其它 group of 3.
                foreach (var groupItem in groupList)
                {
                    C1.Win.C1Tile.Group tileGroup = new C1.Win.C1Tile.Group();
                    tileGroup.Text = groupItem.Key;

                    foreach (var chartTypeSetting in groupItem)
                    {
                        C1.Win.C1Tile.Tile tileItem = new C1.Win.C1Tile.Tile();
                        // Tile_Click and both check handlers cast this Tag back to ChartCardType.
                        tileItem.Tag = chartTypeSetting.ChartTypeId;
                        tileItem.VerticalSize = 1;
                        tileItem.HorizontalSize = 1;
                        tileItem.Text = chartTypeSetting.ChartTypeName;
                        tileItem.Template = chartTypeTemplate;
                        tileItem.Image1 = chartTypeSetting.ChartTypeImage;

                        // A click alone is enough to choose a type and close the dialog.
                        tileItem.Click += Tile_Click;
                        tileGroup.Tiles.Add(tileItem);
                    }

                    this._tileControl.Groups.Add(tileGroup);
                }
            }
            finally
            {
                this._tileControl.EndUpdate();
            }
            
        }

        /// <summary>
        /// 创建Tile模板
        /// </summary>
        /// <returns></returns>
        C1.Win.C1Tile.Template CreateTileTemplate()
        {
            C1.Win.C1Tile.Template tileTemplate = new C1.Win.C1Tile.Template();
            tileTemplate.Name = ChartCreateForm.TT_CHART_TYPE;

            C1.Win.C1Tile.ImageElement chartTypeImgElement = new C1.Win.C1Tile.ImageElement();
            chartTypeImgElement.Alignment = ContentAlignment.TopCenter;
            chartTypeImgElement.FixedHeight = 64;
            chartTypeImgElement.FixedWidth = 64;
            chartTypeImgElement.ImageSelector = ImageSelector.Image1;
            chartTypeImgElement.Margin = new System.Windows.Forms.Padding(0,0,0,0);

            C1.Win.C1Tile.TextElement chartTypeTextElement = new C1.Win.C1Tile.TextElement();
            chartTypeTextElement.Alignment = ContentAlignment.BottomCenter;
            chartTypeTextElement.AlignmentOfContents = ContentAlignment.MiddleCenter;
            chartTypeTextElement.TextTrimming = C1.Win.C1Tile.TextTrimming.EllipsisCharacter;
            chartTypeTextElement.SingleLine = false;
            chartTypeTextElement.FixedHeight = 25;
            chartTypeTextElement.FixedWidth = this.tileSetting.Width;
            chartTypeTextElement.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            
            tileTemplate.Elements.Add(chartTypeImgElement);
            tileTemplate.Elements.Add(chartTypeTextElement);

            return tileTemplate;
        }

        /// <summary>
        /// Records whether the check handlers are subscribed, so a second AttachEvent adds no
        /// duplicate handlers and a DettachEvent when nothing is attached does nothing.
        /// </summary>
        bool _attached;
        void AttachEvent()
        {
            if (this._attached)
            {
                return;
            }
            this._tileControl.TileChecked += TileControl_TileChecked;
            this._tileControl.TileUnchecked += TileControl_TileUnchecked;
            this._attached = true;
        }
        void DettachEvent()
        {
            if (!this._attached)
            {
                return;
            }

            this._tileControl.TileChecked -= TileControl_TileChecked;
            this._tileControl.TileUnchecked -= TileControl_TileUnchecked;
            this._attached = false;
        }

        void Tile_Click(object sender, EventArgs e)
        {
            C1.Win.C1Tile.Tile tileItem = sender as C1.Win.C1Tile.Tile;
            this._selectChartType = (ChartCardType)tileItem.Tag;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        void TileControl_TileChecked(object sender, C1.Win.C1Tile.TileEventArgs e)
        {
            // Detaching first keeps the Checked = false assignments in the loop from raising
            // TileUnchecked, which could check tiles again.
            this.DettachEvent();
            try
            {
                //取消其它已经选择的
                foreach (var checkItem in this._tileControl.CheckedTiles)
                {
                    if (checkItem != e.Tile)
                    {
                        checkItem.Checked = false;
                    }
                }
                // The selection follows the tile that was just checked, while every other checked
                // tile has been cleared above.
                this._selectChartType = (ChartCardType)e.Tile.Tag;
            }
            finally
            {
                this.AttachEvent();
            }
        }

        void TileControl_TileUnchecked(object sender, C1.Win.C1Tile.TileEventArgs e)
        {
            this.DettachEvent();
            try
            {
                //不允许取消选择
                if ((ChartCardType)e.Tile.Tag == this._selectChartType)
                {
                    e.Tile.Checked = true;
                }
            }
            finally
            {
                this.AttachEvent();
            }
        }

        #region 窗口设计器代码

        /// <summary>
        /// Gives a 620 by 480 client area centred on the screen, with no minimize or maximize box.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ChartCreateForm
            // 
            this.ClientSize = new System.Drawing.Size(620, 480);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChartCreateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "选择看板类型";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
