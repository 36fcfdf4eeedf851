/*
 * Tool bars are registered once, and each ProcessImage call walks their command links. The first
 * image seen for each command is cached in _originals, and that cached image, not the command's
 * current one, is what the strategy from SetImageStrategy receives.
 */
using System.Collections.Generic;
using System.Drawing;
using C1.Win.C1Command;
using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Re-draws the icons of the registered tool bars with the theme's image strategy (white icons
    /// on dark themes), always from each icon's original image.
    /// </summary>
    public class ImageProcessor
    {
        private readonly List<C1ToolBar> _toolBars = new List<C1ToolBar>();
        /// <summary>
        /// Keyed by command, so a command linked from two tool bars is cached once; nothing here
        /// removes entries.
        /// </summary>
        private readonly Dictionary<C1Command, Image> _originals = new Dictionary<C1Command, Image>();
        private DefaultImageStrategy _strategy = new DefaultImageStrategy();

        public void Register(C1ToolBar toolBar)
        {
            // Duplicates are ignored so a tool bar is not processed twice in one call.
            if (!_toolBars.Contains(toolBar))
                _toolBars.Add(toolBar);
        }

        public void SetImageStrategy(DefaultImageStrategy strategy)
        {
            _strategy = strategy;
        }

        public void ProcessImage()
        {
            foreach (var toolBar in _toolBars)
            {
                foreach (C1CommandLink link in toolBar.CommandLinks)
                {
                    var cmd = link.Command;
                    if (cmd == null)
                        continue;
                    if (!_originals.TryGetValue(cmd, out Image original))
                    {
                        // A command with neither a cached original nor an image is skipped; it is
                        // cached on a later call once it has one.
                        if (cmd.Image == null)
                            continue;
                        // Cached before processing, so the next call never takes an already
                        // processed image as the original.
                        _originals[cmd] = original = cmd.Image;
                    }
                    cmd.Image = _strategy.ProcessImage(original);
                }
            }
        }
    }
}
