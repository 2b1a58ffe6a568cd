namespace SOLNOTEC.SDK.Extension;

/// <summary>On/Off State Handle Method</summary>
/// <param name="state">Boolean Value For State</param>
public delegate bool handleOnOff(bool state);
