/*
 * Runs one named-pipe server, shared through a static field, for as long as the plugin is loaded:
 * the loader starts it and subscribes to call-status changes, and the disposer stops it. On each
 * change the handler copies the event's fields into a Call and writes it from a background task.
 */
using System;
using System.Threading.Tasks;
using EspClientToolsContracts;
using EspClientToolsContracts.Model;
using H.Pipes;
using MyPhonePlugins;
 
namespace MeldeTo
{
 
    [CRMPluginLoader]
    public class MeldeTo
    {
        private static readonly PipeServer<Call> PipeServer = new PipeServer<Call>(StaticSettings.PipeName);
        
        [CRMPluginInitializer]
        public static void Loader(IMyPhoneCallHandler callHandler)
        {
            PipeServer.StartAsync().Wait();
            callHandler.OnCallStatusChanged += (sender, info) =>
            {
                // Copies the eight fields into a new Call so the background write sends this
                // event's values.
                var call = new Call {
                    State = info.State,
                    Incoming = info.Incoming,
                    CallID = info.CallID,
                    Originator = info.Originator,
                    OriginatorName = info.OriginatorName,
                    OriginatorType = info.OriginatorType,
                    OtherPartyName = info.OtherPartyName,
                    OtherPartyNumber = info.OtherPartyNumber
                };
                // Runs the write off the event's thread; any exception raised directly by
                // WriteAsync is discarded.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        PipeServer.WriteAsync(call);
                    }
                    catch (Exception)
                    {
                    }
                });
            };
        }
 
        [CRMPluginDispose]
        public static void Unloader()
        {
            PipeServer.StopAsync().Wait();
        }
    }
}
