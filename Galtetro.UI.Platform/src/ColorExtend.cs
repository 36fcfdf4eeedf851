using SkiaSharp;
using System.Windows.Media;

namespace Galtetro.UI.Platform
{
    public static class ColorExtend
    {
        /// <summary>
        /// 将 System.Drawing.Color 转换为 WPF 的 System.Windows.Media.Color
        /// </summary>
        /// <param name="color">要转换的 Color 对象</param>
        /// <returns>对应的 System.Windows.Media.Color 对象</returns>
        public static Color ToMediaColor(this System.Drawing.Color color)
        {
            // Media Color takes alpha first, matching System.Drawing's ARGB order.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        public static SKColor ToSKColor(this System.Drawing.Color color)
        {
            // SKColor takes alpha last, so the channels are reordered here.
            return new SKColor((byte)color.R, (byte)color.G, (byte)color.B, (byte)color.A);
        }
    }
}
