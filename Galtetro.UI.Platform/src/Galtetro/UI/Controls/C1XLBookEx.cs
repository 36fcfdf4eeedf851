using System;
using C1.C1Excel;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Turns the look of a table or ticket cell into the C1XLBook's: alignment, indent and
    /// border lines.
    /// </summary>
    public static class C1XLBookEx
    {
        public static XLAlignHorzEnum ToAlignHorz(CellTextAlign align)
        {
            var name = align.ToString();
            if (name.EndsWith("Left"))
                return XLAlignHorzEnum.Left;
            if (name.EndsWith("Right"))
                return XLAlignHorzEnum.Right;
            return name.EndsWith("Center") ? XLAlignHorzEnum.Center : XLAlignHorzEnum.General;
        }

        public static XLAlignVertEnum ToAlignVert(CellTextAlign align)
        {
            var name = align.ToString();
            if (name.StartsWith("Top"))
                return XLAlignVertEnum.Top;
            return name.StartsWith("Bottom") ? XLAlignVertEnum.Bottom : XLAlignVertEnum.Center;
        }

        /// <summary>
        /// Excel's indent level for an indent in pixels, a level being about 10 pixels.
        /// </summary>
        public static int PixelToIndent(int pixels)
        {
            return Math.Max(0, (int)Math.Round(pixels / 10.0));
        }

        /// <summary>
        /// The line of a border width in pixels: none, thin, medium, or thick from 3 pixels.
        /// </summary>
        public static XLLineStyleEnum ToLineStyle(int width)
        {
            return width <= 0 ? XLLineStyleEnum.None : width == 1 ? XLLineStyleEnum.Thin : width == 2 ? XLLineStyleEnum.Medium : XLLineStyleEnum.Thick;
        }
    }
}
