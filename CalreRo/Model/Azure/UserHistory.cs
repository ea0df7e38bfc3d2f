/*
 * Carries one stored pick history record to and from JSON, mapping each property to a camelCase
 * field name through JsonProperty attributes.
 */
using Newtonsoft.Json;
using System;

namespace CalreRo.Model.Azure
{
    public class UserHistory
    {
        public UserHistory()
        {
            
        }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "providerId")]
        public string ProviderId { get; set; }

        [JsonProperty(PropertyName = "gameCountry")]
        public string GameCountry { get; set; }

        [JsonProperty(PropertyName = "gameLocale")]
        public string GameLocale { get; set; }

        [JsonProperty(PropertyName = "gameId")]
        public string GameId { get; set; }

        [JsonProperty(PropertyName = "gameDate")]
        public DateTime GameDate { get; set; }

        /// <summary>
        /// All picks travel as a single string field, not as a list.
        /// </summary>
        [JsonProperty(PropertyName = "picks")]
        public string Picks { get; set; }
    }
}
