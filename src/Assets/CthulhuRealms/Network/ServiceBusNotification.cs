/*
 * Holds one notification's message text, the player it concerns, and extra string key-value data.
 */
using System.Collections.Generic;

namespace Assets.CthulhuRealms.Network
{
    public class ServiceBusNotification
    {
        public string Message { get; set; }
        public string PlayerId { get; set; }
        public Dictionary<string, string> Payload { get; set; }
    }
}
