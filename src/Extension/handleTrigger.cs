namespace SOLNOTEC.SDK.Extension;

/// <summary>Trigger Handle Method</summary>
public delegate void handleTrigger();
