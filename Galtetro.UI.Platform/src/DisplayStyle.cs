/*
 * Keeps window size, view mode, window state and sort choice in a JSON file. Load lays values from
 * the file over the defaults, and Save writes the current values back to it.
 */
using System;
using System.Windows.Forms;
using Galtetro.Common;
using Newtonsoft.Json;
using Galtetro.DTO;
using System.IO;

namespace Galtetro.UI.Platform
{
    public class DisplayStyle
    {
        public int Height { get; set; } = 600;
        public int Width { get; set; } = 1000;
        public ListTileViewMode ViewMode { get; set; } = ListTileViewMode.List;
        public FormWindowState WindowState { get; set; }

        public SortKind SortKind { get; set; }

        #region 文件

        public void Load(string config)
        {
            // A missing file leaves the defaults in place: 600 high, 1000 wide, list view.
            if (!File.Exists(config))
            {
                return;
            }
            try
            {
                var file = File.ReadAllText(config);
                // PopulateObject overwrites only properties present in the JSON, so any property
                // absent from the file keeps its default.
                JsonConvert.PopulateObject(file, this);
            }
            catch (Exception)
            {
            }
        }

        public void Save(string config)
        {
            try
            {
                // The folder is created first because WriteAllText needs it to exist.
                var path = Path.GetDirectoryName(config);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var serializerObject = JsonConvert.SerializeObject(this);
                File.WriteAllText(config, serializerObject);
            }
            catch (IOException)
            {
            }
        }

        #endregion
    }
}
