namespace SOLNOTEC.Support;

/// <summary>What console lines start with: the SDK's name and version.</summary>
public static class RuntimeMetadata
{
    public static string Prefix { get; } = $"[{typeof(RuntimeMetadata).Assembly.GetName().Name} {typeof(RuntimeMetadata).Assembly.GetName().Version}]";
}
