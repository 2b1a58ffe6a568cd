/*
 * Tests of the relay list extension. Each test builds a list whose slots are named through
 * configuration items, with some slots left unnamed. Commands reach the list's onCommand or
 * onSubCommand callback only for named relays and only while the owner is licensed. The tests
 * cover naming and lookup, per-relay run timers and their expiry, state publishing and events,
 * sequence and all-on/all-off actions, sub-items, and the generated UI and pages. Private run
 * timers are reached by reflection, and Host.Expire makes one fire at once.
 */
namespace SOLNOTEC.SDK.Tests;

using System.Reflection;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.Support;

public class ListRelaysTests
{
    // The list's own commands are hidden strings; under the stand-in they are these tokens.
    private static readonly string on = ab.fr(-1208947420), off = ab.fr(-1208953729), toggle = ab.fr(-1208968506), cycle = ab.fr(-1208953739);

    /// <summary>
    /// Sets up one list the way the host would, in a fixed order. Setup flags first, then the
    /// attributes inside an extension block, then the applied names. After that come properties,
    /// actions and events, then Link and the initial UI. Flags set after establishAttributes would
    /// miss the attribute step.
    /// </summary>
    private sealed class Relays
    {
        public readonly Host Host;
        public readonly CPLLCSDKExtensionUIListRelays List;
        public readonly List<(int Index, string Command)> Commands = new List<(int, string)>();
        public readonly List<(int Index, int Sub, string Command)> SubCommands = new List<(int, int, string)>();

        public Relays(string[] names, Action<CPLLCSDKExtensionUIListRelays> setup)
        {
            Host = new Host();
            // The list has one slot per name given, including unnamed ones.
            List = new CPLLCSDKExtensionUIListRelays(Host.Owner, "Relay", 100, "Pool Relay", names.Length);
            setup?.Invoke(List);
            List.onCommand = (index, command) => { lock (Commands) { Commands.Add((index, command)); } };
            // Unlike Commands, sub-commands are recorded without a lock.
            List.onSubCommand = (index, sub, command) => SubCommands.Add((index, sub, command));
            Host.Owner.beginExtension();
            List.establishAttributes();
            Host.Owner.endExtension(values => List.retrieveAttributes());
            // Each slot's name is applied to its own item; a null leaves that slot unnamed.
            Host.Apply(names.Select((name, index) => (List.ioText(index), (object)name)).ToArray());
            List.establishProperties();
            List.establishActions();
            List.establishEvents();
            List.Link();
            List.initializeUI();
        }
    }

    /// <summary>Pump, Light and Heater, each named from its own item; slot 2 is left unnamed.</summary>
    private static Relays named(Action<CPLLCSDKExtensionUIListRelays> setup = null) => new Relays(new[] { " Pump ", "Light", null, "Heater" }, setup);

    /// <summary>
    /// Reads the private timers array, where a slot holds null while no run timer is active.
    /// </summary>
    private static SOLNOTECTimer timer(CPLLCSDKExtensionUIListRelays list, int index) =>
        ((SOLNOTECTimer[])typeof(CPLLCSDKExtensionUIListRelays).GetField("timers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list))[index];

    [Fact]
    public void RelaysAreNamedFromTheirOwnItemsOrFromDefaultNames()
    {
        var relays = named();
        // Names are trimmed, so " Pump " becomes Pump, and Count gives 3 because it counts only
        // the named slots.
        Assert.Equal(("Pump", "Light", "Heater", 3), (relays.List.getName(0), relays.List.getName(1), relays.List.getName(3), relays.List.Count));
        // Lookup ignores case and surrounding spaces and gives -1 for an unknown name.
        Assert.Equal((0, 3, -1), (relays.List.find(" pump"), relays.List.find("HEATER"), relays.List.find("Fan")));
        Assert.False(relays.List.isNamed(2));

        // With fromDevice, item names are ignored and only default names count, so Pump is not
        // found and Valve alone is named.
        var fromDevice = new Relays(new[] { "Pump", null }, list => { list.fromDevice = true; list.setDefaultName(1, "Valve"); });
        Assert.Equal((-1, 1, 1), (fromDevice.List.find("Pump"), fromDevice.List.find("Valve"), fromDevice.List.Count));
    }

    [Fact]
    public void SwitchCommandsReachOnCommandOnlyForNamedRelaysWhileActive()
    {
        var relays = named();
        // Switches are numbered over named relays only, so toggle102 is the third named relay,
        // slot 3. A command to unnamed slot 2 is dropped.
        relays.Host.Run("toggle102Set", ("value", true));
        relays.List.command(2, on);
        Assert.Equal(new[] { (3, on) }, relays.Commands);

        // Once unlicensed, switch actions send nothing.
        relays.Host.Owner.isLicensed = false;
        relays.Host.Run("toggle100Set", ("value", false));
        Assert.Single(relays.Commands);
    }

    [Fact]
    public void TimersStartCappedOnOnOrToggleFromOffAndExpirySendsOff()
    {
        var relays = named(list => { list.hasTimer = true; list.TimerMax = 2; });
        // A run of 5 minutes is capped at TimerMax, 2.
        relays.List.command(0, on, 5);
        Assert.Equal(2, relays.List.getRunMinutes(0));
        Assert.NotNull(timer(relays.List, 0));
        // Cycle leaves the running timer in place, while off cancels it.
        relays.List.command(0, cycle);
        Assert.NotNull(timer(relays.List, 0));
        relays.List.command(0, off);
        Assert.Null(timer(relays.List, 0));

        // A toggle from off also starts a capped timer. Its expiry sends off for that relay and
        // clears the slot.
        relays.List.command(3, toggle);
        Assert.Equal(2, relays.List.getRunMinutes(3));
        Host.Expire(timer(relays.List, 3));
        Assert.True(Host.WaitFor(() => relays.Commands.Contains((3, off))));
        Assert.Null(timer(relays.List, 3));
    }

    [Fact]
    public void SetStateUpdatesSwitchAndPageAndRaisesEachRelaysOwnEventsOnlyOnARealChange()
    {
        var relays = named(list => list.hasTimer = true);
        // Six events are registered once events are established for this list.
        Assert.Equal(6, relays.Host.Owner.Events.Count);
        relays.List.setState(3, true);
        // The relay's list switch, toggle102, and its page switch, toggle153, both follow the
        // state, and the page subtitle shows StateOn.
        Assert.Equal((true, true), (relays.Host["toggle102Value"], relays.Host["toggle153Value"]));
        Assert.Equal(relays.List.StateOn, relays.Host[CPLLCSDKUIX.uiPageSubTitle(relays.List.uiPage(3))]);
        // Only real changes raise events. Slot 3 goes off, then on; the repeated off changes
        // nothing. Slot 0 goes from its initial off to on, and the first off for slot 0 changes
        // nothing. The unavailable update raises nothing. That leaves three distinct events, each
        // the relay's own.
        relays.List.setState(3, false);
        relays.List.setState(3, false);
        relays.List.setState(3, true);
        relays.List.setState(0, false);
        relays.List.setState(0, true);
        relays.List.setState(3, false, available: false);
        Assert.Equal((3, 3), (relays.Host.Events.Count, relays.Host.Events.Distinct().Count()));
        // While the relay is unavailable, the secondary text is replaced; a later available update
        // puts StateOn back on both switches.
        Assert.Equal(ab.fr(-1208996749), relays.Host["toggle102Secondary"]);
        relays.List.setState(3, true);
        Assert.Equal((relays.List.StateOn, relays.List.StateOn), (relays.Host["toggle102Secondary"], relays.Host["toggle153Secondary"]));
        Assert.False(relays.List.isOn(1));
    }

    [Fact]
    public void SequenceActionsTakeARelayByNameAndAllOnAndAllOffCommandEveryNamedRelay()
    {
        var relays = named(list => { list.hasTimer = true; list.hasCycle = true; list.hasAll = true; });
        foreach (var (command, name) in new[] { (on, "light"), (off, "Heater"), (toggle, "Pump"), (cycle, "Light") })
        {
            // Each command has its own sequence action. The first parameter takes the relay name,
            // matched ignoring case, and any further parameter gets 3. Cycling Light this way sets
            // its run to 3 minutes.
            var action = relays.Host.Owner.Actions[relays.List.caCommand(command)];
            relays.Host.Run(action.Name, new[] { (action.Parameters[0].Name, (object)name) }.Concat(action.Parameters.Skip(1).Select(p => (p.Name, (object)3L))).ToArray());
        }
        Assert.Equal(new[] { (1, on), (3, off), (0, toggle), (1, cycle) }, relays.Commands);
        Assert.Equal(3, relays.List.getRunMinutes(1));

        relays.Commands.Clear();
        // All on and all off command every named relay in slot order, skipping unnamed slot 2.
        relays.Host.Run(relays.List.caAll(on));
        relays.Host.Run(relays.List.caAll(off));
        Assert.Equal(new[] { (0, on), (1, on), (3, on), (0, off), (1, off), (3, off) }, relays.Commands);
    }

    [Fact]
    public void AllOnAndAllOffButtonsCommandEveryNamedRelay()
    {
        var relays = named(list => list.hasAll = true);
        relays.Host.Run("button200Press");
        relays.Host.Run("button201Press");
        Assert.Equal(new[] { (0, on), (1, on), (3, on), (0, off), (1, off), (3, off) }, relays.Commands);
    }

    [Fact]
    public void SubItemsHaveSwitchesStatesAndCommands()
    {
        var relays = named(list => list.hasSubItems = true);
        // Setting sub-items reports true only when the list changes, so the same names again give
        // false.
        Assert.True(relays.List.setSubItems(0, new[] { "Jet A", "Jet B" }));
        Assert.False(relays.List.setSubItems(0, new[] { "Jet A", "Jet B" }));
        Assert.Equal(2, relays.List.subCount(0));
        // Sub-item switches are numbered from toggle1100 for relay 0. A switch set sends on for
        // sub-item 1, and one press of button4101 sends off to both sub-items.
        relays.List.setSubState(0, 0, true);
        Assert.Equal(true, relays.Host["toggle1100Value"]);
        relays.Host.Run("toggle1101Set", ("value", true));
        relays.Host.Run("button4101Press");
        Assert.Equal(new[] { (0, 1, on), (0, 0, off), (0, 1, off) }, relays.SubCommands);
    }

    [Fact]
    public void CreateUIGroupsTheNamedSwitchesAndCreatePagesGivesEachRelayItsOwnPageAndTitle()
    {
        var relays = named(list => list.hasTimer = true);
        // The UI groups one toggle switch per named relay, three here.
        var ui = relays.List.createUI(12);
        Assert.Contains("<controlGroup>", ui);
        Assert.Equal(3, ui.Split("<toggleSwitch").Length - 1);
        // There is one page per named relay, carrying that relay's page id and a slider numbered
        // by its slot index. Exactly one published property whose key appears in the page's
        // opening tag holds the relay's name.
        var pages = relays.List.createPages().Split("<page").Skip(1).ToArray();
        Assert.Equal(3, pages.Length);
        foreach (var (page, index, name) in pages.Zip(new[] { (0, "Pump"), (1, "Light"), (3, "Heater") }, (page, relay) => (page, relay.Item1, relay.Item2)))
        {
            Assert.Contains("\"" + relays.List.uiPage(index) + "\"", page);
            Assert.Contains("id=\"slider10" + index + "\"", page);
            Assert.Single(relays.Host.Last, property => Equals(property.Value, name) && page.Split(">")[0].Contains(property.Key));
        }
    }
}
