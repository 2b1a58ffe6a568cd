namespace SOLNOTEC.SDK.Tests;

using System.Reflection;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.Support;

public class ListRelaysTests
{
    // The list's own commands are hidden strings; under the stand-in they are these tokens.
    private static readonly string on = ab.fr(-1208947420), off = ab.fr(-1208953729), toggle = ab.fr(-1208968506), cycle = ab.fr(-1208953739);

    private sealed class Relays
    {
        public readonly Host Host;
        public readonly CPLLCSDKExtensionUIListRelays List;
        public readonly List<(int Index, string Command)> Commands = new List<(int, string)>();
        public readonly List<(int Index, int Sub, string Command)> SubCommands = new List<(int, int, string)>();

        public Relays(int number, Action<CPLLCSDKExtensionUIListRelays> setup, params (string Key, object Value)[] names)
        {
            Host = new Host();
            List = new CPLLCSDKExtensionUIListRelays(Host.Owner, "Relay", 100, "Pool Relay", number);
            setup?.Invoke(List);
            List.onCommand = (index, command) => { lock (Commands) { Commands.Add((index, command)); } };
            List.onSubCommand = (index, sub, command) => SubCommands.Add((index, sub, command));
            Host.Owner.beginExtension();
            List.establishAttributes();
            Host.Owner.endExtension(values => List.retrieveAttributes());
            Host.Apply(names);
            List.establishProperties();
            List.establishActions();
            List.establishEvents();
            List.Link();
            List.initializeUI();
        }
    }

    private static Relays named(Action<CPLLCSDKExtensionUIListRelays> setup = null) => new Relays(4, list =>
    {
        list.fromDevice = true;
        list.setDefaultName(0, "Pump");
        list.setDefaultName(3, "Heater");
        setup?.Invoke(list);
    });

    private static SOLNOTECTimer timer(CPLLCSDKExtensionUIListRelays list, int index) =>
        ((SOLNOTECTimer[])typeof(CPLLCSDKExtensionUIListRelays).GetField("timers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list))[index];

    [Fact]
    public void RelaysAreNamedFromTheirAttributesOrDefaultNames()
    {
        var single = new Relays(1, null, (new CPLLCSDKExtensionUIListRelays(new Host().Owner, "Relay", 100, "Pool Relay", 1).ioText(0), " Valve "));
        Assert.Equal(("Valve", 1), (single.List.getName(0), single.List.Count));

        var relays = named();
        Assert.Equal(2, relays.List.Count);
        Assert.Equal((0, 3, -1), (relays.List.find(" pump"), relays.List.find("HEATER"), relays.List.find("Light")));
        Assert.False(relays.List.isNamed(2));
    }

    [Fact]
    public void SwitchCommandsReachOnCommandOnlyForNamedRelaysWhileActive()
    {
        var relays = named();
        relays.Host.Run("toggle101Set", ("value", true));
        relays.List.command(1, on);
        Assert.Equal(new[] { (3, on) }, relays.Commands);

        relays.Host.Owner.isLicensed = false;
        relays.Host.Run("toggle100Set", ("value", false));
        Assert.Single(relays.Commands);
    }

    [Fact]
    public void TimersStartCappedOnOnOrToggleFromOffAndExpirySendsOff()
    {
        var relays = named(list => { list.hasTimer = true; list.TimerMax = 2; });
        relays.List.command(0, on, 5);
        Assert.Equal(2, relays.List.getRunMinutes(0));
        Assert.NotNull(timer(relays.List, 0));
        relays.List.command(0, cycle);
        Assert.NotNull(timer(relays.List, 0));
        relays.List.command(0, off);
        Assert.Null(timer(relays.List, 0));

        relays.List.command(3, toggle);
        Assert.Equal(2, relays.List.getRunMinutes(3));
        Host.Expire(timer(relays.List, 3));
        Assert.True(Host.WaitFor(() => relays.Commands.Contains((3, off))));
        Assert.Null(timer(relays.List, 3));
    }

    [Fact]
    public void SetStateUpdatesSwitchAndPageAndRaisesEventsOnlyOnARealChange()
    {
        var relays = named(list => list.hasTimer = true);
        relays.List.setState(3, true);
        Assert.Equal((true, true), (relays.Host["toggle101Value"], relays.Host["toggle153Value"]));
        Assert.Equal(relays.List.StateOn, relays.Host[CPLLCSDKUIX.uiPageSubTitle(relays.List.uiPage(3))]);
        relays.List.setState(3, false);
        relays.List.setState(3, false);
        relays.List.setState(3, true, available: false);
        Assert.Single(relays.Host.Events);
        Assert.Equal(ab.fr(-1208996749), relays.Host["toggle101Secondary"]);
        Assert.False(relays.List.isOn(0));
    }

    [Fact]
    public void AllOnAndAllOffCommandEveryNamedRelay()
    {
        var relays = named(list => list.hasAll = true);
        relays.Host.Run("button200Press");
        relays.Host.Run("button201Press");
        Assert.Equal(new[] { (0, on), (3, on), (0, off), (3, off) }, relays.Commands);
    }

    [Fact]
    public void SubItemsHaveSwitchesStatesAndCommands()
    {
        var relays = named(list => list.hasSubItems = true);
        Assert.True(relays.List.setSubItems(0, new[] { "Jet A", "Jet B" }));
        Assert.False(relays.List.setSubItems(0, new[] { "Jet A", "Jet B" }));
        Assert.Equal(2, relays.List.subCount(0));
        relays.List.setSubState(0, 0, true);
        Assert.Equal(true, relays.Host["toggle1100Value"]);
        relays.Host.Run("toggle1101Set", ("value", true));
        relays.Host.Run("button4101Press");
        Assert.Equal(new[] { (0, 1, on), (0, 0, off), (0, 1, off) }, relays.SubCommands);
    }

    [Fact]
    public void SequenceActionTakesTheRelayByName()
    {
        var relays = named();
        var action = relays.Host.Owner.Actions[relays.List.caCommand(cycle)];
        relays.Host.Run(action.Name, (action.Parameters[0].Name, "heater"));
        Assert.Equal(new[] { (3, cycle) }, relays.Commands);
    }

    [Fact]
    public void CreateUIGroupsTheNamedSwitchesAndCreatePagesHoldsTheirDetails()
    {
        var relays = named(list => list.hasTimer = true);
        var ui = relays.List.createUI(12);
        Assert.Contains("<controlGroup>", ui);
        Assert.Equal(2, ui.Split("<toggleSwitch").Length - 1);
        var pages = relays.List.createPages();
        Assert.Equal(2, pages.Split("<page").Length - 1);
        Assert.Contains("id=\"toggle153\"", pages);
        Assert.Contains("id=\"slider103\"", pages);
    }
}
