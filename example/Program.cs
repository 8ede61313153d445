/*
 * Loads the plugin assembly named by the first argument and calls its initializer with the host as
 * the call handler. Each standard-input line then becomes one raised call-status change, and end
 * of input calls the plugin's dispose method.
 */
using System;
using System.Linq;
using System.Reflection;
using MyPhonePlugins;

var host = new Host(args[0]);
for (string line; (line = Console.ReadLine()) != null;)
    host.Raise(line);
host.Unload();

public class Host : IMyPhoneCallHandler
{
    private readonly MethodInfo[] _methods;

    public event EventHandler<CallStatus> OnCallStatusChanged;

    public Host(string path)
    {
        _methods = Assembly.LoadFrom(path).GetTypes().First(type => type.IsDefined(typeof(CRMPluginLoader))).GetMethods();
        Invoke(typeof(CRMPluginInitializer), this);
    }

    public void Raise(string line)
    {
        // Needs at least eight ';'-separated fields, with the second parsable by bool.Parse, for
        // example "Ringing;true;7;1;A;Ext;B;5".
        var values = line.Split(';');
        OnCallStatusChanged?.Invoke(this, new CallStatus
        {
            State = values[0], Incoming = bool.Parse(values[1]), CallID = values[2], Originator = values[3],
            OriginatorName = values[4], OriginatorType = values[5], OtherPartyName = values[6],
            OtherPartyNumber = values[7]
        });
    }

    public void Unload() => Invoke(typeof(CRMPluginDispose));

    /// <summary>
    /// Passing null as the target means the first method marked with the attribute is called as a
    /// static method.
    /// </summary>
    private void Invoke(Type attribute, params object[] arguments) =>
        _methods.First(method => method.IsDefined(attribute)).Invoke(null, arguments);
}
