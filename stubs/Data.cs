// Stand-in for the host's SDK: the value types that entity properties and actions carry.
namespace Crestron.DeviceDrivers.EntityModel.Data
{
    /// <summary>One value handed to an action by the host.</summary>
    public sealed record DriverEntityValue(object Value);

    /// <summary>An absolute range with a step.</summary>
    public sealed record DriverEntityValueRange(double Min, double Max, double Step);

    /// <summary>A step given as a fraction of a 0..1 range.</summary>
    public sealed record DriverEntityValueRelativeRange(double? Step);

    /// <summary>One value the host may offer, with its label.</summary>
    public sealed record DriverEntityAvailableValue(object Value, string Label);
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
