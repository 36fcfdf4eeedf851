// Stands in for QuestPDF.Fluent.LayersDescriptor: layers that share one space, drawn in order.
using System.Collections.Generic;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public class LayersDescriptor
    {
        private readonly Container _owner;

        internal LayersDescriptor(Container owner)
        {
            _owner = owner;
            _owner.Layers = new List<Container>();
        }

        /// <summary>
        /// Plain layer here; QuestPDF sizes the layers by this one.
        /// </summary>
        public IContainer PrimaryLayer()
        {
            return Layer();
        }

        public IContainer Layer()
        {
            Container layer = new Container();
            _owner.Layers.Add(layer);
            return layer;
        }
    }
}
