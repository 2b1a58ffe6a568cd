namespace SOLNOTEC.SDK.Extension;

/// <summary>Icons a control can show; CPLLCSDKUIX.uiIcons gives their names.</summary>
public enum _cnw
{
    update,
    reset,
}
