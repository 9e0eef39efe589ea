// Stand-in for the host program: its data dictionary, parameters, types and UI helpers.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.InstInterfaces
{
    public interface IDataDictionary
    {
        object this[string name] { get; set; }
    }

    /// <summary>
    /// A parameter keeps a default that Preset restores.
    /// </summary>
    public interface IParameter
    {
        void Preset();
    }

    public interface IEnumParameter : IParameter
    {
        Enum Value { get; set; }
        string FormattedValue { get; }
        event EventHandler ValueChanged;
    }

    public interface IBooleanParameter : IParameter
    {
        bool Value { get; set; }
    }

    public interface IRelativeAmplitudeParameter : IParameter
    {
        bool Enabled { get; set; }
    }

    public interface IMeasurement
    {
        string Name { get; }
    }

    public interface IApplication
    {
        string Name { get; }
        IDataDictionary DataDictionary { get; }
        IDictionary<string, IMeasurement> Measurements { get; }
        IMeasurement CurrentMeasurement { get; }
        IMeasurement GetMeasurement(string name);
    }
}

namespace Keysight.SA.Data
{
    /// <summary>
    /// One dictionary per application; an absent name reads null.
    /// </summary>
    public class DataDictionary : Dictionary<string, object>, IDataDictionary
    {
        public new object this[string name]
        {
            get
            {
                object value;
                TryGetValue(name, out value);
                return value;
            }
            set { base[name] = value; }
        }
    }

    public static class DataDictionaryExtensions
    {
        public static T SafeGet<T>(this IDataDictionary data, string name) where T : class
        {
            return data[name] as T;
        }
    }

    public class EnumParameter : IEnumParameter
    {
        private readonly Enum _default;
        private Enum _value;

        public EnumParameter(Enum value)
        {
            _default = _value = value;
        }

        public event EventHandler ValueChanged;

        public Enum Value
        {
            get { return _value; }
            set
            {
                if (!Equals(_value, value))
                {
                    _value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string FormattedValue
        {
            get { return _value.ToString(); }
        }

        public void Preset()
        {
            Value = _default;
        }
    }

    public class BooleanParameter : IBooleanParameter
    {
        private readonly bool _default;

        public BooleanParameter(bool value)
        {
            _default = Value = value;
        }

        public bool Value { get; set; }

        public void Preset()
        {
            Value = _default;
        }
    }

    public class RelativeAmplitudeParameter : IRelativeAmplitudeParameter
    {
        public bool Enabled { get; set; } = true;

        public void Preset()
        {
            Enabled = true;
        }
    }
}

namespace Agilent.SA.Types
{
    public enum AppLicenseLevel { Basic, Advanced }
    public enum ExtGain { IncludeGainSg, DoNotIncludeGainSg }
    public enum SpectrumOrderType { Direct, Mirrored }
    public enum IFPathMode { B25M, B40M, B160M }
}

namespace Agilent.SA.Utils
{
    public static class ControlExtensions
    {
        /// <summary>
        /// BeginInvoke where the control's handle exists, else runs the action at once.
        /// </summary>
        public static void SafeBeginInvoke(this Control control, MethodInvoker action)
        {
            if (control.IsHandleCreated)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
