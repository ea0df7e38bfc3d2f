/*
 * Holds one game drawing record that Newtonsoft.Json reads and writes under the lowercase keys id,
 * gameId, drawingDate and numbers.
 */
using System;
using Newtonsoft.Json;

namespace CalreRo.Model.Azure
{
    public class GameLog
    {
        public GameLog ()
        {
        }

		[JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

		[JsonProperty(PropertyName = "gameId")]
		public string GameId { get; set; }

		[JsonProperty(PropertyName = "drawingDate")]
		public DateTime DrawingDate { get; set; }    

        /// <summary>
        /// The drawn numbers are kept as one string.
        /// </summary>
        [JsonProperty(PropertyName = "numbers")]
        public string Numbers { get; set; }    

       
    }
}
