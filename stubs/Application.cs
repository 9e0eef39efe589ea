// Stand-in for the host program: the VSA application base, its SCPI tree, services and licensing.
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Plugins.External;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data;

namespace Agilent.SA.Measurements.VSA
{
    /// <summary>
    /// Application base: one data dictionary shared by the application, its measurements and
    /// panels; the host calls Initialize, then Start.
    /// </summary>
    public abstract class VsaApplicationBase : IApplication
    {
        #region protected members
        protected ScpiTree _scpiExtender;
        protected Dictionary<string, SharingInfo> _sharingTable = new Dictionary<string, SharingInfo>();
        protected object _measurementContainer = new object();
        #endregion

        private readonly List<IParameter> _parameters = new List<IParameter>();
        private readonly Dictionary<string, IMeasurement> _measurements = new Dictionary<string, IMeasurement>();

        protected VsaApplicationBase()
        {
            DataDictionary = new DataDictionary();
            Register(NameStringApp.PlaybackEnabled, new BooleanParameter(true));
            Register(NameStringApp.LicenseLevel, new EnumParameter(AppLicenseLevel.Advanced));
            foreach (string name in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
            {
                Register(name, new RelativeAmplitudeParameter());
            }
            Register("ExtGainEnum", new EnumParameter(ExtGain.IncludeGainSg));
        }

        public string ApplicationName { get; protected set; }
        public string Name { get { return ApplicationName; } }
        public int HelpContext { get; set; }
        public IDataDictionary DataDictionary { get; private set; }
        public IMeasurement CurrentMeasurement { get; private set; }
        public IDictionary<string, IMeasurement> Measurements { get { return _measurements; } }

        /// <summary>
        /// The tree the host sends SCPI command lines to.
        /// </summary>
        public ScpiTree Scpi { get { return _scpiExtender; } }

        public IMeasurement GetMeasurement(string name)
        {
            IMeasurement meas;
            _measurements.TryGetValue(name ?? "", out meas);
            return meas;
        }

        public virtual void Initialize(IApplicationInfo appInfo, string measName)
        {
            _scpiExtender = new ScpiTree();
            AddScpi(_scpiExtender);
        }

        /// <summary>
        /// The host's start of the application.
        /// </summary>
        public void Start()
        {
            DoStart();
        }

        protected virtual void DoStart()
        {
            Meas.Restart();
        }

        /// <summary>
        /// Parameters back to their defaults, then the current measurement's preset.
        /// </summary>
        public virtual void Preset(bool ieee)
        {
            _parameters.ForEach(p => p.Preset());
            Meas.Preset();
        }

        protected void AddMeasurement(IMeasurement meas)
        {
            _measurements[meas.Name] = meas;
        }

        protected void SetDefaultOrSelectedMeasurement(IMeasurement meas, string measName)
        {
            CurrentMeasurement = GetMeasurement(measName) ?? meas;
        }

        protected virtual void AddScpi(ScpiTree tree)
        {
        }

        protected void AddInitPauResCommands(ScpiTree tree)
        {
            tree.Add("INITiate", () => Meas.Restart());
            tree.Add("PAUSe", () => Meas.Pause());
            tree.Add("RESume", () => Meas.Resume());
        }

        private VsaMeasurementBase Meas
        {
            get { return (VsaMeasurementBase)CurrentMeasurement; }
        }

        private void Register(string name, IParameter parameter)
        {
            DataDictionary[name] = parameter;
            _parameters.Add(parameter);
        }
    }

    public class DataRegistersStep
    {
        public DataRegistersStep(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public static class BackplaneTriggerParamSharing
    {
        public static void AddSharingInfo(IDictionary<string, SharingInfo> table)
        {
            table["BackplaneTrigger"] = new SharingInfo("App");
        }
    }

    public static class InternalTriggerParamSharing
    {
        public static void AddSharingInfo(IDictionary<string, SharingInfo> table)
        {
            table["InternalTrigger"] = new SharingInfo("App");
        }
    }

    public static class VxaUxaUtil
    {
        public static void ConnectMeasToDisplay(object measurementContainer)
        {
        }
    }
}

namespace Agilent.SA.Measurements
{
    public class SharingInfo
    {
        public SharingInfo(string scope)
        {
            Scope = scope;
        }

        public string Scope { get; private set; }
    }

    public static class StateSharing
    {
        public static void Configure(IApplication app, IDictionary<string, SharingInfo> table)
        {
        }
    }

    public class AppStateFactory
    {
        public AppStateFactory(IApplication app)
        {
        }
    }

    /// <summary>
    /// Keeps the state factories in save/recall order.
    /// </summary>
    public class StateFactoryManager : IDisposable
    {
        private readonly List<object> _factories = new List<object>();

        public StateFactoryManager(IDataDictionary data, ScpiTree scpiExtender)
        {
        }

        public void Add(object factory, bool atFront)
        {
            _factories.Insert(atFront ? 0 : _factories.Count, factory);
        }

        public void Dispose()
        {
        }
    }
}

namespace Keysight.Ccl.Api.UI.Scpi
{
    /// <summary>
    /// Commands by header; a header matches in its long form or its upper-case short form.
    /// </summary>
    public class ScpiTree
    {
        private readonly Dictionary<string, Action> _commands = new Dictionary<string, Action>();

        public void Add(string header, Action command)
        {
            _commands[header] = command;
        }

        /// <summary>
        /// Runs the command of a line; false when no header matches.
        /// </summary>
        public bool Send(string line)
        {
            string header = line.Trim().TrimStart(':').Split(' ')[0];
            foreach (KeyValuePair<string, Action> command in _commands)
            {
                string shortForm = new string(command.Key.Where(char.IsUpper).ToArray());
                if (header.Equals(command.Key, StringComparison.OrdinalIgnoreCase) || header.Equals(shortForm, StringComparison.OrdinalIgnoreCase))
                {
                    command.Value();
                    return true;
                }
            }
            return false;
        }
    }
}

namespace Agilent.SA.Application
{
    /// <summary>
    /// The host's services.
    /// </summary>
    public static class InstrumentServiceProvider
    {
        private static readonly object[] _services = { new Agilent.Physics.PhysicsRequestFactories(), new Agilent.SA.MessageDispatcher.ExternalProcess.MessageService(), new SaveRecallService() };

        public static T GetService<T>()
        {
            return _services.OfType<T>().FirstOrDefault();
        }
    }
}

namespace Agilent.SA.Plugins.External
{
    public interface IApplicationInfo
    {
    }
}

namespace Agilent.SA.MessageDispatcher.ExternalProcess
{
    public interface IMessageService
    {
    }

    public class MessageService : IMessageService
    {
    }
}

namespace Agilent.Physics
{
    public class PhysicsRequestFactory
    {
    }

    public interface IPhysicsRequestFactories
    {
        PhysicsRequestFactory SAPhysicsRequestFactory { get; }
    }

    public class PhysicsRequestFactories : IPhysicsRequestFactories
    {
        public PhysicsRequestFactory SAPhysicsRequestFactory { get; } = new PhysicsRequestFactory();
    }
}

namespace Xsa.Measurement.Core
{
    public class MeasConfig
    {
    }
}

namespace Agilent.SA.LogicalLicenseInterfaces
{
    public interface ILicenseProperty
    {
        Type ValueType { get; }
        object ValueAsObject { get; }
    }

    public interface ILogicalLicenseInfo
    {
        bool State { get; }
        ILicenseProperty Property { get; }
    }

    public class LogicalLicenseChangedEventArgs : EventArgs
    {
        public LogicalLicenseChangedEventArgs(ILogicalLicenseInfo info)
        {
            Info = info;
        }

        public ILogicalLicenseInfo Info { get; private set; }
    }
}

namespace Agilent.SA.LicenseHandlerInterfaces
{
    public interface ILogicalLicenseHandler
    {
        void Subscribe(string name, EventHandler handler);
        ILogicalLicenseInfo GetLicenseInfo(string name);
    }
}

namespace Agilent.SA.Utility
{
    /// <summary>
    /// The licence handler stand-in ALWAYS REFUSES: every licence it reports is off.
    /// </summary>
    public class LicenseHandlerHelper : ILogicalLicenseHandler, ILogicalLicenseInfo
    {
        private static readonly LicenseHandlerHelper _handler = new LicenseHandlerHelper();
        private readonly List<KeyValuePair<string, EventHandler>> _subscribers = new List<KeyValuePair<string, EventHandler>>();

        public static ILogicalLicenseHandler GetLicenseHandler()
        {
            return _handler;
        }

        public bool State { get { return false; } }
        public ILicenseProperty Property { get { return null; } }

        public void Subscribe(string name, EventHandler handler)
        {
            _subscribers.Add(new KeyValuePair<string, EventHandler>(name, handler));
        }

        public ILogicalLicenseInfo GetLicenseInfo(string name)
        {
            return this;
        }

        /// <summary>
        /// The host's notice that a licence changed, sent with the (refused) info.
        /// </summary>
        public void RaiseLicenseChanged(string name)
        {
            foreach (KeyValuePair<string, EventHandler> subscriber in _subscribers.Where(s => s.Key == name))
            {
                subscriber.Value(this, new LogicalLicenseChangedEventArgs(GetLicenseInfo(name)));
            }
        }
    }
}

namespace Agilent.SA.LogicalLicenses.WimaxVsa
{
    public enum WimaxVsaLicenseLevel { Basic = 1, Advanced }

    public class WimaxVsaLicenses
    {
        public int NumTraces { get; private set; }
        public bool IsPlayback { get; private set; }
        public WimaxVsaLicenseLevel Level { get; private set; }

        /// <summary>
        /// The unlicensed set.
        /// </summary>
        public static WimaxVsaLicenses Empty()
        {
            return new WimaxVsaLicenses { NumTraces = 4, Level = WimaxVsaLicenseLevel.Basic };
        }
    }
}
