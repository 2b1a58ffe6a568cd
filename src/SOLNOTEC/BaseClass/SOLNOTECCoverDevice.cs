namespace SOLNOTEC.BaseClass;

/// <summary>The kind of covering.</summary>
public enum SOLNOTECCoverCat
{
    shade,
    curtain,
    other,
}

/// <summary>Where a covering is or where it goes.</summary>
public enum SOLNOTECMoveState
{
    stopped,
    opening,
    closing,
    open,
    closed,
}

/// <summary>A shade, curtain or other covering; position runs from 0 (closed) to 1 (open).</summary>
public class SOLNOTECCoverDevice : SOLNOTECBaseDevice
{
    public SOLNOTECCoverCat Category { get; set; }
    public SOLNOTECMoveState state { get; set; }
    public bool isMoving => state is SOLNOTECMoveState.opening or SOLNOTECMoveState.closing;
    public double position { get; set; }
    public bool hasTransition { get; set; }
    /// <summary>Milliseconds for a full travel up.</summary>
    public long transitionOpen { get; set; }
    /// <summary>Milliseconds for a full travel down.</summary>
    public long transitionClose { get; set; }
    public bool hasOpenTilt { get; set; }
    public bool hasCloseTilt { get; set; }

    public void setOpen() => send(nameof(setOpen));
    public void setClose() => send(nameof(setClose));
    public void setStop() => send(nameof(setStop));
    public void setPosition(double position) => send(nameof(setPosition), position);
    public void setTiltOpen() => send(nameof(setTiltOpen));
    public void setTiltClose() => send(nameof(setTiltClose));
}
