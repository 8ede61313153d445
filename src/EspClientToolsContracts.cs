/*
 * Holds the pipe name and the call record shared by the plugin and its clients. "MeldeTo" is also
 * the name the tests connect to, and Call carries the same fields as a raised call status.
 */
namespace EspClientToolsContracts
{
    public static class StaticSettings
    {
        public const string PipeName = "MeldeTo";
    }
}

namespace EspClientToolsContracts.Model
{
    public class Call
    {
        public string State { get; set; }
        public bool Incoming { get; set; }
        public string CallID { get; set; }
        public string Originator { get; set; }
        public string OriginatorName { get; set; }
        public string OriginatorType { get; set; }
        public string OtherPartyName { get; set; }
        public string OtherPartyNumber { get; set; }
    }
}
