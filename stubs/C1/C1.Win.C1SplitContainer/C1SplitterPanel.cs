// Stands in for ComponentOne's C1.Win.C1SplitContainer.C1SplitterPanel: a scrollable WinForms
// Panel that its C1SplitContainer places on one side of the space left by the panels before it.
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1SplitContainer
{
    public class C1SplitterPanel : Panel
    {
        private PanelDockStyle _dock;
        private double _sizeRatio;
        internal bool Placing;

        /// <summary>The size asked for, kept apart from the size the container gives.</summary>
        internal int AskedWidth, AskedHeight;

        public C1SplitterPanel()
        {
            AskedWidth = Width;
            AskedHeight = Height;
        }

        /// <summary>The side the panel takes; it hides Control.Dock, which the container leaves alone.</summary>
        public new PanelDockStyle Dock
        {
            get { return _dock; }
            set { _dock = value; Parent?.PerformLayout(); }
        }

        public new bool DoubleBuffered
        {
            get { return base.DoubleBuffered; }
            set { base.DoubleBuffered = value; }
        }

        /// <summary>
        /// With KeepRelativeSize, the percentage of the space left for relative panels that this
        /// panel takes; 0 keeps the size asked for.
        /// </summary>
        public double SizeRatio
        {
            get { return _sizeRatio; }
            set { _sizeRatio = value; Parent?.PerformLayout(); }
        }

        public bool KeepRelativeSize { get; set; } = true;

        /// <summary>The splitter after the panel can be dragged.</summary>
        public bool Resizable { get; set; } = true;

        public bool Collapsible { get; set; }

        /// <summary>The colour of the panel's frame, which controls framed inside it take too.</summary>
        public Color BorderColor { get; set; } = SystemColors.ControlDark;
        public int MinWidth { get; set; }
        public int MinHeight { get; set; }

        internal bool IsRelative => KeepRelativeSize && _sizeRatio > 0;

        internal bool IsHorizontal => _dock == PanelDockStyle.Left || _dock == PanelDockStyle.Right;

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (!Placing)
            {
                if ((specified & BoundsSpecified.Width) != 0)
                    AskedWidth = width;
                if ((specified & BoundsSpecified.Height) != 0)
                    AskedHeight = height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
            if (!Placing && (specified & BoundsSpecified.Size) != 0)
                Parent?.PerformLayout();
        }
    }
}
