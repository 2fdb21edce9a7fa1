/*
 * xUnit facts and theories for the serial protocol: how a command's reply is judged and retried,
 * how a written parameter is read back, how version strings and the factory date are parsed, and
 * the small text helpers. Replies are forced through rig.Device.Script, which is given each
 * command and returns the raw text to answer with, echo line first. rig.Device.Count gives how
 * often a command reached the device, and the tests subtract the count taken before the call.
 */
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SimpleSerial.Tests
{
    /// <summary>The rules that the device jobs rest on: command replies, read-back, versions, dates and the text helpers.</summary>
    public class ProtocolRuleTests
    {
        [Theory]
        [InlineData("pg phinterval", "OK;20", 4)]
        [InlineData("pg phinterval", "NOK;para?;phinterval;END", 4)]
        [InlineData("pg phinterval", "OK;pg phstepupinterval;20;END", 1)]
        [InlineData("pg phinterval", "OK;pg phinterval;20;NEXT", 1)]
        [InlineData("ps phinterval 20", "OK;ps phinterval 20;20;;;;;;END", 1)]
        public void SendCmdGivesErrorOnABadReply(string command, string reply, int attempts)
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                int before = rig.Device.Count(command);
                rig.Device.Script = c => c == command ? c + "\r\n" + reply + "\r\n" : null;
                Assert.Equal("error", rig.Call("SendCmd_version2_0", command));
                Assert.Equal(attempts, rig.Device.Count(command) - before);
            }
        }

        [Fact]
        public void SlowReplyIsWaitedForAndADeviceErrorIsNot()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // The echo comes at once, the reply only after more than two read timeouts.
                rig.Device.Script = c =>
                {
                    if (c != "pg serial")
                        return null;
                    // The reply is written from a second thread after 1200 ms, so it arrives while
                    // SendCmdProgressBarFLP is already waiting.
                    new Thread(() =>
                    {
                        Thread.Sleep(1200);
                        byte[] reply = Encoding.ASCII.GetBytes("OK;pg serial;100123;END\r\n");
                        // FileShare.ReadWrite lets this write go through while the device end is
                        // open elsewhere. A buffer size of 1 sends the bytes without holding them
                        // back.
                        using (FileStream device = new FileStream(rig.DeviceEnd, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
                            device.Write(reply, 0, reply.Length);
                    }).Start();
                    return c + "\r\n";
                };
                rig.Get<ProgressBar>("progress_readbuffer").Value = 150;
                Assert.Equal("OK;pg serial;100123;END", rig.Call("SendCmdProgressBarFLP", "pg serial"));

                // A device error reply returns "error" after a single send, with no retry.
                Assert.Equal("error", rig.Call("SendCmdProgressBarFLP", "pg nothing"));
                Assert.Equal(1, rig.Device.Count("pg nothing"));
            }
        }

        [Fact]
        public void ParameterUpdateWithADifferentReadBackFailsAndKeepsTheCachedValue()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                rig.Device.Script = c => c == "pg phinterval" ? c + "\r\nOK;pg phinterval;21;END\r\n" : null;
                // The device now holds 50, but the read-back of 21 does not match. So the update
                // fails, and the field keeps the 20 read at connect.
                Assert.Equal(false, rig.Call("SendParameterUpdate", "phinterval", "50"));
                Assert.Equal("50", rig.Device["phinterval"]);
                Assert.Equal("20", rig.Unit("tb_ph_intervall"));
            }
        }

        [Fact]
        public void VersionIsCompatibleUpToTheDevicesOwn()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // Versions are compatible up to the device's own 2.1.3. They compare part by part,
                // so 1.3.0 and 2.0.9 pass and 2.1.4 fails. A two-part version such as 2.1 is
                // rejected.
                Assert.Equal(true, rig.Call("VerifySWVersionCompatibility", "2.1.3"));
                Assert.Equal(true, rig.Call("VerifySWVersionCompatibility", "1.0.3"));
                Assert.Equal(true, rig.Call("VerifySWVersionCompatibility", "1.3.0"));
                Assert.Equal(true, rig.Call("VerifySWVersionCompatibility", "2.0.9"));
                Assert.Equal(false, rig.Call("VerifySWVersionCompatibility", "2.1.4"));
                Assert.Equal(false, rig.Call("VerifySWVersionCompatibility", "3.0.0"));
                Assert.Equal(false, rig.Call("VerifySWVersionCompatibility", "2.1"));

                rig.Device.Script = c => c == "v" ? "v\r\nSWVersion: 3\r\n" : null;
                // A reported version with a single part makes GetSWversion return false.
                Assert.Equal(false, rig.Call("GetSWversion"));
            }
        }

        [Fact]
        public void FactoryCalibrationDateNeedsSixDigits()
        {
            using (Rig rig = new Rig())
            {
                rig.Connect();
                // Six digits are read as day, month and two-digit year, so "010125" is shown as
                // 01.01.2025. Any other length gives "-".
                rig.Device["wkd"] = "010125";
                rig.Call("GetLastWKD");
                Assert.Equal("01.01.2025", rig.Unit("mrp_wkd"));
                rig.Device["wkd"] = "0125";
                rig.Call("GetLastWKD");
                Assert.Equal("-", rig.Unit("mrp_wkd"));
            }
        }

        [Fact]
        public void TextHelpersCutPortNamesVersionsAndDecimalPoints()
        {
            using (Rig rig = new Rig())
            {
                // Comma and point decimals give the same digits. A value without a decimal gains
                // one place ("25" becomes "250"), and "-0,04" becomes "-4".
                Assert.Equal("235", rig.Call("RemoveDecPoint", "23,5"));
                Assert.Equal("235", rig.Call("RemoveDecPoint", "23.5"));
                Assert.Equal("250", rig.Call("RemoveDecPoint", "25"));
                Assert.Equal("-4", rig.Call("RemoveDecPoint", "-0,04"));

                // The tail is cut from the separator on. Text without a separator, text whose
                // separator is at index 0, and an empty string all come back unchanged.
                Assert.Equal("/dev/ttyUSB7", rig.Call("RemoveTailString", "/dev/ttyUSB7- SIM-0001", "-"));
                Assert.Equal("/dev/ttyUSB7", rig.Call("RemoveTailString", "/dev/ttyUSB7", "-"));
                Assert.Equal("-x", rig.Call("RemoveTailString", "-x", "-"));
                Assert.Equal("", rig.Call("RemoveTailString", "", "-"));
                // Keeps what follows the marker, without the leading space, and an empty input
                // gives an empty result.
                Assert.Equal("2.1.3", rig.Call("RemoveFromIndexTillStart", "vSWVersion: 2.1.3", "SWVersion:"));
                Assert.Equal("", rig.Call("RemoveFromIndexTillStart", "", "SWVersion:"));
            }
        }
    }
}
