// Stands in for QuestPDF's fluent extension methods that ChartExporter_Pdf calls.
using System;
using SkiaSharp;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public static class ElementExtensions
    {
        public static void Page(this IDocumentContainer document, Action<PageDescriptor> handler)
        {
            PageDescriptor page = new PageDescriptor();
            handler(page);
            ((DocumentContainer)document).Pages.Add(page);
        }

        public static void Layers(this IContainer element, Action<LayersDescriptor> handler)
        {
            handler(new LayersDescriptor(Container.Of(element)));
        }

        /// <summary>Takes all the space given.</summary>
        public static IContainer Extend(this IContainer element)
        {
            return Container.Of(element).Add();
        }

        /// <summary>Gives the content unlimited space from the same top left corner.</summary>
        public static IContainer Unconstrained(this IContainer element)
        {
            return Container.Of(element).Add(s => new SKRect(s.Left, s.Top, float.PositiveInfinity, float.PositiveInfinity));
        }

        public static IContainer OffsetX(this IContainer element, float value)
        {
            return Container.Of(element).Add(s => new SKRect(s.Left + value, s.Top, s.Right + value, s.Bottom));
        }

        public static IContainer OffsetY(this IContainer element, float value)
        {
            return Container.Of(element).Add(s => new SKRect(s.Left, s.Top + value, s.Right, s.Bottom + value));
        }

        public static IContainer Width(this IContainer element, float value)
        {
            return Container.Of(element).Add(s => new SKRect(s.Left, s.Top, s.Left + value, s.Bottom));
        }

        /// <summary>
        /// Draws an encoded image (PNG, JPEG …) as wide as its space and as high as its aspect
        /// ratio makes it; in unlimited space it keeps its own size in pixels.
        /// </summary>
        public static void Image(this IContainer element, byte[] imageData)
        {
            Container.Of(element).Add().Paint = (canvas, space) =>
            {
                using (SKImage image = SKImage.FromEncodedData(imageData))
                {
                    if (image == null)
                        throw new ArgumentException("The image data cannot be decoded.", "imageData");
                    float width = float.IsInfinity(space.Width) ? image.Width : space.Width;
                    float height = width * image.Height / image.Width;
                    canvas.DrawImage(image, SKRect.Create(space.Left, space.Top, width, height));
                }
            };
        }
    }
}
