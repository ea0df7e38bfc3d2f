/*
 * Holds one URL, read from and written to JSON as "url".
 */
using Newtonsoft.Json;

namespace CalreRo.Model.Azure
{
    public sealed class XmlEndpoint
    {
        public XmlEndpoint()
        {

        }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
