namespace SOLNOTEC.SDK.Extension;

/// <summary>Mute Switch Handle Method</summary>
/// <param name="state">Boolean Value For State</param>
public delegate bool handleSwitch(bool state);
