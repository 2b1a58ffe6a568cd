#region NameSpace
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
#endregion

namespace SOLNOTEC.SDK.Device
{

	public partial class CPLLCSDKDeviceHVACOverview : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
	{
		#region Constants
		public const int cMaximum = 20; // Crestron limit is 20
        #endregion

        private readonly List<CPLLCSDKExtensionUIStatusButton> _pagesStatusButton = new List<CPLLCSDKExtensionUIStatusButton>();

		#region Declarations
		private System.Action<string> _onConsole;

		public System.Action<string, System.Exception> onException;

		public System.Action<bool> onStateChanged;

		#region Owner
		/// <summary>
		/// Owner paramater used throughout driver
		/// </summary>
		private readonly ICPLLCOwner _driver;
		#endregion

		#region Settings
		/// <summary>
		/// Settings information
		/// </summary>
		private readonly CPLLCSDKDeviceSettings _settings;
		#endregion

		#region Screen
		/// <summary>
		/// UI Screen extension
		/// </summary>
		private readonly CPLLCSDKExtensionUIScreen _screen;
		#endregion

		#region PIN
		/// <summary>
		/// PIN Code extension
		/// </summary>
		private readonly CPLLCSDKExtensionUIPinCode _pinCode;
		#endregion

		#region List
		/// <summary>
		/// Index in this list is the index of the device's status button, navigation page and
		/// device property; entries are only appended, never removed singly, so indexes stay stable
		/// until Dispose clears the list.
		/// </summary>
		private readonly List<CPLLCSDKDeviceHVACOverviewData> _controls = new List<CPLLCSDKDeviceHVACOverviewData>();
		#endregion

		#region Initialized Link
		/// <summary>
		/// Wait until after Link has been execute before decided to do initialization
		/// </summary>
		private bool _linked;
		#endregion

		#region Initialized Property
		/// <summary>
		/// Wait until after establishProperty has been execute before decided to do initialization
		/// </summary>
		private bool _propertiesEstablished;
		#endregion

		#region Initialized Action
		/// <summary>
		/// Wait until after establishAction has been execute before decided to do initialization
		/// </summary>
		private bool _actionsEstablished;
		#endregion

		#region Initialized Attribute
		/// <summary>
		/// Wait until after RetrieveAttributes has been executed before decided to do initialization
		/// </summary>
		private bool _attributesRetrieved;
		#endregion

		#region onConsole
		/// <summary>
		/// Gets or sets the console output, only handed out while the owner is testing
		/// </summary>
		public System.Action<string> onConsole
		{
			get
			{
				// With no owner this returns null, so console output is only handed out while an
				// owner exists and is testing; the raw _onConsole field is still passed to sub
				// extensions in Link.
				if ( !( _driver?.isTesting ?? true ) ) { return null; }
				return _onConsole;
			}
			set
			{
				_onConsole = value;
			}
		}
		#endregion

		#region Integers
		/// <summary>
		/// Get the Count of list that is currently in use
		/// </summary>
		public int Count
		{
			get
			{
				lock ( _controls )
				{
					return _controls.Count;
				}
			}
		}

		/// <summary>
		/// Get the maximum of list that has initiailized
		/// </summary>
		public int Maximum
		{
			get
			{
				return _pagesStatusButton.Count;
			}
		}
		#endregion

		#region constructor
		/// <summary>
		/// constructor that load the maximum status buttons for navigation to device
		/// also new instanceendpoint of screen
		/// also new instance of pincode
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="maximum"></param>
		public CPLLCSDKDeviceHVACOverview(ICPLLCOwner owner, SOLNOTECBaseDevice device, int maximum = cMaximum)
		{
			_driver = owner;
			_settings = owner.Settings;
			// The PIN extension is sized by cMaximum rather than by the maximum argument.
			_screen = new CPLLCSDKExtensionUIScreen(_driver, device, _settings, 10);
			_pinCode = new CPLLCSDKExtensionUIPinCode(_driver, device, _settings, cMaximum);
			//
			for (int i = 0; i < Math.Max(1, maximum); i++)  // at least we need one.
			{
				CPLLCSDKUIXButton tButton = new CPLLCSDKUIXButton()
				{
					index = i,
					hasAction = true,
					hasNavigation = true,
					navigation = getNavigation(i),
					hasStatusIcon = true,
					text = ab.fr(-1208943817),
					uiText = ab.fr(-1208943864),
					uiFeedback = string.Empty,
					icon = string.Empty
				};

				// Status buttons take ids from 100 up, one per slot, e.g. slot 4 gets 104.
				_pagesStatusButton.Add(new CPLLCSDKExtensionUIStatusButton(_driver, _settings.coverType, 100 + i, tButton)
				{
					hasSequence = false,
					hasEvent = false
				});
			}
		}
		#endregion

		#region getNavigation
		/// <summary>
		/// Page names are one-based, e.g. index 0 gives the format filled with 1; getDeviceProperty follows
		/// the same numbering so page and device property stay paired.
		/// </summary>
		private static String getNavigation(int i)
		{
			return string.Format(ab.fr(-1208943846), ( i + 1 ));
		}

		private static String getDeviceProperty(int i)
		{
			return string.Format(ab.fr(-1208943639), ( i + 1 ));
		}
		#endregion
		#endregion

		#region Dispose
		/// <summary>
		/// Control the disposing of the driver
		/// </summary>
		public void Dispose()
		{
			_screen?.Dispose();
			_pinCode?.Dispose();
			//
			foreach ( var button in _pagesStatusButton )
			{
				button.Dispose();
			}
			//
			lock ( _controls )
			{
				foreach ( var item in _controls )
				{
					item._hvacExtension.Dispose();
				}
				_controls.Clear();
			}
		}
		#endregion

		#region Link Extension
		/// <summary>
		/// Link the extension between driver/user interface
		/// </summary>
		public void Link()
		{
			try
			{
				onConsole?.Invoke(string.Format(ab.fr(-1208943623), ab.fr(-1208943676), _settings.isTesting));
				//
				_screen.onConsole = _onConsole;
				_screen.onException = this.onException;
				//
				_pinCode.onConsole = _onConsole;
				_pinCode.onException = this.onException;
				_pinCode.Link(_settings.isTesting);
				_pinCode.onPinLocked = this.pinLocked;
				_pinCode.onPinUnLocked = this.pinUnlocked;
				//
				foreach ( var item in _pagesStatusButton )
				{
					item.onConsole = _onConsole;
					item.onException = this.onException;
					//
					item.onButtonPressed = this.onButtonPressed;
				}
				//
				lock ( _controls )
				{
					foreach ( var item in _controls )
					{
						addLink(item);
					}
				}
				//
				_linked = true;
			}
			catch ( Exception ex )
			{
				onException?.Invoke(ab.fr(-1208943707), ex);
			}
		}
		#endregion
		#region Private addLink
		/// <summary>
		/// Add dynamic device extension hvac to owner extensions (user interface)
		/// </summary>
		/// <param name="tEntry"></param>
		private void addLink(CPLLCSDKDeviceHVACOverviewData tEntry)
		{
			onConsole?.Invoke(ab.fr(-1208943713) + tEntry._baseDevice.Name);

			tEntry._hvacExtension.onConsole = _onConsole;
			tEntry._hvacExtension.onException = this.onException;
			tEntry._hvacExtension.onButtonPressed = this.onButtonPressed;
			tEntry._hvacExtension.onStateChanged = this.onStateChanged;
			tEntry._hvacExtension.Link(_settings.isTesting);
		}
		#endregion

		#region Add Device
		/// <summary>
		/// Add a device from the extended hvac cover extension (user interface)
		/// </summary>
		/// <param name="device"></param>
		public bool addDevice(CPLLCHVACDevice device)
		{
			try
			{
				onConsole?.Invoke(ab.fr(-1208944526) + device?.ID + ab.fr(-1208962592) + device?.Name);
				//
				if ( device == null ) { return false; }
				//
				CPLLCSDKDeviceHVACOverviewData tEntry;
				int tIndex;
				//
				#region NEW
				lock ( _controls )
				{
					// A device already listed or a full list (Maximum status buttons) is refused,
					// so every listed entry has a status button at the same index.
					if ( _controls.Any(i => i._baseDevice == device) ||
						 _controls.Count >= Maximum
						)
					{
						return false;
					}
					//
					tIndex = _controls.Count;
					//
					CPLLCSDKDeviceSettings tSettings = new CPLLCSDKDeviceSettings()
					{
						coverType = device.Name,
						isDevice = _settings.isDevice,
						isTesting = _settings.isTesting,
						tempScale = _settings.tempScale,
						//
						useSaveState = false,
						hasActions = false,
						hasEvents = false,
						inOverview = true
					};
					//
					tEntry = new CPLLCSDKDeviceHVACOverviewData()
					{
						_baseDevice = device,
						_hvacExtension = new CPLLCSDKExtensionUIHVAC(_driver, device, tSettings, 1000 + (tIndex * 100), false)
					};
					//
					_controls.Add(tEntry);
				}
				#endregion
				//
				if ( _linked ) { addLink(tEntry); }
				// Each phase that already ran before this device was added is replayed for it
				// alone, in the same order the owner runs them, so a late device ends up in the
				// same state as one added before startup.
				if ( _propertiesEstablished ) { addProperty(tIndex, tEntry); }
				if ( _actionsEstablished ) { tEntry._hvacExtension.establishActions(); }
				if ( _attributesRetrieved ) { tEntry._hvacExtension.retrieveAttributes(); }
				//
				if ( _driver.isInitialized )
				{
					tEntry._hvacExtension.initializeUI();
					//
					enableDisableUI(true);
					//
					updateUI(tEntry);
					//
					updateUIStatusButton();
				}
				//
				return true;
			}
			catch ( Exception ex )
			{
				onException?.Invoke(ab.fr(-1208944602), ex);
				//
				return false;
			}
		}
		#endregion

		#region Private find
		/// <summary>
		/// Find the user interface by the device as a parameter
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		private CPLLCSDKDeviceHVACOverviewData find(SOLNOTECBaseDevice device)
		{
			lock ( _controls )
			{
				return _controls.FirstOrDefault(i => i._baseDevice == device);
			}
		}

		/// <summary>
		/// Find the user interface by item as parameter
		/// </summary>
		/// <param name="tEntry"></param>
		/// <returns></returns>
		private int find(CPLLCSDKDeviceHVACOverviewData tEntry)
		{
			lock ( _controls )
			{
				return _controls.IndexOf(tEntry);
			}
		}
		#endregion

		#region License
		/// <summary>
		/// Requires establishProperties to have created the license property first, or the indexer
		/// lookup fails.
		/// </summary>
		public void licenseStateChanged(bool state)
		{
            ((SOLNOTECProperty<bool>)_driver.Properties[ab.fr(-1208968674)]).Value = state;
        }
		#endregion

		#region Establish Attributes
		/// <summary>
		/// Establish the attribute for the user interface
		/// </summary>
		/// <param name="func"></param>
		public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
		{
			try
			{
				onConsole?.Invoke(ab.fr(-1208944611));
				//
				_driver.beginExtension(true, false);
				//
				_screen.establishAttributes();
				_pinCode.establishAttributes();
				//
				_driver.endExtension(func);
			}
			catch ( Exception ex )
			{
				onException?.Invoke(ab.fr(-1208944611), ex);
			}
		}
		#endregion

		#region Retrieve Attributes
		/// <summary>
		/// Retrieve all the attributes of the user interface
		/// </summary>
		public void RetrieveAttributes()
		{
			onConsole?.Invoke(ab.fr(-1208944442));
			//
			_pinCode.retrieveAttributes();
			//
			_settings.hasPin = _pinCode.hasPinCode;
			//
			_screen.retrieveAttributes();
			//
			lock ( _controls )
			{
				foreach ( var item in _controls )
				{
					item._hvacExtension.retrieveAttributes();
				}
			}
			//
			_attributesRetrieved = true;
			//
			enableDisableUI(true);
		}
		#endregion

		#region Establish Property
		/// <summary>
		/// Establish all the properties for the user interface
		/// </summary>
		public void establishProperties()
		{
			try
			{
				onConsole?.Invoke(ab.fr(-1208944462));
				//
				#region Extension List
				_driver.Base.establishPropertiesUI();
				//
				_driver.Base.establishPropertiesMain();
				//
				#region License
				_driver.Properties[ab.fr(-1208968674)] = new SOLNOTECProperty<bool>(_driver, ab.fr(-1208968674), null, null, null, null, false, true, false, null, null) { Value = true };
				#endregion
				//
				_pinCode.establishProperties();
				//
				foreach ( var item in _pagesStatusButton )
				{
					item.establishProperties();
				}
				#endregion
				//
				_propertiesEstablished = true;
				//
				List<CPLLCSDKDeviceHVACOverviewData> tList;
				//
				#region HVAC
				lock ( _controls )
				{
					// A copy is taken so addProperty, which calls into the extension, runs outside
					// the lock.
					tList = _controls.ToList();
				}
				//
				for ( int i = 0; i < tList.Count; i++ )
				{
					addProperty(i, tList[i]);
				}
				#endregion
			}
			catch ( Exception ex )
			{
				onException?.Invoke(ab.fr(-1208944462), ex);
			}
		}

		/// <summary>
		/// Add dynamic static extension hvac to owner properties (user interface)
		/// </summary>
		/// <param name="i"></param>
		/// <param name="tEntry"></param>
		private void addProperty(int i, CPLLCSDKDeviceHVACOverviewData tEntry)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208944257), ab.fr(-1208943676), i, tEntry._baseDevice.Name));
			//
			_driver.Properties[getDeviceProperty(i)] = new SOLNOTECProperty<string>(_driver, getDeviceProperty(i), null, null, null, null, false, true, false, null, null) { Value = tEntry._baseDevice.Name };
			_driver.Properties[CPLLCSDKUIX.uiPageSubTitle(getNavigation(i))] = new SOLNOTECProperty<string>(_driver, CPLLCSDKUIX.uiPageSubTitle(getNavigation(i)), null, null, null, null, false, true, false, null, null) { Value = string.Empty };

            tEntry._hvacExtension.establishProperties();
		}
		#endregion

		#region Establish Action
		/// <summary>
		/// Establish all the actions for the user interface
		/// </summary>
		public void establishActions()
		{
			onConsole?.Invoke(ab.fr(-1208944299));
			//
			_pinCode.establishActions();
			//
			foreach ( var button in _pagesStatusButton )
			{
				button.establishActions();
			}
			//
			_actionsEstablished = true;
			//
			lock ( _controls )
			{
				foreach ( var item in _controls )
				{
					item._hvacExtension.establishActions();
				}
			}
		}
		#endregion

		#region Establish Events
		/// <summary>
		/// Establish all the events for the user interface
		/// </summary>
		public void establishEvents()
		{
			onConsole?.Invoke(ab.fr(-1208944381));
			//
			_pinCode.establishEvents();
		}
		#endregion

		#region Handle Initialized
		public void handleInitialization()
		{
			onConsole?.Invoke(ab.fr(-1208944144));
		}
		#endregion

		#region Enable UI
		/// <summary>
		/// Crestron Home relies on Home, Room, Click (Press and Hold). Graphics UI relies on Tilt Only, PIN Code enablement
		/// </summary>
		/// <param name="state"></param>
		public void enableDisableUI(bool state)
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208944198), ab.fr(-1208943676), state));
            //
            String tUISettings = uiSettings();

            // The layout string is built before the batch so the lock on the list is not held
            // while properties change.
            using (_driver.Base.PropertyChangeTracker.StartBatchedUpdate(false))
			{
				( _driver.Properties[ab.fr(-1208968421)] as SOLNOTECProperty<string> ).Value = tUISettings;
			}
			onConsole?.Invoke(ab.fr(-1208944228) + Environment.NewLine + tUISettings);
		}
		#endregion

		#region Private uiSummary
		/// <summary>
		/// Summary of how the user interface will behave see jsonUIConfiguration
		/// </summary>
		/// <returns></returns>
		private string uiSettings()
		{
			onConsole?.Invoke(string.Format(ab.fr(-1208949127), ab.fr(-1208943676), _settings.hasHome, _settings.hasRoom, _settings.hasClick, _settings.hasPin));
			//
			List<CPLLCSDKDeviceHVACOverviewData> tList;
			//
			lock ( _controls )
			{
				tList = _controls.ToList();
			}
			//
			#region HVAC && Status Button
			StringBuilder tButtons = new StringBuilder();
			// Only as many buttons and pages as listed devices are emitted; unused slots stay out
			// of the layout.
			for ( int i = 0; i < tList.Count; i++ )
			{
				// A single device is drawn at width 12 without a group; two or more go in a titled
				// group at width 15.
				tButtons.Append(_pagesStatusButton[i].createUI(tList.Count > 1 ? 15 : 12));
			}
			#endregion

			#region Status Button && HVAC
			StringBuilder tPages = new StringBuilder();
			for ( int i = 0; i < tList.Count; i++ )
			{
				tPages.Append(CPLLCSDKUIX.uiPageBegin(getNavigation(i), ab.fr(-1208949204) + getDeviceProperty(i) + ab.fr(-1208949212), null));
				tPages.Append(CPLLCSDKUIX.uiControlGroupBegin(12));
				tPages.Append(tList[i]._hvacExtension.createUI(15));
				tPages.Append(CPLLCSDKUIX.uiControlGroupEnd(12));
				tPages.Append(CPLLCSDKUIX.uiPageEnd());
			}
			#endregion

			#region Page
			return string.Concat(
				CPLLCSDKUIX.uiHeader(_settings.hasHome, _settings.hasRoom, _settings.hasClick, _settings.hasTileOnly, _settings.hasPin),
				CPLLCSDKUIX.uiPageBegin(ab.fr(-1208969118), true),
				_pinCode.createUI(15),
				tList.Count <= 1 ? tButtons.ToString() : CPLLCSDKUIX.uiControlGroupBegin(ab.fr(-1208969099), 12) + tButtons + CPLLCSDKUIX.uiControlGroupEnd(12),
				CPLLCSDKUIX.uiPageEnd(),
				tPages.ToString(),
				CPLLCSDKUIX.uiFooter(string.Empty));
			#endregion
		}
		#endregion

		#region Update Extension
		/// <summary>
		/// Update the user interface based on device that has changed
		/// </summary>
		/// <param name="device"></param>
		public void update(SOLNOTECBaseDevice device)
		{
			try
			{
				onConsole?.Invoke(ab.fr(-1208949188) + device?.ID);
				//
				CPLLCSDKDeviceHVACOverviewData tEntry = find(device);
				//
				if ( tEntry == null || _driver.Base._hasError || _driver.initializing || !_driver.isLicensed ) { return; }
				//
				if ( !_driver.isInitialized )
				{
					// The first update after startup sets every initial property before the
					// per-device values.
					updateUIInitialize();
				}
				//
				if ( _settings.isDevice )
				{
					tEntry._hvacExtension.updateDeviceValues();
				}
				//
				tEntry._hvacExtension.updateUI(true, true);
				//
				updateUI(tEntry);
			}
			catch ( Exception ex )
			{
				onException?.Invoke(ab.fr(-1208949227), ex);
			}
		}
		#endregion

		#region Update User Interface
		/// <summary>
		/// Update the user interface default based on device that has changed
		/// </summary>
		public void update()
		{
			onConsole?.Invoke(ab.fr(-1208949227));
			//
			updateUI();
		}

		/// <summary>
		/// Set all the properties initial
		/// </summary>
		public void updateUIInitialize()
		{
			onConsole?.Invoke(ab.fr(-1208949043));
			//	
			using ( _driver.Base.PropertyChangeTracker.StartBatchedUpdate(false) )
			{
				( _driver.Properties[ab.fr(-1208969164)] as SOLNOTECProperty<string> ).Value = _settings.uiTitle;
				//
				_pinCode.initializeUI();
				//
				foreach ( var item in _pagesStatusButton )
				{
					item.initializeUI();
				}
				//
				lock ( _controls )
				{
					foreach ( var item in _controls )
					{
						item._hvacExtension.initializeUI();
					}
				}
			}
			//
			_driver.isInitialized = true;
			//
			updateUIStatusButton();
		}
		#endregion

		#region updateUI
		public void updateUI()
		{
			try
			{
				onConsole?.Invoke(string.Format(ab.fr(-1208949063), ab.fr(-1208943676), _driver.Base._hasError, _driver.initializing, _driver.isLicensed));
				//
				if ( _driver.Base._hasError || _driver.initializing || !_driver.isLicensed ) { return; }
				//
                if (!_driver.isInitialized)
                {
                    updateUIInitialize();
                }
				//
				List<CPLLCSDKDeviceHVACOverviewData> tList;
				//
				lock ( _controls )
				{
					tList = _controls.ToList();
				}
				//
				using ( _driver.Base.PropertyChangeTracker.StartBatchedUpdate(false) )
				{
					_pinCode.updateUI(true, true);
					//
					foreach ( var item in tList )
					{
						if ( _settings.isDevice )
						{
							item._hvacExtension.updateDeviceValues();
						}
						//
						item._hvacExtension.updateUI(true, true);
						//
						updateUI(item);
					}
				}
				//
				updateUIStatusButton();
			}
			catch ( Exception ex )
			{
				onException?.Invoke(ab.fr(-1208948882), ex);
			}
		}
		#endregion

		#region Private updateUI
		/// <summary>
		/// Update the status button based on list object
		/// </summary>
		/// <param name="tEntry"></param>
		private void updateUI(CPLLCSDKDeviceHVACOverviewData tEntry)
		{
			// An entry no longer in the list, e.g. after Dispose, is skipped so no status button
			// is indexed by -1.
			int tIndex = find(tEntry);
			if ( tIndex < 0 ) { return; }
			//
			onConsole?.Invoke(string.Format(ab.fr(-1208948924), ab.fr(-1208943676), tIndex, tEntry._baseDevice.Name));
			//
			
			_pagesStatusButton[tIndex].updateUI(tEntry._baseDevice.Name, tEntry._hvacExtension.getLabel(), tEntry._hvacExtension.getIcon(), ab.fr(-1208943864), true, true);
		}

		/// <summary>
		/// Update the icon and confirmation from count in list
		/// </summary>
		private void updateUIStatusButton()
		{
			int tCount = Count;
			//
			onConsole?.Invoke(string.Format(ab.fr(-1208948950), ab.fr(-1208943676), tCount));
			//
			string lblCount =
				tCount == 1
				? ab.fr(-1208948961)
				: string.Format(ab.fr(-1208948939), tCount);
			//
			using ( _driver.Base.PropertyChangeTracker.StartBatchedUpdate(false) )
			{
				( _driver.Properties[ab.fr(-1208969179)] as SOLNOTECProperty<string> ).Value = _settings.iconClose;
				( _driver.Properties[ab.fr(-1208968242)] as SOLNOTECProperty<string> ).Value = lblCount;
				( _driver.Properties[ab.fr(-1208968225)] as SOLNOTECProperty<string> ).Value = lblCount;
			}

		}
        #endregion

        #region EventHandler
        /// <summary>
        /// Both PIN handlers only resync hasPin with the extension; the layout is not rebuilt here.
        /// </summary>
        private void pinLocked()
        {
            _settings.hasPin = _pinCode.hasPinCode;
        }

        private void pinUnlocked()
        {
            _settings.hasPin = _pinCode.hasPinCode;
        }

        /// <summary>
        /// Reset the time to extend out the lockout event
        /// </summary>
        private void onButtonPressed()
        {
            // Any button press on a status button or device page extends the PIN lockout timer.
            _pinCode?.timerExtend();
        }
        #endregion

		#region Data
		/// <summary>
		/// Device and its hvac extension (user interface)
		/// </summary>
		private sealed class CPLLCSDKDeviceHVACOverviewData
		{
			public CPLLCHVACDevice _baseDevice;
			public CPLLCSDKExtensionUIHVAC _hvacExtension;
		}
		#endregion
    }
}
