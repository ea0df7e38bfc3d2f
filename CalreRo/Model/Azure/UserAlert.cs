/*
 * A per-game alert record serialized to JSON under camel-case field names, holding provider, game
 * and threshold; the state and game names are for display only and are left out of serialization.
 */
using Newtonsoft.Json;

namespace CalreRo.Model.Azure
{
	public class UserAlert
	{
		public UserAlert()
		{
		}

		[JsonProperty(PropertyName = "id")]
		public string Id
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "providerId")]
		public string ProviderId
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "gameId")]
		public string GameId
		{
			get;
			set;
		}

		[JsonProperty(PropertyName = "threshold")]
		public int Threshold
		{
			get;
			set;
		}

		[JsonIgnore]
		public string StateName
		{
			get;
			set;
		}

		[JsonIgnore]
		public string GameName
		{
			get;
			set;
		}
	}
}
