// Host example: does the host program's part. It loads the WiMAX application and its display
// as a host would, then reads host actions from standard input, one a line (see README.md).
using System;
using System.Linq;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Wimax;

namespace HostExample
{
    public static class Program
    {
        /// <summary>
        /// Runs the host's side: it starts the application, builds its display and prints a
        /// summary, then treats each line of standard input as one host action. It stops at end of
        /// input or at a line that trims to quit, then disposes the display.
        /// </summary>
        public static void Main(string[] args)
        {
            Agilent.SA.Wimax.WimaxVsaApplication app = new Agilent.SA.Wimax.WimaxVsaApplication();
            // The first command-line argument, when there is one, is passed as the measName
            // argument; with no arguments null is passed.
            app.Initialize(null, args.Length > 0 ? args[0] : null);
            app.Start();
            WimaxVsaAppDisplay display = new WimaxVsaAppDisplay(new InstrumentStyle(), app);
            ShowApplication(app, display);

            string line;
            // ReadLine gives null at end of input. A blank line leaves words[0] empty, so it
            // matches no branch and is skipped.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                // Splits at the first space only, so words[0] is the action and rest keeps any
                // further spaces; for example, "select Band Wide 1" gives "select" and "Band Wide
                // 1".
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                string rest = words.Length > 1 ? words[1] : "";
                if (words[0] == "mode-setup")
                {
                    display.PressModeSetup();
                    ShowPanel(display.SoftPanels.Active);
                }
                else if (words[0] == "press" || words[0] == "select")
                {
                    // For select, rest is split again at its first space, so "Band Wide 1" gives
                    // the key Band and the item "Wide 1". For press, the whole of rest is the key,
                    // spaces included.
                    string[] keyAndItem = rest.Split(new[] { ' ' }, 2);
                    // A select with only a key has one word here, so the && stops before Select is
                    // called and the line is reported as unknown.
                    bool done = words[0] == "press" ? display.SoftPanels.Press(rest)
                        : keyAndItem.Length == 2 && display.SoftPanels.Select(keyAndItem[0], keyAndItem[1]);
                    if (done)
                    {
                        // Active is read again after the call, so this prints whichever panel is
                        // active once the press or select is done.
                        ShowPanel(display.SoftPanels.Active);
                    }
                    else
                    {
                        Console.WriteLine("unknown key or item: {0}", rest);
                    }
                }
                else if (words[0] == "preset")
                {
                    app.Preset(false);
                    // The summary is printed again so the values after the preset show.
                    ShowApplication(app, display);
                }
                else if (words[0].Length > 0)
                {
                    // Any other non-empty line is sent whole, action word included. On success the
                    // current measurement's state is printed, and the cast needs that measurement
                    // to derive from VsaMeasurementBase.
                    Console.WriteLine(app.Scpi.Send(line) ? "Measurement " + ((VsaMeasurementBase)app.CurrentMeasurement).State : "unknown command: " + line);
                }
            }

            display.Dispose();
            // Printed after Dispose, so this shows whether the measurement still holds a display
            // once its display is disposed.
            Console.WriteLine("Measurement has a display: {0}", ((VsaMeasurementBase)app.CurrentMeasurement).Display != null);
        }

        private static void ShowApplication(VsaApplicationBase app, WimaxVsaAppDisplay display)
        {
            IDataDictionary data = app.DataDictionary;
            VsaMeasurementBase meas = (VsaMeasurementBase)app.CurrentMeasurement;
            Console.WriteLine("Application {0}, measurement {1}: {2}", app.Name, meas.Name, meas.State);
            Console.WriteLine("Active view {0}, measurement connected: {1}", display.ActiveMeasurementView.GetType().Name, meas.Display == display);
            foreach (string name in new[] { NameStringMarker.NumMarkers, NameStringTrace.NumTraces, NameStringApp.NumDataRegisters })
            {
                // A null entry prints as an empty value, because composite formatting treats null
                // as an empty string.
                Console.WriteLine("{0} {1}", name, data[name]);
            }
            // Both entries must exist with these interface types: a missing entry casts to null
            // and then throws on .Value.
            Console.WriteLine("PlaybackEnabled {0}, LicenseLevel {1}", ((IBooleanParameter)data[NameStringApp.PlaybackEnabled]).Value, ((IEnumParameter)data[NameStringApp.LicenseLevel]).Value);
            foreach (string name in new[] { "ExtGainPreampDb", "ExtGainMsDb", "ExtGainBtsDb", "ExtGainMsLossDb", "ExtGainBtsLossDb" })
            {
                Console.WriteLine("{0} enabled {1}", name, ((IRelativeAmplitudeParameter)data[name]).Enabled);
            }
            Console.WriteLine("ExtGainEnum {0}", ((IEnumParameter)data["ExtGainEnum"]).Value);
            foreach (var entry in InstrumentServiceProvider.GetService<SaveRecallService>().Panels)
            {
                Console.WriteLine("Save/recall {0}: {1}", entry.Key, entry.Value.GetType().Name);
            }
            Console.WriteLine("Recall trace update button visible: {0}", ((RecallPanel)PanelBase.AppPanelProvider[typeof(RecallPanel)]).TraceUpdateButton.Visible);
        }

        private static void ShowPanel(PanelBase panel)
        {
            Console.WriteLine("[{0}]", panel.Title);
            foreach (SoftKey key in panel.Keys)
            {
                if (key == null)
                {
                    Console.WriteLine("  -- page break --");
                    continue;
                }
                IEnumParameter param = key.Param as IEnumParameter;
                // Null labels concatenate as empty, and Trim drops the unused spaces; for example,
                // a key named X with no labels gives "X:".
                string text = (key.Name + ": " + key.LabelText1 + " " + key.LabelText2).Trim();
                if (key.Readback1 != null)
                {
                    text += " [" + key.Readback1 + "]";
                }
                if (key.Items.Count > 0)
                {
                    // An item gets a leading * when its value equals the parameter's current
                    // value; for example, items Off and On with the parameter at On print " = Off
                    // | *On".
                    text += " = " + string.Join(" | ", key.Items.Select(i => (param != null && i.Key.Equals(param.Value) ? "*" : "") + i.Value));
                }
                // A key that carries its own Value gets a trailing * when that value equals the
                // bound parameter's current value.
                if (key.Value != null && key.Value.Equals(param.Value))
                {
                    text += " *";
                }
                // Invisible keys are still listed, marked (hidden), rather than left out.
                Console.WriteLine("  {0}{1}", text, key.Visible ? "" : " (hidden)");
            }
        }
    }
}
