/*
 * Tracks a fixed number of relay slots that take their names from configuration or from defaults,
 * shows each named slot as a toggle switch, and sends requested changes out through onCommand.
 * Setup runs in phases. Link wires the child controls, retrieveAttributes rebuilds the slot names
 * and the named-slot list, the establish methods register properties, sequence actions and events,
 * and createUI, createPages and initializeUI build and fill the UI. Device feedback comes in
 * through setState and setSubState, which refresh switches and detail pages and raise change
 * events. Sub-item groups can be created at any phase, and the isLinked, propertiesEstablished and
 * actionsEstablished flags let setSubItems catch up on phases that have already run.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel.Data;

using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Lists up to a fixed number of named relays as toggle switches, with optional per-relay
	/// detail pages (run timer, sub-items), all-on/all-off buttons, sequence actions and on/off
	/// events. Relays are addressed two ways: by index (slot 0..getSlotCount()-1) and by position (order
	/// among named slots only).
	/// </summary>
	public class CPLLCSDKExtensionUIListRelays : CPLLCSDKExtensionUIBase
	{
		//
		// constants
		//

		public const int		cMaximum	= 48;
		/// <summary>
		/// Upper clamp on the slot count and the spacing between id blocks. With 50 slots the main
		/// switches use id..id+49 and the page switches start at id+50, so the two ranges never
		/// overlap; sub-item switches get blocks of this size too.
		/// </summary>
		public const int		cLimit		= cMaximum + 2;

		public const string		cmdOn		= "on";
		public const string		cmdOff		= "off";
		public const string		cmdToggle	= "toggle";
		public const string		cmdCycle	= "cycle";

		//
		// callbacks
		//

		public Action<int, string>		onCommand;
		/// <summary>
		/// Receives the relay slot index, the sub-item index and the command string chosen from the
		/// sub switch's new value.
		/// </summary>
		public Action<int, int, string>	onSubCommand;

		//
		// properties
		//

		private string			item;
		private string			idStem;
		/// <summary>
		/// The cycle sequence action is registered in establishActions only while this is true.
		/// </summary>
		private bool			cycle = true;
		private bool			device;
		private bool			all;
		private bool			timer;
		/// <summary>
		/// Minutes. This bounds the slider range, the run minutes in command and the length passed
		/// to the timer in startTimer.
		/// </summary>
		private long			timerMax = 120;
		private long			timerDefault = 5;
		private string			commandOn = ab.fr(-1208967265);
		private string			commandOff = ab.fr(-1208967228);
		private string			stateOn = ab.fr(-1208967276);
		private string			stateOff = ab.fr(-1208967257);
		private string			eventOn = ab.fr(-1208999502);
		private string			eventOff = ab.fr(-1208999550);
		private string			tileOn = ab.fr(-1208967265);
		private bool			subItems;
		private int				subMax = 30;
		private string			subAllOn = ab.fr(-1208999533);
		private string			subAllOff = ab.fr(-1208996252);
		private string			subIconOn = ab.fr(-1208996234);
		private string			subIconOff = ab.fr(-1208996258);

		private readonly List<CPLLCSDKExtensionUIToggleSwitch>
								switches	= new List<CPLLCSDKExtensionUIToggleSwitch>();
		private readonly List<CPLLCSDKExtensionUIToggleSwitch>
								pageSwitches 	= new List<CPLLCSDKExtensionUIToggleSwitch>();
		private readonly List<CPLLCSDKExtensionUISlider<long>>
								sliders = new List<CPLLCSDKExtensionUISlider<long>>();
		private CPLLCSDKExtensionUIButton
								allOnButton;
		private CPLLCSDKExtensionUIButton
								allOffButton;
		private readonly List<string>
								names     = new List<string>();
		/// <summary>
		/// Slot indexes that have a non-empty name, in ascending order. A position p maps to slot
		/// named[p]. For example, names ["A", "", "B"] give named [0, 2], so position 1 is slot 2.
		/// </summary>
		private readonly List<int>
								named   = new List<int>();
		/// <summary>
		/// Fallback names per slot, used by retrieveAttributes when the configured name is empty.
		/// </summary>
		private readonly Dictionary<int, string>
								defaultNames = new Dictionary<int, string>();
		/// <summary>
		/// A null entry means no state has been reported yet. That clears the switch's secondary
		/// text and stops setState from raising an event on the first report.
		/// </summary>
		private Nullable<bool>[]
								states;
		private bool[]
								availability;
		private SOLNOTECTimer[]
								timers;
		private long[]
								runMinutes;
		/// <summary>
		/// Guards the timers array, because startTimer, stopTimer and onTimerExpired can each
		/// replace or clear an entry.
		/// </summary>
		private readonly object
								timerLock = new object();

		/// <summary>
		/// Set at the end of Link. setSubItems uses it to link groups that are created later.
		/// </summary>
		private bool			isLinked;
		private bool			testing;
		/// <summary>
		/// Set by establishProperties and establishActions. setSubItems uses them to register new
		/// sub controls straight away.
		/// </summary>
		private bool			propertiesEstablished;
		private bool			actionsEstablished;
		private readonly Dictionary<int, SubGroup>
								subGroups	= new Dictionary<int, SubGroup>();
		/// <summary>
		/// Guards subGroups and every list inside each group.
		/// </summary>
		private readonly object
								subLock	= new object();
		private string			itemStem;
		private string			itemId;

        //
        // constructors
        //

		public CPLLCSDKExtensionUIListRelays(ICPLLCOwner owner, string type, int id, string item, int number = cMaximum)
		{
			// A blank item is refused, because itemId below is built from the first character of
			// itemStem.
			if (string.IsNullOrWhiteSpace(item))
			{
				throw new ArgumentException(ab.fr(-1208968859), ab.fr(-1208996316));
			}

			setOwner(owner);
			setSettings(owner?.Settings);
			setType(type);
			setId(id);
			// The requested count is clamped to 0..cLimit. For example, 60 becomes 50 and -3
			// becomes 0.
			setSlotCount(Math.Max(0, Math.Min(number, cLimit)));

			setItem(item.Trim());
			itemStem = CPLLCSDKUIX.uiRemoveSpaces(Item);

			// itemId is itemStem with its first character lowered. It prefixes property and action
			// names and, unless IdStem is set, the configuration ids.
			itemId = string.Format
			(
				ab.fr(-1208958071),
				char.ToLowerInvariant(itemStem[0]),
				itemStem.Substring(1)
			);

			Prefix = ab.fr(-1208996293);
			hasVisible = false;
			hasEnable = false;

			// All per-slot arrays share the clamped length from getSlotCount(), so every index check below
			// against getSlotCount() guards them all.
			states = new Nullable<bool>[getSlotCount()];
			availability = Enumerable.Repeat(true, getSlotCount()).
				 ToArray();
			timers = new SOLNOTECTimer[getSlotCount()];
			runMinutes = new long[getSlotCount()];

			// Each slot gets a main switch, a detail-page switch and a run-time slider, created
			// whether or not pages are used.
			for (int i = 0; i < getSlotCount(); ++i)
			{
				switches.Add(new CPLLCSDKExtensionUIToggleSwitch(owner, Item, id + i, ab.fr(-1208967276), ab.fr(-1208967257))
				{
					hasSequence	= false,
					hasSave		= false
				});
				pageSwitches.Add(new CPLLCSDKExtensionUIToggleSwitch(owner, Item, id + cLimit + i, ab.fr(-1208967276), ab.fr(-1208967257))
				{
					hasSequence	= false,
					hasSave		= false
				});

				sliders.Add(new CPLLCSDKExtensionUISlider<long>(owner, ioLabel(i), id + i, ab.fr(-1208995025))
				{
					hasSequence	= false,
					useGroup	= false
				});
			}

			// The two all-buttons take ids id+100 and id+101, past both switch blocks.
			allOnButton = new CPLLCSDKExtensionUIButton(owner, Item, id + 100,
				new CPLLCSDKUIXButton()
				{
					icon		= ab.fr(-1208958141),
					text		= ab.fr(-1208996304),
					uiText		= ab.fr(-1208996347)
				})
			{
				hasSequence		= false,
				hasEvent		= false
			};
			allOffButton = new CPLLCSDKExtensionUIButton(owner, Item, id + 100 + 1,
				new CPLLCSDKUIXButton()
				{
					icon		= ab.fr(-1208968067),
					text		= ab.fr(-1208996331),
					uiText		= ab.fr(-1208996121)
				})
			{
				hasSequence		= false,
				hasEvent		= false
			};
		}

		//
		// CPLLCSDKExtensionUIListRelays - properties
		//

		private static readonly string[]
								commands = {ab.fr(-1208947420), ab.fr(-1208953729), ab.fr(-1208968506), ab.fr(-1208953739)};

		public string Item
		{
			get { return item; }
		}

		private void setItem(string value)
		{
			item = value;
		}

		/// <summary>
		/// Counts named slots only, not the capacity from getSlotCount().
		/// </summary>
		public int Count						// number of individual items
		{
			get { return named.Count; }
		}

		/// <summary>
		/// When set, this replaces itemId only in ioText, which is the configuration key for slot
		/// names.
		/// </summary>
		public string IdStem
		{
			get { return idStem; }
			set { idStem = value; }
		}

		public bool hasCycle
		{
			get { return cycle; }
			set { cycle = value; }
		}

		public bool fromDevice
		{
			get { return device; }
			set { device = value; }
		}

		public bool hasAll
		{
			get { return all; }
			set { all = value; }
		}

		public bool hasTimer
		{
			get { return timer; }
			set { timer = value; }
		}

		public long TimerMax
		{
			get { return timerMax; }
			set { timerMax = value; }
		}

		public long TimerDefault
		{
			get { return timerDefault; }
			set { timerDefault = value; }
		}

		public string CommandOn
		{
			get { return commandOn; }
			set { commandOn = value; }
		}

		public string CommandOff
		{
			get { return commandOff; }
			set { commandOff = value; }
		}

		public string StateOn
		{
			get { return stateOn; }
			set { stateOn = value; }
		}

		public string StateOff
		{
			get { return stateOff; }
			set { stateOff = value; }
		}

		public string EventOn
		{
			get { return eventOn; }
			set { eventOn = value; }
		}

		public string EventOff
		{
			get { return eventOff; }
			set { eventOff = value; }
		}

		/// <summary>
		/// Appended to the on-count summary in subSummary.
		/// </summary>
		public string TileOn
		{
			get { return tileOn; }
			set { tileOn = value; }
		}

		//
		// multi-item support
		//

		public bool hasSubItems
		{
			get { return subItems; }
			set { subItems = value; }
		}

		/// <summary>
		/// setSubItems clamps this to 0..cLimit before taking names.
		/// </summary>
		public int SubMax
		{
			get { return subMax; }
			set { subMax = value; }
		}

		public string SubAllOn
		{
			get { return subAllOn; }
			set { subAllOn = value; }
		}

		public string SubAllOff
		{
			get { return subAllOff; }
			set { subAllOff = value; }
		}

		public string SubIconOn
		{
			get { return subIconOn; }
			set { subIconOn = value; }
		}

		public string SubIconOff
		{
			get { return subIconOff; }
			set { subIconOff = value; }
		}
        

        //
		// id, command, and control generation
		//

		public string ioText(int index)
		{
			// Configuration key for a slot's name, numbered from 1: slot 0 gets number 1.
			return string.Format(ab.fr(-1208993207), IdStem ?? itemId, index + 1);
		}

		public string ioLabel(int index)
		{
			return string.Format(ab.fr(-1208993191), Item, index + 1);
		}

		public string prValues
		{
			get { return itemId + ab.fr(-1208996106); }
		}

		public string prMinutes
		{
		    get { return itemId + ab.fr(-1208995025); }
		}

		public string caCommand(string command)
		{
			// The command's first character is upper-cased here, so the command must be non-empty.
			return string.Format(ab.fr(-1208961548), itemId, char.ToUpperInvariant(command[0]), command.Substring(1));
		}

		public string caName(string command)
		{
			return Item + ab.fr(-1208961540) + commandName(command);
		}

		public string caAll(string command)
		{
			return string.Format(ab.fr(-1208996150), itemId, char.ToUpperInvariant(command[0]), command.Substring(1));
		}

		//
		// ui support
		//

		public string uiPage(int index)
		{
			return string.Format(ab.fr(-1208993207), itemStem, index + 1);
		}

		private bool hasPages() // needs a details page (timer or sub-items)
		{
			return hasTimer || hasSubItems;
		}

		private string prPageTitle(int index)
		{
			return string.Format(ab.fr(-1208996135), Prefix, getId(), index + 1);
		}

		private static string eventOnName(int index)
		{
            return string.Format(ab.fr(-1208996191), index + 1);
		}

		private static string eventOffName(int index)
		{
            return string.Format(ab.fr(-1208996175), index + 1);
		}

		/// <summary>
		/// The two command strings that switches send for on and off map to the configurable
		/// CommandOn and CommandOff labels. Any other command is shown with its first character
		/// upper-cased.
		/// </summary>
		private string commandName(string command)
		{
			if (command == ab.fr(-1208947420))
			{
				return CommandOn;
			}

			if (command == ab.fr(-1208953729))
			{
				return CommandOff;
			}

			return string.Format(ab.fr(-1208958071), char.ToUpperInvariant(command[0]), command.Substring(1));
		}

		//
		// CPLLCSDKExtensionUIListRelays - virtuals
		//

		public override void Dispose()
		{
			onConsole?.Invoke(Id + ab.fr(-1208994471) + getType() + ab.fr(-1208974069));

			// Timers are stopped before the controls are disposed, so no timer is left to fire
			// afterwards.
			for (int i = 0; i < getSlotCount(); ++i) { stopTimer(i); }
			foreach (CPLLCSDKExtensionUIToggleSwitch toggle in switches) { toggle.Dispose(); }
			foreach (CPLLCSDKExtensionUIToggleSwitch toggle in pageSwitches) { toggle.Dispose(); }
			foreach (CPLLCSDKExtensionUISlider<long> slider in sliders) { slider.Dispose(); }
			allOnButton.Dispose();
			allOffButton.Dispose();

			lock (subLock)
			{
				foreach (SubGroup group in subGroups.Values)
				{
					foreach (CPLLCSDKExtensionUIToggleSwitch toggle in group.Switches) { toggle.Dispose(); }
					group.AllOn.Dispose(); group.AllOff.Dispose();
				}
			}
		}

		public override void Link(bool isTesting = false)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208954759), Id, getType(), isTesting));
			base.Link(isTesting);

			for (int i = 0; i < getSlotCount(); ++i)
			{
				// Copied so that each lambda keeps its own slot number rather than the loop
				// variable.
				int index = i;

				switches[i].onConsole = consoleHandler;
				switches[i].onException = onException;
				// Main switches are addressed by position, so onSwitchChanged maps the position to
				// a slot before commanding.
				switches[i].onValueChanged = on => { onSwitchChanged(index, on); };
				switches[i].OnText = StateOn;
				switches[i].OffText = StateOff;
				switches[i].Link(isTesting);

				pageSwitches[i].onConsole = consoleHandler;
				pageSwitches[i].onException = onException;
				// Page switches are addressed by slot index, so they call command directly with
				// the command string for the new value.
				pageSwitches[i].onValueChanged = on => { command(index, on ? ab.fr(-1208947420) : ab.fr(-1208953729)); };
				pageSwitches[i].OnText = StateOn;
				pageSwitches[i].OffText = StateOff;
				pageSwitches[i].Link(isTesting);

				sliders[i].onConsole = consoleHandler;
				sliders[i].onException = onException;
				sliders[i].Link(isTesting);
			}

			allOnButton.onConsole = consoleHandler;
			allOnButton.onException = onException;
			allOnButton.onButtonPressed = allOn;
			allOnButton.Link(isTesting);

			allOffButton.onConsole = consoleHandler;
			allOffButton.onException = onException;
			allOffButton.onButtonPressed = allOff;
			allOffButton.Link(isTesting);

			// Stored so that sub-groups linked later in setSubItems use the same testing mode.
			testing = isTesting;
			isLinked = true;

			lock (subLock)		// controls can be created before Link() ran
			{
				foreach (KeyValuePair<int, SubGroup> entry in subGroups)
				{
					linkSubGroup(entry.Key, entry.Value, 0);
				}
			}
		}

		/// <summary>
		/// first is the index of the first switch that still needs wiring. The all-buttons exist
		/// from the moment the group is created, so they are wired only when first is 0.
		/// </summary>
		private void linkSubGroup(int index, SubGroup group, int first)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996194), Id, getType(), index, first, group.Switches.Count));

			if (first == 0)
			{
				group.AllOn.onConsole = consoleHandler;
				group.AllOn.onException = onException;
				group.AllOn.onButtonPressed = () =>
				{
					// subCount is read on each press, so the loop covers the group's current size.
					for (int sub = 0; sub < subCount(index); ++sub) { onSubChanged(index, sub, true); }
				};
				group.AllOn.Link(testing);

				group.AllOff.onConsole = consoleHandler;
				group.AllOff.onException = onException;
				group.AllOff.onButtonPressed = () =>
				{
					for (int sub = 0; sub < subCount(index); ++sub) { onSubChanged(index, sub, false); }
				};
				group.AllOff.Link(testing);
			}

			for (int i = first; i < group.Switches.Count; ++i)
			{
				// Copied for the closure, as in Link.
				int sub = i;
				CPLLCSDKExtensionUIToggleSwitch toggle = group.Switches[i];

				toggle.onConsole = consoleHandler;
				toggle.onException = onException;
				toggle.onValueChanged = on => { onSubChanged(index, sub, on); };
				toggle.OnText = StateOn;
				toggle.OffText = StateOff;
				toggle.Link(testing);
			}
		}

		//
		// CPLLCSDKExtensionUIListRelays - methods
		//

		public int find(string name)
		{
			// Returns a slot index, not a position. The match trims the name and ignores case, and
			// with duplicate names the lowest named slot wins.
			if (string.IsNullOrWhiteSpace(name))
			{
				return -1;
			}

			foreach (int index in named)		// match enabled items only
			{
				if (string.Equals(names[index], name.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return index;
				}
			}

			return -1;
		}

		public bool isNamed(int index)
		{
		    // names stays empty until retrieveAttributes runs, so every index counts as unnamed
		    // before then.
		    return index >= 0 && index < names.Count && names[index] != string.Empty;
		}

		public string getName(int index)
		{
			return index >= 0 && index < names.Count ? names[index] : string.Empty;
		}

		public bool isOn(int index)
		{
			// A slot with no reported state counts as off.
			return index >= 0 && index < getSlotCount() && states[index].GetValueOrDefault();
		}

		public long getMinutes(int index)
		{
			return index >= 0 && index < getSlotCount() ? sliders[index].Value : 0;
		}

		public long getRunMinutes(int index)
		{
			return index >= 0 && index < getSlotCount() ? runMinutes[index] : 0;
		}

		public void setDefaultName(int index, string name)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208995974), Id, getType(), index, name));

			// Out-of-range slots and blank names are ignored. A later call for the same slot
			// replaces the earlier name.
			if (index < 0 || index >= getSlotCount() || string.IsNullOrWhiteSpace(name))
			{
				return;
			}

			defaultNames[index] = name.Trim();
		}

		public void clearDefaultNames()
		{
			onConsole?.Invoke(Id + ab.fr(-1208994471) + getType() + ab.fr(-1208996012));

			defaultNames.Clear();
		}

		// multi-item support

		public int countOn()
		{
		    // Counts named slots that are both on and available; unnamed slots are never counted.
		    return named.Count(isOnAndAvailable);
		}

		/// <summary>
		/// Returns true only when the name list changed. It returns false when sub-items are off,
		/// when the slot is out of range, or when the trimmed names match the current ones.
		/// </summary>
		public bool setSubItems(int index, IList<string> subItemNames)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996038), Id, getType(), index, subItemNames?.Count));

			if (!hasSubItems ||index < 0 || index >= getSlotCount())
			{
				return false;
			}

			// For example, SubMax 80 takes at most 50 names.
			int limit = Math.Max(0, Math.Min(SubMax, cLimit));
			List<string> subNames = (subItemNames ?? new List<string>()).Take(limit).
			                 Select(s => s.Trim()).
			                 ToList();

			lock (subLock)
			{
				// gather existing controls

				if (!subGroups.TryGetValue(index, out SubGroup group))
				{
					// Each relay takes two button ids from getId() + 4000: relay 3 gets 4006 and
					// 4007.
					int id = getId() + 4000 + index * 2;

					group = new SubGroup()
					{
						AllOn = new CPLLCSDKExtensionUIButton(getOwner(), Item, id,
							new CPLLCSDKUIXButton()
							{
								icon		= SubIconOn,
								text		= ab.fr(-1208996071) + CommandOn,
								uiText		= SubAllOn
							})
						{
							hasSequence		= false,
							hasEvent		= false
						},
						AllOff = new CPLLCSDKExtensionUIButton(getOwner(), Item, id + 1,
							new CPLLCSDKUIXButton()
							{
								icon		= SubIconOff,
								text		= ab.fr(-1208996071) + CommandOff,
								uiText		= SubAllOff
							})
						{
							hasSequence		= false,
							hasEvent		= false
						}
					};

					subGroups[index] = group;

					if (isLinked)
					{
						linkSubGroup(index, group, 0);
					}

					if (propertiesEstablished)
					{
						establishSubProperties(group, 0);
					}

					if (actionsEstablished)
					{
						establishSubActions(group, 0);
					}
				}

				// An unchanged list skips the resizing and the UI refresh below.
				if (group.Names.SequenceEqual(subNames))
				{
					return false;		// no differences
				}

				// add missing controls

				int existing = group.Switches.Count;

				// Sub-switch ids start at getId() + 1000 + index * cLimit, one block of 50 per
				// relay, so capping the list at cLimit keeps the blocks apart. Switches are only
				// ever added, never removed; a shorter list hides the extra ones through Count.
				while (group.Switches.Count < subNames.Count)
				{
					// Sub-switch ids start at getId() + 1000 + index * cLimit, one block of 50 per
					// relay, so the cap at cLimit keeps blocks apart. Switches are only added,
					// never removed; a shorter list hides the extra ones through Count.
					group.Switches.Add(new CPLLCSDKExtensionUIToggleSwitch(getOwner(), Item, getId() + 1000 + index * cLimit + group.Switches.Count, ab.fr(-1208967276), ab.fr(-1208967257))
					{
						hasSequence	= false,
						hasSave		= false
					});
				}

				// Only the switches added above get linked and registered, and only for phases
				// that have already run.
				if (group.Switches.Count > existing)
				{
					if (isLinked)
					{
						linkSubGroup(index, group, existing);
					}

					if (propertiesEstablished)
					{
						establishSubProperties(group, existing);
					}

					if (actionsEstablished)
					{
						establishSubActions(group, existing);
					}
				}

				// set control names

				group.Names.Clear(); group.Names.AddRange(subNames);

				// States and Available are resized to match Names. Entries at kept positions keep
				// their values, new entries start as unknown and available, and surplus entries
				// are dropped.
				while (group.States.Count < subNames.Count)
				{
					group.States.Add(null);
				}

				while (group.Available.Count < subNames.Count)
				{
					group.Available.Add(true);
				}

				if (group.States.Count > subNames.Count)
				{
					group.States.RemoveRange(subNames.Count, group.States.Count - subNames.Count);
				}

				if (group.Available.Count > subNames.Count)
				{
					group.Available.RemoveRange(subNames.Count, group.Available.Count - subNames.Count);
				}
			}

			// Before the owner is initialized, initializeUI fills the sub controls itself later
			// on.
			if (getOwner().isInitialized)
			{
				initializeSubUI(index);
			}

			return true;
		}

		public int subCount(int index)
		{
			lock (subLock)
			{
				return subGroups.TryGetValue(index, out SubGroup group) ? group.Count : 0;
			}
		}

		public void setSubState(int index, int sub, bool on, bool available = true)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208995860), Id, getType(), index, sub, on, available));

			lock (subLock)
			{
				// Unknown relays and out-of-range sub-items are ignored silently.
				if (!subGroups.TryGetValue(index, out SubGroup group) || sub < 0 || sub >= group.Count)
				{
					return;
				}

				group.States[sub] = on;
				group.Available[sub] = available;
				updateSub(group, sub);
			}

			// The page subtitle is refreshed after the lock is released so it picks up the new
			// on-count from subSummary.
			if (isNamed(index))
			{
				updatePage(index);
			}
		}

		private void establishSubActions(SubGroup group, int first)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208995901), Id, getType(), first, group.Switches.Count));

			if (first == 0)
			{
				group.AllOn.establishActions();
				group.AllOff.establishActions();
			}

			for (int i = first; i < group.Switches.Count; ++i)
			{
				group.Switches[i].establishActions();
			}
		}

		private void onSubChanged(int index, int sub, bool on)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208995914), Id, getType(), index, sub, on, isActive));

			// Presses are dropped while the extension is inactive, for unnamed relays, or for
			// sub-items beyond the current Count.
			if (!isActive || !isNamed(index) || sub < 0 || sub >= subCount(index))
			{
				return;
			}

			onSubCommand?.Invoke(index, sub, on ? ab.fr(-1208947420) : ab.fr(-1208953729));
		}

		private void initializeSubUI(int index)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996753), Id, getType(), index));

			lock (subLock)
			{
				if (!subGroups.TryGetValue(index, out SubGroup group))
				{
					return;
				}

				for (int i = 0; i < group.Count; ++i)
				{
					group.Switches[i].initializeUI(group.Names[i]);
					updateSub(group, i);
				}

				group.AllOn.initializeUI();
				group.AllOff.initializeUI();
			}
		}

		private static void updateSub(SubGroup group, int sub)
		{
			CPLLCSDKExtensionUIToggleSwitch toggle = group.Switches[sub];
			toggle.setLabel(group.Names[sub]);
			toggle.setValue(group.States[sub].GetValueOrDefault());

			// An unavailable item gets a fixed secondary text and an unknown state clears it. A
			// known, available state leaves the existing secondary text as it is.
			if (!group.Available[sub])
			{
			    toggle.setSecondary(ab.fr(-1208996749));
			}
			else if (!group.States[sub].HasValue)
			{
				toggle.setSecondary(string.Empty);
			}
		}

		private string createSubUI(int index, int indent)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996798), Id, getType(), index));

			lock (subLock)
			{
				// A relay with no group or an empty group contributes nothing to its page.
				if (!subGroups.TryGetValue(index, out SubGroup group) || group.Count == 0)
				{
					return string.Empty;
				}

				// a pair of all-sequence buttons for the page

				string ui =
						CPLLCSDKUIX.uiButtonGroupBegin(indent) +
							group.AllOn.createUI(indent + 3) + group.AllOff.createUI(indent + 3) +
						CPLLCSDKUIX.uiButtonGroupEnd(indent);

				// sub-items

				if (group.Count == 1)
				{
					return ui + group.Switches[0].createUI(indent);		// one sub-item uses slim layout
				}

				ui += CPLLCSDKUIX.uiControlGroupBegin(indent);

				for (int i = 0; i < group.Count; ++i)
				{
					ui += group.Switches[i].createUI(indent + 3);
				}

				return ui + CPLLCSDKUIX.uiControlGroupEnd(indent);
			}
		}

		private string subSummary(int index)		// subtitle for the item's page in the UI list
		{
			lock (subLock)
			{
				// Gives the count of sub-items that are on, the total and TileOn, or null when
				// there are no sub-items, in which case updatePage keeps its state-based subtitle.
				return subGroups.TryGetValue(index, out SubGroup group) && group.Count > 0 ? string.Format(ab.fr(-1208954167), group.States.Count(state => state.GetValueOrDefault()), group.Count, TileOn) : null;
			}
		}

		//
		// CPLLCSDKExtensionUIListRelays - virtuals
		//

		public override void establishAttributes()
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208998610), Id, getType(), getSlotCount(), hasTimer));

			// With fromDevice set, no configuration fields are added, so slot names can only come
			// from defaultNames.
			if (!fromDevice)
			{
				for (int i = 0; i < getSlotCount(); ++i)
				{
					getOwner().Configuration.addString(ioText(i), ioLabel(i), ab.fr(-1208996827), string.Empty, false, false);
				}
			}

			if (!hasTimer)
			{
				return;
			}

			foreach (CPLLCSDKExtensionUISlider<long> slider in sliders)
			{
				slider.Label = ab.fr(-1208996649);
				slider.setRange(0, TimerMax, 1);
				// The default is clamped into the slider range. For example, TimerDefault 200 with
				// TimerMax 120 gives 120, and -5 gives 0.
				slider.establishAttributes(Math.Max(0, Math.Min(TimerDefault, TimerMax)));
			}
		}

		public override void retrieveAttributes()
		{
			onConsole?.Invoke(Id + ab.fr(-1208994471) + getType() + ab.fr(-1208994836));

			// Both lists are rebuilt from scratch on each call, so positions can shift when names
			// change.
			names.Clear();
			named.Clear();

			List<DriverEntityAvailableValue> values = new List<DriverEntityAvailableValue>();
			for (int i = 0; i < getSlotCount(); ++i)
			{
				// A configured name takes priority and a default name is the fallback; with
				// fromDevice set, only the default is used.
				string name = !fromDevice ? getOwner().Configuration.getString(ioText(i))?.Trim() ?? string.Empty : string.Empty;

				if (name == string.Empty && defaultNames.TryGetValue(i, out string defaultName))
				{
					name = defaultName;
				}

				names.Add(name);

				if (hasTimer)
				{
					sliders[i].retrieveAttributes();
				}

				if (name == string.Empty)
				{
					// A slot that loses its name also loses any running timer.
					stopTimer(i);
				}
				else
				{
					named.Add(i);
					values.Add(CPLLCIO.CreateAvailableValue(name, name));
				}
			}

			// The switch at position i navigates to the page of slot named[i]. Positions beyond
			// the named count, or all positions when there are no pages, get no navigation.
			for (int i = 0; i < switches.Count; ++i)
			{
				switches[i].Navigation =
					hasPages() && i < named.Count ? uiPage(named[i]) : null;
			}

			// The value list is removed and added again, so it holds exactly the currently named
			// slots.
			removeProperty(prValues);
			addProperty<IEnumerable<DriverEntityAvailableValue>>
				(prValues).Value = values;

			initializeUI();
		}

		public override void establishProperties()
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996698), Id, getType(), hasTimer, hasAll, hasSubItems));

			foreach (CPLLCSDKExtensionUIToggleSwitch toggle in switches)
			{
				toggle.establishProperties();
			}

			if (hasTimer)
			{
				// This range property feeds the minutes argument of the timed sequence action.
				addProperty<DriverEntityValueRange>
					(prMinutes).Value = new DriverEntityValueRange(0, TimerMax, 1);

				for (int i = 0; i < getSlotCount(); ++i)
				{
					pageSwitches[i].establishProperties();
					sliders[i].establishProperties();
				}
			}

			if (hasPages())
			{
				for (int i = 0; i < getSlotCount(); ++i)
				{
					// Page title and subtitle properties are created for every slot, but only
					// named slots get values in initializeUI and updatePage.
					addProperty<string>(prPageTitle(i));
					addProperty<string>(CPLLCSDKUIX.uiPageSubTitle(uiPage(i)));
				}
			}

			if (hasAll)
			{
				allOnButton.establishProperties();
				allOffButton.establishProperties();
			}

			propertiesEstablished = true;

			lock (subLock)		// need to listen for changes here
			{
				foreach (SubGroup group in subGroups.Values)
				{
					establishSubProperties(group, 0);
				}
			}
		}

		private void establishSubProperties(SubGroup group, int first)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996711), Id, getType(), first, group.Switches.Count));

			if (first == 0)
			{
				group.AllOn.establishProperties();
				group.AllOff.establishProperties();
			}

			for (int i = first; i < group.Switches.Count; ++i)
			{
				group.Switches[i].establishProperties();
			}
		}

		public override void establishActions()
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208953152), Id, getType(), Count));

			foreach (CPLLCSDKExtensionUIToggleSwitch toggle in switches)
			{
				toggle.establishActions();
			}

			if (hasTimer)
			{
				for (int i = 0; i < getSlotCount(); ++i)
				{
					pageSwitches[i].establishActions();
					sliders[i].establishActions();
				}
			}

			if (hasAll)
			{
				allOnButton.establishActions();
				allOffButton.establishActions();
			}

			actionsEstablished = true;

			lock (subLock)		// need to listen for changes here
			{
				foreach (SubGroup group in subGroups.Values)
				{
					establishSubActions(group, 0);
				}
			}

			// Each action is removed first, so repeated calls replace it. Nothing is added when no
			// slot is named, and the cycle action is skipped while hasCycle is false.
			foreach (string cmd in commands)
			{
				removeAction(caCommand(cmd));

				if (Count == 0 || (cmd == ab.fr(-1208953739) && !hasCycle))
				{
					continue;
				}

				// The command a switch sends for on takes an extra minutes argument when timers
				// are enabled. The -1 passed here goes to addSequenceAction, whose meaning is not
				// shown.
				if (cmd == ab.fr(-1208947420) && hasTimer)
				{
					addSequenceAction<string, long>(caCommand(cmd), caName(cmd), itemId, ab.fr(-1208996533),
						(name, minutes) => { onSequenceCommand(cmd, name, minutes); },
						-1, prValues, prMinutes);
				}
				else
				{
					addSequenceAction<string>(caCommand(cmd), caName(cmd), itemId,
						name => { onSequenceCommand(cmd, name, -1); },
						null, null, prValues);
				}
			}

			removeAction(caAll(ab.fr(-1208947420)));
			removeAction(caAll(ab.fr(-1208953729)));

			if (hasAll && Count > 0)
			{
				addSequenceAction(caAll(ab.fr(-1208947420)), Item + ab.fr(-1208996515) + CommandOn, sequenceAllOn);
				addSequenceAction(caAll(ab.fr(-1208953729)), Item + ab.fr(-1208996515) + CommandOff, sequenceAllOff);
			}
		}

		private void onSwitchChanged(int position, bool on)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996527), Id, getType(), position, on, isActive));

			// Positions outside the named list are ignored, for example a switch that was left
			// over after slots were renamed.
			if (position < 0 || position >= named.Count)
			{
				return;
			}

			this.command(named[position], on ? ab.fr(-1208947420) : ab.fr(-1208953729));
		}

		private void onSequenceCommand(string cmd, string name, long minutes)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996598), Id, getType(), cmd, name, minutes));

			int index = find(name);

			if (index >= 0)
			{
				// Zero or negative minutes become -1, which tells command to use the slot's slider
				// value.
				command(index, cmd, minutes > 0 ? minutes : -1);
			}
		}

		public void commandAll(string cmd)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996384), Id, getType(), cmd, isActive));

			// Iterates over a copy of named, so a rebuild of the list during the loop cannot break
			// the enumeration.
			foreach (int index in named.ToList())
			{
				this.command(index, cmd);
			}
		}

		public void command(int index, string cmd, long minutes = -1)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996386), Id, getType(), index, cmd, minutes, isActive));

			// Commands for unnamed slots, or while inactive, are dropped before any timer or
			// callback is touched.
			if (!isActive || !isNamed(index))
			{
				return;
			}

			#region start/stop timer

			if (hasTimer)
			{
				// The timer starts on the on command, or on the command that starts it only while
				// the slot is not on. For example, minutes -1 with slider 30 gives 30, and minutes
				// 200 with TimerMax 120 gives 120.
				if (cmd == ab.fr(-1208947420) ||
					cmd == ab.fr(-1208968506) && !states[index].GetValueOrDefault())	// starting timer
				{
					runMinutes[index] = Math.Min(minutes < 0 ? getMinutes(index) : minutes, TimerMax);
					startTimer(index, runMinutes[index]);
				}

				else if (cmd != ab.fr(-1208953739))
				{
					this.stopTimer(index);
				}
			}

			// The outgoing command is sent whether or not timers are enabled.
			onCommand?.Invoke(index, cmd);

			#endregion
		}

		private void startTimer(int index, long minutes)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208995818), Id, getType(), index, minutes));

			// Any earlier timer is cleared first, so restarting a slot never leaves two timers
			// running.
			stopTimer(index);

			// Zero minutes starts no timer, so the relay stays on until it is commanded otherwise.
			if (minutes <= 0)
			{
				return;
			}

			lock (timerLock)
			{
				// Minutes are multiplied by 60 for the timer; 5 minutes passes 300.
				timers[index] = new SOLNOTECTimer(() => { onTimerExpired(index); }, Math.Min(minutes, TimerMax) * 60, false, false);
			}
		}

		private void stopTimer(int index)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996423), Id, getType(), index));

			lock (timerLock)
			{
				if (timers[index] != null)
				{
					timers[index].Dispose(); timers[index] = null;
				}
			}
		}

		private void onTimerExpired(int index)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208996454), Id, getType(), index));

			try
			{
				// The expired timer is disposed and cleared, then the same command a switch sends
				// when turned off goes out, but only if the slot is still named. Exceptions are
				// passed to onException instead of escaping.
				stopTimer(index);

				if (isNamed(index))
				{
					onCommand?.Invoke(index, ab.fr(-1208953729));
				}
			}
			catch (Exception exc)
			{
				onException?.Invoke(Id + ab.fr(-1208994471) + getType() + ab.fr(-1208997279), exc);
			}
		}

		private string eventLabel(int index, string suffix)
		{
			// The label is the slot name joined to the on or off event suffix.
			string label = names[index] + ab.fr(-1208961540) + suffix;
			// eventItem on getSettings() chooses whether the event label also carries the item name.
			return getSettings() != null && getSettings().eventItem ? CPLLCSDKExtensionUIBase.friendlyName(Item, label) : label;
		}

		public override void establishEvents()
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208993551), Id, getType(), Count));

			for (int i = 0; i < getSlotCount(); ++i)
			{
				// Events are removed for every slot, so slots that lost their names also lose
				// their events.
				removeEvent(eventOnName(i));
				removeEvent(eventOffName(i));

				if (isNamed(i))
				{
					addEvent(eventOnName(i), eventLabel(i, EventOn));
					addEvent(eventOffName(i), eventLabel(i, EventOff));
				}
			}
		}

		public override string createUI(int indent = 12)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208999299), Id, getType(), indent, Count));

			string buttons = hasAll && Count > 0 ?
				CPLLCSDKUIX.uiButtonGroupBegin(indent) +
					allOnButton.createUI(indent + 3) + allOffButton.createUI(indent + 3) +
				CPLLCSDKUIX.uiButtonGroupEnd(indent)
				: string.Empty;

			// With no named slots only the button markup is returned, and it is empty because the
			// buttons need Count > 0. A single slot is shown as a lone switch without a control
			// group.
			if (Count < 2)
			{
				return buttons + (Count == 1 ? switches[0].createUI(indent) : string.Empty);
			}

			string controls = string.Empty;

			for (int i = 0; i < Count; ++i)
			{
				controls += switches[i].createUI(indent+3);
			}

			return buttons + CPLLCSDKUIX.uiControlGroupBegin(indent) + controls + CPLLCSDKUIX.uiControlGroupEnd(indent);
		}

		public string createPages()
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208997263), Id, getType(), hasTimer, hasSubItems, Count));

			if (!hasPages())
			{
				return string.Empty;
			}

			string pages = string.Empty;

			// Each named slot gets one page, keyed by slot index, holding the timer controls
			// and/or its sub-items.
			foreach (int index in named)
			{
				pages += CPLLCSDKUIX.uiPageBegin(uiPage(index), ab.fr(-1208949204) + prPageTitle(index) + ab.fr(-1208949212));

				if (hasTimer)
				{
				    pages = pages + CPLLCSDKUIX.uiControlGroupBegin(12) + pageSwitches[index].createUI(15) + sliders[index].createUI(15) + CPLLCSDKUIX.uiControlGroupEnd(12);
	            }

				if (hasSubItems)
				{
					pages += createSubUI(index, 12);
				}

				pages += CPLLCSDKUIX.uiPageEnd();
			}

			return pages;
		}

		public string createAlerts(int indent = 6)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208997336), Id, getType(), indent));
			return string.Empty;
		}

		public override void initializeUI()
		{
			onConsole?.Invoke(Id + ab.fr(-1208994471) + getType() + ab.fr(-1208994388));

			// Main switches are filled by position, taking each label from the slot at named[i].
			for (int i = 0; i < named.Count; ++i)
			{
				switches[i].initializeUI(names[named[i]]);
				updateSwitch(i);
			}

			if (hasPages())
			{
				foreach (int index in named)
				{
					if (hasTimer)
					{
						pageSwitches[index].initializeUI(names[index]);
						sliders[index].initializeUI();
					}

					if (hasSubItems)
					{
						initializeSubUI(index);
					}

					setProperty(prPageTitle(index), names[index]);
					updatePage(index);
				}
			}

			if (hasAll)
			{
				allOnButton.initializeUI();
				allOffButton.initializeUI();
			}
		}

		public void setState(int index, bool on, bool available = true)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208997368), Id, getType(), index, on, available));

			if (index < 0 || index >= getSlotCount())
			{
				return;
			}

			// The earlier state is kept so that a change event fires only on a real transition.
			Nullable<bool> previous = states[index];

			states[index] = on;
			availability[index] = available;

			// An off report stops any running timer, so an external switch-off cancels the
			// countdown.
			if (!on)
			{
				stopTimer(index);
			}

			int position = named.IndexOf(index);
			if (position >= 0)
			{
				updateSwitch(position);
			}

			if (hasPages() && isNamed(index))
			{
				updatePage(index);
			}

			// An event is raised only when the state changes from a known value while available.
			// The first report after null, a repeated value, or an unavailable report raises
			// nothing.
			if (previous.HasValue && previous.Value != on && available && isNamed(index))
			{
				raiseEvent(on ? eventOnName(index) : eventOffName(index));
			}
		}

		private void updateSwitch(int position)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208997148), Id, getType(), position));

			int index = named[position];

			CPLLCSDKExtensionUIToggleSwitch toggle = switches[position];
			toggle.setLabel(names[index]);
			toggle.setValue(states[index].GetValueOrDefault());

			// Same secondary-text rules as updateSub.
			if (!availability[index])
			{
			    toggle.setSecondary(ab.fr(-1208996749));
			}
			else if (!states[index].HasValue)
			{
				toggle.setSecondary(string.Empty);
			}
		}

		private void updatePage(int index)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208997173), Id, getType(), index));

			if (hasTimer)
			{
				CPLLCSDKExtensionUIToggleSwitch toggle = pageSwitches[index];
				toggle.setLabel(names[index]);
				toggle.setValue(states[index].GetValueOrDefault());

				if (!availability[index])
				{
				    toggle.setSecondary(ab.fr(-1208996749));
				}
			}

			// The subtitle is a fixed text when unavailable, empty when unknown, and otherwise
			// StateOn or StateOff.
			string subtitle =
				!availability[index]     ? ab.fr(-1208996749) :
				!states[index].HasValue  ? string.Empty :
				states[index].Value      ? StateOn :
				                           StateOff;

			// While the relay is available, the sub-item summary replaces the state subtitle
			// whenever the group has items.
			if (hasSubItems && availability[index])
			{
				subtitle = subSummary(index) ?? subtitle;
			}

			setProperty(CPLLCSDKUIX.uiPageSubTitle(uiPage(index)), subtitle);
		}

		//
		// events
		//

		private void allOn()
		{
			commandAll(ab.fr(-1208947420));
		}

		private void allOff()
		{
			commandAll(ab.fr(-1208953729));
		}

		private bool isOnAndAvailable(int index)
		{
            return states[index].GetValueOrDefault() && availability[index];
		}

		private void sequenceAllOn()
		{
			commandAll(ab.fr(-1208947420));
		}

		private void sequenceAllOff()
		{
			commandAll(ab.fr(-1208953729));
		}

        //
        // types
        //

	    private sealed class SubGroup
		{
			/// <summary>
			/// Switches can be longer than Names, because switches are never removed; Count follows
			/// Names, so the extra switches are ignored.
			/// </summary>
			public readonly List<CPLLCSDKExtensionUIToggleSwitch> Switches = new List<CPLLCSDKExtensionUIToggleSwitch>();
			public readonly List<string> Names = new List<string>();
			public readonly List<bool?> States = new List<bool?>();
			public readonly List<bool> Available = new List<bool>();
			public CPLLCSDKExtensionUIButton AllOn;
			public CPLLCSDKExtensionUIButton AllOff;

			public int Count
			{
				get { return Names.Count; }
			}
		}
	}
}
