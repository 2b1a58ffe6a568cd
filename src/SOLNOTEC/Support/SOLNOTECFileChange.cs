namespace SOLNOTEC.Support;

/// <summary>File System Support</summary>
public enum SOLNOTECFileChange
{
    /// <summary>
    /// Created is zero, so a default-initialised change reads as Created.
    /// </summary>
    Created,
    Changed,
    Deleted,
    Renamed,
}
