namespace SOLNOTEC.Support;

/// <summary>Analog Event Action</summary>
/// <param name="analog">Analog Number</param>
public delegate void SOLNOTECAnalogChanged(ushort analog);
