// Stand-in for the host's SDK: the entity a driver publishes, its change tracker and the
// configuration controller. It does the work of each call and tells the host (a test or the
// example) of property changes, definition changes, events and applied configuration.
namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    /// <summary>The host-facing entity of a driver.</summary>
    public class DriverEntity
    {
        public DriverEntity() { PropertyChangeTracker = new PropertyChangeTracker(); }

        public PropertyChangeTracker PropertyChangeTracker { get; }

        /// <summary>Raised when the driver says its properties, actions or events changed shape.</summary>
        public event Action DefinitionChanged;

        /// <summary>Raised when the driver triggers one of its events.</summary>
        public event Action<string> EventRaised;

        public void RaiseDefinitionChangedEvent() => DefinitionChanged?.Invoke();

        public void RaiseEvent(string id) => EventRaised?.Invoke(id);
    }

    /// <summary>Collects property changes and hands them to the host, once per batch.</summary>
    public sealed class PropertyChangeTracker
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, object> pending = new Dictionary<string, object>();
        private int depth;

        /// <summary>Raised with the changed properties (name to value).</summary>
        public event Action<IReadOnlyDictionary<string, object>> PropertiesChanged;

        public void PropertyChanged(string name, object value)
        {
            lock (sync)
            {
                pending[name] = value;
                if (depth > 0) { return; }
            }
            flush();
        }

        /// <summary>Changes made until the result is disposed reach the host once, when it ends.</summary>
        public IDisposable StartBatchedUpdate(bool suppressImmediateUpdate = false)
        {
            lock (sync) { depth++; }
            return new Batch(this);
        }

        private void end()
        {
            lock (sync)
            {
                if (--depth > 0) { return; }
            }
            flush();
        }

        private void flush()
        {
            Dictionary<string, object> changes;
            lock (sync)
            {
                if (pending.Count == 0) { return; }
                changes = new Dictionary<string, object>(pending);
                pending.Clear();
            }
            PropertiesChanged?.Invoke(changes);
        }

        private sealed class Batch : IDisposable
        {
            private PropertyChangeTracker tracker;
            public Batch(PropertyChangeTracker tracker) { this.tracker = tracker; }
            public void Dispose() { Interlocked.Exchange(ref tracker, null)?.end(); }
        }
    }

    /// <summary>Hands the values the host applies to a configuration page to the driver's function.</summary>
    public sealed class DelegateDataDrivenConfigurationController
    {
        /// <summary>Receives the applied values, keyed by item.</summary>
        public delegate void ApplyConfigurationItemValuesFunc(IDictionary<string, object> values);

        private readonly ApplyConfigurationItemValuesFunc apply;

        public DelegateDataDrivenConfigurationController(IReadOnlyList<string> items, ApplyConfigurationItemValuesFunc apply)
        {
            Items = items;
            this.apply = apply;
        }

        /// <summary>The keys of the page's items, in order.</summary>
        public IReadOnlyList<string> Items { get; }

        /// <summary>Called by the host when the user applies the page.</summary>
        public void ApplyConfigurationItemValues(IDictionary<string, object> values) => apply?.Invoke(values);
    }
}
