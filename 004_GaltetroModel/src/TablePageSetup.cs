using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// How a table prints: paper, orientation, margins in millimetres and the header and footer
    /// texts. Stored as text with the table.
    /// </summary>
    public class TablePageSetup
    {
        public string PaperName { get; set; } = "A4";
        public bool Landscape { get; set; }
        public int MarginLeft { get; set; } = 20;
        public int MarginTop { get; set; } = 20;
        public int MarginRight { get; set; } = 20;
        public int MarginBottom { get; set; } = 20;
        public PageSetupWaterMark WaterMark { get; set; } = new PageSetupWaterMark();

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void Deserialize(string text)
        {
            if (!string.IsNullOrEmpty(text))
                JsonConvert.PopulateObject(text, this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }
    }
}
