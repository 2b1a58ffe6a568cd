namespace SOLNOTEC.SDK.Extension;

/// <summary>Volume Slider Handle Method</summary>
/// <typeparam name="T">Generic Type</typeparam>
/// <param name="value">Current Value</param>
public delegate T handleSlider<T>(T value);
