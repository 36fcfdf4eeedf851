// Stands in for QuestPDF's layout elements: each fluent call adds one of these, which gives its
// content a part of the space it is given and may draw there itself.
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace QuestPDF.Infrastructure
{
    internal class Container : IContainer
    {
        private readonly Func<SKRect, SKRect> _place;

        /// <summary>Draws this element's own content into its space.</summary>
        internal Action<SKCanvas, SKRect> Paint;
        internal Container Child;
        /// <summary>Layers drawn one above the other, in the order they were added.</summary>
        internal List<Container> Layers;

        internal Container(Func<SKRect, SKRect> place = null)
        {
            _place = place;
        }

        internal static Container Of(IContainer container)
        {
            return (Container)container;
        }

        /// <summary>Puts a new element in this one; it gets the space that place makes of this one's.</summary>
        internal Container Add(Func<SKRect, SKRect> place = null)
        {
            Child = new Container(place);
            return Child;
        }

        internal void Draw(SKCanvas canvas, SKRect space)
        {
            if (_place != null)
                space = _place(space);
            if (Paint != null)
                Paint(canvas, space);
            if (Layers != null)
                foreach (Container layer in Layers)
                    layer.Draw(canvas, space);
            if (Child != null)
                Child.Draw(canvas, space);
        }
    }
}
