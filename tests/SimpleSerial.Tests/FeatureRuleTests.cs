/*
 * xUnit facts that call private methods of the form with rig.Call and read or write its private
 * fields with rig.Get and reflection. They check the arithmetic under the graph and the cable
 * analyzer. Only ExtImpCheck needs a connection, because it reads voltages from rig.Device.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace SimpleSerial.Tests
{
    /// <summary>The rules that the graph and the cable analyzer rest on.</summary>
    public class FeatureRuleTests
    {
        [Fact]
        public void ResistanceStepsDownItsUnitInThousands()
        {
            using (Rig rig = new Rig())
            {
                // The input is in kOhm and is divided by 1000 per unit step with integer
                // truncation. So 999 stays 999 kOhm, 1999 becomes 1 MOhm, 2,500,000 becomes 2 GOhm
                // and 1,000,000,000 becomes 1 TOhm.
                Assert.Equal(999L, rig.Call("ConvertRxToSmallerNumberAndSetLable", 999L));
                Assert.Equal("kOhm", rig.Text("label70"));
                Assert.Equal(1L, rig.Call("ConvertRxToSmallerNumberAndSetLable", 1999L));
                Assert.Equal("MOhm", rig.Text("label70"));
                Assert.Equal(2L, rig.Call("ConvertRxToSmallerNumberAndSetLable", 2500000L));
                Assert.Equal("GOhm", rig.Text("label70"));
                Assert.Equal(1L, rig.Call("ConvertRxToSmallerNumberAndSetLable", 1000000000L));
                Assert.Equal("TOhm", rig.Text("label70"));
            }
        }

        [Fact]
        public void ResistanceComesFromTheDividerAgainstTheOutputImpedance()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // Zero noise makes the readings, and so the results, repeatable.
                rig.Device.NoiseMv = 0;
                // 1 GOhm reads 999 mV at low impedance, so high impedance (100.01 MOhm) is used: 909 mV.
                rig.Device.LoadOhm = 1000000000;
                // The result is in kOhm and comes out just under the load: 987055 for
                // 1,000,000,000 Ohm here, and 49 for 50,000 Ohm below.
                Assert.Equal(987055L, rig.Call("ExtImpCheck"));
                Assert.Equal("high", rig.Device["impedance"]);
                // 50 kOhm reads 833 mV at low impedance (10 kOhm), which is kept.
                rig.Device.LoadOhm = 50000;
                Assert.Equal(49L, rig.Call("ExtImpCheck"));
                Assert.Equal("low", rig.Device["impedance"]);
                // The output voltage is expected back at 0 after the check.
                Assert.Equal("0", rig.Device["voltage"]);
            }
        }

        [Fact]
        public void ChartHistoryShiftsInTheNewestValue()
        {
            using (Rig rig = new Rig())
            {
                rig.Get<MaskedTextBox>("measPoints").Text = "4";
                rig.Call("setMeasPoints_Click", null, EventArgs.Empty);
                double[] history = rig.Get<double[]>("MeasArray");
                history[0] = 1;
                history[1] = 2;
                history[2] = 3;
                // No control sets meas_value, so the test writes the private field directly.
                typeof(Form1).GetField("meas_value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(rig.Form, 9);
                rig.Call("UpdateChartArray");
                // With 4 points and history 1, 2, 3, 0, one update with 9 is expected to give 2,
                // 3, 9, 9, and the newest value is also shown in tb_meas.
                Assert.Equal(new double[] { 2, 3, 9, 9 }, history);
                Assert.Equal("9", rig.Text("tb_meas"));
            }
        }

        [Fact]
        public void PointCountIsClampedToOneTo5000()
        {
            using (Rig rig = new Rig())
            {
                // Each pair is the text entered and the expected array length. 6000 is cut to
                // 5000, 0 and -5 are raised to 1, and 250 is kept.
                foreach (var points in new[] { Tuple.Create("6000", 5000), Tuple.Create("0", 1), Tuple.Create("-5", 1), Tuple.Create("250", 250) })
                {
                    rig.Get<MaskedTextBox>("measPoints").Text = points.Item1;
                    rig.Call("setMeasPoints_Click", null, EventArgs.Empty);
                    Assert.Equal(points.Item2, rig.Get<double[]>("MeasArray").Length);
                }
            }
        }

        [Fact]
        public void AxisRangeIsCappedAt1500WithMinBelowMax()
        {
            using (Rig rig = new Rig())
            {
                rig.Get<MaskedTextBox>("YAxisMin1").Text = "-200";
                rig.Get<MaskedTextBox>("YAxisMax1").Text = "300";
                rig.Call("buttonSetGraph1_Click", null, EventArgs.Empty);
                Assert.Equal(-200, rig.Get<int>("Graph1ValueMin"));
                Assert.Equal(300, rig.Get<int>("Graph1ValueMax"));

                // A maximum over 1500 is cut to 1500. The minimum is then set to one below the
                // maximum (1499), and both text boxes show the corrected values.
                rig.Get<MaskedTextBox>("YAxisMin1").Text = "1800";
                rig.Get<MaskedTextBox>("YAxisMax1").Text = "2000";
                rig.Call("buttonSetGraph1_Click", null, EventArgs.Empty);
                Assert.Equal(1500, rig.Get<int>("Graph1ValueMax"));
                Assert.Equal("1500", rig.Text("YAxisMax1"));
                Assert.Equal(1499, rig.Get<int>("Graph1ValueMin"));
                Assert.Equal("1499", rig.Text("YAxisMin1"));
            }
        }
    }
}
