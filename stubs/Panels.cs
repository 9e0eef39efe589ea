// Stand-in for the host program: soft keys, soft-key panels and the soft-panel container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Types;

namespace Agilent.SA.AppCommon
{
    public enum OneOfNBranchStyle { SelectAction, Branch }
    public enum RotaryStyle { SelectActionOnOff }
    public enum BranchStyle { Auto, AutoOneOfN }
    public enum SoftKeyStates { Normal }

    public interface ISoftKeyInfo
    {
        string Name { get; set; }
        string LabelText1 { get; set; }
        Enum ButtonStyle { get; set; }
        SoftPanelActivationInfo BranchContext { get; set; }
        int HelpContext { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
    }

    public interface IOneOfNMenuSoftKeyInfo : ISoftKeyInfo
    {
        IParameter Param { get; set; }
        string MenuTitle { get; set; }
        void Add(Enum value, string label);
    }

    public interface IRotarySoftKeyInfo : ISoftKeyInfo
    {
        IEnumParameter SelectedEnumParameter { get; set; }
        void AddElement(string label, Enum value);
    }

    public interface IBranchSoftKeyInfo : ISoftKeyInfo
    {
    }

    public interface IAutoOneOfNSoftKeyInfo : ISoftKeyInfo
    {
        IBooleanParameter SelectedBooleanParameter { get; set; }
        string Readback1 { get; set; }
        int Position { get; set; }
        SoftKeyStates KeyState { get; set; }
    }
}

namespace Agilent.SA.Application
{
    /// <summary>
    /// A soft key of every kind: its items (value, label) set the bound Param when chosen, and a
    /// key with a Value sets Param to it when pressed.
    /// </summary>
    public class SoftKey : IOneOfNMenuSoftKeyInfo, IRotarySoftKeyInfo, IBranchSoftKeyInfo, IAutoOneOfNSoftKeyInfo
    {
        public readonly List<KeyValuePair<Enum, string>> Items = new List<KeyValuePair<Enum, string>>();

        public string Name { get; set; }
        public string LabelText1 { get; set; }
        public string LabelText2 { get; set; }
        public string MenuTitle { get; set; }
        public string Readback1 { get; set; }
        public Enum ButtonStyle { get; set; }
        public SoftPanelActivationInfo BranchContext { get; set; }
        public int HelpContext { get; set; }
        public int Position { get; set; }
        public SoftKeyStates KeyState { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public IParameter Param { get; set; }
        public Enum Value { get; set; }
        public IBooleanParameter SelectedBooleanParameter { get; set; }

        public IEnumParameter SelectedEnumParameter
        {
            get { return Param as IEnumParameter; }
            set { Param = value; }
        }

        public void Add(Enum value, string label)
        {
            Items.Add(new KeyValuePair<Enum, string>(value, label));
        }

        public void AddElement(string label, Enum value)
        {
            Add(value, label);
        }
    }

    public class SoftPanelActivationInfo
    {
        public SoftPanelActivationInfo(Type panelType, params object[] args)
        {
            PanelType = panelType;
            Args = args;
        }

        public Type PanelType { get; private set; }
        public object[] Args { get; private set; }
    }

    /// <summary>
    /// A soft-key panel. The base InitializePanel creates a key for each soft-key field, named
    /// after the field and labelled from the panel's own ResourceMgr.
    /// </summary>
    public abstract class PanelBase
    {
        public static readonly PanelProvider AppPanelProvider = new PanelProvider();
        public readonly List<SoftKey> Keys = new List<SoftKey>();
        protected IDataDictionary _dataDictionary;

        protected PanelBase(IDataDictionary data)
        {
            _dataDictionary = data;
            SoftPanel = new SoftPanel();
        }

        public event EventHandler ActiveContext;

        public IMeasurement Measurement { get; set; }
        public int HelpContext { get; set; }
        public string Title { get; protected set; }
        public SoftPanel SoftPanel { get; private set; }

        protected virtual ResourceManager ResourceMgr
        {
            get { return new ResourceManager(GetType()); }
        }

        protected internal virtual void InitializePanel()
        {
            // A derived panel may hide ResourceMgr; the most derived one is used.
            PropertyInfo resourceMgr = null;
            for (Type type = GetType(); resourceMgr == null; type = type.BaseType)
            {
                resourceMgr = type.GetProperty("ResourceMgr", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
            ResourceManager res = (ResourceManager)resourceMgr.GetValue(this);
            Title = ResString(res, GetType().Name + "_Title");
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(ISoftKeyInfo).IsAssignableFrom(f.FieldType)))
            {
                field.SetValue(this, new SoftKey { Name = field.Name, LabelText1 = ResString(res, field.Name + "_LabelText1"), LabelText2 = ResString(res, field.Name + "_LabelText2") });
            }
        }

        protected internal virtual void ConnectEvents()
        {
        }

        protected internal virtual void DisconnectEvents()
        {
        }

        internal void RaiseActiveContext()
        {
            ActiveContext?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A missing string leaves a blank label.
        /// </summary>
        protected string ResString(ResourceManager res, string name)
        {
            try
            {
                return res.GetString(name) ?? "";
            }
            catch (MissingManifestResourceException)
            {
                return "";
            }
        }

        protected void Add(ISoftKeyInfo key)
        {
            Keys.Add((SoftKey)key);
        }

        protected void AddPageBreak()
        {
            Keys.Add(null);
        }

        /// <summary>
        /// Adds the named members of an enum as items; each label is the resource
        /// EnumTypeName_name.
        /// </summary>
        protected void AddOneOfNMembers(Type enumType, string[] names, IOneOfNMenuSoftKeyInfo key, ResourceManager res)
        {
            foreach (string name in names)
            {
                key.Add((Enum)Enum.Parse(enumType, name), ResString(res, enumType.Name + "_" + name));
            }
        }

        protected void AddOneOfNMembers(Type enumType, string[] names, int[] helpContexts, IOneOfNMenuSoftKeyInfo key, ResourceManager res)
        {
            AddOneOfNMembers(enumType, names, key, res);
        }
    }

    /// <summary>
    /// A pick list: the items of the key in args[0] as keys; pressing one sets the bound
    /// parameter and returns to the panel before.
    /// </summary>
    public class OneOfNMenuPanelInfo : PanelBase
    {
        protected readonly object[] _args;

        public OneOfNMenuPanelInfo(IDataDictionary data, object[] args)
            : base(data)
        {
            _args = args;
        }

        protected virtual IParameter OneOfNParameter
        {
            get { return ((SoftKey)_args[0]).Param; }
        }

        protected internal override void InitializePanel()
        {
            base.InitializePanel();
            SoftKey menuKey = (SoftKey)_args[0];
            Title = menuKey.MenuTitle ?? Title;
            foreach (KeyValuePair<Enum, string> item in menuKey.Items)
            {
                Add(new SoftKey { Name = item.Key.ToString(), LabelText1 = item.Value, Param = OneOfNParameter, Value = item.Key });
            }
        }
    }

    /// <summary>
    /// Shows one panel at a time and carries out the key presses on it.
    /// </summary>
    public class SoftPanelContainer
    {
        private readonly IApplication _app;
        private SoftPanelActivationInfo _current;
        private SoftPanelActivationInfo _previous;

        public SoftPanelContainer(IApplication app)
        {
            _app = app;
        }

        public PanelBase Active { get; private set; }

        public void SetContext(SoftPanelActivationInfo info)
        {
            if (Active != null)
            {
                Active.DisconnectEvents();
                _previous = _current;
            }
            object[] ctorArgs = info.Args.Length == 0 ? new object[] { _app.DataDictionary } : new object[] { _app.DataDictionary, info.Args };
            Active = (PanelBase)Activator.CreateInstance(info.PanelType, ctorArgs);
            _current = info;
            Active.Measurement = _app.CurrentMeasurement;
            Active.InitializePanel();
            Active.ConnectEvents();
            Active.RaiseActiveContext();
        }

        /// <summary>
        /// Presses a key of the active panel by name or label; false when there is none.
        /// </summary>
        public bool Press(string key)
        {
            SoftKey softKey = Find(key);
            if (softKey != null && softKey.BranchContext != null)
            {
                SetContext(softKey.BranchContext);
            }
            else if (softKey != null && softKey.Value != null)
            {
                ((IEnumParameter)softKey.Param).Value = softKey.Value;
                if (Active is OneOfNMenuPanelInfo)
                {
                    SetContext(_previous);
                }
            }
            return softKey != null;
        }

        /// <summary>
        /// Chooses an item of a key by value name or label; false when there is no such item.
        /// </summary>
        public bool Select(string key, string item)
        {
            SoftKey softKey = Find(key);
            KeyValuePair<Enum, string> choice = softKey == null ? default(KeyValuePair<Enum, string>) : softKey.Items.FirstOrDefault(i => i.Key.ToString() == item || i.Value == item);
            if (choice.Key != null)
            {
                ((IEnumParameter)softKey.Param).Value = choice.Key;
            }
            return choice.Key != null;
        }

        private SoftKey Find(string key)
        {
            return Active == null ? null : Active.Keys.Find(k => k != null && (k.Name == key || k.LabelText1 == key));
        }
    }
}

namespace Agilent.SA.UI.VSA.Common
{
    public class VsaPanelBase : PanelBase
    {
        public VsaPanelBase(IDataDictionary data)
            : base(data)
        {
        }
    }

    /// <summary>
    /// Register pick list; args are the key, the ResourceManager its strings come from and the
    /// measurement.
    /// </summary>
    public class RegisterNameOneOfNMenuPanelInfo : OneOfNMenuPanelInfo
    {
        public RegisterNameOneOfNMenuPanelInfo(IDataDictionary data, object[] args)
            : base(data, args)
        {
        }

        protected override ResourceManager ResourceMgr
        {
            get { return (ResourceManager)_args[1]; }
        }
    }
}

namespace Agilent.SA.Measurements
{
    /// <summary>
    /// IF path choice: a key per IF path; pressing one sets VsaIFPathMode.
    /// </summary>
    public class IFPathPanelInfo : PanelBase
    {
        protected SoftKey _B25M_Button;
        protected SoftKey _B40M_Button;
        protected SoftKey _B160M_Button;

        public IFPathPanelInfo(IDataDictionary data)
            : base(data)
        {
        }

        protected internal override void InitializePanel()
        {
            base.InitializePanel();
            Title = "IF Path";
            foreach (SoftKey key in new[] { _B25M_Button, _B40M_Button, _B160M_Button })
            {
                key.Value = (Enum)Enum.Parse(typeof(IFPathMode), key.Name.Split('_')[1]);
                key.LabelText1 = key.Value.ToString();
                key.Param = _dataDictionary[NameStringIFPath.VsaIFPathMode] as IParameter;
                Add(key);
            }
            CheckAvailability(_dataDictionary);
        }

        /// <summary>
        /// Shows each IF path this instrument has: all of them here.
        /// </summary>
        protected virtual void CheckAvailability(IDataDictionary data)
        {
            Keys.ForEach(k => k.Visible = true);
        }
    }
}
