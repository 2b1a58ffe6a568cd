/*
 * Open, closed, moving and stopped states; Opened is zero and the default.
 */
namespace SOLNOTEC.SDK.Extension;

/// <summary>Tri-State Values</summary>
public enum eTriStateType
{
    Opened,
    Opening,
    Closed,
    Closing,
    Stopped,
}
