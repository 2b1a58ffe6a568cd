/*
 * Exercises three list-style UI adapters against a test host and a recording hardware fake. The
 * first test covers an interlocked button list that picks one device mode, the second a paged text
 * list, and the third a mount that groups buttons and sliders. Each adapter goes through the same
 * lifecycle before it is driven: establish properties, establish actions, then Link.
 */
namespace SOLNOTEC.SDK.Tests;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;

public class ListsTests
{
    [Fact]
    public void InterlockedListSelectsOneModeAndAPressReachesTheDevice()
    {
        var host = new Host();
        var device = new SOLNOTECListButtonsDevice { Name = "Fireplace", coverType = "Fire", names = { "Low", "High", "Flame" } };
        var hardware = new Hardware(device);
        // Button ids start at 100, one per mode, so "High" at index 1 is pressed as button101.
        var adapter = new CPLLCSDKDeviceListInterlock(host.Owner, device, "Mode", 3);
        adapter.establishProperties();
        adapter.establishActions();
        adapter.Link();
        host.Run("button101Press");
        Assert.Equal(("setButton", "High"), (hardware.Last.Command, hardware.Last.Args[0]));
        Assert.Equal("High", adapter.Current);
        // The selected mode's button is disabled and the others stay enabled, so choosing "High"
        // leaves button100 on and button101 off.
        Assert.Equal((true, false), (host["button100Enabled"], host["button101Enabled"]));

        // setMode matches names without regard to case, so "flame" selects "Flame". A name with no
        // match clears Current to "". Neither call sends a command, so only the earlier press is
        // recorded.
        adapter.setMode("flame");
        Assert.Equal("Flame", adapter.Current);
        adapter.setMode("Turbo");
        Assert.Equal("", adapter.Current);
        Assert.Single(hardware.Commands);

        // Once the licence is lost, buttons are disabled and a press from an unlicensed owner does
        // not reach the device.
        adapter.licenseStateChanged(false);
        Assert.Equal(false, host["button100Enabled"]);
        host.Owner.isLicensed = false;
        host.Run("button100Press");
        Assert.Single(hardware.Commands);
    }

    [Fact]
    public void TextListShowsItsItemsAPageAtATime()
    {
        var host = new Host();
        var list = new CPLLCSDKExtensionUITextList(host.Owner, "Log", 300, "Messages", 5);
        // A page size of five gives eight child elements: five rows plus the header, previous and
        // next controls used below (300, 301, 302).
        Assert.Equal(8, list.ChildElements.Count());
        list.establishProperties();
        list.establishActions();
        list.Link();
        list.setItems(Enumerable.Range(1, 12).Select(i => $"line {i}"));
        Assert.Equal(("Messages", "1/3", "line 1", "line 5"), (host["text300Text1"], host["text300Text2"], host["text310Text1"], host["text314Text1"]));
        Assert.Equal(false, host["button301Enabled"]);

        host.Run("button302Press");
        host.Run("button302Press");
        host.Run("button302Press");
        Assert.Equal((2, "line 11", "line 12", "", false), (list.Page, host["text310Text1"], host["text311Text1"], host["text312Text1"], host["text312Visible"]));
        host.Run("button301Press");
        Assert.Equal(("2/3", "line 6"), (host["text300Text2"], host["text310Text1"]));
    }

    [Fact]
    public void MountRunsTheLifecycleOverItsButtonsAndSlidersInOrder()
    {
        var host = new Host();
        CPLLCSDKExtensionUIButton button(int id, string text, string item = null) => new CPLLCSDKExtensionUIButton(host.Owner, item, id, new CPLLCSDKUIXButton { text = text, uiText = text });
        var duration = new CPLLCSDKExtensionUISlider<long>(host.Owner, "Duration", 60, "minutes");
        duration.setRange(0, 120, 1);
        var speed = new CPLLCSDKExtensionUISlider<long>(host.Owner, "Speed", 61, "%") { hasSave = false };
        speed.setRange(0, 100, 1);
        var boost = button(40, "Boost");
        // ui_buttons lists the main button first, then the second list's buttons in the order
        // given; the null argument adds nothing. Only button 70 has a configuration item name,
        // "Mode".
        var mount = new CPLLCSDKDeviceMount(host.Owner, boost, null, new[] { button(50, "On 1"), button(51, "On 2") }, new[] { button(70, "Away", "Mode") }, duration, speed);
        Assert.Equal(new[] { "Boost", "On 1", "On 2", "Away" }, mount.ui_buttons.Select(b => b.Value.text));
        Assert.Equal(new[] { duration, speed }, mount.ui_sliders);
        // Null button lists are not replaced with empty ones, so enumerating ui_buttons throws.
        Assert.Throws<NullReferenceException>(() => new CPLLCSDKDeviceMount(host.Owner, boost, null, null, null, null, null).ui_buttons.ToList());

        var pressed = 0;
        boost.onButtonPressed = () => pressed++;
        mount.establishAttributes(values => mount.RetrieveAttributes());
        mount.establishProperties();
        mount.establishActions();
        mount.Link();
        mount.handleInitialization();
        // Saved values are applied between the two initialization passes. The second pass takes 45
        // for the duration slider and "Holiday" as the text of button70.
        host.Apply(("slider60", 45L), ("button70", "Holiday"));
        mount.handleInitialization();
        // Only named or saving controls become configuration items. The speed slider has hasSave
        // off and the other buttons have no item name.
        Assert.Equal(new[] { "button70", "slider60" }, host.Owner.ConfigurationController.Items);
        Assert.Equal((45L, "Holiday"), (duration.Value, host["button70Text"]));

        host.Run("button40Press");
        // The value 150 is clamped to the 0 to 100 range set on the speed slider.
        host.Run("slider61Set", ("value", 150L));
        Assert.Equal((1, 100L), (pressed, speed.Value));
        mount.licenseStateChanged(false);
        Assert.Equal((false, false), (host["button70Enabled"], host["slider60Enabled"]));
    }
}
