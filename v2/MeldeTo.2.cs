/*
 * Forwards phone call-status changes to other processes over a named pipe. Loader starts the
 * shared pipe server and subscribes to the handler's status event; each event is copied into a
 * Call and pushed on a background task. Unloader stops the same server, so pushes only reach
 * clients between the two calls.
 */
using Microsoft.Win32;
using MyPhonePlugins;
using System;
using System.Threading.Tasks;

using EspClientToolsContracts.Model;
using NamedPipeWrapper;
using EspClientToolsContracts;

namespace MeldeTo
{
    [CRMPluginLoader]
    public class MeldeTo
    {
        #region Fields

        /// <summary>
        /// One static server is shared by Loader, the event handler and Unloader; it is created
        /// when the class initializes, using the pipe name from StaticSettings.
        /// </summary>
        private static readonly NamedPipeServer<Call> _pipeServer = new NamedPipeServer<Call>(StaticSettings.PipeName);

        #endregion

        [CRMPluginInitializer]
        public static void Loader(IMyPhoneCallHandler callHandler)
        {
            _pipeServer.Start();
            callHandler.OnCallStatusChanged += delegate(object sender, CallStatus info)
            {
                Call call = new Call()
                {
                    State = info.State,
                    Incoming = info.Incoming,
                    CallID = info.CallID,
                    Originator = info.Originator,
                    OriginatorName = info.OriginatorName,
                    OriginatorType = info.OriginatorType,
                    OtherPartyName = info.OtherPartyName,
                    OtherPartyNumber = info.OtherPartyNumber
                };
                // Pushing on a separate task lets the status-change handler return without waiting
                // on pipe clients.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Any exception here is caught and ignored, so a failed push drops that
                        // one update.
                        _pipeServer.PushMessage(call);
                    }
                    catch (Exception)
                    {
                    }
                });
            };
        }

        [CRMPluginDispose()]
        public static void Unloader()
        {
            _pipeServer.Stop();
        }
    }
}
