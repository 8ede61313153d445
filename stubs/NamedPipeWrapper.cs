// Stand-in for NamedPipeWrapper (not served by NuGet): hands on to the H.Pipes stand-in.
namespace NamedPipeWrapper
{
    public class NamedPipeServer<T> : H.Pipes.PipeServer<T>
    {
        public NamedPipeServer(string pipeName) : base(pipeName) { }
        public void Start() => StartAsync();
        public void PushMessage(T message) => WriteAsync(message);
        public void Stop() => StopAsync();
    }
}
