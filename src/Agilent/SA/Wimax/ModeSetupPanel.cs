/*
 * Builds the soft-key menus for WiMAX mode setup. ModeSetupPanel offers the standard and
 * standard-bandwidth keys, and adds three more only when a measurement exists: spectrum mirroring,
 * a branch into FixedEqPanel, and an IF path key. Each key is bound to a parameter looked up in
 * the shared data dictionary. FixedEqPanel's register key and the RegisterNameOneOfNMenuPanelInfo
 * submenu both read the EqualizeReg parameter, so they show one setting. ModeSetupPanel keeps the
 * IF path key's readback matched to the VsaIFPathMode parameter through an event handler that is
 * connected and disconnected together with the panel's events.
 */
using System.Resources;

namespace Agilent.SA.Wimax
{
    using Agilent.SA.Application;
    using Agilent.SA.AppCommon;
    using Agilent.SA.InstInterfaces;
    using Agilent.SA.Measurements;
    using Agilent.SA.Measurements.VSA;
    using Agilent.SA.Measurements.Wimax;
    using Agilent.SA.Types;
    using Agilent.SA.UI.VSA.Common;
    using Agilent.SA.Utils;
    using Keysight.SA.Data;
    using System;

    public class FixedEqPanel : VsaPanelBase
    {
        #region Data members

        private IOneOfNMenuSoftKeyInfo _mode;
        private IOneOfNMenuSoftKeyInfo _reg;

        #endregion

        public FixedEqPanel(IDataDictionary data)
            : base(data)
        {
        }

        protected override void InitializePanel()
        {
            base.InitializePanel();

            // ResourceMgr builds a new ResourceManager on every read, so it is fetched once here
            // and reused for every label below.
            ResourceManager res = ResourceMgr;

            HelpContext = 25883;

            // ==================== Off, Normal, Inverted ======================= //
            _mode.ButtonStyle = OneOfNBranchStyle.SelectAction;
            _mode.Add(FixedEQMode.Off, ResString(res, "FixedEQMode_Off"));
            _mode.Add(FixedEQMode.Normal, ResString(res, "FixedEQMode_Normal"));
            _mode.Add(FixedEQMode.Inverted, ResString(res, "FixedEQMode_Invert"));
            // The as cast yields null instead of throwing when the FixedEQMode entry is some other
            // parameter type.
            _mode.Param = _dataDictionary[NameStringNewMeas.FixedEQMode] as IEnumParameter;
            _mode.HelpContext = 25788;
            Add(_mode);

            // ==================== Register  ========================== //
            _reg.ButtonStyle = OneOfNBranchStyle.Branch;
            // The unqualified name resolves to the RegisterNameOneOfNMenuPanelInfo declared in
            // this namespace, not to its common base class of the same name, because members of
            // the enclosing namespace win over the using directives.
            _reg.BranchContext = new SoftPanelActivationInfo(typeof(RegisterNameOneOfNMenuPanelInfo), _reg, res, this.Measurement);
            _reg.Param = _dataDictionary[NameStringMeas.EqualizeReg] as IParameter;
            // Six register choices, D1 to D6, are passed by their RegisterNum member names.
            AddOneOfNMembers(typeof(RegisterNum),
                new[]
                {RegisterNum.D1.ToString(),
                RegisterNum.D2.ToString(),
                RegisterNum.D3.ToString(),
                RegisterNum.D4.ToString(),
                RegisterNum.D5.ToString(),
                RegisterNum.D6.ToString()}
                , _reg, res);
            _reg.HelpContext = 25789;
            Add(_reg);
        }

        /// <summary>
        /// Because this hides the base property with new, only code reading it through a
        /// FixedEqPanel reference gets this manager. It loads the resources keyed to
        /// ModeSetupPanel, so FixedEqPanel's labels come from the mode setup resource set.
        /// </summary>
        protected new ResourceManager ResourceMgr
        {
            get { return new ResourceManager(typeof(ModeSetupPanel)); }
        }
    }

    #region Additional one-of-N control panels

    internal class RegisterNameOneOfNMenuPanelInfo : Agilent.SA.UI.VSA.Common.RegisterNameOneOfNMenuPanelInfo
    {
        public RegisterNameOneOfNMenuPanelInfo(IDataDictionary data, object[] args)
            : base(data, args)
        {
        }

        /// <summary>
        /// Points the shared one-of-N submenu at EqualizeReg, the same parameter FixedEqPanel binds
        /// its register key to.
        /// </summary>
        protected override IParameter OneOfNParameter
        {
            get { return _dataDictionary[NameStringMeas.EqualizeReg] as IParameter; }
        }
    }

    #endregion

    #region Panel information classes

    internal class VsaIFPathPanelInfo : Agilent.SA.Measurements.IFPathPanelInfo
    {
        public VsaIFPathPanelInfo(IDataDictionary data)
            : base(data)
        {
        }

        /// <summary>
        /// The base availability check runs first, and then the B160M button is hidden, so whatever
        /// the base check decided for that button is overridden in this panel.
        /// </summary>
        protected override void CheckAvailability(IDataDictionary data)
        {
            base.CheckAvailability(data);
            _B160M_Button.Visible = false;
        }
    }
    #endregion


    /// <summary>
    /// Top-level WiMAX mode setup menu; WimaxVsaAppDisplay.ProcessModeSetup opens it while the
    /// WiMAX measurement is current.
    /// </summary>
    internal class ModeSetupPanel : VsaPanelBase
    {
        #region Data members
        private IOneOfNMenuSoftKeyInfo _standard;
        private IOneOfNMenuSoftKeyInfo _standardBw;
        private IRotarySoftKeyInfo _mirror;
        private IBranchSoftKeyInfo _fixedEq;
        private IAutoOneOfNSoftKeyInfo _IFPathSelection_Btn;
        #endregion

        public ModeSetupPanel(IDataDictionary data)
            : base(data)
        {
            // Hooking ActiveContext refreshes the IF path readback whenever the panel becomes
            // active, not only when VsaIFPathMode changes.
            this.ActiveContext += OnIFPathModeChanged;
        }

        protected override void InitializePanel()
        {
            base.InitializePanel();

            ResourceManager res = this.ResourceMgr;

            this.HelpContext = -1;
            // ==================== Standard (802.16a, 802.16d) ======================= //

            _standard.ButtonStyle = OneOfNBranchStyle.SelectAction;
            _standard.Param = _dataDictionary[NameStringDemodWMAN.Std] as IEnumParameter;
            _standard.MenuTitle = _standard.LabelText1;
            _standard.BranchContext = new SoftPanelActivationInfo(typeof(OneOfNMenuPanelInfo), _standard);
            // new int[2] supplies one zero int for each of the two listed standards, 802.16a and
            // 802.16d, which are given by their enum names.
            AddOneOfNMembers(typeof(WimaxStandards),
                new[]
                         {WimaxStandards.Sta80216a.ToString(),
                           WimaxStandards.Sta80216d.ToString()},
                        new int[2],
                        _standard, res);
            _standard.HelpContext = -1;
            Add(_standard);


            // ==================== Standard BW ======================= //
            _standardBw.ButtonStyle = OneOfNBranchStyle.SelectAction;
            _standardBw.Param = _dataDictionary[NameStringDemodWMAN.StandardBw] as IEnumParameter;
            _standardBw.MenuTitle = _standardBw.LabelText1;
            _standardBw.BranchContext = new SoftPanelActivationInfo(typeof(OneOfNMenuPanelInfo), _standardBw);
            // Enum.GetNames returns every WimaxStdBWs name in declaration order, so this menu
            // follows the enum without further edits.
            AddOneOfNMembers(typeof(WimaxStdBWs), Enum.GetNames(typeof(WimaxStdBWs)), _standardBw, res);
            _standardBw.HelpContext = -1;
            Add(_standardBw);

            // The mirror, fixed EQ and IF path keys are added only when a Measurement exists;
            // otherwise the panel holds just the two standard keys.
            if (this.Measurement != null)
            {
                this.AddPageBreak();

                _mirror.ButtonStyle = RotaryStyle.SelectActionOnOff;
                // The left label maps to Direct and the right to Mirrored, and the pair is bound
                // to MirrorSpectrum below.
                _mirror.AddElement(ResString(res, "_mirror_LeftLabel"), SpectrumOrderType.Direct);
                _mirror.AddElement(ResString(res, "_mirror_RightLabel"), SpectrumOrderType.Mirrored);

                _mirror.SelectedEnumParameter = _dataDictionary[NameStringMeas.MirrorSpectrum] as IEnumParameter;
                _mirror.HelpContext = -1;
                this.Add(_mirror);


                _fixedEq.ButtonStyle = BranchStyle.Auto;
                // Branches to FixedEqPanel, which holds the fixed equalizer mode and register
                // keys.
                _fixedEq.BranchContext = new SoftPanelActivationInfo(typeof(FixedEqPanel));
                _fixedEq.HelpContext = -1;
                this.Add(_fixedEq);

                // ==================== IF Path Selection Auto/Manual Button ======================= //
                _IFPathSelection_Btn.LabelText1 = "IF Path";
                _IFPathSelection_Btn.Position = 2;
                _IFPathSelection_Btn.KeyState = SoftKeyStates.Normal;
                _IFPathSelection_Btn.Name = "_IFPathSelection_Btn";
                // The Auto/Manual state comes from the boolean IFPathModeAuto parameter, while the
                // readback text is written from VsaIFPathMode by UpdateIFPathMode.
                _IFPathSelection_Btn.SelectedBooleanParameter = _dataDictionary.SafeGet<IBooleanParameter>("IFPathModeAuto");
                _IFPathSelection_Btn.ButtonStyle = BranchStyle.AutoOneOfN;
                _IFPathSelection_Btn.Visible = true;
                _IFPathSelection_Btn.Enabled = true;
                // The branch opens VsaIFPathPanelInfo, the IF path menu with its B160M button
                // hidden.
                _IFPathSelection_Btn.BranchContext = new SoftPanelActivationInfo(typeof(VsaIFPathPanelInfo));
                this.Add(_IFPathSelection_Btn);

            }

        }

        /// <summary>
        /// Subscribes to VsaIFPathMode after the base connections are made. DisconnectEvents
        /// removes the same handler from the same parameter, and the two methods must stay paired
        /// so the panel stops receiving changes once disconnected.
        /// </summary>
        protected override void ConnectEvents()
        {
            base.ConnectEvents();
            IEnumParameter iFPathMode = _dataDictionary.SafeGet<IEnumParameter>(NameStringIFPath.VsaIFPathMode);
            iFPathMode.ValueChanged += OnIFPathModeChanged;
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();
            IEnumParameter iFPathMode = _dataDictionary.SafeGet<IEnumParameter>(NameStringIFPath.VsaIFPathMode);
            iFPathMode.ValueChanged -= OnIFPathModeChanged;
        }

        private void OnIFPathModeChanged(object sender, EventArgs e)
        {
            // Instead of touching the button on whatever thread raised the event, this queues the
            // readback update onto the soft panel with SafeBeginInvoke; the same handler also
            // serves ActiveContext.
            this.SoftPanel.SafeBeginInvoke(this.UpdateIFPathMode);
        }

        private void UpdateIFPathMode()
        {
            IEnumParameter iFPathMode = _dataDictionary.SafeGet<IEnumParameter>(NameStringIFPath.VsaIFPathMode);
            // Rereads the parameter each time and copies its formatted text into the button's
            // first readback line; nothing is cached.
            this._IFPathSelection_Btn.Readback1 = iFPathMode.FormattedValue;
        }
    }
}
