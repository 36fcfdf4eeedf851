using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// How a table prints. Stored as text with the table.
    /// </summary>
    public class TablePageSetup
    {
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
