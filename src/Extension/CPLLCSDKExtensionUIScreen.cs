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

    public string ioTitle => Id + "Title";
    public string ioHome => Id + "Home";
    public string ioRoom => Id + "Room";
    public string ioTileOnly => Id + "TileOnly";
    public string ioClick => Id + "Click";
    public string ioIconOpen => Id + "IconOpen";
    public string ioIconClose => Id + "IconClose";

    public override void establishAttributes()
    {
        var nd = getOwner().nd;
        nd.addString(ioTitle, "Title", "Title of the screen", getSettings().uiTitle ?? device?.Name ?? string.Empty, false, false);
        nd.addBool(ioHome, "Home", "Show the home button", getSettings().hasHome);
        nd.addBool(ioRoom, "Room", "Show the room button", getSettings().hasRoom);
        nd.addBool(ioTileOnly, "Tile only", "Show the tile without a screen", getSettings().hasTileOnly);
        nd.addBool(ioClick, "Click", "A click on the tile runs its action", getSettings().hasClick);
        nd.addString(ioIconOpen, "Icon open", "Icon while open or idle", getSettings().iconOpen, false, true);
        nd.addString(ioIconClose, "Icon closed", "Icon while closed or running", getSettings().iconClose, false, true);
    }

    public override void retrieveAttributes()
    {
        var nd = getOwner().nd;
        getSettings().uiTitle = nd.getString(ioTitle);
        getSettings().hasHome = nd.getBool(ioHome);
        getSettings().hasRoom = nd.getBool(ioRoom);
        getSettings().hasTileOnly = nd.getBool(ioTileOnly);
        getSettings().hasClick = nd.getBool(ioClick);
        getSettings().iconOpen = nd.getString(ioIconOpen) ?? string.Empty;
        getSettings().iconClose = nd.getString(ioIconClose) ?? string.Empty;
    }
}
