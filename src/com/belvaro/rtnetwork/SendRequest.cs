using Newtonsoft.Json;
namespace com.belvaro.rtnetwork
{
    /// <summary>
    /// Single message format:
    /// eTag (json string) - last recieved message id (empty if missing, "actual" to use status and last server time)
    /// message - message (takodo objects)
    /// 
    /// Response:
    /// eTag - id of resonse (POST of message)
    /// result = "success" | "error"
    /// errorMessage - if !result
    /// 
    /// </summary>
    public class SendRequest
    {
        [JsonProperty(PropertyName = "eTag")]
        public string eTag;

        [JsonProperty(PropertyName = "message")]
        public ISendNetworkMessage message;

        [JsonProperty(PropertyName = "response")]
        public NetworkResponse response;

        [JsonProperty(PropertyName = "status")]
        public NetworkStatus status;

        [JsonProperty(PropertyName = "errorMessage")]
        public string errorMessage;

        public SendRequest(string eTag, ISendNetworkMessage message)
        {
            this.eTag = eTag; 
            this.message = message;
        }
    }
}
