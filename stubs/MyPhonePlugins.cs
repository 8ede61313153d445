// Stand-in for the phone client's plugin API (MyPhonePlugins).
using System;

namespace MyPhonePlugins
{
    public class CRMPluginLoader : Attribute { }
    public class CRMPluginInitializer : Attribute { }
    public class CRMPluginDispose : Attribute { }

    public interface IMyPhoneCallHandler
    {
        event EventHandler<CallStatus> OnCallStatusChanged;
    }

    public class CallStatus
    {
        public string State, CallID, Originator, OriginatorName, OriginatorType, OtherPartyName, OtherPartyNumber;
        public bool Incoming;
    }
}
