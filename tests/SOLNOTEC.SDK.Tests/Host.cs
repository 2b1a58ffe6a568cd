/*
 * Test doubles for the host and the hardware. Host owns one CPLLCIO, records each batch of
 * property changes, events and definition changes, and runs actions and applies configuration as
 * the host would. Hardware subscribes to a device's command hook and keeps every command with its
 * arguments, optionally reacting to each one. Both lock their records, because timers can publish
 * or send commands from other threads while a test reads them.
 */
namespace SOLNOTEC.SDK.Tests;

using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;

/// <summary>Plays the host for one owner: records what is published and runs actions.</summary>
internal sealed class Host
{
    public readonly CPLLCIO Owner = new CPLLCIO();
    public readonly List<IReadOnlyDictionary<string, object>> Batches = new List<IReadOnlyDictionary<string, object>>();
    public readonly Dictionary<string, object> Last = new Dictionary<string, object>();
    public readonly List<string> Events = new List<string>();
    public int Definitions;

    public Host(bool licensed = true)
    {
        Owner.isLicensed = licensed;
        // Each batch is kept whole for Published, and Last is overwritten per property, so the
        // indexer returns the newest value.
        Owner.PropertyChangeTracker.PropertiesChanged += changes =>
        {
            lock (Batches)
            {
                Batches.Add(changes);
                foreach (var pair in changes) { Last[pair.Key] = pair.Value; }
            }
        };
        Owner.EventRaised += name => { lock (Events) { Events.Add(name); } };
        // Definition changes are only counted, not locked.
        Owner.DefinitionChanged += () => Definitions++;
    }

    /// <summary>
    /// Returns null for a property never published, so tests can't tell an unpublished property
    /// from one published as null.
    /// </summary>
    public object this[string property] { get { lock (Batches) { return Last.TryGetValue(property, out var value) ? value : null; } } }

    /// <summary>How many batches carried the property.</summary>
    public int Published(string property) { lock (Batches) { return Batches.Count(b => b.ContainsKey(property)); } }

    /// <summary>
    /// Each parameter is wrapped as a DriverEntityValue under its name; duplicate names throw from
    /// ToDictionary. The action's result is returned for actions that answer, such as a preset
    /// save.
    /// </summary>
    public object Run(string action, params (string Name, object Value)[] parameters) =>
        Owner.Actions[action].Execute(parameters.ToDictionary(p => p.Name, p => new DriverEntityValue(p.Value)));

    /// <summary>
    /// Applies the values as if the user applied the configuration page.
    /// </summary>
    public void Apply(params (string Key, object Value)[] values) =>
        Owner.ConfigurationController.ApplyConfigurationItemValues(values.ToDictionary(v => v.Key, v => v.Value));

    /// <summary>Makes a timer of the SDK's run out now, instead of after its minutes.</summary>
    public static void Expire(SOLNOTEC.Support.SOLNOTECTimer timer) =>
        ((Timer)typeof(SOLNOTEC.Support.SOLNOTECTimer).GetField("timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(timer)).Change(0, Timeout.Infinite);

    /// <summary>
    /// Polls every 10 ms and returns false once the time is up, so a test can assert on work done
    /// by timer threads without a fixed sleep.
    /// </summary>
    public static bool WaitFor(Func<bool> condition, int milliseconds = 3000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
        while (!condition()) { if (DateTime.UtcNow > end) { return false; } Thread.Sleep(10); }
        return true;
    }
}

/// <summary>Plays the hardware for one device: records the commands it is sent.</summary>
internal sealed class Hardware
{
    private readonly List<(string Command, object[] Args)> commands = new List<(string, object[])>();

    public Hardware(SOLNOTECBaseDevice device, Action<string, object[]> react = null)
    {
        // The command is recorded under the lock, and react runs afterwards outside it.
        device.onCommand += (command, args) => { lock (commands) { commands.Add((command, args)); } react?.Invoke(command, args); };
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate while timer threads keep
    /// adding commands.
    /// </summary>
    public List<(string Command, object[] Args)> Commands { get { lock (commands) { return commands.ToList(); } } }

    public int Count(string command) => Commands.Count(c => c.Command == command);

    /// <summary>
    /// Throws when no command has been recorded yet.
    /// </summary>
    public (string Command, object[] Args) Last => Commands.Last();
}
