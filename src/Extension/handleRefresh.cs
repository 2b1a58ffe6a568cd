namespace SOLNOTEC.SDK.Extension;

/// <summary>Refresh Handle Method</summary>
public delegate void handleRefresh();
