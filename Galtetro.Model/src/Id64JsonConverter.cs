using System;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// Writes an id as its number and reads it back, for the settings a table keeps as JSON.
    /// </summary>
    public class Id64JsonConverter : JsonConverter<Id64>
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new Id64JsonConverter() } };

        public override void WriteJson(JsonWriter writer, Id64 value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Value);
        }

        public override Id64 ReadJson(JsonReader reader, Type objectType, Id64 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return new Id64(Convert.ToInt64(reader.Value));
        }
    }
}
