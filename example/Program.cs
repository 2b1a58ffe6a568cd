// Does the host's part for one lock: configuration, properties, link, initialization, the lock
// action, and prints what the host sees. The owner is unlicensed, so the command is refused.
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;

var owner = new CPLLCIO();
// The handlers are attached before any adapter exists, so the host also sees the changes made
// while the adapter is being set up.
owner.PropertyChangeTracker.PropertiesChanged += changes =>
    Console.WriteLine("host: properties " + string.Join(", ", changes.Select(c => $"{c.Key}={c.Value}")));
owner.DefinitionChanged += () => Console.WriteLine($"host: definition changed: {owner.Properties.Count} properties, actions [{string.Join(", ", owner.Actions.Keys)}], events [{string.Join(", ", owner.Events.Keys)}]");
owner.EventRaised += name => Console.WriteLine("host: event " + name);

var device = new SOLNOTECLockDevice { Name = "Front door", hasTracking = true, hasDoorbell = true, hasAutoLock = true, autoLockDelay = new SOLNOTECRange(5, 60, 1, 30) };
device.onCommand += (command, args) => Console.WriteLine($"hardware: {command}({string.Join(", ", args)})");

var adapter = new CPLLCSDKDeviceLock(owner, device) { onConsole = line => Console.WriteLine("driver: " + line) };
// The callback runs when the host applies values. By then Configuration already holds them, so
// RetrieveAttributes reads the applied values.
adapter.establishAttributes(values => adapter.RetrieveAttributes());
Console.WriteLine("host: configuration items [" + string.Join(", ", owner.ConfigurationController.Items) + "]");
// This also sets Settings.isTesting, so from here on the onConsole getters hand out the console
// handlers.
owner.ConfigurationController.ApplyConfigurationItemValues(new Dictionary<string, object> { [CPLLCID.TESTING] = true });
adapter.establishProperties();
adapter.Link();
// The properties exist before Link, and initialization runs last, so every value it publishes
// lands on an established property.
adapter.handleInitialization();

Console.WriteLine($"host: licensed = {owner.isLicensed}");
Console.WriteLine($"host: {A.lockState} returned {owner.Actions[A.lockState].Execute(new Dictionary<string, DriverEntityValue>())}");
adapter.Dispose();
// This does nothing when no timer is running.
owner.stopPolling();
