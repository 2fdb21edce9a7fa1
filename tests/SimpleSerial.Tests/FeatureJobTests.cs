/*
 * xUnit facts for the option-gated jobs, the two PDF reports and the menu entries. Options are
 * enabled on rig.Device before Connect, so the gated pages already exist after the first download.
 * Dialogs are answered by queueing results on rig.Answers in the order the job asks for them.
 * Whatever a job hands to the viewer, a file path or a link, is read back with rig.WaitForOpened.
 * The update check talks to UpdateServer instances on free ports and reaches them through
 * WebRequest.DefaultWebProxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using UpdateStandIn;
using Xunit;

namespace SimpleSerial.Tests
{
    /// <summary>
    /// The jobs behind the licence options (enabled here in-process, as only a test may), the
    /// reports, and the menu: graph, cable analyzer, both PDF reports, update check, manual, info.
    /// </summary>
    public class FeatureJobTests
    {
        [Fact]
        public void GraphPlotsTheInputVoltageWhileStarted()
        {
            using (Rig rig = new Rig())
            {
                rig.Device.EnableOption("graphoption");
                rig.Connect();
                rig.Device["voltage"] = "500";
                // Selecting ORP is expected to set the Y axis to -1000..1000, as asserted below.
                rig.Get<ComboBox>("cB_measA").SelectedItem = "ORP";
                rig.Click("startChart");
                // Starting the graph raises the calibration reminder as its only message.
                Assert.Equal(new[] { "Please calibrate your sensor." }, rig.Shown);
                Chart chart = rig.Get<Chart>("MeasChart1");
                Assert.Equal(-1000, chart.ChartAreas[0].AxisY.Minimum);
                Assert.Equal(1000, chart.ChartAreas[0].AxisY.Maximum);

                // After 2.5 s the series is expected to hold 99 points, with the newest one (index
                // 98) within 2 mV below the 500 set on the device.
                rig.Wait(2500);
                DataPointCollection points = chart.Series["Series1"].Points;
                Assert.Equal(99, points.Count);
                Assert.InRange(points[98], 498, 500);

                // After stop, the plotted points stay frozen while mB_involtage keeps following
                // the device, which now reads 800.
                rig.Click("stopChart");
                rig.Device["voltage"] = "800";
                rig.Wait(1500);
                Assert.InRange(points[98], 498, 500);
                Assert.InRange(int.Parse(rig.Text("mB_involtage")), 798, 800);

                // Clearing the chart is expected to zero the first 99 values of the history array.
                rig.Click("ClearChart");
                double[] history = rig.Get<double[]>("MeasArray");
                Assert.All(history.Take(99), v => Assert.Equal(0, v));
            }
        }

        [Fact]
        public void CableAnalyzerShowsNoiseAndResistance()
        {
            using (Rig rig = new Rig())
            {
                rig.Device.EnableOption("extzoption");
                rig.Connect();
                rig.Click("CableAnalyzerStart");
                // A second test must not start while this one runs.
                Assert.False(rig.Get<Button>("CableAnalyzerStart").Enabled);
                // This second click comes while the button is disabled. The single "ps ocheck off"
                // counted at the end shows that only one run took place.
                rig.Click("CableAnalyzerStart");
                // Polls for up to 300 × 100 ms = 30 s until the caption returns to "Start Test",
                // which marks the end of the run.
                for (int i = 0; i < 300 && rig.Text("CableAnalyzerStart") != "Start Test"; i++)
                    rig.Wait(100);
                Assert.InRange(int.Parse(rig.Text("CAnalyzer_noiseLVLHighZ")), -1, 1);
                Assert.InRange(int.Parse(rig.Text("CAnalyzer_noiseLVLLowZ")), -1, 1);
                // The resistance value stays within 1..999 because
                // ConvertRxToSmallerNumberAndSetLable steps the unit up in thousands.
                Assert.Contains(rig.Text("label70"), new[] { "MOhm", "GOhm" });
                Assert.InRange(int.Parse(rig.Text("CAnalyzer_impedance")), 1, 999);
                // After the run, the output voltage is back at 0, ocheck is on again and timer1 is
                // running.
                Assert.Equal("0", rig.Device["voltage"]);
                Assert.Equal("on", rig.Device["ocheck"]);
                Assert.True(rig.Get<Timer>("timer1").Enabled);
                Assert.Equal(1, rig.Device.Count("ps ocheck off"));
                Assert.True(rig.Get<Button>("CableAnalyzerStart").Enabled);
            }
        }

        [Fact]
        public void SensorCheckReportHoldsTheEnteredAndTheDeviceData()
        {
            using (Rig rig = new Rig())
            {
                rig.Device.EnableOption("probeoption");
                rig.Connect();
                string pdf = Path.Combine(Path.GetTempPath(), "sensor-check-report.pdf");
                File.Delete(pdf);
                // Cancelling the serial dialog (SensorSerialForm) aborts the report and leaves
                // exactly one message.
                rig.Answers.Enqueue(DialogResult.Cancel);
                rig.Click("CreateSensorReport");
                Assert.Single(rig.Shown);

                // Answers are taken in order: first the serial and comment for SensorSerialForm,
                // then the save location.
                rig.Answers.Enqueue(Rig.Fill("S-4711", "buffer 4 and 7"));
                rig.Answers.Enqueue(Rig.SaveAs(pdf));
                rig.Click("CreateSensorReport");
                // The written PDF is handed to the viewer, and its text must hold the entered
                // values together with the device data.
                Assert.Equal(pdf, rig.WaitForOpened());
                string text = Rig.PdfText(pdf);
                foreach (string expected in new[] { "MRP Sensor Check Report", "S-4711", "buffer 4 and 7", "PH", "4.00", "171", "98.5", "97", "2.1.3", "100123", "15.03.2024" })
                    Assert.Contains(expected, text);
                // After a report, the button is expected to stay disabled.
                Assert.False(rig.Get<Button>("CreateSensorReport").Enabled);
            }
        }

        [Fact]
        public void MeasurementReportHoldsTheEnteredAndTheStoredMeasurement()
        {
            using (Rig rig = new Rig())
            {
                rig.Device.EnableOption("measoption");
                rig.Connect();
                string pdf = Path.Combine(Path.GetTempPath(), "measurement-report.pdf");
                File.Delete(pdf);
                rig.Answers.Enqueue(Rig.Fill("S-0815", "field test"));
                rig.Answers.Enqueue(Rig.SaveAs(pdf));
                rig.Click("CreateMeasReport");
                Assert.Equal(pdf, rig.WaitForOpened());
                string text = Rig.PdfText(pdf);
                foreach (string expected in new[] { "MRP mV Measurement Report", "S-0815", "field test", "7.02", "2.1.3", "100123", "15.03.2024" })
                    Assert.Contains(expected, text);
            }
        }

        [Fact]
        public void UpdateCheckComparesWithTheServersVersion()
        {
            using (Rig rig = new Rig())
            {
                ToolStripMenuItem check = rig.Get<ToolStripMenuItem>("toolStripMenuItem_checkUpdate");
                // Port 0 lets the system pick a free port, which Port then reads from the
                // listener.
                UpdateServer newer = new UpdateServer("version: 6.4", 0);
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + newer.Port);
                check.PerformClick();
                // 6.4 is newer than 6.3, the version shown in the about window, so the update page
                // is expected to be opened.
                Assert.StartsWith("Update available.", rig.Shown.Last());
                Assert.Equal("http://www.vendor.example/mrpsim", rig.WaitForOpened());
                newer.Stop();

                UpdateServer same = new UpdateServer("version: 6.3", 0);
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + same.Port);
                check.PerformClick();
                Assert.StartsWith("You are using the latest version.", rig.Shown.Last());
                same.Stop();

                // Both servers are stopped, but the proxy still points at the last one. Nothing
                // answers, so the check must report that it could not connect.
                check.PerformClick();
                Assert.Equal("Unable to connect to update server.", rig.Shown.Last());
            }
        }

        [Fact]
        public void ManualIsHandedToTheViewer()
        {
            using (Rig rig = new Rig())
            {
                rig.Get<ToolStripMenuItem>("toolStripMenuItemManual").PerformClick();
                Assert.Equal("http://www.vendor.example/datasheets/MRPmanual.pdf", rig.WaitForOpened());
            }
        }

        [Fact]
        public void InfoOpensTheAboutWindow()
        {
            using (Rig rig = new Rig())
            {
                rig.Get<ToolStripMenuItem>("toolStripMenuItemInfo").PerformClick();
                Form about = Application.OpenForms.OfType<FormInfo>().Single();
                Assert.Contains("6.3", about.Controls.OfType<Label>().Single().Text);
                // The window is closed so that it does not stay in Application.OpenForms, where a
                // later Single() would find more than one.
                about.Close();
            }
        }
    }
}
