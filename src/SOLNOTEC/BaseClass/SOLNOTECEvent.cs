/*
 * Describes one published event. Trigger asks the owner's entity to raise it by Name, and Remove
 * deletes a name from the owner's Events registry.
 */
namespace SOLNOTEC.BaseClass;

using SOLNOTEC.SDK;

/// <summary>One event the driver publishes; Trigger tells the host.</summary>
public class SOLNOTECEvent
{
    public SOLNOTECEvent(ICPLLCOwner owner, string name, string label, bool isVisible)
    {
        Owner = owner;
        Name = name;
        Label = label;
        this.isVisible = isVisible;
    }

    public ICPLLCOwner Owner { get; }
    public string Name { get; }
    public string Label { get; }
    public bool isVisible { get; }

    public void Trigger() => Owner.Entity.RaiseEvent(Name);

    /// <summary>
    /// Dictionary.Remove returns false and does not throw for an absent name.
    /// </summary>
    public static void Remove(ICPLLCOwner owner, string name) => owner.Events.Remove(name);
}
