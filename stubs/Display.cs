// Stand-in for the host program: the application view, soft panels, the panel provider and
// save/recall.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Application
{
    public class InstrumentStyle
    {
    }

    /// <summary>
    /// The control that shows a panel.
    /// </summary>
    public class SoftPanel : Control
    {
    }

    /// <summary>
    /// The soft panels of the running applications, by type.
    /// </summary>
    public class PanelProvider
    {
        private readonly Dictionary<System.Type, SoftPanel> _panels = new Dictionary<System.Type, SoftPanel>();

        public void Add(SoftPanel panel)
        {
            _panels[panel.GetType()] = panel;
        }

        public SoftPanel this[System.Type type]
        {
            get
            {
                SoftPanel panel;
                _panels.TryGetValue(type, out panel);
                return panel;
            }
        }
    }

    /// <summary>
    /// An application's display: its measurement views and its soft-panel container.
    /// </summary>
    public class ApplicationView : UserControl
    {
        protected IDictionary _measurementViews = new Hashtable();
        protected Control _currentMeasView;
        protected SoftPanelContainer _softPanelContainer;

        public ApplicationView(InstrumentStyle style, IApplication app)
        {
            Application = app;
            _softPanelContainer = new SoftPanelContainer(app);
            // The host's recall panel, fresh for each view.
            PanelBase.AppPanelProvider.Add(new RecallPanel());
        }

        public IApplication Application { get; private set; }
        public IDataDictionary DataDictionary { get { return Application.DataDictionary; } }
        public Control ActiveMeasurementView { get; set; }
        public SoftPanelContainer SoftPanels { get { return _softPanelContainer; } }

        /// <summary>
        /// The host's Mode Setup front-panel key.
        /// </summary>
        public void PressModeSetup()
        {
            ProcessModeSetup();
        }

        protected void AddView(IMeasurement meas, Control view)
        {
            _measurementViews[meas] = view;
        }

        protected virtual void ProcessModeSetup()
        {
        }
    }
}

namespace Agilent.SA.Application.Controls
{
    public class RecallPanel : Agilent.SA.Application.SoftPanel
    {
        public readonly Agilent.SA.Application.SoftKey TraceUpdateButton = new Agilent.SA.Application.SoftKey();
    }
}

namespace Agilent.SA.UI.VSA.SoftPanels
{
    public class ExportDataPanel : Agilent.SA.Application.SoftPanel
    {
        public ExportDataPanel(IDataDictionary data, Agilent.SA.Application.ApplicationView view)
        {
        }
    }

    public class ImportDataPanel : Agilent.SA.Application.SoftPanel
    {
        public ImportDataPanel(IDataDictionary data, Agilent.SA.Application.ApplicationView view)
        {
        }
    }
}

namespace Agilent.SA.AppCommon
{
    public enum SaveRecallPanelType { Export, Import }

    public interface ISaveRecallService
    {
    }

    public interface ISaveRecallUI
    {
        void Register(SaveRecallPanelType type, string appName, Agilent.SA.Application.SoftPanel panel);
    }

    /// <summary>
    /// Keeps the panels registered with save/recall, by "type application".
    /// </summary>
    public class SaveRecallService : ISaveRecallService, ISaveRecallUI
    {
        public readonly Dictionary<string, Agilent.SA.Application.SoftPanel> Panels = new Dictionary<string, Agilent.SA.Application.SoftPanel>();

        public void Register(SaveRecallPanelType type, string appName, Agilent.SA.Application.SoftPanel panel)
        {
            Panels[type + " " + appName] = panel;
        }
    }
}
