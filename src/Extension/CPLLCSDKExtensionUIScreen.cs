/*
 * Copies seven screen settings into configuration items, using the current settings as defaults.
 * retrieveAttributes reads those same keys back into the shared settings object.
 */
namespace SOLNOTEC.SDK.Extension;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

/// <summary>
/// The screen settings: configuration items for the title, the home and room buttons, tile-only,
/// click and the open/closed icons, which fill the settings the screens read.
/// </summary>
public class CPLLCSDKExtensionUIScreen : CPLLCSDKExtensionUIBase
{
    private readonly SOLNOTECBaseDevice device;

    public CPLLCSDKExtensionUIScreen(ICPLLCOwner owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int id) : base(owner, settings, settings?.coverType, id)
    {
        Prefix = "screen";
        this.device = device;
    }

    /// <summary>
    /// Each key is the Id plus a fixed suffix, e.g. Id "s1" gives "s1Title", so two screens need
    /// different Ids to keep their items apart.
    /// </summary>
    public string ioTitle => Id + "Title";
    public string ioHome => Id + "Home";
    public string ioRoom => Id + "Room";
    public string ioTileOnly => Id + "TileOnly";
    public string ioClick => Id + "Click";
    public string ioIconOpen => Id + "IconOpen";
    public string ioIconClose => Id + "IconClose";

    public override void establishAttributes()
    {
        var configuration = getOwner().Configuration;
        // The default title is the settings' title, else the device name, else empty.
        configuration.addString(ioTitle, "Title", "Title of the screen", getSettings().uiTitle ?? device?.Name ?? string.Empty, false, false);
        configuration.addBool(ioHome, "Home", "Show the home button", getSettings().hasHome);
        configuration.addBool(ioRoom, "Room", "Show the room button", getSettings().hasRoom);
        configuration.addBool(ioTileOnly, "Tile only", "Show the tile without a screen", getSettings().hasTileOnly);
        configuration.addBool(ioClick, "Click", "A click on the tile runs its action", getSettings().hasClick);
        configuration.addString(ioIconOpen, "Icon open", "Icon while open or idle", getSettings().iconOpen, false, true);
        configuration.addString(ioIconClose, "Icon closed", "Icon while closed or running", getSettings().iconClose, false, true);
    }

    public override void retrieveAttributes()
    {
        var configuration = getOwner().Configuration;
        // The title is stored exactly as the configuration returns it, while the two icons below
        // fall back to an empty string when the configuration returns null.
        getSettings().uiTitle = configuration.getString(ioTitle);
        getSettings().hasHome = configuration.getBool(ioHome);
        getSettings().hasRoom = configuration.getBool(ioRoom);
        getSettings().hasTileOnly = configuration.getBool(ioTileOnly);
        getSettings().hasClick = configuration.getBool(ioClick);
        getSettings().iconOpen = configuration.getString(ioIconOpen) ?? string.Empty;
        getSettings().iconClose = configuration.getString(ioIconClose) ?? string.Empty;
    }
}
