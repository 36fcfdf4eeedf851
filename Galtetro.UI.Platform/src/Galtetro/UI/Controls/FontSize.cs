using System;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Steps a font size along the sizes the font size box offers.
    /// </summary>
    public static class FontSize
    {
        static readonly float[] Sizes = { 5f, 5.5f, 6.5f, 7.5f, 8f, 9f, 10f, 10.5f, 11f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f, 36f, 48f, 72f };

        /// <summary>
        /// The next size up; past the largest, sizes grow by ten points.
        /// </summary>
        public static float Grow(float size)
        {
            foreach (float s in Sizes)
            {
                if (s > size)
                    return s;
            }
            return size + 10f;
        }

        /// <summary>
        /// The next size down; above the largest, sizes shrink by ten points down to it; below the
        /// smallest, the smallest.
        /// </summary>
        public static float Shrink(float size)
        {
            float largest = Sizes[Sizes.Length - 1];
            if (size > largest)
                return Math.Max(largest, size - 10f);
            for (int i = Sizes.Length - 1; i >= 0; i--)
            {
                if (Sizes[i] < size)
                    return Sizes[i];
            }
            return Sizes[0];
        }
    }
}
