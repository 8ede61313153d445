/*
 * Runs each test against both plugin builds through Host, acting as a pipe client on "MeldeTo".
 * One test checks that loading starts the server and unloading stops it. The other checks that
 * each raised change reaches every connected client as one JSON line, and that a client which has
 * left does not stop later delivery.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Xunit;

public class PluginTests
{
    [Theory, InlineData("MeldeTo.dll"), InlineData("MeldeTo.2.dll")]
    public void LoadStartsAndUnloadStopsThePipeServer(string plugin)
    {
        var host = new Host(plugin);
        // Connecting succeeds only if the initializer started a listening server. The reader is
        // disposed at once.
        Listen().Dispose();
        host.Unload();
        // After Unload no server instance is listening, so Connect gives up after 500 ms.
        Assert.Throws<TimeoutException>(() => Listen(500));
    }

    [Theory, InlineData("MeldeTo.dll"), InlineData("MeldeTo.2.dll")]
    public void EachChangeReachesEveryClientOnceAndLeftClientsAreDropped(string plugin)
    {
        var host = new Host(plugin);
        var first = Listen();
        using var second = Listen();
        // The pause gives the server time to add both accepted pipes to its client list before the
        // first message is pushed.
        Thread.Sleep(200);
        host.Raise("Ringing;true;7;1;A;Ext;B;5");
        const string call = """{"State":"Ringing","Incoming":true,"CallID":"7","Originator":"1","OriginatorName":"A","OriginatorType":"Ext","OtherPartyName":"B","OtherPartyNumber":"5"}""";
        Assert.Equal(call, Read(first));
        Assert.Equal(call, Read(second));
        first.Dispose();
        // The write to the closed first pipe fails, yet the second client must still receive this
        // message.
        host.Raise("Held;true;7;1;A;Ext;B;5");
        Assert.StartsWith("""{"State":"Held",""", Read(second));
        host.Unload();
    }

    private static StreamReader Listen(int timeout = 5000)
    {
        var pipe = new NamedPipeClientStream(".", "MeldeTo", PipeDirection.In);
        pipe.Connect(timeout);
        return new StreamReader(pipe);
    }

    /// <summary>
    /// WaitAsync limits each read to five seconds, so a missing line fails the test instead of
    /// hanging it.
    /// </summary>
    private static string Read(StreamReader reader) => reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(5)).Result;
}
