namespace SOLNOTEC.SDK.Extension;

/// <summary>Icons a control can show; CPLLCSDKUIX.uiIcons gives their names.</summary>
public enum eIconType
{
    update,
    reset,
}
