namespace SOLNOTEC.SDK.Extension;

#nullable disable

using SOLNOTEC.BaseClass;

/// <summary>Shared Device Driver SDK Interface</summary>
public interface IThermostat
{
    /// <summary>Get/Set the Total IDs</summary>
    int totalIDs { get; set; }

    /// <summary>Get/Set the Console Action</summary>
    Action<string> onConsole { get; set; }

    /// <summary>Get/Set the Exception Action</summary>
    Action<string, Exception> onException { get; set; }

    /// <summary>Get/Set the Temperature Heat Setpoint Changed Action</summary>
    Action onHeatSetpointChanged { get; set; }

    /// <summary>Get/Set the Temperature Cool Setpoint Changed Action</summary>
    Action onCoolSetpointChanged { get; set; }

    /// <summary>Get/Set the Temperature Auto Setpoint Changed Action</summary>
    Action onAutoSetpointChanged { get; set; }

    /// <summary>Get/Set the Temperature Setpoint Changed Action</summary>
    Action onSetpointChanged { get; set; }

    /// <summary>Get/Set the Temperature Mode Changed Action</summary>
    Action<string> onModeChanged { get; set; }

    /// <summary>Return the Label used for the Element</summary>
    string getLabel();

    /// <summary>Return the Icon used for the Element</summary>
    string getIcon();

    /// <summary>Dispose of the Instance</summary>
    void Dispose();

    /// <summary>Bound To Net Attribute Values</summary>
    void establishAttributes();

    /// <summary>Retrieve To Net Attribute Values</summary>
    void retrieveAttributes();

    /// <summary>Generated Properties For BACnet and XPanel</summary>
    void establishProperties(SOLNOTECRange heat, SOLNOTECRange cool);

    /// <summary>Generated Actions For XPanel</summary>
    void establishActions();

    /// <summary>Generated Events For XPanel</summary>
    void establishEvents();

    /// <summary>Generated UI For XPanel</summary>
    /// <param name="indent">Number Of Spaces For XPanel Indentation</param>
    /// <returns>XPanel Blocks</returns>
    string createUI(int indent);

    /// <summary>Update The Elements For With Given Element Values</summary>
    void initializeUI();

    /// <summary>Update The Elements For With Given Element Values</summary>
    /// <param name="visible">Visibility Of The Control Element</param>
    /// <param name="enabled">Enabled State Of The Control Element</param>
    void updateUI(bool visible = true, bool enabled = true);

    /// <summary>Change The Desired Mode</summary>
    /// <param name="mode">Mode Such As ("off", "cool", "heat", "auto", "emergency")</param>
    /// <param name="trigger">Trigger Setpoint Changed Event</param>
    void setMode(string mode, bool trigger = true);

    /// <summary>Update The Device Values Based On Mode</summary>
    void updateDeviceValues();

    /// <summary>Remove Properties Set In Program</summary>
    void removeProperties();

    /// <summary>Retrieve A Double From The Current Temperature</summary>
    /// <returns>Double Precise Number</returns>
    double getDouble();

    /// <summary>Retrieve A Long From The Current Temperature</summary>
    /// <returns>Long Number</returns>
    long getLong();
}
