// Stands in for ComponentOne's C1.Win.C1FlexGrid.GlyphEnum: the images in GridGlyphs.
namespace C1.Win.C1FlexGrid
{
    public enum GlyphEnum
    {
        Checked,
        Unchecked
    }
}
