// Stands in for QuestPDF's GeneratePdf: composes the document and writes each page to a PDF file
// through SkiaSharp's SKDocument.
using System.IO;
using SkiaSharp;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public static class GenerateExtensions
    {
        public static void GeneratePdf(this IDocument document, string filePath)
        {
            DocumentContainer container = new DocumentContainer();
            document.Compose(container);

            DocumentMetadata metadata = document.GetMetadata() ?? new DocumentMetadata();
            DocumentSettings settings = document.GetSettings() ?? new DocumentSettings();
            SKDocumentPdfMetadata pdfMetadata = SKDocumentPdfMetadata.Default;
            pdfMetadata.Title = metadata.Title;
            pdfMetadata.Author = metadata.Author;
            pdfMetadata.Creator = metadata.Creator;
            if (settings.ImageRasterDpi > 0)
                pdfMetadata.RasterDpi = settings.ImageRasterDpi;

            using (FileStream stream = File.Create(filePath))
            using (SKDocument pdf = SKDocument.CreatePdf(stream, pdfMetadata))
            using (SKPaint background = new SKPaint())
            {
                foreach (PageDescriptor page in container.Pages)
                {
                    SKCanvas canvas = pdf.BeginPage(page.Width, page.Height);
                    background.Color = page.Color.ToSKColor();
                    canvas.DrawRect(SKRect.Create(page.Width, page.Height), background);
                    float margin = page.MarginValue;
                    // This stub draws the content once into the margin box and drops what does not
                    // fit, unlike QuestPDF, which carries overflowing content onto further pages.
                    page.Root.Draw(canvas, new SKRect(margin, margin, page.Width - margin, page.Height - margin));
                    pdf.EndPage();
                }
                pdf.Close();
            }
        }
    }
}
