// Stands in for QuestPDF.Fluent.PageDescriptor: one page's size, margin, colour and content.
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public class PageDescriptor
    {
        internal float Width = 595;
        internal float Height = 842;
        internal float MarginValue;
        internal Color Color = Color.FromHex("FFFFFFFF");
        internal readonly Container Root = new Container();

        // Unit has the one value Point, the PDF's own unit, so values are taken as they are.
        public void Size(float width, float height, Unit unit)
        {
            Width = width;
            Height = height;
        }

        public void Margin(float value, Unit unit)
        {
            MarginValue = value;
        }

        public void PageColor(Color color)
        {
            Color = color;
        }

        public IContainer Content()
        {
            return Root;
        }
    }
}
