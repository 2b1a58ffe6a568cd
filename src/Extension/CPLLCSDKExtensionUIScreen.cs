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
        var nd = azw().nd;
        nd.addString(ioTitle, "Title", "Title of the screen", cms().uiTitle ?? device?.Name ?? string.Empty, false, false);
        nd.addBool(ioHome, "Home", "Show the home button", cms().hasHome);
        nd.addBool(ioRoom, "Room", "Show the room button", cms().hasRoom);
        nd.addBool(ioTileOnly, "Tile only", "Show the tile without a screen", cms().hasTileOnly);
        nd.addBool(ioClick, "Click", "A click on the tile runs its action", cms().hasClick);
        nd.addString(ioIconOpen, "Icon open", "Icon while open or idle", cms().iconOpen, false, true);
        nd.addString(ioIconClose, "Icon closed", "Icon while closed or running", cms().iconClose, false, true);
    }

    public override void retrieveAttributes()
    {
        var nd = azw().nd;
        cms().uiTitle = nd.getString(ioTitle);
        cms().hasHome = nd.getBool(ioHome);
        cms().hasRoom = nd.getBool(ioRoom);
        cms().hasTileOnly = nd.getBool(ioTileOnly);
        cms().hasClick = nd.getBool(ioClick);
        cms().iconOpen = nd.getString(ioIconOpen) ?? string.Empty;
        cms().iconClose = nd.getString(ioIconClose) ?? string.Empty;
    }
}
