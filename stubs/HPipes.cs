// Stand-in for H.Pipes (not served by NuGet): writes each message to every client as a JSON line.
using System.Collections.Generic;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace H.Pipes
{
    public class PipeServer<T>
    {
        private readonly string _pipeName;
        private readonly List<NamedPipeServerStream> _clients = new List<NamedPipeServerStream>();
        private CancellationTokenSource _stop;

        public PipeServer(string pipeName) => _pipeName = pipeName;

        public Task StartAsync()
        {
            var stop = _stop = new CancellationTokenSource();
            return Task.Run(() => { var task = Accept(stop.Token); return task.IsFaulted ? task : Task.CompletedTask; });
        }

        public Task WriteAsync(T value)
        {
            lock (_clients)
                _clients.RemoveAll(client =>
                {
                    try { JsonSerializer.Serialize(client, value); client.WriteByte((byte)'\n'); return false; }
                    catch { client.Dispose(); return true; }
                });
            return Task.CompletedTask;
        }

        public Task StopAsync()
        {
            _stop.Cancel();
            lock (_clients)
            {
                _clients.ForEach(client => client.Dispose());
                _clients.Clear();
            }
            return Task.CompletedTask;
        }

        private async Task Accept(CancellationToken stop)
        {
            while (true)
            {
                var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.Out, NamedPipeServerStream.MaxAllowedServerInstances);
                using (stop.Register(pipe.Dispose))
                    await pipe.WaitForConnectionAsync();
                lock (_clients)
                    _clients.Add(pipe);
            }
        }
    }
}
