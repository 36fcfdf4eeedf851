/*
 * Gives typed access to the context-menu and tool-bar images embedded in this assembly as
 * ContextResources. Every property asks one shared ResourceManager for the object stored under a
 * key equal to the property's own name and casts it to Bitmap. The manager is built on first use,
 * so nothing is read until an image is requested. A key that is not found yields null, which the
 * cast passes on as a null Bitmap, while an entry that is not an image throws
 * InvalidCastException.
 */
using System.Drawing;
using System.Resources;

namespace Galtetro.UI.Platform.Properties
{
    /// <summary>
    /// The images of the context menus, read from ContextResources.resx.
    /// </summary>
    internal static class ContextResources
    {
        /// <summary>
        /// Null until ResourceManager is first read; from then on every property below shares this
        /// one instance.
        /// </summary>
        private static ResourceManager resourceMan;

        /// <summary>
        /// The base name must match the namespace-qualified name of the embedded resources, or the
        /// first lookup throws MissingManifestResourceException instead of returning null.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Galtetro.UI.Platform.Properties.ContextResources", typeof(ContextResources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// The table editor's tool bar uses this image for the ledger fill command, as it uses
        /// ctxCalculateTable and ctxValidateTable for calculating and validating.
        /// </summary>
        internal static Bitmap CollectFill
        {
            // GetObject without a culture argument looks in the current UI culture first and then
            // falls back to the neutral resources.
            get { return (Bitmap)ResourceManager.GetObject("CollectFill"); }
        }

        /// <summary>
        /// The paragraph alignment images have no ctx prefix, and their keys keep that form, so a
        /// lookup under a prefixed name would find nothing.
        /// </summary>
        internal static Bitmap ParagraphAlignCenter
        {
            get { return (Bitmap)ResourceManager.GetObject("ParagraphAlignCenter"); }
        }

        internal static Bitmap ParagraphAlignLeft
        {
            get { return (Bitmap)ResourceManager.GetObject("ParagraphAlignLeft"); }
        }

        /// <summary>
        /// The nine ctxAlign images cover each pairing of Top, Middle or Bottom with Left, Center
        /// or Right, one image for each cell alignment.
        /// </summary>
        internal static Bitmap ctxAlignBottomCenter
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignBottomCenter"); }
        }

        internal static Bitmap ctxAlignBottomLeft
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignBottomLeft"); }
        }

        internal static Bitmap ctxAlignBottomRight
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignBottomRight"); }
        }

        internal static Bitmap ctxAlignMiddleCenter
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignMiddleCenter"); }
        }

        internal static Bitmap ctxAlignMiddleLeft
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignMiddleLeft"); }
        }

        internal static Bitmap ctxAlignMiddleRight
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignMiddleRight"); }
        }

        internal static Bitmap ctxAlignTopCenter
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignTopCenter"); }
        }

        internal static Bitmap ctxAlignTopLeft
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignTopLeft"); }
        }

        internal static Bitmap ctxAlignTopRight
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAlignTopRight"); }
        }

        internal static Bitmap ctxAppendColumn
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAppendColumn"); }
        }

        internal static Bitmap ctxAppendRow
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAppendRow"); }
        }

        /// <summary>
        /// The images come in pairs: ascending and descending, ctxLockCell and ctxUnlockCell,
        /// ctxTotal and ctxSubtotal.
        /// </summary>
        internal static Bitmap ctxAscending
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxAscending"); }
        }

        internal static Bitmap ctxCalculateTable
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxCalculateTable"); }
        }

        internal static Bitmap ctxCopy
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxCopy"); }
        }

        internal static Bitmap ctxCut
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxCut"); }
        }

        internal static Bitmap ctxDelete
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxDelete"); }
        }

        internal static Bitmap ctxDeleteColumn
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxDeleteColumn"); }
        }

        internal static Bitmap ctxDeleteFormula
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxDeleteFormula"); }
        }

        internal static Bitmap ctxDeleteRow
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxDeleteRow"); }
        }

        internal static Bitmap ctxDescending
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxDescending"); }
        }

        internal static Bitmap ctxFont
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxFont"); }
        }

        internal static Bitmap ctxInsertColumn
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxInsertColumn"); }
        }

        internal static Bitmap ctxInsertRow
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxInsertRow"); }
        }

        internal static Bitmap ctxLockCell
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxLockCell"); }
        }

        /// <summary>
        /// As with every property here, the key is the property name exactly as written, so the
        /// resource entry and every caller use this same spelling.
        /// </summary>
        internal static Bitmap ctxMofify
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxMofify"); }
        }

        internal static Bitmap ctxParagraphComment
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxParagraphComment"); }
        }

        internal static Bitmap ctxPaste
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxPaste"); }
        }

        internal static Bitmap ctxSubtotal
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxSubtotal"); }
        }

        internal static Bitmap ctxTotal
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxTotal"); }
        }

        internal static Bitmap ctxUnlockCell
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxUnlockCell"); }
        }

        /// <summary>
        /// The tool bar's validate command takes this image, and the table context menus reach the
        /// other images through the same properties.
        /// </summary>
        internal static Bitmap ctxValidateTable
        {
            get { return (Bitmap)ResourceManager.GetObject("ctxValidateTable"); }
        }
    }
}
