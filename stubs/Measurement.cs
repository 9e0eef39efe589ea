// Stand-in for the host program's measurement engine: the VSA and WiMAX measurements, their
// parameter names, enums and views.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Agilent.Physics;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.MessageDispatcher.ExternalProcess;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements.VSA
{
    /// <summary>
    /// A measurement with its own parameters, a run state and the display it draws on.
    /// </summary>
    public abstract class VsaMeasurementBase : IMeasurement
    {
        private readonly IDataDictionary _dataDictionary;
        private readonly List<IParameter> _parameters = new List<IParameter>();

        protected VsaMeasurementBase(string name, IApplication app)
        {
            Name = name;
            _dataDictionary = app.DataDictionary;
            State = "Idle";
        }

        public string Name { get; private set; }
        public bool IsMeasPresetting { get; private set; }
        public string State { get; private set; }
        public ApplicationView Display { get; set; }

        public void Restart()
        {
            State = "Running";
        }

        public void Pause()
        {
            if (State == "Running")
            {
                State = "Paused";
            }
        }

        public void Resume()
        {
            if (State == "Paused")
            {
                State = "Running";
            }
        }

        /// <summary>
        /// The measurement's own parameters back to their defaults.
        /// </summary>
        public void Preset()
        {
            try
            {
                IsMeasPresetting = true;
                _parameters.ForEach(p => p.Preset());
            }
            finally
            {
                IsMeasPresetting = false;
            }
        }

        public void DisconnectDisplay()
        {
            Display = null;
        }

        /// <summary>
        /// The parameters shared between measurements: each one in the dictionary.
        /// </summary>
        public static NameValueCollection SharingCollection(IDataDictionary data)
        {
            NameValueCollection collection = new NameValueCollection();
            foreach (KeyValuePair<string, object> entry in (DataDictionary)data)
            {
                if (entry.Value is IParameter)
                {
                    collection.Add(entry.Key, "Meas");
                }
            }
            return collection;
        }

        protected void Register(string name, IParameter parameter)
        {
            _dataDictionary[name] = parameter;
            _parameters.Add(parameter);
        }
    }

    public static class NameStringMarker
    {
        public const string NumMarkers = "NumMarkers";
    }

    public static class NameStringTrace
    {
        public const string NumTraces = "NumTraces";
    }

    public static class NameStringApp
    {
        public const string NumDataRegisters = "NumDataRegisters";
        public const string StepDataRegisters = "StepDataRegisters";
        public const string PlaybackEnabled = "PlaybackEnabled";
        public const string LicenseLevel = "LicenseLevel";
    }

    public static class NameStringMeas
    {
        public const string MirrorSpectrum = "MirrorSpectrum";
        public const string EqualizeReg = "EqualizeReg";
    }

    public static class NameStringIFPath
    {
        public const string VsaIFPathMode = "VsaIFPathMode";
    }

    public enum RegisterNum { D1, D2, D3, D4, D5, D6 }
}

namespace Agilent.SA.Measurements.VSA.Display
{
    public class VsaMeasViewContainer : UserControl
    {
        private readonly IMeasurement _measurement;

        public VsaMeasViewContainer(IMeasurement meas, ApplicationView view)
        {
            _measurement = meas;
        }

        public void ConnectMeasurementToDisplay(ApplicationView view)
        {
            ((VsaMeasurementBase)_measurement).Display = view;
        }
    }
}

namespace Agilent.SA.Measurements.Wimax
{
    public enum FixedEQMode { Off, Normal, Inverted }
    public enum WimaxStandards { Sta80216a, Sta80216d }
    public enum WimaxStdBWs { Bw1_25, Bw1_5, Bw1_75, Bw2_5, Bw3, Bw3_5, Bw5, Bw5_5, Bw6, Bw7, Bw10, Bw11, Bw12, Bw14, Bw15, Bw20, Bw24, Bw28 }

    public static class NameStringNewMeas
    {
        public const string FixedEQMode = "FixedEQMode";
    }

    public static class NameStringDemodWMAN
    {
        public const string Std = "Std";
        public const string StandardBw = "StandardBw";
    }

    /// <summary>
    /// The WiMAX demodulation measurement and its parameters.
    /// </summary>
    public class WimaxMeasurement : VsaMeasurementBase
    {
        public const string MeasName = "WimaxDemod";

        public WimaxMeasurement(PhysicsRequestFactory factory, IApplication app, IMessageService msgService, MeasConfig config)
            : base(MeasName, app)
        {
            Register(NameStringMeas.MirrorSpectrum, new EnumParameter(SpectrumOrderType.Direct));
            Register(NameStringMeas.EqualizeReg, new EnumParameter(RegisterNum.D1));
            Register(NameStringNewMeas.FixedEQMode, new EnumParameter(FixedEQMode.Off));
            Register(NameStringDemodWMAN.Std, new EnumParameter(WimaxStandards.Sta80216d));
            Register(NameStringDemodWMAN.StandardBw, new EnumParameter(WimaxStdBWs.Bw10));
            Register(NameStringIFPath.VsaIFPathMode, new EnumParameter(IFPathMode.B25M));
            Register("IFPathModeAuto", new BooleanParameter(true));
        }
    }

    public class WimaxMeasViewContainer : Agilent.SA.Measurements.VSA.Display.VsaMeasViewContainer
    {
        public WimaxMeasViewContainer(IMeasurement meas, ApplicationView view)
            : base(meas, view)
        {
        }
    }
}
