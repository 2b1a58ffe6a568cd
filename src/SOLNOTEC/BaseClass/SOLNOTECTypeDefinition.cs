namespace SOLNOTEC.BaseClass;

using System.Reflection;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using SOLNOTEC.SDK;

/// <summary>A data type the driver's properties carry, registered with the owner so the host knows it.</summary>
public class SOLNOTECTypeDefinition
{
    public SOLNOTECTypeDefinition(string id, Type type)
    {
        Id = id;
        Type = type;
    }

    public string Id { get; }
    public Type Type { get; }

    /// <summary>Registers the type under the given id, else its EntityDataType id, else its name.</summary>
    public static SOLNOTECTypeDefinition FromType(ICPLLCOwner owner, Type type, string id)
    {
        var definition = new SOLNOTECTypeDefinition(id ?? type.GetCustomAttribute<EntityDataTypeAttribute>()?.Id ?? type.Name, type);
        owner.TypeDefinitions[definition.Id] = definition;
        return definition;
    }
}
