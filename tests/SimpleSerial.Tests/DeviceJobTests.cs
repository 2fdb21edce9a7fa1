/*
 * xUnit facts that drive the main form through a fresh Rig per test, disposed at the end of each
 * using block, so no test sees another's port, pages or device values. Each test clicks controls
 * by name and then asserts on control state, on the message texts collected in rig.Shown and on
 * the named parameters of rig.Device. The expected values after a plain Connect (serial 100123,
 * version 2.1.3, pH interval 20 and so on) are what rig.Device holds from the start. Order within
 * a test matters: Connect comes before any job that talks to the device. A value changed on
 * rig.Device only reaches the form through another download.
 */
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SimpleSerial.Tests
{
    /// <summary>The jobs against the device: scan, connect, auto detect, unlock, download, upload, options, error log, closing.</summary>
    public class DeviceJobTests
    {
        /// <summary>The pages shown once connected, with every option off.</summary>
        private static readonly string[] DevicePages = { "tabPage7", "tabPage1", "tabPage2", "tabPage6", "tabPage3" };

        [Fact]
        public void ScanListsTheDeviceByNameAndDropsASilentPort()
        {
            using (Rig rig = new Rig())
            {
                rig.Click("b_scan");
                string[] ports = rig.Get<ComboBox>("cbPort").Items.Cast<string>().ToArray();
                // Scan entries join the port name and the device name with "- ". RemoveTailString,
                // tested in ProtocolRuleTests, cuts such an entry back to the bare port.
                Assert.Contains(Rig.DevicePort + "- SIM-0001", ports);
                Assert.DoesNotContain(ports, p => p.StartsWith(Rig.SilentPort));
                // Scanning only fills the list. Unlike auto detect, it locks no port, so the label
                // keeps "Port:".
                Assert.Equal("Port:", rig.Text("label2"));
            }
        }

        [Fact]
        public void ConnectShowsThePagesAndDownloadsTheDevice()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // SpringGreen marks the connected state. UnlockResetsTheScreenAndClosesThePort
                // expects Gainsboro once disconnected.
                Assert.Equal(Color.SpringGreen, rig.Get<GroupBox>("gbConfig").BackColor);
                Assert.Equal(DevicePages, rig.Pages());
                Assert.Equal("100123", rig.Text("seriennr"));
                Assert.Equal("2.1.3", rig.Text("swversion"));
                Assert.Equal("20", rig.Text("tb_ph_intervall"));
                Assert.Equal("5", rig.Text("tb_ph_stepintervall"));
                Assert.Equal("250", rig.Text("tb_ph_temp"));
                Assert.Equal("30", rig.Text("tb_orp_intervall"));
                Assert.Equal("10", rig.Text("tb_orp_stepintervall"));
                Assert.Equal("ENABLE", rig.Text("tb_aso"));
                Assert.Equal("1234", rig.Text("tb_btpin"));
                Assert.Equal("SIM-0001", rig.Text("tb_btname"));
                Assert.Equal("00:11:22:33:44:55", rig.Text("tb_btmac"));
                // The date is shown as day.month.year. FactoryCalibrationDateNeedsSixDigits shows
                // that it comes from a six-digit device value, so "010125" becomes "01.01.2025".
                Assert.Equal("15.03.2024", rig.Text("wkd"));
                Assert.Equal(Color.SpringGreen, rig.Get<Button>("SetImpedanceLow").BackColor);
                Assert.Equal(Color.SpringGreen, rig.Get<MaskedTextBox>("mB_Simulate").BackColor);
                Assert.Equal(SystemColors.Window, rig.Get<MaskedTextBox>("mB_BasicFct").BackColor);
                Assert.Equal("7.02", rig.Text("MeasA_value"));
                Assert.Equal("98.5", rig.Text("MeasA_Gradient"));
                Assert.Equal("97", rig.Unit("sensorquality"));
            }
        }

        [Fact]
        public void ConnectToAPortWithoutDeviceFailsAndClosesIt()
        {
            using (Rig rig = new Rig())
            {
                // The port is typed into the box rather than picked from the list, so it does not
                // need to have been found by a scan.
                rig.Get<ComboBox>("cbPort").Text = Rig.SilentPort;
                rig.Click("ComConnect");
                // rig.Shown is compared as a whole, so the failure must raise exactly this one
                // message and no other.
                Assert.Equal(new[] { "Could not connect, please check connection!" }, rig.Shown);
                Assert.False(rig.Get<SerialPort>("serialPort1").IsOpen);
                Assert.Empty(rig.Pages());
            }
        }

        [Fact]
        public void AutoDetectConnectsToTheDevice()
        {
            using (Rig rig = new Rig())
            {
                rig.Click("autoDetect");
                // Auto detect, unlike scan, locks the port it found and names it in the label.
                Assert.Equal("Port locked to: " + Rig.DevicePort, rig.Text("label2"));
                Assert.Equal("100123", rig.Text("seriennr"));
            }
        }

        [Fact]
        public void AutoDetectWithoutDeviceGivesTheConnectControlsBack()
        {
            // With device: false, no port answers, so auto detect runs through its search and
            // fails.
            using (Rig rig = new Rig(device: false))
            {
                rig.Click("autoDetect");
                Assert.Equal(new[] { "Could not connect, please check connection!" }, rig.Shown);
                Assert.True(rig.Get<Button>("ComConnect").Visible);
                Assert.True(rig.Get<ComboBox>("cbPort").Visible);
                // After the failure, the button caption and the label are both expected back at
                // their idle texts.
                Assert.Equal("auto detect", rig.Text("autoDetect"));
                Assert.Equal("Port:", rig.Text("label2"));
            }
        }

        [Fact]
        public void UnlockResetsTheScreenAndClosesThePort()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                rig.Click("unlock_com_port");
                // The port is only checked after a 300 ms wait, so closing may still be finishing
                // when the click returns.
                rig.Wait(300);
                Assert.False(rig.Get<SerialPort>("serialPort1").IsOpen);
                // While disconnected, only tabPage3 is expected to remain.
                Assert.Equal(new[] { "tabPage3" }, rig.Pages());
                Assert.Equal(Color.Gainsboro, rig.Get<GroupBox>("gbConfig").BackColor);
                Assert.Equal("", rig.Text("seriennr"));
                Assert.True(rig.Get<Button>("ComConnect").Visible);
                // Connecting again after unlock must give the full set of pages, so the unlock has
                // to leave the form ready for a new connection.
                rig.Connect();
                Assert.Equal(DevicePages, rig.Pages());
            }
        }

        [Fact]
        public void DownloadShowsAValueChangedOnTheDevice()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // Changing the device alone does not change the field. The test expects the new
                // value only after b_download reads the parameters again.
                rig.Device["redoxinterval"] = "45";
                rig.Click("b_download");
                Assert.Equal("45", rig.Text("tb_orp_intervall"));
            }
        }

        [Fact]
        public void UploadWritesTheChangedFieldsAndThenHasNothingToUpload()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                rig.Get<MaskedTextBox>("tb_ph_intervall").Text = "25";
                rig.Get<MaskedTextBox>("tb_btname").Text = "LAB-2";
                // The comma-decimal entry is uploaded with its decimal point removed ("23,5"
                // becomes "235", as RemoveDecPoint does), and the field then shows the uploaded
                // form.
                rig.Get<MaskedTextBox>("tb_ph_temp").Text = "23,5";
                rig.Get<ComboBox>("tb_aso").SelectedItem = "DISABLE";
                rig.Click("buttonUpload");
                // The confirmation question is the only message of the first upload.
                Assert.Equal(new[] { "Upload data to connected device?" }, rig.Shown);
                Assert.Equal("25", rig.Device["phinterval"]);
                Assert.Equal("LAB-2", rig.Device["btname"]);
                Assert.Equal("235", rig.Device["temp"]);
                Assert.Equal("DISABLE", rig.Device["aso"]);
                Assert.Equal("235", rig.Text("tb_ph_temp"));
                // timer1 is expected to be running again once the upload is done.
                Assert.True(rig.Get<System.Windows.Forms.Timer>("timer1").Enabled);

                // With no field edited since the first upload, the second upload finds nothing
                // changed and sends nothing.
                rig.Click("buttonUpload");
                Assert.Equal("Nothing to upload.", rig.Shown.Last());
            }
        }

        [Fact]
        public void OptionsGateTheirPagesAndAnEnabledOneShowsOnce()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // With the device's defaults, all eight options are expected to report that they
                // are not active.
                foreach (string info in new[] { "licenceKeyInfoTxt", "MeasLicenceKeyInfoTxt", "ExtZLicenceKeyInfoTxt", "NISTLicenceKeyInfoTxt",
                    "LoggingLicenceKeyInfoTxt", "GraphLicenceKeyInfoTxt", "DINLicenceKeyInfoTxt", "CurrentLicenceKeyInfoTxt" })
                    Assert.Equal("Option not activated.", rig.Text(info));

                // The option is enabled only on the device side. The form learns of it through
                // downloads, and the pages are checked after the second one.
                rig.Device.EnableOption("graphoption");
                rig.Click("b_download");
                rig.Click("b_download");
                // The option's page is expected after the usual pages, at the end of the tab
                // order.
                Assert.Equal(DevicePages.Concat(new[] { "tabPage9" }), rig.Pages());
                Assert.Equal("Option activated.", rig.Text("GraphLicenceKeyInfoTxt"));
            }
        }

        [Fact]
        public void ErrorLogReadsAllEntriesAndNeedsAConnection()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                rig.Click("getErrorLog");
                ListBox log = rig.Get<ListBox>("errorLogBox");
                Assert.Equal(6, log.Items.Count);
                // TrimEnd is applied because the entry may carry trailing padding.
                Assert.Equal("E06 15.03.24 07:12 battery low", ((string)log.Items[5]).TrimEnd());

                // After unlock, the error log must refuse with a single message. This also shows
                // that the connected read raised no message at all.
                rig.Click("unlock_com_port");
                rig.Click("getErrorLog");
                Assert.Equal(new[] { "Please connect to device." }, rig.Shown);
            }
        }

        [Fact]
        public void ClosingTheWindowStopsTheTimerTaskAndClosesThePort()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // Closing the window is expected to set StopTimerTask, stop timer1 and close the
                // port, and all three are checked after a 300 ms wait for the close to finish.
                rig.Form.Close();
                rig.Wait(300);
                Assert.True(rig.Get<bool>("StopTimerTask"));
                Assert.False(rig.Get<System.Windows.Forms.Timer>("timer1").Enabled);
                Assert.False(rig.Get<SerialPort>("serialPort1").IsOpen);
            }
        }
    }
}
