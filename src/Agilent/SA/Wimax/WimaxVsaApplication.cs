/*
 * Hosts WiMAX vector signal analysis inside the instrument framework. Initialize writes marker,
 * trace and data-register counts into the data dictionary, runs the base initialization, registers
 * the application state factory, creates and adds a single WimaxMeasurement, builds the parameter
 * sharing table and then subscribes to license changes. License information flows through
 * SetMeasurementLicense into data dictionary parameters, both at startup and from the license
 * callback. Preset is guarded against re-entry and reapplies the license afterwards. DoStart fixes
 * the external gain parameters before handing over to the base start.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Plugins.External;
using Agilent.SA.Utility;
using Agilent.SA.Application;
using Agilent.SA.Types;
using Agilent.SA.MessageDispatcher.ExternalProcess;
using Keysight.SA.Data;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses.WimaxVsa;
using Agilent.SA.UI.VSA.Common;
using Agilent.SA.Measurements.Wimax;
using Keysight.Ccl.Api.UI.Scpi;
using Agilent.Physics;
using Xsa.Measurement.Core;

namespace Agilent.SA.Wimax
{
    public class WimaxVsaApplication : VsaApplicationBase
    {
        #region private variables and constants
        /// <summary>
        /// These counts go into the data dictionary before base.Initialize runs; the trace count is
        /// later overwritten by the license's trace count on the first license call.
        /// </summary>
        private const int NUM_MARKERS = 12;
        private const int NUM_TRACES = 4;
        private const int NUM_DATAREGISTERS = 8;
        private IMessageService _msgService = null;
        /// <summary>
        /// Set by the first SetMeasurementLicense call, so the license's trace count is written
        /// only once; later license changes update only the playback and level values.
        /// </summary>
        private bool _hasBeenLicensed = false;
        /// <summary>
        /// Guard that makes a nested Preset call return at once while a preset is running.
        /// </summary>
        private bool _isPresetting = false;
        #endregion

        #region constructor
        public WimaxVsaApplication()
        {
            this.ApplicationName = "WIMAXVSA";
            HelpContext = 29988;
        }
        #endregion

        #region IApplication overrides
        public override void Initialize(IApplicationInfo appInfo, string measName)
        {
            // The explicit cast throws InvalidCastException if the SA physics request factory is
            // not a PhysicsRequestFactory; the measurement created below needs the concrete type.
            IPhysicsRequestFactories physReqFactories = InstrumentServiceProvider.GetService<IPhysicsRequestFactories>();
            PhysicsRequestFactory physicsRequestFactory = (PhysicsRequestFactory)physReqFactories.SAPhysicsRequestFactory;

            InitVsaApplicationCommon(DataDictionary);    // initialize common settings in VSA Framework BEFORE calling base.initialize()

            base.Initialize(appInfo, measName);

            //create state factory and add it to the list
            using (StateFactoryManager sfm = new StateFactoryManager(DataDictionary, _scpiExtender))
            {
                //note that app state factory must be added at index 0 for proper state management
                sfm.Add(new AppStateFactory(this), true);
            }

            // get messge service always. otherwise wimax-vsa crashes when run as stand-alone application
            _msgService = InstrumentServiceProvider.GetService<IMessageService>();

            // First license pass: _hasBeenLicensed is still false here, so NumTraces is replaced
            // by the license's value; if the lookup fails, the empty license is applied.
            SetMeasurementLicense();

            MeasConfig config = new MeasConfig();

            WimaxMeasurement measSA = new WimaxMeasurement(physicsRequestFactory, this, _msgService, config);

            AddMeasurement(measSA);

            // Sharing is set up only after this point, once every measurement has been added.
            SetDefaultOrSelectedMeasurement(measSA, measName);

            InitializeParameterSharing(); // MUST re-initialize after adding all measurements to the Application/Framework

            // Any failure in getting the handler or subscribing is swallowed; the application then
            // keeps the license applied above and never receives change callbacks.
            try
            {
                ILogicalLicenseHandler license = LicenseHandlerHelper.GetLicenseHandler();
                license.Subscribe("WIMAXVSA", WimaxVsaLicense_StateChanged);
                // Second pass after subscribing; NumTraces is not touched again because
                // _hasBeenLicensed is already true.
                SetMeasurementLicense();
            }
            catch
            {
            }

            // Display hookup comes last, after the measurement container holds the measurement.
            VxaUxaUtil.ConnectMeasToDisplay(this._measurementContainer);
        }

        private void InitVsaApplicationCommon(IDataDictionary dict)
        {
            // Both of these should be set before calling base.Initialize() because we need the DataDictionary
            // settings and services to be initialized there (AmplitudeUnits comes to mind)
            dict[Agilent.SA.Measurements.VSA.NameStringMarker.NumMarkers] = NUM_MARKERS;
            dict[NameStringTrace.NumTraces] = NUM_TRACES;
            dict[NameStringApp.NumDataRegisters] = NUM_DATAREGISTERS;
            dict[NameStringApp.StepDataRegisters] = new DataRegistersStep(NUM_DATAREGISTERS);
        }

        #region Application license methods

        /// <summary>
        /// Adds the measurement to one of the two caller-owned lists, chosen by enable; a null
        /// measurement is ignored and touches neither list.
        /// </summary>
        private void EnableMeasurement(IMeasurement meas, bool enable, ArrayList listEnable, ArrayList listDisable)
        {
            if (meas == null)
                return;

            if (enable)
                listEnable.Add(meas);
            else
                listDisable.Add(meas);
        }

        /// <summary>
        /// Any exception from the handler lookup or query becomes null, which SetMeasurementLicense
        /// treats as unlicensed.
        /// </summary>
        private ILogicalLicenseInfo GetLicenseInfo
        {
            get
            {
                try
                {
                    ILogicalLicenseHandler license = LicenseHandlerHelper.GetLicenseHandler();
                    return license.GetLicenseInfo("WIMAXVSA");
                }
                catch
                {
                    return null;
                }
            }
        }

        private void SetMeasurementLicense()
        {
            SetMeasurementLicense(GetLicenseInfo);
        }

        /// <summary>
        /// Applies a license to the dictionary: playback follows IsPlayback, and the level is
        /// shifted down by one and clamped at zero, so level 3 gives 2 while levels 1 and 0 both
        /// give 0.
        /// </summary>
        private void SetMeasurementLicense(ILogicalLicenseInfo info)
        {
            // The empty license is kept unless the info exists, its state is on, and its property
            // really holds a WimaxVsaLicenses value.
            WimaxVsaLicenses license = WimaxVsaLicenses.Empty();

            if (info != null
                && info.State
                && info.Property != null
                && info.Property.ValueType == typeof(WimaxVsaLicenses))
            {
                license = (WimaxVsaLicenses)info.Property.ValueAsObject;
            }

            if (!_hasBeenLicensed)
            {
                DataDictionary[NameStringTrace.NumTraces] = license.NumTraces;
            }

            (DataDictionary[NameStringApp.PlaybackEnabled] as IBooleanParameter).Value = license.IsPlayback;
            (DataDictionary[NameStringApp.LicenseLevel] as IEnumParameter).Value = (AppLicenseLevel)Math.Max((int)license.Level - 1, 0);

            _hasBeenLicensed = true;
        }
        #endregion

        /// <summary>
        /// Skips the preset if one is already running in this application or in the current VSA
        /// measurement, which avoids repeated work.
        /// </summary>
        public override void Preset(bool ieee)
        {
            // avoid unnecessary repetition
            if (_isPresetting)
            {
                return;
            }
            VsaMeasurementBase vsaMeas = CurrentMeasurement as VsaMeasurementBase;
            if (vsaMeas != null)
            {
                if (vsaMeas.IsMeasPresetting == true)
                {
                    return;
                }
            }
            try
            {
                // The flag is set before base.Preset so that calls coming back in during the
                // preset return early; finally clears it even if the preset throws.
                _isPresetting = true;

                base.Preset(ieee);

                // Writes the license-driven playback and level values again after the base preset.
                SetMeasurementLicense();
            }
            finally
            {
                _isPresetting = false;
            }
        }

        #region Parameter sharing
        private void InitializeParameterSharing()
        {
            // The first part of this whole sharing table intialization determines which parameters are shared
            // between measurements.
            NameValueCollection collection = VsaMeasurementBase.SharingCollection(DataDictionary);
            // Each parameter the measurement base marks as shared gets a SharingInfo entry built
            // from its collection value.
            foreach (string key in collection.Keys)
            {
                _sharingTable.Add(key, new SharingInfo(collection[key]));
            }

            // Add BTA output and ext trigger input sharing, since we don't want state sharing to
            // require persistence of these system level parameters, but we want them to be shared.
            BackplaneTriggerParamSharing.AddSharingInfo(_sharingTable);
            // The trigger entries are added after the measurement entries and before Configure, so
            // state sharing sees the complete table.
            InternalTriggerParamSharing.AddSharingInfo(_sharingTable);

            // Now configure the state sharing
            StateSharing.Configure(this, _sharingTable);
        }
        #endregion
        #endregion

        #region license callback handler
        /// <summary>
        /// Events whose arguments are not LogicalLicenseChangedEventArgs are ignored; otherwise the
        /// new info is applied without touching the trace count.
        /// </summary>
        private void WimaxVsaLicense_StateChanged(object sender, EventArgs e)
        {
            LogicalLicenseChangedEventArgs args = e as LogicalLicenseChangedEventArgs;
            if (args != null)
            {
                SetMeasurementLicense(args.Info);
            }
        }
        #endregion

        #region Main method, for standalone testing of Wimax-VSA App

        [STAThread]
        static void Main()
        {
            // Run standalone, the program only shows this message and exits.
            MessageBox.Show("WiMAX Application must be launched from xSA.exe");
        }
        #endregion

        #region SCPI commands
        
        #region Query methods

        #region properties useful for debugging
        // useful property for debugging
        private VsaMeasurementBase VsaMeas
        {
            get
            {
                // Null when the current measurement is not a VsaMeasurementBase.
                return (CurrentMeasurement as VsaMeasurementBase);
            }
        }
        #endregion
        #endregion

        protected override void AddScpi(ScpiTree theTree)
        {
            // The base commands are registered first, then the INIT, pause and resume commands are
            // added to the same tree.
            base.AddScpi(theTree);
            // Add methods for INIT or PAU or RES. Other Apps get PAU or RES from somewhere else.
            // Wimax is the only one that needs INIT too.
            base.AddInitPauResCommands(theTree);
           
        }
        #endregion
        
        protected override void DoStart()
        {
            // Each external gain parameter is looked up by name; a missing key or a parameter of
            // another type is skipped silently.
            IRelativeAmplitudeParameter extGainPreampDb = (this.DataDictionary["ExtGainPreampDb"] as IRelativeAmplitudeParameter);
            if (extGainPreampDb != null)
            {
                extGainPreampDb.Enabled = true;
            }
            // Only the preamp gain stays enabled; the MS and BTS gain and loss parameters below
            // are all disabled.
            IRelativeAmplitudeParameter extGainMsDb = (this.DataDictionary["ExtGainMsDb"] as IRelativeAmplitudeParameter);
            if (extGainMsDb != null)
            {
                extGainMsDb.Enabled = false;
            }

            IRelativeAmplitudeParameter extGainBtsDb = (this.DataDictionary["ExtGainBtsDb"] as IRelativeAmplitudeParameter);
            if (extGainBtsDb != null)
            {
                extGainBtsDb.Enabled = false;
            }

            IRelativeAmplitudeParameter extGainMsLossDb = (this.DataDictionary["ExtGainMsLossDb"] as IRelativeAmplitudeParameter);
            if (extGainMsLossDb != null)
            {
                extGainMsLossDb.Enabled = false;
            }

            IRelativeAmplitudeParameter extGainBtsLossDb = (this.DataDictionary["ExtGainBtsLossDb"] as IRelativeAmplitudeParameter);
            if (extGainBtsLossDb != null)
            {
                extGainBtsLossDb.Enabled = false;
            }

            // The gain mode is reset to DoNotIncludeGainSg on every start.
            IEnumParameter extGainEnum = (this.DataDictionary["ExtGainEnum"] as IEnumParameter);
            if (extGainEnum != null)
            {
                extGainEnum.Value = ExtGain.DoNotIncludeGainSg;
            }

            // The base start runs last, so it sees the gain settings made above.
            base.DoStart();
        }
    }
}
