/*
 * Exports a set of images to a one-page PDF with QuestPDF, placing each image at a pixel offset on
 * a page sized to its content plus padding. Callers queue images with AddImage, then GeneratePdf
 * builds a CustomPdfDocument that shares the queued list. The document converts every pixel
 * measure to points at 96 DPI and puts each image on its own layer. QuestPDF's settings are
 * applied once, from the exporter's static constructor, before any document is built.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Galtetro.UI.Micoat.Audit
{
    /// <summary>
    /// QuestPDF的初始化类
    /// </summary>
    public class QuestPDFIniter
    {
        /// <summary>
        /// 初始化是否完成
        /// 为了防止初始化多次，添加此控制变量
        /// </summary>
        static bool _isInit = false;

        /// <summary>
        /// 初始化QuestPDF库
        /// </summary>
        public static void InitQuestPDF()
        {
            // 如果已经初始化了 就直接返回
            if (_isInit == true)
            {
                return ;
            }
            // The flag is set before the settings are applied, so later calls return at once and
            // the process-wide QuestPDF settings are written only on the first call.
            _isInit = true;

            //设置QuestPDF相关的属性
            QuestPDF.Settings.License = LicenseType.Community;
            // QuestPDF needs a license type to be set before it will generate a document.
            QuestPDF.Settings.EnableCaching = true;
            QuestPDF.Settings.EnableDebugging = false;
            QuestPDF.Settings.UseEnvironmentFonts = true;
        }
    }

    /// <summary>
    /// Image positions are in pixels relative to the content area, and the padding fields widen the
    /// page around that area.
    /// </summary>
    public class ChartExporter_Pdf
    {
        /// <summary>
        /// QuestPDF document for a single page. GeneratePdf copies the page size, background and
        /// image placements into it.
        /// </summary>
        protected class CustomPdfDocument : IDocument
        {
            public float PageWidth = 100;
            public float PageHeight = 100;

            /// <summary>
            /// All pixel values are taken as 96 per inch; ConvertPixelToPoint and ImageRasterDpi
            /// both rely on this constant.
            /// </summary>
            public const float DPI = 96;

            public Color BackgroundColor;

            public float LeftPadding;
            public float TopPadding;

            /// <summary>
            /// Each entry holds the x and y offsets in pixels from the content origin, and the cell
            /// carrying the image; GeneratePdf assigns the exporter's own list here.
            /// </summary>
            public List< Tuple<int, int, TableCellData>> CellDataList;

            public CustomPdfDocument()
            {
                // This background is only a default; GeneratePdf replaces it with the exporter's
                // BackgroundColor.
                this.BackgroundColor = Color.FromHex("FFFFFFFF");
            }

            public void Compose(IDocumentContainer container)
            {
                container.Page
                (
                    page =>
                    {
                        // The page is the pixel size converted to points with no margin, so layer
                        // offsets are measured from the page corner; 600 px of content with 10 and
                        // 20 px side padding gives 630 px, which is 472.5 pt.
                        page.Size(ConvertPixelToPoint(this.PageWidth), ConvertPixelToPoint(this.PageHeight), Unit.Point);
                        page.Margin(0, Unit.Point);
                        page.PageColor(BackgroundColor);

                        page.Content().Layers
                        (
                            (layers =>
                            {
                                this.ComposeContentByLayers(layers);
                            })
                        );
                    }
                );
            }

            private void ComposeContentByLayers(LayersDescriptor layers)
            {
                // Layers needs exactly one primary layer; an empty extended one fills the page,
                // giving the image layers a full-page area to be offset in.
                layers.PrimaryLayer().Extend();

                // With no list set, the page holds only the background.
                if (this.CellDataList != null)
                {
                    //遍历多有的单元格数据，生产单元格
                    for (int i = 0; i < CellDataList.Count; i++)
                    {
                        var curItem = CellDataList[i];

                        // Padding is added before conversion, so an item at x 50 with LeftPadding
                        // 10 lands at 60 px, which is 45 pt.
                        float curCellOffsetX = ConvertPixelToPoint(this.LeftPadding + curItem.Item1);
                        float curCellOffsetY = ConvertPixelToPoint(this.TopPadding + curItem.Item2);

                        // Only the width is fixed, from the image's pixel width; no height is set
                        // for the image.
                        float curCellWaidth = ConvertPixelToPoint(curItem.Item3.Image.Width);


                        // Unconstrained lets each image keep its own size at its offset instead of
                        // being fitted into the layer's space, so images may overlap one another.
                        layers
                            .Layer()
                            .Unconstrained()
                            .OffsetX(curCellOffsetX).OffsetY(curCellOffsetY)
                            .Width(curCellWaidth)
                            .Image(ConvertToBytes(curItem.Item3.Image));
                    }
                }
            }

            public DocumentMetadata GetMetadata()
            {
                return new DocumentMetadata
                {
                    Title = string.Empty,
                    Author = string.Empty,
                    Creator = string.Empty
                };
            }

            public DocumentSettings GetSettings()
            {
                return new DocumentSettings()
                {
                    ImageRasterDpi = (int)DPI,
                };
            }


            /// <summary>
            /// Points are 72 per inch, so at 96 DPI each pixel is 0.75 pt; for example 132 px
            /// becomes 99 pt.
            /// </summary>
            public static float ConvertPixelToPoint(float pixel)
            {
                return pixel * 72.0F / DPI;
            }

            public static byte[] ConvertToBytes(System.Drawing.Image image)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Every image is encoded to PNG bytes again each time the document is
                    // composed.
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
        #region TableCellData
        public class TableCellData
        {
            public System.Drawing.Image Image;
        }
        #endregion

        #region static construct
        /// <summary>
        /// Runs before the exporter type is first used, so QuestPDF is configured before any
        /// document is generated.
        /// </summary>
        static ChartExporter_Pdf()
        {
            QuestPDFIniter.InitQuestPDF();
        }
        #endregion

        public int GridCellWidth = 132;
        public int GridCellHeight = 60;
        public int GridHorizontalSpace = 15;
        public int GridVerticalSpace = 15;
        public float LeftPadding = 10;
        public float RightPadding = 20;
        public float TopPadding = 15;
        public float BottomPadding = 15;

        public System.Drawing.Color BackgroundColor = System.Drawing.Color.White;

        /// <summary>
        /// Holds the images queued by AddImage. GeneratePdf hands this same list to the document
        /// and never clears it, so images from earlier calls stay in later exports.
        /// </summary>
        protected List< Tuple< int, int, TableCellData>> _cellDataList = new List<Tuple<int, int, TableCellData>>();
        public ChartExporter_Pdf()
        { }

        public void AddImage(int xOffset, int yOffset, System.Drawing.Image image)
        {
            TableCellData curItem = new TableCellData();
            curItem.Image = image;

            // Offsets stay in pixels relative to the content area; padding is added only when the
            // page is composed.
            _cellDataList.Add( Tuple.Create( xOffset, yOffset, curItem ));
        }

        public void GeneratePdf( float pageContextWidth, float pageContextHeight, string outputPath)
        {
            CustomPdfDocument doc = new CustomPdfDocument();
            // The caller's content size is grown by the padding on both sides; image offsets are
            // not checked against it.
            doc.PageWidth = pageContextWidth + this.LeftPadding + this.RightPadding;
            doc.PageHeight = pageContextHeight + this.TopPadding + this.BottomPadding;

            doc.LeftPadding = this.LeftPadding;
            doc.TopPadding = this.TopPadding;
            doc.CellDataList = this._cellDataList;
            // QuestPDF has its own color type, so the System.Drawing channels are copied over one
            // by one, alpha first.
            doc.BackgroundColor = QuestPDF.Infrastructure.Color.FromARGB(this.BackgroundColor.A, this.BackgroundColor.R, this.BackgroundColor.G, this.BackgroundColor.B);
            doc.GeneratePdf(outputPath);
        }
    }
}
