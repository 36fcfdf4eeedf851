/*
 * Exports two solid-colour bitmaps through ChartExporter_Pdf into a temporary file and checks the
 * PDF's raw text. The checks cover the header, a page size that adds padding to the content size,
 * and one image object per bitmap. The finally block deletes the file whether or not an assertion
 * fails.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Galtetro.UI.Micoat.Audit;
using Xunit;

namespace Galtetro.Tests
{
    public class ChartExportTests
    {
        private static Bitmap Filled(int width, int height, Color color)
        {
            var bmp = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        [Fact]
        public void APdfPageIsTheContentPlusPaddingAndHoldsTheImages()
        {
            string file = Path.Combine(Path.GetTempPath(), "galtetro-export-" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                var exporter = new ChartExporter_Pdf();
                exporter.AddImage(0, 0, Filled(120, 60, Color.Red));
                exporter.AddImage(135, 0, Filled(60, 60, Color.Blue));
                exporter.GeneratePdf(800, 600, file);

                // Decoding as ASCII lets the regular expressions below match the PDF's text
                // syntax.
                string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(file));
                // At 72 points per 96 pixels, the 830 × 630 pixel page is 830 × 0.75 = 622.5 by
                // 630 × 0.75 = 472.5 points.
                Assert.StartsWith("%PDF", pdf);
                // (800 + 10 + 20) x (600 + 15 + 15) pixels at 96 DPI, in points.
                Assert.Matches(@"/MediaBox \[0 0 622\.5 472\.5\]", pdf);
                // Each added bitmap must appear as its own image object.
                Assert.Equal(2, Regex.Matches(pdf, @"/Subtype /Image").Count);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
