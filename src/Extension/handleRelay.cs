namespace SOLNOTEC.SDK.Extension;

/// <summary>Physical Relay Handle Method</summary>
/// <param name="state">Boolean Value For State</param>
/// <param name="units">Number Of Ticks</param>
/// <param name="feedback">Going back to Physical State</param>
public delegate void handleRelay(bool state, long units, bool feedback = false);
