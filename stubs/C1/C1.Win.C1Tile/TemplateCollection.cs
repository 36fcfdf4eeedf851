// Stands in for ComponentOne's C1.Win.C1Tile.TemplateCollection: the templates of a tile control, found by name.
using System.Collections.ObjectModel;

namespace C1.Win.C1Tile
{
    public class TemplateCollection : Collection<Template>
    {
        /// <summary>The template of that name, or null.</summary>
        public Template this[string name]
        {
            get
            {
                foreach (Template t in this)
                    if (t.Name == name)
                        return t;
                return null;
            }
        }
    }
}
