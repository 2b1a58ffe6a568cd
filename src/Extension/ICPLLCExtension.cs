namespace SOLNOTEC.SDK.Extension;

/// <summary>A UI control as an adapter drives it.</summary>
public interface ICPLLCExtension
{
    Action<string> onConsole { get; set; }
    Action<string, Exception> onException { get; set; }
    void establishProperties();
    void establishActions();
    void initializeUI();
    void Dispose();
}
