using System.Collections.Generic;
using System.Linq;
using Galtetro.DTO;
using Newtonsoft.Json;

namespace Galtetro.Model
{
    /// <summary>
    /// Whom row owners share their rows with, when only a row's owner may edit it: each pair is
    /// an owner and a user who may edit the owner's rows too. Stored with the table.
    /// </summary>
    public class RowOwnerShare
    {
        [JsonProperty("Pairs")]
        private List<long[]> _pairs = new List<long[]>();

        public bool Exists(Id64 owner, Id64 user)
        {
            return _pairs.Any(p => p[0] == owner.Value && p[1] == user.Value);
        }

        /// <summary>
        /// Shares the owner's rows with the user, or stops sharing them.
        /// </summary>
        public void Share(Id64 owner, Id64 user, bool shared)
        {
            _pairs.RemoveAll(p => p[0] == owner.Value && p[1] == user.Value);
            if (shared)
                _pairs.Add(new[] { owner.Value, user.Value });
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static RowOwnerShare Deserialize(string text)
        {
            return string.IsNullOrEmpty(text) ? new RowOwnerShare() : JsonConvert.DeserializeObject<RowOwnerShare>(text);
        }
    }
}
