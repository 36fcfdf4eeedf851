using Galtetro.UI.Controls;

namespace Galtetro.UI.Platform.TableFilter
{
    /// <summary>
    /// The table whose rows a grid's filters choose from; made for one grid, whose filter manager
    /// reads the table from it.
    /// </summary>
    public class TableFilterContext
    {
        public TableFilterContext(C1FlexGridEx grid)
        {
            grid.FilterManager.Context = this;
        }

        public Galtetro.Model.Table Table { get; set; }
    }
}
