/*
 * Shows a dialog of tiles, one per chart style from ChartStyleManager, and keeps a single tile
 * checked as the chosen style. When the user checks another tile, AfterSelectedStyleChanged is
 * raised with that style id. Initialize builds the tile control, its one template and one group,
 * and SetSelectedStyle lets the caller check a tile by id without raising the event. Each Tile.Tag
 * holds its style id as an int, and _selectThemeId holds the current choice shared by the click,
 * check and uncheck handlers. The handlers detach the check events while they change Checked
 * themselves, and reattach them in finally.
 */
using C1.Win.C1Ribbon;
using C1.Win.C1Tile;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    internal class ChartStyleEditForm : C1RibbonForm
    {
        #region 常量

        /// <summary>
        /// Key under which CreateTileTemplate names the template and Initialize looks it up again,
        /// so both must use this same value.
        /// </summary>
        private const string TT_CHART_STYLE = "TT_CHART_STYLE";

        #endregion

        #region 私有变量

        /// <summary>
        /// Id of the current choice, 0 until a tile is clicked or checked or SetSelectedStyle runs;
        /// the uncheck handler reads it to refuse unchecking the chosen tile.
        /// </summary>
        private int _selectThemeId = 0;
        /// <summary>
        /// Shared sizes, font and colour; it must exist before CreateTileTemplate runs, since the
        /// template reads its Width.
        /// </summary>
        private ChartStyleTileSetting tileSetting;
        protected C1TileControl _tileControl;
        #endregion

        #region 构造函数

        public ChartStyleEditForm()
        {
            InitializeComponent();
            Initialize();


            // The form is registered with Theme before the icon is chosen; dark themes get a
            // themed copy of the bitmap, others the resource bitmap as is.
            Theme.SetCurrentObject(this);
            if (Theme.SelectedJalrorioTheme.ThemeFlags.HasFlag(ThemeEnum.Dark))
            {
                var bitmap = Theme.SelectedJalrorioTheme.GetThemedBitmap(Properties.Resources.chartStyle16);
                this.Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
            else
            {
                this.Icon = System.Drawing.Icon.FromHandle(Properties.Resources.chartStyle16.GetHicon());
            }

            this.ShowInTaskbar = false;
        }

        private void Initialize()
        {
            tileSetting = new ChartStyleTileSetting();

            _tileControl = new C1TileControl();
            _tileControl.Dock = DockStyle.Fill;
            _tileControl.AllowChecking = true;
            _tileControl.CellWidth = tileSetting.Width;
            _tileControl.CellHeight = tileSetting.Height;
            _tileControl.Font = new System.Drawing.Font("微软雅黑", tileSetting.FontSize);
            _tileControl.HotBorderColor = Program.MainForm.ChartEditor.TileHotBorderColor;
            _tileControl.Orientation = LayoutOrientation.Vertical;
            _tileControl.Padding = new Padding(0);
            _tileControl.GroupPadding = new Padding(0);
            _tileControl.TileForeColor = tileSetting.FontColor;
            _tileControl.TileBorderColor = System.Drawing.Color.Transparent;
            _tileControl.TileBackColor = System.Drawing.Color.Transparent;
            _tileControl.CheckBorderColor = System.Drawing.Color.Red;
            _tileControl.CheckMarkColor = System.Drawing.Color.Blue;

            // The template has to be added before the lookup below finds it by TT_CHART_STYLE.
            _tileControl.Templates.Add(CreateTileTemplate());
            AttachEvent();

            Template tileTemplate = _tileControl.Templates[TT_CHART_STYLE];

            Group group1 = new Group();
            // Each style's StyleId goes into Tag as an int, which the handlers unbox with an (int)
            // cast, so it must stay an int.
            foreach (ChartStyleManager.ChartStyleSetting chartStyle in ChartStyleManager.GetAllChartStyles())
            {
                Tile tile = new Tile();
                tile.Tag = chartStyle.StyleId;
                tile.VerticalSize = 1;
                tile.HorizontalSize = 1;
                tile.Text = chartStyle.StyleName;
                tile.Template = tileTemplate;
                tile.Image1 = chartStyle.StyleImage;
                tile.Click += Tile_Click;
                group1.Tiles.Add(tile);
            }

            // All tiles sit in this one group, which SetSelectedStyle reads as Groups[0].
            _tileControl.Groups.Add(group1);

            Controls.Add(_tileControl);
        }

        /// <summary>
        /// Checks only the tile whose Tag equals styleId, with events detached so
        /// AfterSelectedStyleChanged is not raised; for styleId 3, the tile tagged 3 is checked and
        /// all others unchecked. If no tile matches, none stays checked, yet _selectThemeId still
        /// takes styleId.
        /// </summary>
        public void SetSelectedStyle(int styleId)
        {
            _selectThemeId = styleId;
            DettachEvent();
            try
            {
                Group group0 = _tileControl.Groups[0];

                _tileControl.UncheckAllTiles();
                foreach (Tile tile in group0.Tiles)
                {
                    int tileStyle = (int)tile.Tag;
                    if (tileStyle == styleId)
                    {
                        tile.Checked = true;
                    }
                    else
                    {
                        tile.Checked = false;
                    }
                }
            }
            finally
            {
                AttachEvent();
            }
        }

        private Template CreateTileTemplate()
        {
            Template tileTemplate = new Template();
            tileTemplate.Name = TT_CHART_STYLE;
            ImageElement imageElement1 = new ImageElement();
            imageElement1.Alignment = System.Drawing.ContentAlignment.TopCenter;
            // Image takes the top 80 px and text the bottom 30 px, so with the default Height of
            // 110 they fill the cell.
            imageElement1.FixedHeight = 80;
            imageElement1.FixedWidth = tileSetting.Width;
            imageElement1.ImageSelector = C1.Win.C1Tile.ImageSelector.Image1;
            imageElement1.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            TextElement textElement4 = new TextElement();
            textElement4.Alignment = System.Drawing.ContentAlignment.BottomCenter;
            textElement4.AlignmentOfContents = System.Drawing.ContentAlignment.MiddleCenter;
            textElement4.TextTrimming = TextTrimming.Character;
            textElement4.SingleLine = false;
            textElement4.FixedHeight = 30;
            textElement4.FixedWidth = tileSetting.Width;
            textElement4.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            tileTemplate.Elements.Add(imageElement1);
            tileTemplate.Elements.Add(textElement4);

            return tileTemplate;
        }

        #endregion

        #region 事件

        /// <summary>
        /// Makes AttachEvent and DettachEvent idempotent, so each handler is subscribed at most
        /// once.
        /// </summary>
        private bool _attached = false;
        /// <summary>
        /// Raised only from TileControl_TileChecked, not from SetSelectedStyle.
        /// </summary>
        public event EventHandler<int> AfterSelectedStyleChanged;

        private void AttachEvent()
        {
            if (_attached)
                return;

            _tileControl.TileChecked += TileControl_TileChecked;
            _tileControl.TileUnchecked += TileControl_TileUnchecked;
            _attached = true;
        }

        private void DettachEvent()
        {
            if (!_attached)
                return;
            _tileControl.TileChecked -= TileControl_TileChecked;
            _tileControl.TileUnchecked -= TileControl_TileUnchecked;
            _attached = false;
        }


        /// <summary>
        /// Stores the clicked tile's id before checking it, so the uncheck handler already treats
        /// this tile as the chosen one.
        /// </summary>
        private void Tile_Click(object sender, EventArgs e)
        {
            Tile tile = sender as Tile;
            _selectThemeId = (int)tile.Tag;
            tile.Checked = true;
        }

        private void TileControl_TileChecked(object sender, TileEventArgs e)
        {
            // Without detaching, unchecking the old tile below would reach
            // TileControl_TileUnchecked while _selectThemeId still holds its id, and it would be
            // checked again.
            DettachEvent();
            try
            {
                foreach (Tile tile in _tileControl.CheckedTiles)
                {
                    if (tile != e.Tile)
                    {
                        tile.Checked = false;
                    }
                }

                _selectThemeId = (int)e.Tile.Tag;
                AfterSelectedStyleChanged?.Invoke(this, _selectThemeId);
            }
            finally
            {
                AttachEvent();
            }
        }

        /// <summary>
        /// Undoes an uncheck of the chosen tile so no style is left unselected; for example, with
        /// _selectThemeId 2, unchecking tile 2 checks it again, while other tiles may be unchecked
        /// freely.
        /// </summary>
        private void TileControl_TileUnchecked(object sender, TileEventArgs e)
        {
            DettachEvent();
            try
            {
                int tileStyle = (int)e.Tile.Tag;
                if (tileStyle == _selectThemeId)
                {
                    e.Tile.Checked = true;
                }
            }
            finally
            {
                AttachEvent();
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ChartStyleEditForm
            // 
            this.ClientSize = new System.Drawing.Size(580, 480);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChartStyleEditForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置主题";
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Default tile layout: 130 by 110 pixel cells with 9 point black text.
    /// </summary>
    public class ChartStyleTileSetting
    {
        public int Width { get; set; } = 130;

        public int Height { get; set; } = 110;

        public int FontSize { get; set; } = 9;
        public System.Drawing.Color FontColor { get; set; } = System.Drawing.Color.Black;
    }
}
