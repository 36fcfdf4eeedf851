// Stands in for ComponentOne's C1.Win.C1FlexGrid.CellImage: the image a cell shows beside its text
// (C1FlexGrid.SetCellImage).
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public sealed class CellImage
    {
        public CellImage(Image image)
        {
            Image = image;
        }

        public Image Image { get; }
    }
}
