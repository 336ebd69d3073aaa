/*
 * Shape of a JSON reply: result must be present and is read from its enum name, while data and
 * message are optional strings.
 */
namespace com.belvaro.rtnetwork
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal class NetworkEncryptedResult
    {

        [JsonProperty(PropertyName = "result", Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public NetworkEncryptedResultEnum result { get; set; }
        public string data { get; set; }
        public string message { get; set; }
    }
}
