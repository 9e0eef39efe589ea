// Tests of the WiMAX application, its display and its Mode Setup panels, joined as the host joins
// them: each test starts from an initialized and started application.
using System.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.Wimax;
using Agilent.SA.Types;
using Agilent.SA.UI.VSA.SoftPanels;
using Agilent.SA.Utility;
using Xunit;

namespace Agilent.SA.Wimax.Tests
{
    /// <summary>
    /// xUnit builds a new instance of this class for each test, so every test gets its own
    /// application, already initialized and started by the constructor.
    /// </summary>
    public class WimaxVsaApplicationTests
    {
        private readonly WimaxVsaApplication _app = new WimaxVsaApplication();

        public WimaxVsaApplicationTests()
        {
            // Both arguments are null, so these tests run the application without whatever those
            // two parameters would otherwise supply; Start follows because the Start_ test expects
            // gains reset and the measurement running as soon as construction ends.
            _app.Initialize(null, null);
            _app.Start();
        }

        #region helpers
        private IDataDictionary Data { get { return _app.DataDictionary; } }
        /// <summary>
        /// A hard cast: if the current measurement is not a VsaMeasurementBase, every test using
        /// Meas fails here with InvalidCastException.
        /// </summary>
        private VsaMeasurementBase Meas { get { return (VsaMeasurementBase)_app.CurrentMeasurement; } }
        /// <summary>
        /// The cast also fails the test when the entry holds another parameter type.
        /// </summary>
        private IBooleanParameter Playback { get { return (IBooleanParameter)Data[NameStringApp.PlaybackEnabled]; } }

        private IEnumParameter Param(string name)
        {
            return (IEnumParameter)Data[name];
        }

        private IRelativeAmplitudeParameter Gain(string name)
        {
            return (IRelativeAmplitudeParameter)Data[name];
        }

        /// <summary>
        /// Builds a fresh display on each call and presses Mode Setup, so the returned display
        /// always starts with Mode Setup as its active panel.
        /// </summary>
        private WimaxVsaAppDisplay ModeSetup()
        {
            WimaxVsaAppDisplay display = new WimaxVsaAppDisplay(new InstrumentStyle(), _app);
            display.PressModeSetup();
            return display;
        }

        /// <summary>
        /// Matches the key's internal name (the underscore names), not its label; the null check
        /// skips empty key slots, and Find returns null when no key matches.
        /// </summary>
        private static SoftKey Key(WimaxVsaAppDisplay display, string name)
        {
            return display.SoftPanels.Active.Keys.Find(k => k != null && k.Name == name);
        }
        #endregion

        #region Application, display and panels
        [Fact]
        public void Initialize_MakesWimaxCurrentWithTheEmptyLicence()
        {
            Assert.Equal("WIMAXVSA", _app.Name);
            Assert.Equal(WimaxMeasurement.MeasName, _app.CurrentMeasurement.Name);
            // The counts checked are 12 markers, 8 data registers and 4 traces.
            Assert.Equal(12, Data[NameStringMarker.NumMarkers]);
            Assert.Equal(8, Data[NameStringApp.NumDataRegisters]);
            Assert.Equal(4, Data[NameStringTrace.NumTraces]);
            Assert.False(Playback.Value);
            Assert.Equal(AppLicenseLevel.Basic, Param(NameStringApp.LicenseLevel).Value);
        }

        [Fact]
        public void Start_ResetsExternalGainsAndRunsMeasurement()
        {
            // Of the five external gains, only the preamp gain is left enabled after Start.
            Assert.True(Gain("ExtGainPreampDb").Enabled);
            Assert.All(new[] { "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" }, name => Assert.False(Gain(name).Enabled));
            Assert.Equal(ExtGain.DoNotIncludeGainSg, Param("ExtGainEnum").Value);
            Assert.Equal("Running", Meas.State);
        }

        [Fact]
        public void Scpi_InitPauseResumeDriveTheMeasurement()
        {
            // Send returns whether the command was taken; the later sends mix a leading colon and
            // upper and lower case, and only the final state is checked.
            Assert.True(_app.Scpi.Send("PAUS"));
            Assert.Equal("Paused", Meas.State);
            _app.Scpi.Send("INIT");
            Assert.Equal("Running", Meas.State);
            _app.Scpi.Send(":PAUSe");
            _app.Scpi.Send("RESume");
            Assert.Equal("Running", Meas.State);
        }

        [Fact]
        public void Preset_RestoresDefaultsAndLicenceButKeepsTraceCount()
        {
            // Both a parameter that Preset restores (the standard) and one it must keep (the trace
            // count) are changed first, so the asserts below can tell the two apart.
            Param(NameStringDemodWMAN.Std).Value = WimaxStandards.Sta80216a;
            Data[NameStringTrace.NumTraces] = 2;
            _app.Preset(false);
            Assert.Equal(WimaxStandards.Sta80216d, Param(NameStringDemodWMAN.Std).Value);
            Assert.False(Playback.Value);
            Assert.Equal(AppLicenseLevel.Basic, Param(NameStringApp.LicenseLevel).Value);
            Assert.Equal(2, Data[NameStringTrace.NumTraces]);
        }

        [Fact]
        public void Display_ConnectsViewRegistersPanelsAndDisconnectsOnDispose()
        {
            // The service comes from a shared provider, so its panels are cleared first; the
            // asserted entries can then only have been added by this display.
            SaveRecallService saveRecall = InstrumentServiceProvider.GetService<SaveRecallService>();
            saveRecall.Panels.Clear();
            // The using block disposes the display before the last assert, which checks that
            // disposal cleared the measurement's link back to it.
            using (WimaxVsaAppDisplay display = new WimaxVsaAppDisplay(new InstrumentStyle(), _app))
            {
                Assert.IsType<WimaxMeasViewContainer>(display.ActiveMeasurementView);
                Assert.Same(display, Meas.Display);
                Assert.IsType<ExportDataPanel>(saveRecall.Panels["Export WIMAXVSA"]);
                Assert.IsType<ImportDataPanel>(saveRecall.Panels["Import WIMAXVSA"]);
                // The recall panel is looked up from a provider shared by all panels, and its
                // trace update button must be hidden for this application.
                Assert.False(((RecallPanel)PanelBase.AppPanelProvider[typeof(RecallPanel)]).TraceUpdateButton.Visible);
            }
            Assert.Null(Meas.Display);
        }

        [Fact]
        public void ModeSetup_ShowsItsKeysAndTheStandardMenuSetsStd()
        {
            WimaxVsaAppDisplay display = ModeSetup();
            Assert.Equal("Mode Setup", display.SoftPanels.Active.Title);
            // The null entry stands for an empty key slot, which is why the label selector uses ?.
            Assert.Equal(new[] { "Standard", "Standard BW", null, "Mirror Spectrum", "Fixed EQ", "IF Path" }, display.SoftPanels.Active.Keys.Select(k => k?.LabelText1));
            Assert.Equal(new[] { "802.16a", "802.16d" }, Key(display, "_standard").Items.Select(i => i.Value));
            // The standard bandwidth list is checked by position: its eighteenth item, index 17,
            // is "28 MHz".
            Assert.Equal("28 MHz", Key(display, "_standardBw").Items[17].Value);
            Assert.Equal(new[] { "Off", "On" }, Key(display, "_mirror").Items.Select(i => i.Value));
            Assert.Equal("B25M", Key(display, "_IFPathSelection_Btn").Readback1);

            // Pressing Standard opens a submenu; picking an item there sets Std and returns to
            // Mode Setup, as the last assert checks.
            display.SoftPanels.Press("Standard");
            display.SoftPanels.Press("802.16a");
            Assert.Equal(WimaxStandards.Sta80216a, Param(NameStringDemodWMAN.Std).Value);
            Assert.Equal("Mode Setup", display.SoftPanels.Active.Title);
        }

        [Fact]
        public void FixedEq_ShowsModeSetupStringsAndSetsModeAndRegister()
        {
            WimaxVsaAppDisplay display = ModeSetup();
            display.SoftPanels.Press("Fixed EQ");
            Assert.Equal("Fixed EQ", display.SoftPanels.Active.Title);
            Assert.Equal("Mode", Key(display, "_mode").LabelText1);
            Assert.Equal(new[] { "Off", "Normal", "Inverted" }, Key(display, "_mode").Items.Select(i => i.Value));
            Assert.Equal("Register", Key(display, "_reg").LabelText1);
            Assert.Equal("D6", Key(display, "_reg").Items[5].Value);

            // Select picks an item by the key's internal name and the item's value, and returns
            // true when both are found.
            Assert.True(display.SoftPanels.Select("_mode", "Inverted"));
            Assert.True(display.SoftPanels.Select("_reg", "D2"));
            Assert.Equal(FixedEQMode.Inverted, Param(NameStringNewMeas.FixedEQMode).Value);
            Assert.Equal(RegisterNum.D2, Param(NameStringMeas.EqualizeReg).Value);
        }

        [Fact]
        public void RegisterList_SetsEqualizeReg()
        {
            WimaxVsaAppDisplay display = ModeSetup();
            // Press accepts a key's internal name ("_fixedEq") as well as its label text ("Fixed
            // EQ").
            display.SoftPanels.Press("_fixedEq");
            display.SoftPanels.Press("_reg");
            Assert.Equal("Register", display.SoftPanels.Active.Title);
            display.SoftPanels.Press("D3");
            Assert.Equal(RegisterNum.D3, Param(NameStringMeas.EqualizeReg).Value);
            Assert.Equal("Fixed EQ", display.SoftPanels.Active.Title);
        }

        [Fact]
        public void IFPath_Hides160MAndTheChoiceShowsInModeSetup()
        {
            WimaxVsaAppDisplay display = ModeSetup();
            display.SoftPanels.Press("IF Path");
            Assert.False(Key(display, "_B160M_Button").Visible);
            Assert.True(Key(display, "_B40M_Button").Visible);
            // After B40M is chosen, Mode Setup is pressed again so the readback is read from that
            // panel's key.
            display.SoftPanels.Press("_B40M_Button");
            display.PressModeSetup();
            Assert.Equal("B40M", Key(display, "_IFPathSelection_Btn").Readback1);
        }
        #endregion

        #region Guards and edge cases
        [Fact]
        public void LicenceChange_AppliesPlaybackAndLevelButKeepsTraceCount()
        {
            // Trace count, playback and licence level are all moved off their defaults so that one
            // licence change can show which of them it resets.
            Data[NameStringTrace.NumTraces] = 2;
            Playback.Value = true;
            Param(NameStringApp.LicenseLevel).Value = AppLicenseLevel.Advanced;
            ((LicenseHandlerHelper)LicenseHandlerHelper.GetLicenseHandler()).RaiseLicenseChanged("WIMAXVSA");
            Assert.False(Playback.Value);
            Assert.Equal(AppLicenseLevel.Basic, Param(NameStringApp.LicenseLevel).Value);
            Assert.Equal(2, Data[NameStringTrace.NumTraces]);
        }

        [Fact]
        public void Preset_IsIgnoredDuringAPresetOrAMeasurementPreset()
        {
            // A preset arriving while the application presets.
            Param("ExtGainEnum").ValueChanged += (s, e) =>
            {
                Gain("ExtGainMsDb").Enabled = false;
                _app.Preset(false);
            };
            _app.Preset(false);
            // If the nested Preset had run, it could have undone the disable made in the handler;
            // the assert expects the disabled flag to survive.
            Assert.False(Gain("ExtGainMsDb").Enabled);

            // A preset arriving while the measurement presets.
            Param(NameStringDemodWMAN.Std).Value = WimaxStandards.Sta80216a;
            Param(NameStringDemodWMAN.Std).ValueChanged += (s, e) => _app.Preset(false);
            Meas.Preset();
            Assert.False(Gain("ExtGainMsDb").Enabled);
        }

        [Fact]
        public void Start_SkipsAMissingGainAndSetsTheOthers()
        {
            // Preset, then clear the ExtGainMsDb entry and start again: Start must tolerate the
            // missing entry and still reset the remaining gains and the gain choice.
            _app.Preset(false);
            Data["ExtGainMsDb"] = null;
            _app.Start();
            Assert.False(Gain("ExtGainBtsLossDb").Enabled);
            Assert.Equal(ExtGain.DoNotIncludeGainSg, Param("ExtGainEnum").Value);
        }

        [Fact]
        public void IFPathReadback_FollowsChangesOnlyWhileModeSetupIsActive()
        {
            WimaxVsaAppDisplay display = ModeSetup();
            SoftKey ifPath = Key(display, "_IFPathSelection_Btn");
            // While Mode Setup is active, a change to the IF path parameter shows up at once in
            // the key's readback.
            Param(NameStringIFPath.VsaIFPathMode).Value = IFPathMode.B40M;
            Assert.Equal("B40M", ifPath.Readback1);
            // Once Fixed EQ is the active panel, the later change to B25M must leave the readback
            // at B40M.
            display.SoftPanels.Press("Fixed EQ");
            Param(NameStringIFPath.VsaIFPathMode).Value = IFPathMode.B25M;
            Assert.Equal("B40M", ifPath.Readback1);
        }
        #endregion
    }
}
