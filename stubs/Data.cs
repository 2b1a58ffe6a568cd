// Stand-in for the host's SDK: the value types that entity properties and actions carry.
namespace Crestron.DeviceDrivers.EntityModel.Data
{
    /// <summary>One value handed to an action by the host.</summary>
    public sealed class DriverEntityValue
    {
        public DriverEntityValue(object value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>An absolute range with a step.</summary>
    public sealed class DriverEntityValueRange
    {
        public DriverEntityValueRange(double min, double max, double step) { Min = min; Max = max; Step = step; }
        public double Min { get; }
        public double Max { get; }
        public double Step { get; }
    }

    /// <summary>A step given as a fraction of a 0..1 range.</summary>
    public sealed class DriverEntityValueRelativeRange
    {
        public DriverEntityValueRelativeRange(double? step) { Step = step; }
        public double? Step { get; }
    }

    /// <summary>One value the host may offer, with its label.</summary>
    public sealed class DriverEntityAvailableValue
    {
        public DriverEntityAvailableValue(object value, string label) { Value = value; Label = label; }
        public object Value { get; }
        public string Label { get; }
    }
}

// The drivers name these namespaces in their usings but call nothing in them; a namespace is
// only seen across assemblies when it holds a type, so each holds an internal marker.
namespace Crestron.SimplSharp { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.EntityModel.Extensions { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.EntityModel.UserInterface { internal static class NamespaceMarker { } }

namespace Crestron.DeviceDrivers.SDK.EntityModel.Attributes
{
    /// <summary>Names the host's data type that an enum or class stands for.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct)]
    public sealed class EntityDataTypeAttribute : Attribute
    {
        public string Id { get; set; }
    }
}
