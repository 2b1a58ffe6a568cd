namespace SOLNOTEC.SDK.Extension;

/// <summary>Stop Handle Method</summary>
public delegate void handleStop();
