/*
 * Builds the WiMAX VSA application view. Construction creates a view container for the WiMAX
 * measurement, connects each VSA view container to the display, and registers export and import
 * panels with the save/recall service under the application's name. It also hides the recall
 * panel's trace update button. Mode Setup opens ModeSetupPanel only while WiMAX is the current
 * measurement, and disposal disconnects the display from each VSA measurement before components
 * are released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Agilent.SA.Application.Controls;
using AgtObj = Agilent.SA.Application.Controls;
using Agilent.SA.Application;
using Agilent.SA.AppCommon;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.VSA.Display;
using Agilent.SA.Measurements.Wimax;
using Agilent.SA.UI.VSA.SoftPanels;
using Agilent.SA.Utils;
using Keysight.SA.Data;

namespace Agilent.SA.Wimax
{
    /// <summary>
    /// Summary description for AppDisplay.
    /// </summary>
    public class WimaxVsaAppDisplay : ApplicationView
    {
        private System.ComponentModel.Container components;

        public WimaxVsaAppDisplay(InstrumentStyle theStyle , IApplication theApp)
            : base( theStyle , theApp )
        {
            InitializeComponent();

            // The WiMAX view is created before the connect pass walks _measurementViews.
            CreateMeasurementDisplay();
            ConnectMeasurementToDisplay();

            SoftPanel sp = new ExportDataPanel( DataDictionary , this );
            PanelBase.AppPanelProvider.Add( sp );
            // The save/recall service is cast to its UI interface once and reused for both the
            // export and import registrations; each panel is also added to the application panel
            // provider.
            ISaveRecallUI ui = InstrumentServiceProvider.GetService<ISaveRecallService>() as ISaveRecallUI;
            ui.Register( SaveRecallPanelType.Export , theApp.Name , sp );

            sp = new ImportDataPanel( DataDictionary , this );
            PanelBase.AppPanelProvider.Add( sp );
            ui.Register( SaveRecallPanelType.Import , theApp.Name , sp );
            InitializeRecallSoftPanel();
        }

        private void ConnectMeasurementToDisplay()
        {
            // Returns without connecting anything when there is no application or no measurement
            // collection.
            if (Application == null || Application.Measurements == null )
            {
                return;
            }
            IDictionaryEnumerator en = _measurementViews.GetEnumerator();
            while (en.MoveNext())
            {
                // The as cast skips entries that are not VsaMeasViewContainer.
                VsaMeasViewContainer measView = en.Value as VsaMeasViewContainer;
                if (measView != null)
                {
                    measView.ConnectMeasurementToDisplay(this);
                }
            }
        }

        private void CreateMeasurementDisplay()
        {
            if (Application == null)
            {
                return;
            }
            // Only the WiMAX measurement gets a view. If the application lacks it, no view is
            // added and the active view changes only if _currentMeasView was already set.
            IMeasurement meas = Application.GetMeasurement(WimaxMeasurement.MeasName);
            if (meas != null)
            {
                WimaxMeasViewContainer measView = new WimaxMeasViewContainer(meas, this);
                AddView(meas, measView);
                // The new view becomes current only when the application's current measurement has
                // the same name as the WiMAX one.
                if (Application.CurrentMeasurement.Name == meas.Name)
                {
                    _currentMeasView = measView;
                }
            }
            if (_currentMeasView != null)
            {
                ActiveMeasurementView = _currentMeasView;
            }
        }
        /// <summary>
        /// Hide the trace update button
        /// </summary>
        private void InitializeRecallSoftPanel()
        {
            // Looks up the shared recall panel by type; if none is registered, nothing is hidden.
            RecallPanel rp = PanelBase.AppPanelProvider[typeof(RecallPanel)] as RecallPanel;
            if (rp != null)
            {
                rp.TraceUpdateButton.Visible = false;
            }
        }

        private VsaMeasViewContainer VsaMeasView
        {
            // Null when the current view is not a VsaMeasViewContainer.
            get { return _currentMeasView as VsaMeasViewContainer; }
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (Application != null && Application.Measurements != null)
                {
                    // Every VSA measurement has its display disconnected before components and the
                    // base view are disposed; non-VSA measurements are skipped by the cast.
                    foreach (KeyValuePair<String, IMeasurement> kvp in Application.Measurements)
                    {
                        VsaMeasurementBase meas = kvp.Value as VsaMeasurementBase;
                        if (meas != null)
                        {
                            meas.DisconnectDisplay();
                        }
                    }
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new System.Drawing.Size( 800, 273 );
            this.Name = "WimaxVsaAppDisplay";
            this.ResumeLayout(false);

        }
        #endregion

        protected override void ProcessModeSetup()
        {
            IMeasurement meas = Application.GetMeasurement(WimaxMeasurement.MeasName);
            // Opens ModeSetupPanel only while WiMAX is current; for any other measurement, or when
            // WiMAX is absent, the call does nothing.
            if (meas != null && Application.CurrentMeasurement.Name == meas.Name)
            {
                _softPanelContainer.SetContext(new SoftPanelActivationInfo(typeof(ModeSetupPanel)));
            }
        }
    }
}
