// Stands in for QuestPDF.Infrastructure.DocumentSettings: how the PDF is written.
namespace QuestPDF.Infrastructure
{
    public class DocumentSettings
    {
        /// <summary>Resolution of content that has to be rasterized; 0 keeps SkiaSharp's default.</summary>
        public int ImageRasterDpi { get; set; }
    }
}
