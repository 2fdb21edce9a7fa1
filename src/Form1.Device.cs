/*
 * Connects the form to a measuring device over a serial port, using text commands ended by a
 * carriage return, and keeps a cached copy of the device settings in unitData. AutoDetect_Click
 * tries every serial port and accepts one when the "v" reply carries a version marker and the type
 * ID read with "pg typid" is one of two accepted values; setup_form then opens up the UI and runs
 * Download_data, which fills unitData and the controls with "pg" reads. An upload compares each
 * text box with unitData, writes changed values with "ps", and confirms each by reading it back.
 * serialPort1, UnitConnected, unitData, timer1 and progress_readbuffer are shared by nearly every
 * method, and several methods set ReadTimeout to 500 ms for their exchange. Helpers convert
 * between the device's integer form of a number and the comma-decimal text shown in the form.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp;

namespace SimpleSerial
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sends "v", waits 200 ms and takes whatever has arrived, then parses fields 2 to 4 of the
        /// reply into SWversion and the two sub versions. Returns false if nothing arrived, if the
        /// port threw, or if a marked reply has too few fields or a field that is not a number.
        /// </summary>
        private bool GetSWversion()
        {
            // Each of ';', CR, '.' and ':' splits, so the dots of a version number separate its
            // parts into their own fields.
            string pattern = @"[;\r.:]";
            string[] strings;
            string response = " ";
            // read all remaining data in serial buffer
            try
            {
                // Delay busy-waits, so the calling thread is blocked for the full 200 ms before
                // the buffer is read.
                serialPort1.Write("v\r");
                Delay(200);
                response = serialPort1.ReadExisting();
                if (response.Length == 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // A reply that lacks the marker leaves the stored version unchanged and still returns
            // true.
            if (response.Contains("SWVersion"))
            {

                strings = Regex.Split(response, pattern);
                try
                {
                    // Fewer than five fields raises IndexOutOfRangeException, and non-numeric text
                    // raises FormatException; the catch below turns both into false.
                    strings[2] = strings[2].Trim();
                    SWversion = double.Parse(strings[2]);
                    strings[3] = strings[3].Trim();
                    SWversionSubVersion_A = double.Parse(strings[3]);
                    strings[4] = strings[4].Trim();
                    SWversionSubVersion_B = double.Parse(strings[4]);
                }
                catch
                {
                    Console.WriteLine("error: " + strings[0] + " - " + response);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only if inVersion is not newer than the device's version. A lower part
        /// decides before the parts after it: against device 2.0.5, "1.3.0" is accepted because
        /// 1 &lt; 2.
        /// </summary>
        private bool VerifySWVersionCompatibility(string inVersion)
        {
            string pattern = @"[;\r.:]";
            string[] strings;
            double majorVersion = 0.0;
            double subVersion_A = 0.0;
            double subVersion_B = 0.0;

            // Here the parts start at index 0, so "1.3.0" splits into "1", "3" and "0"; a string
            // with fewer than three parts is caught and rejected.
            strings = Regex.Split(inVersion, pattern);
            try
            {
                strings[0] = strings[0].Trim();
                majorVersion = double.Parse(strings[0]);
                strings[1] = strings[1].Trim();
                subVersion_A = double.Parse(strings[1]);
                strings[2] = strings[2].Trim();
                subVersion_B = double.Parse(strings[2]);
            }
            catch
            {
                Console.WriteLine("error: " + strings[0] + " - " + inVersion);
                return false;
            }

            // Trace against device 2.0.5: "2.1.0" passes the major test (2 <= 2) but fails the
            // sub-version test (1 > 0) and returns false; "2.0.5" passes every level and returns
            // true.
            if (majorVersion <= SWversion)
            {
                if (majorVersion < SWversion || subVersion_A <= SWversionSubVersion_A)
                {
                    if (majorVersion < SWversion || subVersion_A < SWversionSubVersion_A || subVersion_B <= SWversionSubVersion_B)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tries the version query up to six times, because the loop test runs for counter values 0
        /// through 5. The first reply that parses decides the outcome, and no further attempts
        /// follow even if the type ID is wrong.
        /// </summary>
        private bool CheckAutoDetect()
        {
            int repeatBreak = 0;
            while (repeatBreak++ <= 5)
            {
                if (GetSWversion())
                {
                    // UnitConnected must be true before GetTypID, because SendCmd_version2_0
                    // returns an empty string while it is false and the type ID would then stay 0.
                    UnitConnected = true;
                    GetTypID();
                    // Only these two type IDs are accepted; any other value, including the 0 that
                    // GetTypID leaves after a failed read, drops the connection flag.
                    if (TypID == 0x61)
                    {
                        return true;
                    }
                    else if (TypID == 0x62)
                    {
                        return true;
                    }
                    UnitConnected = false;
                    return false;
                }
            }
            UnitConnected = false;
            return false;
        }

        /// <summary>
        /// Polls the device with "v" up to 21 times, about 200 ms apart, and returns true as soon
        /// as the buffered reply contains the version marker. Only write timeouts are swallowed;
        /// other exceptions from the port reach the caller.
        /// </summary>
        private bool CheckAutoDetectAfterReset()
        {
            int repeatBreak = 0;
            while (repeatBreak++ <= 20)
            {
                try
                {
                    serialPort1.Write("v\r");
                }
                catch (TimeoutException)
                {
                    //exception might occurs while resseting, just ignore it
                }
                Delay(200);
                // ReadExisting does not wait, so each poll sees only what arrived during the 200
                // ms delay before it.
                if (serialPort1.ReadExisting().Contains("SWVersion"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries every port name the system reports, in order. The first port where CheckAutoDetect
        /// succeeds stays open and becomes the form's connection; ports that open but fail are
        /// closed before the next one is tried.
        /// </summary>
        private void AutoDetect_Click(Object sender, EventArgs e)
        {
            this.label2.Text = "connecting...";
            this.label2.Refresh();
            ComConnect.Visible = false;
            cbPort.Visible = false;

            foreach (var thisPortName in SerialPort.GetPortNames())
            {
                // A new SerialPort replaces serialPort1 for each candidate; parity, data bits and
                // stop bits keep the SerialPort defaults.
                serialPort1 = new SerialPort(thisPortName, 115200);
                serialPort1.ReadTimeout = 500;
                serialPort1.WriteTimeout = 500;
                // A failed Open is swallowed, and the IsOpen test below then skips that port.
                if (!serialPort1.IsOpen)
                {
                    try
                    {
                        serialPort1.Open();
                    }
                    catch
                    {
                    }
                }
                this.label2.Text = "checking Port: " + serialPort1.PortName;
                this.label2.Refresh();

                if (serialPort1.IsOpen)
                {
                    if (CheckAutoDetect())
                    {
                        setup_form();
                        return;
                    }
                    // The port is closed only after a failed check, so on success the loop leaves
                    // serialPort1 open for the rest of the session.
                    serialPort1.Close();
                }
            }

            // no device found on any port
            this.autoDetect.Text = "failed";
            // Reached only when no port passed, and restores the manual connect controls hidden at
            // the start.
            UnitConnected = false;
            MessageBox.Show("Could not connect, please check connection!", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            ComConnect.Visible = true;
            cbPort.Visible = true;
            autoDetect.Visible = true;
            this.label2.Text = "Port:";
            this.label2.Refresh();
            autoDetect.Text = "auto detect";

            return;
        }

        /// <summary>
        /// Runs only when the port is open: it stops the timer task, waits, and then hands the
        /// close to CloseSerialOnExitFormClose on a new thread, so the form's own thread does not
        /// wait for the close.
        /// </summary>
        void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (serialPort1.IsOpen)
            {
                stopTimerTask();
                // This wait is a busy loop on the closing thread, so the form stays unresponsive
                // for half a second.
                Delay(500);// Let any potential meas mode COM commands complete
                try
                {
                    Thread WorkerThread = new Thread(new ThreadStart(CloseSerialOnExitFormClose));
                    WorkerThread.Start();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Switches the form into its connected state after a successful detect, then reads all
        /// settings from the device.
        /// </summary>
        private void setup_form()
        {
            Form1_ReLoad();
            b_scan.Enabled = false;
            ComConnect.Visible = false;
            cbPort.Visible = false;
            this.label2.Text = "Port locked to: " + serialPort1.PortName;
            this.label2.Refresh();
            unlock_com_port.Visible = true;
            UnitConnected = true;
            autoDetect.Visible = false;
            gbConfig.BackColor = Color.SpringGreen;
            gbConfig.Refresh();
            // Download_data returns at once while b_download is disabled, so this must stay ahead
            // of the Download_data call at the end.
            b_download.Enabled = true;
            button_sim_ph.Enabled = true;
            getMeasData.Enabled = true;
            MeasA_start_CAL1.Enabled = true;
            MeasA_start_CAL2.Enabled = true;
            // The four pages go in at fixed positions 0 to 3, so tabPage7 becomes the first tab
            // and the pages keep this order in front of any others.
            tabControl1.TabPages.Insert(0, tabPage7);
            tabControl1.TabPages.Insert(1, tabPage1);
            tabControl1.TabPages.Insert(2, tabPage2);
            tabControl1.TabPages.Insert(3, tabPage6);
            // The error log page is added once; Form1_ReLoad leaves it in place.
            if (!tabControl1.TabPages.Contains(tabPage3))
            {
                tabControl1.TabPages.Add(tabPage3);
            }
            // Runs last because it needs UnitConnected and b_download as set above.
            Download_data();
        }

        private void toolStripMenuItemManual_Click(object sender, EventArgs e)
        {
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            Process.Start("http://www.vendor.example/datasheets/MRPmanual.pdf");
        }

        private void toolStripMenuItem_checkUpdate_Click(object sender, EventArgs e)
        {
            // The page is opened only when CheckForSwUpdate returns true.
            if (CheckForSwUpdate())
            {//link auf webseite von mrpsim
                Process.Start("http://www.vendor.example/mrpsim");
            }
        }

        private void toolStripMenuItemInfo_Click(object sender, EventArgs e)
        {
            FormInfo aboutForm = new FormInfo();
            aboutForm.Show();
        }

        /// <summary>
        /// Refuses when no device is connected; otherwise clears the list and refills it from the
        /// device's error log.
        /// </summary>
        private void GetErrorLog_Click(object sender, EventArgs e)
        {
            if (!UnitConnected)
            {
                MessageBox.Show("Please connect to device.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Read turns timer1 back on after each line it reads successfully, so the timer may be
            // running again before ReadErrorLog returns.
            timer1.Enabled = false;
            errorLogBox.Items.Clear();
            ReadErrorLog();
            timer1.Enabled = true;
        }

        /// <summary>
        /// Requests the full error log with "ei all" and adds each log line to errorLogBox,
        /// answering paging prompts with a carriage return. The previous ReadTimeout is saved first
        /// and restored on every exit path.
        /// </summary>
        private void ReadErrorLog()
        {
            string temp = " ";
            int current_timeout = 0;
            current_timeout = serialPort1.ReadTimeout;
            serialPort1.ReadTimeout = 500;
            // Discards anything left in the input buffer so older replies are not taken as log
            // lines.
            serialPort1.ReadExisting();
            serialPort1.Write("ei all\r");
            // The first line after the command is its echo and is dropped.
            Read();
            try
            {
                // The loop ends on a line shorter than four characters, on a timeout, or on any
                // line containing "error", whether that text comes from the device or is the
                // marker Read returns after a timeout.
                while (true)
                {
                    temp = Read();
                    if (temp.Contains("error"))
                    {
                        serialPort1.ReadTimeout = current_timeout;
                        return;
                    }
                    if (temp.Length < 4)
                    {
                        break;
                    }
                    // A line containing "ENTER" is a paging prompt: a carriage return requests the
                    // next part, and the one line read right after it is consumed without being
                    // added to the list.
                    if (temp.Contains("ENTER"))
                    {
                        serialPort1.Write("\r");
                        temp = Read();
                        if (temp.Contains("error"))
                        {
                            serialPort1.ReadTimeout = current_timeout;
                            return;
                        }
                    }
                    else
                    {
                        errorLogBox.Items.Add(temp);
                    }
                    // Selecting the last item scrolls the list so the newest line stays in view.
                    errorLogBox.SelectedIndex = errorLogBox.Items.Count - 1;
                };
            }
            catch (TimeoutException)
            {
                serialPort1.ReadTimeout = current_timeout;
                return;
            }
            serialPort1.ReadTimeout = current_timeout;
        }

        /// <summary>
        /// Removes every occurrence of sub from source, e.g. "-12" with "-" gives "12". An empty
        /// source gives "", and a sub longer than source returns source unchanged.
        /// </summary>
        private string RemoveSubString(string source, string sub)
        {
            if (source.Length == 0)
            {
                return "";
            }
            if (sub.Length > source.Length)
            {
                return source;
            }
            return source.Replace(sub, "");
        }

        /// <summary>
        /// Cuts everything from the start of source up to and including sub and the one character
        /// after it. Trace: with "xSWVersion: 2.0" and "SWVersion:", the index is 1 and the cut
        /// ends at 1 + 10 + 1 = 12, so the prefix is "xSWVersion: " and "2.0" remains.
        /// </summary>
        private string RemoveFromIndexTillStart(string source, string sub)
        {
            string temp = "";
            if (source.Length == 0)
            {
                return "";
            }
            if (sub.Length > source.Length)
            {
                return source;
            }
            // The prefix is built with Remove and then deleted with Replace, so every occurrence
            // of that prefix text is removed, not only the first.
            temp = source.Remove(source.IndexOf(sub) + sub.Length + 1);
            return source.Replace(temp, "");
        }

        /// <summary>
        /// Drops the first occurrence of sub and everything after it: "12,5" with "," gives "12".
        /// When sub is missing or starts at index 0 the source is returned unchanged.
        /// </summary>
        private string RemoveTailString(string source, string sub)
        {
            if (source.Length == 0)
            {
                return "";
            }
            if (sub.Length > source.Length)
            {
                return source;
            }
            if (source.IndexOf(sub) > 0)
            {
                return source.Remove(source.IndexOf(sub));
            }
            return source;
        }

        /// <summary>
        /// Reads one line with the current ReadTimeout. The line ends at the port's NewLine, so a
        /// carriage return sent before it stays in the text, which is why callers strip "\r". On a
        /// timeout it returns the literal "error", which callers test with Contains("error"); only
        /// TimeoutException is caught here.
        /// </summary>
        private string Read()
        {
            string response = " ";
            try
            {
                response = serialPort1.ReadLine();

                //re-enable Time out after 500ms
                if (!timer1.Enabled)
                {
                    // A successful line turns timer1 on again even if the caller had switched it
                    // off.
                    timer1.Enabled = true;
                }
                return response;
            }
            catch (TimeoutException)
            {
                // A timeout switches timer1 off, and the user is told to connect only when no unit
                // is marked as connected.
                timer1.Enabled = false;
                if (!UnitConnected)
                {
                    MessageBox.Show("Please connect to device.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            return "error";
        }

        /// <summary>
        /// Chooses the exchange by the NewAccessMethode flag: the newer one parses ';'-separated
        /// replies, the older one checks the reply text and waits for a prompt line.
        /// </summary>
        public string SendCmd(string cmd)
        {
            if (NewAccessMethode)
            {
                return SendCmd_version2_0(cmd);
            }
            else
            {
                return SendCmd_version1_0(cmd);
            }
        }

        /// <summary>
        /// Sends cmd and returns the value field of the device's reply, "error" on any failed
        /// check, or "" when no unit is connected or a login prompt appears (after calling
        /// UnlockComPort). Commands containing "pg " expect a reply of at least four fields, the
        /// others at least nine; a short reply or one whose field 1 contains "para" is retried.
        /// </summary>
        public string SendCmd_version2_0(string cmd)
        {
            string temp = " ";
            string recive = " ";
            string pattern = @"[;\r]";
            int repeatCount = 0;

            // Returns before touching the port, so nothing is sent until a unit has been detected.
            if (!UnitConnected)
            {
                return "";
            }
            string[] strings;

            // Any command that contains "pg " anywhere takes the read branch.
            if (cmd.Contains("pg "))
            {
                // klappt der zugriff auf den PIN-Code?
                try
                {
                    while (true)
                    {
                        // flush buffer, so that no overlapping commandresults mess up the result
                        temp = serialPort1.ReadExisting();
                        // issue command
                        serialPort1.Write(cmd + "\r");
                        temp = "";
                        //echo est read immediatly
                        temp = serialPort1.ReadLine();

                        // The echo line is checked for a login prompt before the 100 ms wait and
                        // the result read.
                        if ((temp.Contains("usr:")) || ((temp.Contains("pswd:"))))
                        {
                            UnlockComPort();
                            return "";
                        }

                        Delay(100);

                        // read result line, its saved on positon 1 of "strings" vector
                        temp = serialPort1.ReadLine();

                        // this may lead to "error" if password is required, but not enterred so far
                        if ((temp.Contains("usr:")) || ((temp.Contains("pswd:"))))
                        {
                            UnlockComPort();
                            return "";
                        }

                        // split the result and save it in vector "strings"
                        strings = Regex.Split(temp, pattern);

                        //check if string is ok with syntax length and not a endless loop
                        if (strings.Length < 4)
                        {
                            // One counter serves both retry reasons, so the command is written at
                            // most four times in total: after a fourth bad reply the method
                            // returns "error".
                            if (repeatCount++ < 3)
                            {
                                continue;
                            }
                            return "error";
                        }

                        // A field 1 containing "para" counts as a rejected command and is resent
                        // with the same counter.
                        if ((strings[1].Trim().Contains("para")))
                        {
                            if (repeatCount++ >= 3)
                            {
                                return "error";
                            }
                            continue;
                        }

                        break;
                    };
                    repeatCount = 0;
                }
                catch
                {
                    Console.WriteLine("get pg cmd timeout :" + cmd);
                    return "error";
                }

                try
                {
                    // Field 1 must contain the command text, field 3 must contain "END", and field
                    // 2 is the value. Trace: a reply line "a;pg serial;1234;END" splits into "a",
                    // "pg serial", "1234", "END" and returns "1234".
                    recive = strings[1].Trim();
                    if (!recive.Contains(cmd))
                    {
                        Console.WriteLine("ERROR" + cmd + "-" + recive);
                        return "error";
                    }

                    if (!strings[3].Contains("END"))
                    {
                        return "error";
                    }
                    return strings[2].Trim();
                }
                catch
                {
                    return "error";
                }
            }
            else
            {
                // Same exchange for commands without "pg ", with a 300 ms wait before the result
                // line and a nine-field minimum.
                try
                {
                    // for ps commands
                    while (true)
                    {
                        // flush buffer, so that no overlapping commandresults mess up the result
                        temp = serialPort1.ReadExisting();

                        // issue command
                        serialPort1.Write(cmd + "\r");
                        temp = "";

                        //echo est read immediatly
                        temp = serialPort1.ReadLine();

                        if ((temp.Contains("usr:")) || ((temp.Contains("pswd:"))))
                        {
                            UnlockComPort();
                            return "";
                        }

                        Delay(300);

                        // read result line, its saved on positon 1 of "strings" vector
                        temp = serialPort1.ReadLine();

                        // this may lead to "error" if password is required, but not enterred so far
                        if ((temp.Contains("usr:")) || ((temp.Contains("pswd:"))))
                        {
                            UnlockComPort();
                            return "";
                        }



                        // split the result and save it in vector "strings"
                        strings = Regex.Split(temp, pattern);

                        //check if string is ok with syntax length and not a endless loop
                        if (strings.Length < 9)
                        {
                            // As in the read branch, the shared counter limits the command to four
                            // writes before "error".
                            if (repeatCount++ < 3)
                            {
                                continue;
                            }
                            return "error";
                        }

                        if ((strings[1].Trim().Contains("para")))
                        {
                            if (repeatCount++ >= 3)
                            {
                                return "error";
                            }
                            continue;
                        }
                        break;
                    }
                    repeatCount = 0;
                }
                catch
                {
                    Console.WriteLine("get ps cmd timeout :" + cmd);
                    return "error";
                }

                //controll if reseive is ok and no error 
                try
                {
                    // Here the test is reversed: field 1 must be contained in the command rather
                    // than the command in field 1.
                    recive = strings[1].Trim();
                    if (!cmd.Contains(recive))
                    {
                        Console.WriteLine("ERROR" + cmd + "-" + recive);
                        return "error";
                    }
                    // END is taken from field 9, so a usable reply has at least ten fields; with
                    // exactly nine, the out-of-range index is caught below and gives "error".
                    if (!strings[9].Contains("END"))
                    {
                        return "error";
                    }
                    return strings[2].Trim();
                }
                catch
                {
                    return "error";
                }
            }
        }

        /// <summary>
        /// Writes cmd, drops the echo, reads the result line and accepts it if it has none of the
        /// error texts; it then sends a carriage return and needs the next line to contain ":"
        /// before returning the result without carriage returns. Up to six attempts are made, for
        /// counter values 0 to 5.
        /// </summary>
        public string SendCmd_version1_0(string cmd)
        {
            string temp = " ";
            int count = 0;
            int current_timeout = 0;
            current_timeout = serialPort1.ReadTimeout;
            // With 500 ms per read, one attempt can take about 200 + 500 + 500 + 500 + 200 = 1900
            // ms, so six failed attempts take roughly 11 seconds.
            serialPort1.ReadTimeout = 500;

            while (count++ <= 5)
            {
                // flush buffer, so that no overlapping commandresults mess up the result
                temp = serialPort1.ReadExisting();
                // issue command
                serialPort1.Write(cmd + "\r");
                Delay(200);
                // read echo of command, should be removed from serial buffer
                temp = Read();
                // read result line, its saved on positon 1 of "strings" vector
                temp = Read();

                // A timed-out read returns "error" and fails this test, which makes the method
                // retry. The single & on bools evaluates all four Contains calls, with the same
                // result as &&.
                if (!temp.Contains("error") & !temp.Contains("NOK") & !temp.Contains("unknown parameter") & !temp.Contains("para?"))
                {
                    // The extra carriage return makes the device print its prompt; a line with ":"
                    // confirms that the reply finished.
                    serialPort1.Write("\r");
                    if (Read().Contains(":"))
                    {
                        serialPort1.ReadTimeout = current_timeout;

                        // communication was successful, return result from device
                        temp = temp.Replace("\r", "");
                        return temp;
                    }
                }
                Delay(200);
            }
            // communication error
            return "error";
        }

        /// <summary>
        /// Like SendCmd_version1_0, but the command is written up to six times inside each of up to
        /// six outer passes, so it can be sent 36 times; the buffer is flushed only at the start of
        /// each outer pass. A reply containing "para?" is not rejected here.
        /// </summary>
        public string SendCmdProgressBar(string cmd)
        {
            string temp = " ";
            int count = 0;
            int readCount = 0;
            int current_timeout = 0;
            current_timeout = serialPort1.ReadTimeout;
            serialPort1.ReadTimeout = 500;

            while (count++ <= 5)
            {
                // flush buffer, so that no overlapping commandresults mess up the result
                temp = serialPort1.ReadExisting();

                // try the same command multiple times (two threats might have disturbed). 
                // 5x for all except for firmware flash - that takes way longer
                readCount = 0;
                while (readCount++ <= 5)
                {
                    // issue command
                    serialPort1.Write(cmd + "\r");
                    Delay(100);
                    // read echo of command, should be removed from serial buffer
                    temp = Read();
                    // read result line, its saved on positon 1 of "strings" vector
                    temp = Read();

                    // Each inner attempt lowers the progress bar by one, so the caller must start
                    // it high enough: ProgressBar throws if Value goes below Minimum.
                    progress_readbuffer.Value--;
                    if (!temp.Contains("error") & !temp.Contains("NOK") & !temp.Contains("unknown parameter"))
                    {
                        serialPort1.Write("\r");
                        if (Read().Contains(":"))
                        {
                            serialPort1.ReadTimeout = current_timeout;

                            // communication was successful, return result from device
                            temp = temp.Replace("\r", "");
                            return temp;
                        }
                    }
                }
            }
            // communication error
            return "error";
        }

        /// <summary>
        /// The command is written once per outer pass, and up to 16 reads are then made waiting for
        /// the reply. A read timeout keeps waiting; any error text from the device ends the wait at
        /// once instead of retrying.
        /// </summary>
        public string SendCmdProgressBarFLP(string cmd)
        {
            string temp = " ";
            int count = 0;
            int readCount = 0;
            int current_timeout = 0;
            current_timeout = serialPort1.ReadTimeout;
            serialPort1.ReadTimeout = 500;

            // Each outer pass flushes the buffer, writes the command once and drops its echo; the
            // inner loop then reads up to 16 lines (counter 0 to 15), 100 ms apart.
            while (count++ <= 5)
            {
                // flush buffer, so that no overlapping commandresults mess up the result
                temp = serialPort1.ReadExisting();
                readCount = 0;
                serialPort1.Write(cmd + "\r");
                // read echo of command, should be removed from serial buffer
                temp = Read();
                // A line that passes the error test but whose follow-up line lacks ":" is not
                // treated as a failure; the loop just waits and reads again without resending.
                while (readCount++ <= 15)
                {
                    // read result line, its saved on positon 1 of "strings" vector
                    temp = Read();

                    // Up to 6 × 16 = 96 decrements can happen, so the bar's starting Value must
                    // allow that many.
                    progress_readbuffer.Value--;
                    if (!temp.Contains("error") & !temp.Contains("NOK") & !temp.Contains("unknown parameter"))
                    {
                        serialPort1.Write("\r");
                        if (Read().Contains(":"))
                        {
                            serialPort1.ReadTimeout = current_timeout;
                            // communication was successful, return result from device
                            temp = temp.Replace("\r", "");
                            return temp;
                        }
                        //Dont wait too long. 
                    }
                    else if (temp != "error")
                    {
                        // Read returns exactly "error" on a timeout, so only error text from the
                        // device itself reaches this return.
                        return "error";
                    }
                    Delay(100);
                }
            }
            // communication error
            return "error";
        }

        // Counts the read-backs that did not match, over all parameter updates.
        int uartError = 0;

        /// <summary>
        /// Writes "ps parameter value", checks the reply line, then reads the parameter back with
        /// "pg" and returns true only if the read-back equals value; on a match the cached copy in
        /// unitData is updated. Only TimeoutException is caught in the exchange loop, so other port
        /// exceptions reach the caller.
        /// </summary>
        private bool SendParameterUpdate(string parameter, string value)
        {
            string temp = " ";
            string pattern = @"[;\r]";
            int repeatCount = 0;

            string[] strings;
            // klappt der zugriff auf den kompletten block?
            try
            {
                // for regular ps commands
                while (true)
                {
                    // flush buffer, so that no overlapping commandresults mess up the result
                    temp = serialPort1.ReadExisting();

                    // issue command
                    serialPort1.Write(@"ps " + parameter + " " + value + "\r");

                    // Reply parsing and the shared four-write retry limit work as in the non-"pg"
                    // branch of SendCmd_version2_0.
                    temp = "";

                    //echo est read immediatly
                    temp = serialPort1.ReadLine();

                    // Together the two delays wait 400 ms after the echo before the result line is
                    // read.
                    Delay(300);
                    Delay(100);

                    // read result line, its saved on positon 1 of "strings" vector
                    temp = serialPort1.ReadLine();

                    // split the result and save it in vector "strings"
                    strings = Regex.Split(temp, pattern);

                    //check if string is ok with syntax length and not a endless loop
                    if (strings.Length < 9)
                    {
                        if (repeatCount++ < 3)
                        {
                            continue;
                        }
                        return false;
                    }

                    if ((strings[1].Trim().Contains("para")))
                    {
                        if (repeatCount++ >= 3)
                        {
                            return false;
                        }
                        continue;
                    }
                    break;
                }
                repeatCount = 0;
            }
            catch (TimeoutException)
            {
                Console.WriteLine("get ps cmd timeout");
                return false;
            }

            //controll if reseive is ok and no error rs232
            try
            {
                // Field 1 must contain the parameter name and field 9 must contain "END"; a
                // nine-field reply makes index 9 throw, which the IndexOutOfRangeException handler
                // turns into false.
                if (!strings[1].Trim().Contains(parameter))
                {
                    Console.WriteLine("ERROR" + parameter);
                    return false;
                }

                if (!strings[9].Contains("END"))
                {
                    return false;
                }

                // The read-back uses SendCmd, so it follows whichever exchange NewAccessMethode
                // selects.
                temp = SendCmd("pg " + parameter);
                temp = temp.Replace("\r", "");
                value = value.Replace("\r", "");
                Delay(200);

                // Compared after stripping carriage returns from both sides: sending "120" and
                // reading back "120\r" gives a match. Callers must therefore pass the value in the
                // form the device stores, such as the point-free text from RemoveDecPoint.
                if (string.Compare(value, temp) == 0)
                {
                    UpdateUnitDataTable(parameter, value);
                    return true;
                }

                // A mismatched read-back returns false without updating the cache; from the sixth
                // one on, the user is told.
                if (uartError++ >= 5)
                {
                    MessageBox.Show("Communication error RX!", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return false;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the integer after the first ": ". Trace: "value: 42" has ": " at 5, so the
        /// prefix is the first 7 characters, "value: ", and removing it leaves "42". Text that is
        /// not a number there makes Convert.ToInt32 throw.
        /// </summary>
        private int ExtractNumberAfterValue(string buffer)
        {
            string result = "";
            int searchIndexStart = buffer.IndexOf(": ") + 2;
            result = buffer.Remove(searchIndexStart);
            buffer = RemoveSubString(buffer, result);
            return Convert.ToInt32(buffer);
        }

        // Write parameter for read-back verification. Avoids re-reads for simple checks
        private void UpdateUnitDataTable(string index, string value)
        {
            // Keys are matched exactly and case-sensitively; any other name, such as the "aso"
            // that SetASO sends, leaves unitData unchanged.
            switch (index)
            {
                case "phinterval":
                    unitData.tb_ph_intervall = value;
                    break;
                case "phstepupinterval":
                    unitData.tb_ph_stepintervall = value;
                    break;
                case "btpin":
                    unitData.btpin = value;
                    break;
                case "btname":
                    unitData.btname = value;
                    break;
                case "temp":
                    unitData.phTemp = value;
                    break;
                case "redoxinterval":
                    unitData.tb_orp_intervall = value;
                    break;
                case "redoxstepupinterval":
                    unitData.tb_orp_stepintervall = value;
                    break;
            }
        }

        /// <summary>
        /// Copies the cached device data into the form controls, one way only. tb_aso is not set
        /// here; GetASO writes that combo box directly.
        /// </summary>
        private void UpdateTable()
        {
            seriennr.Text           = unitData.serial;
            swversion.Text          = unitData.sw_version;
            tb_ph_stepintervall.Text = unitData.tb_ph_stepintervall;
            tb_ph_intervall.Text    = unitData.tb_ph_intervall;
            tb_ph_temp.Text         = unitData.phTemp;
            tb_btpin.Text           = unitData.btpin;
            tb_btname.Text          = unitData.btname;
            tb_btmac.Text           = unitData.btmac;
            tb_orp_intervall.Text   = unitData.tb_orp_intervall;
            tb_orp_stepintervall.Text = unitData.tb_orp_stepintervall;
            wkd.Text = unitData.mrp_wkd;
        }

        /// <summary>
        /// Compares each editable field with its cached value and sends only the changed ones with
        /// SendParameterUpdate. The progress bar starts at Maximum and is lowered eight times, so
        /// Maximum must be at least eight above Minimum.
        /// </summary>
        private void CheckIfParameterUpdateNeeded()
        {
            bool update_done = false;
            progress_readbuffer.Value = progress_readbuffer.Maximum;

            // update_done is set when a field differs, whether or not the write is later
            // confirmed.
            if (string.Compare(tb_ph_intervall.Text, unitData.tb_ph_intervall) != 0)
            {
                SendParameterUpdate("phinterval", tb_ph_intervall.Text);
                update_done = true;
            }
            progress_readbuffer.Value--;

            if (string.Compare(tb_ph_stepintervall.Text, unitData.tb_ph_stepintervall) != 0)
            {
                SendParameterUpdate("phstepupinterval", tb_ph_stepintervall.Text);
                update_done = true;
            }
            progress_readbuffer.Value--;

            if (string.Compare(tb_ph_temp.Text, unitData.phTemp) != 0)
            {
                // The temperature is shown with a decimal separator but sent point-free, so "21,5"
                // goes to the device as "215".
                SendParameterUpdate("temp", RemoveDecPoint(tb_ph_temp.Text));
                update_done = true;
            }
            progress_readbuffer.Value--;

            if (string.Compare(tb_btpin.Text, unitData.btpin) != 0)
            {
                // A changed PIN is sent only when it has exactly four characters; any other length
                // is skipped without a message.
                if (tb_btpin.Text.Length == 4)
                {
                    SendParameterUpdate("btpin", tb_btpin.Text);
                    update_done = true;
                }
            }

            progress_readbuffer.Value--;

            if (string.Compare(tb_btname.Text, unitData.btname) != 0)
            {
                SendParameterUpdate("btname", tb_btname.Text);
                update_done = true;
            }
            progress_readbuffer.Value--;

            if (string.Compare(tb_orp_intervall.Text, unitData.tb_orp_intervall) != 0)
            {
                SendParameterUpdate("redoxinterval", tb_orp_intervall.Text);
                update_done = true;
            }

            progress_readbuffer.Value--;

            if (string.Compare(tb_orp_stepintervall.Text, unitData.tb_orp_stepintervall) != 0)
            {
                SendParameterUpdate("redoxstepupinterval", tb_orp_stepintervall.Text);
                update_done = true;
            }
            progress_readbuffer.Value--;

            // The ASO setting is written and then read back with GetASO, which refreshes both the
            // combo box and unitData.tb_aso, because UpdateUnitDataTable has no "aso" case.
            if (string.Compare(tb_aso.Text, unitData.tb_aso) != 0)
            {
                SetASO();
                GetASO();
                update_done = true;
            }

            progress_readbuffer.Value--;

            progress_readbuffer.Value = 0;

            if (!update_done)
            {
                MessageBox.Show("Nothing to upload.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Refilling the controls from unitData also resets any box whose write was not
            // confirmed to its last cached value, because a failed update leaves the cache
            // unchanged.
            UpdateTable();
        }

        /// <summary>
        /// Turns the five cached point-free values into display text with format_0_0 decimals,
        /// using AddDecPoint.
        /// </summary>
        private void AddDecpointsToTable()
        {
            unitData.tb_ph_intervall = AddDecPoint(unitData.tb_ph_intervall, format_0_0);
            unitData.tb_ph_stepintervall = AddDecPoint(unitData.tb_ph_stepintervall, format_0_0);
            unitData.tb_orp_intervall = AddDecPoint(unitData.tb_orp_intervall, format_0_0);
            unitData.tb_orp_stepintervall = AddDecPoint(unitData.tb_orp_stepintervall, format_0_0);
            unitData.phTemp = AddDecPoint(unitData.phTemp, format_0_0);
        }

        /// <summary>
        /// Reverses AddDecpointsToTable, turning the same five cached values back into point-free
        /// device form.
        /// </summary>
        private void RemoveDecpointsFromTable()
        {
            unitData.tb_ph_intervall = RemoveDecPoint(unitData.tb_ph_intervall);
            unitData.tb_ph_stepintervall = RemoveDecPoint(unitData.tb_ph_stepintervall);
            unitData.tb_orp_intervall = RemoveDecPoint(unitData.tb_orp_intervall);
            unitData.tb_orp_stepintervall = RemoveDecPoint(unitData.tb_orp_stepintervall);
            unitData.phTemp = RemoveDecPoint(unitData.phTemp);
        }

        /// <summary>
        /// Inserts a comma so that decpoint digits follow it, adding leading zeros when the number
        /// is too short. Traces: "215" with 1 gives "21,5"; "5" with 1 pads to "05" and gives
        /// "0,5"; "42" with 2 pads to "042" and gives "0,42". With decpoint 0 the text comes back
        /// unchanged, and text longer than six characters is returned as given.
        /// </summary>
        private string AddDecPoint(string buffer, int decpoint)
        {
            int length = 0;
            String fill = "";
            int negativNumber = 0;
            length = buffer.Length;
            // Only a minus in the first position counts as a sign; it is removed here and put back
            // at the end. Trace: "-15" with 1 works on "15" and returns "-1,5".
            if (buffer.IndexOf("-") == 0)
            {
                negativNumber = 1;
                buffer = RemoveSubString(buffer, "-");
                if (decpoint > 1)
                {
                    if (buffer.Length == 2)
                    {
                        fill = buffer;
                        buffer = "0" + fill;
                    }
                    if (buffer.Length == 1)
                    {
                        fill = buffer;
                        buffer = "00" + fill;
                    }
                }
                // Length is taken again after the sign is removed and, for two or more decimals, the
                // digits padded, so "-4" is treated as the three digits "004" and becomes "-0,04".
                length = buffer.Length;
            }

            // Each branch pads to at least decpoint + 1 digits, so one digit always lands before
            // the comma.
            switch (length)
            {
                case 1:
                    switch (decpoint)
                    {
                        case 0:
                            break;
                        case 1:
                            fill = "0" + buffer;
                            break;
                        case 2:
                            fill = "00" + buffer;
                            break;
                        case 3:
                            fill = "000" + buffer;
                            break;
                    }
                    break;
                case 2:
                    switch (decpoint)
                    {
                        case 0:
                            break;
                        case 1:
                            fill = buffer;
                            break;
                        case 2:
                            fill = "0" + buffer;
                            break;
                        case 3:
                            fill = "00" + buffer;
                            break;
                    }
                    break;
                case 3:
                    switch (decpoint)
                    {
                        case 0:
                            break;
                        case 1:
                        case 2:
                            fill = buffer;
                            break;
                        case 3:
                            fill = "0" + buffer;
                            break;
                    }
                    break;
                case 4:
                case 5:
                case 6:
                    switch (decpoint)
                    {
                        case 0:
                            break;
                        case 1:
                        case 2:
                        case 3:
                            fill = buffer;
                            break;
                    }
                    break;
                default:
                    return buffer;
            }
            if (decpoint == 0)
            {
                fill = buffer;
            }
            else
            {
                // decpoint is reused as the insert position, taken from the unpadded length; when
                // padding was added the difference is 0 or less and the comma goes in after the
                // first character instead.
                decpoint = length - decpoint;

                if (decpoint <= 0)
                {
                    decpoint = 1;
                }
                fill = fill.Insert(decpoint, ",");
            }

            if (negativNumber == 1)
            {
                fill = "-" + fill;
            }
            return fill;
        }

        /// <summary>
        /// Removes the decimal separator to get the device's point-free integer text, with a comma
        /// taking precedence over a point. Traces: "21,5" becomes "215", and "0,5" becomes "05" and
        /// then "5" after parsing; null gives "".
        /// </summary>
        private string RemoveDecPoint(string buffer)
        {
            int result = 0;

            if (buffer == null)    // return empty string in the absence of a string
                return "";
            // Replace removes every separator, not only the first.
            if (buffer.Contains(","))
                buffer = buffer.Replace(",", "");
            else if (buffer.Contains("."))
                buffer = buffer.Replace(".", "");
            else
                buffer = buffer + "0"; //ok dirty, but works, when no decpoint add zero to avoid negativ 2byte value -0.04 -> (crop point) -> -0 =0, so add second zero: -0.04 ->-0.040 -> (crop point) -> -4
            // Parsing through int drops leading zeros and a plus sign; text that does not parse is
            // returned with the separator removed but otherwise unchanged.
            if (int.TryParse(buffer, out result))
                buffer = result.ToString();                // remove all from left upto not a number
            return buffer;
        }

        /// <summary>
        /// Drops everything from the first comma, then from the first point: "12,50" gives "12". A
        /// separator in the first position stays, because RemoveTailString needs an index above 0.
        /// </summary>
        private string RemoveNachkommastellen(string buffer)
        {
            if (buffer.IndexOf(",") != -1)
            {
                buffer = RemoveTailString(buffer, ",");
            }
            if (buffer.IndexOf(".") != -1)
            {
                buffer = RemoveTailString(buffer, ".");
            }
            return buffer;
        }
        /// <summary>
        /// Returns source with exactly format digits after its comma or point, padding with zeros
        /// or cutting extra digits; format is used directly as that count. Text without a separator
        /// gets ",00" or ",0" for the two matching format constants and is otherwise returned
        /// unchanged.
        /// </summary>
        private string ForceStringFormat(string source, int format)
        {
            int currentFormat = 0;
            int correct = 0;

            if (source.Contains(","))
            {
                if (format == format_0)
                {
                    return RemoveNachkommastellen(source);
                }
                // Four zeros are appended before counting, so shorter fractions can be cut back to
                // length. Trace with format 2: "1,5" becomes "1,50000", which has 5 digits after
                // the comma; removing 5 - 2 = 3 characters from the end leaves "1,50".
                source = source + "0000";
                currentFormat = source.Substring(source.IndexOf(",") + 1).Length;
            }
            else if (source.Contains("."))
            {
                if (format == format_0)
                {
                    return RemoveNachkommastellen(source);
                }
                source = source + "0000";
                currentFormat = source.Substring(source.IndexOf(".") + 1).Length;
            }
            else if (format == format_0_00)
            {
                return source + ",00";
            }
            else if (format == format_0_0)
            {
                return source + ",0";

            }
            else
            {
                return source;
            }

            correct = currentFormat - format;
            return source.Remove(source.Length - correct);
        }

        /// <summary>
        /// Busy-waits on Environment.TickCount, keeping the calling thread fully occupied and
        /// processing no window messages until ms milliseconds have passed. The difference stays
        /// correct when TickCount wraps, because int subtraction is unchecked by default.
        /// </summary>
        private void Delay(int ms)
        {
            int delayStart = Environment.TickCount;
            do
            {
            } while (Environment.TickCount - delayStart < ms);
        }

        /// <summary>
        /// meas_stop stays true only while Download_data runs and is cleared as soon as it returns.
        /// </summary>
        private void B_download_Click(object sender, EventArgs e)
        {
            //stop all other modes
            //stop potential meas thread
            meas_stop = true;
            Download_data();
            meas_stop = false;
        }

        /// <summary>
        /// Reads every setting, licence option, version, type ID and measurement value from the
        /// device, in a fixed order, into unitData and then into the controls. A read that fails
        /// stores the "error" or empty text SendCmd returned.
        /// </summary>
        private void Download_data()
        {
            if (!UnitConnected)
            {
                timer1.Enabled = false;
                MessageBox.Show("Please connect to device.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // b_download is disabled while a download runs, so this check also makes a nested call
            // return at once.
            if (!b_download.Enabled)
            {
                return;
            }
            b_download.Enabled = false;
            buttonUpload.Enabled = false;
            // Thirteen decrements follow, so the bar's Maximum must be at least thirteen above its
            // Minimum.
            progress_readbuffer.Value = progress_readbuffer.Maximum;
            CheckAllOptions();  // Check settings before querying

            // GetSwVersion returns the version text for display, while GetSWversion earlier parsed
            // the same reply into numbers.
            unitData.sw_version = GetSwVersion();
            progress_readbuffer.Value--;

            GetTypID();
            unitData.serial = SendCmd("pg serial");
            progress_readbuffer.Value--;

            unitData.tb_ph_intervall = SendCmd("pg phinterval");
            progress_readbuffer.Value--;

            unitData.tb_ph_stepintervall = SendCmd("pg phstepupinterval");
            progress_readbuffer.Value--;

            unitData.phTemp = SendCmd("pg temp");
            progress_readbuffer.Value--;

            unitData.tb_orp_intervall = SendCmd("pg redoxinterval");
            progress_readbuffer.Value--;

            unitData.tb_orp_stepintervall = SendCmd("pg redoxstepupinterval");
            progress_readbuffer.Value--;

            GetASO();
            progress_readbuffer.Value--;

            unitData.btpin = SendCmd("pg BTPIN");
            progress_readbuffer.Value--;

            unitData.btname = SendCmd("pg BTNAME");
            progress_readbuffer.Value--;

            unitData.btmac = SendCmd("pg BTMAC");
            progress_readbuffer.Value--;

            GetLastWKD();
            progress_readbuffer.Value--;

            getOutputImpedance();
            progress_readbuffer.Value--;

            // Measurement values are read only on the first download with getMeasDataFlag still
            // false; getMeasData_helper then sets the flag.
            if (!getMeasDataFlag)
            {
                getMeasData_helper();
            }

            checkDeviceStartupMode();
            progress_readbuffer.Value = 0;

            b_download.Enabled = true;
            buttonUpload.Enabled = true;
            downloadHappened = true;
            UpdateTable();
            timer1.Enabled = true;
        }

        /// <summary>
        /// Uploads changed settings only after a download or loaded config and the user's
        /// confirmation, with the timer task and measurement thread stopped around the upload.
        /// </summary>
        private void ButtonUpload_Click(object sender, EventArgs e)
        {
            if (!buttonUpload.Enabled)
            {
                return;
            }

            if (!UnitConnected)
            {
                MessageBox.Show("Please connect to device.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (!downloadHappened)
            {
                MessageBox.Show("Please download unit data or load config file before uploading data.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (MessageBox.Show("Upload data to connected device?", "INFO", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
            {
                return;
            }

            //stop all other modes
            stopTimerTask();

            //stop potential meas thread
            meas_stop = true;

            b_download.Enabled = false;
            buttonUpload.Enabled = false;

            CheckIfParameterUpdateNeeded();

            if (unitNeedReset)
            {
                ResetDevice();
                unitNeedReset = false;
                // Download_data returns immediately while b_download is disabled, so it is
                // re-enabled before the settings are read again after the reset.
                b_download.Enabled = true;
                Download_data();
            }

            b_download.Enabled = true;
            buttonUpload.Enabled = true;
            meas_stop = false;
            startTimerTask();
        }

        /// <summary>
        /// Reads "pg typid" as hexadecimal into TypID; e.g. "1A" gives 26.
        /// </summary>
        private void GetTypID()
        {
            string temp = " ";
            // TypID is cleared first, so a failed read or parse leaves 0, which CheckAutoDetect
            // rejects.
            TypID = 0;

            temp = SendCmd("pg typid");

            try
            {
                // A reply such as "error" is not hexadecimal and raises FormatException, which is
                // caught below.
                TypID = Convert.ToInt32(temp, 16);
            }

            catch (ArgumentException)
            {
                Console.WriteLine("Unable to convert.");
                return;
            }
            catch (FormatException)
            {
                Console.WriteLine("Unable to convert.");
                return;
            }
            catch (OverflowException)
            {
                Console.WriteLine("is out of range of the Int32 type.");
                return;
            }
        }

        /// <summary>
        /// Maps the device's "pg aso" reply onto the combo box: text containing "ENABLE" selects
        /// item 0 and "DISABLE" selects item 1, so the items must stay in that order. Any other
        /// reply shows "error", and whatever is shown is cached in unitData.tb_aso.
        /// </summary>
        private void GetASO()
        {
            string temp = " ";
            temp = SendCmd("pg aso");
            if (temp.Contains("ENABLE"))
            {
                tb_aso.Text = tb_aso.Items[0].ToString();
            }
            else if (temp.Contains("DISABLE"))
            {
                tb_aso.Text = tb_aso.Items[1].ToString();
            }
            else
            {
                tb_aso.Text = "error";
            }

            unitData.tb_aso = tb_aso.Text;
        }

        /// <summary>
        /// Sends the selected item's text as the value, so SendParameterUpdate confirms the write
        /// only if the device reads back that exact text; the result is not used here.
        /// </summary>
        private void SetASO()
        {
            SendParameterUpdate("aso", tb_aso.SelectedItem.ToString());
        }

        /// <summary>
        /// Sends "v", waits 500 ms, and reduces the buffered reply to the text after "SWVersion:".
        /// It first cuts at the first "b" that is not at index 0, then removes carriage returns and
        /// line feeds before trimming the prefix.
        /// </summary>
        private string GetSwVersion()
        {
            string response = " ";
            int current_timeout = 0;
            current_timeout = serialPort1.ReadTimeout;
            serialPort1.ReadTimeout = 500;

            // ReadExisting below does not wait for data, so the 500 ms delay sets how much of the
            // reply is captured; the ReadTimeout change does not affect it.
            serialPort1.Write("v\r");
            Delay(500);
            response = serialPort1.ReadExisting();
            response = RemoveTailString(response, "b");
            response = response.Replace("\r", "");
            response = response.Replace("\n", "");
            response = RemoveFromIndexTillStart(response, "SWVersion:");
            serialPort1.ReadTimeout = current_timeout;
            return response;
        }

        /// <summary>
        /// Formats a six-character "pg wkd" reply XXYYZZ as "XX.YY.20ZZ" in unitData.mrp_wkd; any
        /// other length stores "-".
        /// </summary>
        private void GetLastWKD()
        {
            string result;
            int format = 0;
            result = SendCmd("pg wkd");

            if (result.Length == 6)
            {
                var sb = new System.Text.StringBuilder();
                var index = 0;
                foreach (var c in result)
                {
                    sb.Append(c);
                    // After every second character a point is added unless the end is reached;
                    // right after the second point, "20" is appended before the last pair.
                    if ((++index % 2) == 0)
                    {
                        if (index < result.Length)
                        {
                            sb.Append('.');
                            format++;
                        }
                        if (format == 2)
                        {
                            sb.Append("20");
                            format++;
                        }
                    }
                }
                result = sb.ToString();
                unitData.mrp_wkd = result;
            }
            else
            {
                unitData.mrp_wkd = "-";
            }
        }

        /// <summary>
        /// Asks the device for each licence option. A licensed option whose page is not shown yet
        /// gets its page added.
        /// </summary>
        private void CheckAllOptions()
        {
            // Each option counts as licensed when its "pg" reply contains "ENABLE", so "error" or
            // an empty reply counts as not licensed.
            ProbeLicense = CheckOption("probeoption", licenceKeyInfoTxt);
            MeasLicense = CheckOption("measoption", MeasLicenceKeyInfoTxt);
            ExtZLicense = CheckOption("extzoption", ExtZLicenceKeyInfoTxt);
            NISTLicense = CheckOption("nistoption", NISTLicenceKeyInfoTxt);
            LoggingLicense = CheckOption("loggingoption", LoggingLicenceKeyInfoTxt);
            GraphLicense = CheckOption("graphoption", GraphLicenceKeyInfoTxt);
            DINLicense = CheckOption("dinoption", DINLicenceKeyInfoTxt);
            CurrentLicense = CheckOption("currentoption", CurrentLicenceKeyInfoTxt);

            // Only four of the eight options have a page; the activated flags keep a page from
            // being added twice, and nothing here removes a page when a licence is lost.
            ShowOptionPage(MeasLicense, ref MeasLicenseActivated, tabPage4);
            ShowOptionPage(ProbeLicense, ref ProbeLicenseActivated, tabPage5);
            ShowOptionPage(ExtZLicense, ref ExtZLicenseActivated, tabPage8);
            ShowOptionPage(GraphLicense, ref GraphLicenseActivated, tabPage9);
        }

        /// <summary>
        /// Sets the option's info label to match the result and returns whether the reply contains
        /// "ENABLE".
        /// </summary>
        private bool CheckOption(string option, Label infoTxt)
        {
            bool license = SendCmd("pg " + option).Contains("ENABLE");
            infoTxt.Text = license ? "Option activated." : "Option not activated.";
            return license;
        }

        /// <summary>
        /// Appends the page at the end of the tab control; activated is passed by ref so the
        /// caller's own flag records that it was added.
        /// </summary>
        private void ShowOptionPage(bool license, ref bool activated, TabPage page)
        {
            if (license && !activated)
            {
                tabControl1.TabPages.Add(page);
                activated = true;
            }
        }

        /// <summary>
        /// Any reply that does not contain "high" in any letter case, including "error", counts as
        /// low impedance; the matching button is highlighted and the other reset to the default
        /// color.
        /// </summary>
        private void getOutputImpedance()
        {
            ActImpedance = SendCmd("pg impedance").ToLower().Contains("high") ? IMP_HIGH : IMP_LOW;
            SetImpedanceHigh.BackColor = ActImpedance == IMP_HIGH ? Color.SpringGreen : SystemColors.Control;
            SetImpedanceLow.BackColor = ActImpedance == IMP_LOW ? Color.SpringGreen : SystemColors.Control;
        }

        /// <summary>
        /// Reads the measurement stored on the device into unitData and the measurement page.
        /// </summary>
        private void getMeasData_helper()
        {
            // Ten separate "pg" reads, each with SendCmd's own retries, so a slow or silent device
            // lengthens a download noticeably.
            unitData.meas_value = SendCmd("pg measvalue");
            unitData.sensorType = SendCmd("pg sensortype");
            unitData.cal1 = SendCmd("pg cal1");
            unitData.cal2 = SendCmd("pg cal2");
            unitData.cal1_meas = SendCmd("pg cal1meas");
            unitData.cal2_meas = SendCmd("pg cal2meas");
            unitData.Temperatur = SendCmd("pg meastemp");
            unitData.gradient = SendCmd("pg gradient");
            unitData.offset = SendCmd("pg offset");
            unitData.sensorquality = SendCmd("pg quality");

            MeasA_value.Text = unitData.meas_value;
            MeasA_CAL1.Text = unitData.cal1;
            MeasA_CAL2.Text = unitData.cal2;
            MeasA_Temp.Text = unitData.Temperatur;
            MeasA_Gradient.Text = unitData.gradient;
            MeasA_Offset.Text = unitData.offset;
            sensorQualityInfo.Text = unitData.sensorquality;
            getMeasDataFlag = true;
        }

        /// <summary>
        /// Passes the "pg mode" reply to DisplayActiveDeviceMode only when it parses as an int;
        /// "error" or an empty reply changes nothing.
        /// </summary>
        private void checkDeviceStartupMode()
        {
            int mode;
            if (int.TryParse(SendCmd("pg mode"), out mode))
            {
                DisplayActiveDeviceMode(mode);
            }
        }

        /// <summary>
        /// Sends "xx" straight to the port, waits 4 s, then polls for the version reply; the poll
        /// result is not used.
        /// </summary>
        private void ResetUnit()
        {
            serialPort1.Write("xx\r");

            Delay(4000);

            CheckAutoDetectAfterReset();

        }

        //Perform echo test
        private bool CheckTerminalResponsiveness()
        {
            // Returns true only when a "v" command gets a reply containing the version marker
            // within about 200 ms. Port exceptions of the four caught types also give false, so
            // the caller can keep polling while the device restarts.
            string response = " ";

            try
            {
                // Thread.Sleep blocks the thread like Delay but does not spin the CPU.
                serialPort1.Write("v\r");
                Thread.Sleep(200);
                response = serialPort1.ReadExisting();

                // watch out for partial results, if we run this command early on a running device
                if(response.Length == 0)
                {
                    return false;
                }

                // A non-empty reply without the marker, such as part of an earlier reply, counts
                // as not ready.
                if (response.Contains("SWVersion"))
                {
                    return true;
                }
                    return false;
            }
            catch(InvalidOperationException)
            {
                return false;
            }
            catch (System.ArgumentNullException)
            {
                return false;
            }
            catch (System.TimeoutException)
            {
                return false;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends "xx" and polls until the device answers "v" again, giving up after about 101
        /// polls. It then steps the progress bar on to 100 at 100 ms per step, so the bar's range
        /// must include 0 to 100.
        /// </summary>
        private void ResetDevice()
        {
            int popUpCounter = 0;
            // The reply to the reset command is ignored; only the responsiveness polls below
            // matter.
            SendCmd("xx");

            // Each failed poll takes about 210 ms (10 ms here plus 200 ms inside the check), and
            // the bar shows the poll count.
            while (!CheckTerminalResponsiveness())
            {
                Delay(10);
                progress_readbuffer.Value = popUpCounter;

                // Return if unit does not respond
                if (popUpCounter++ >= 100)
                {
                    return;   
                }
            }

            // The bar resumes from the poll count, so a quicker answer means a longer wait here.
            // Trace: if the third poll succeeds, the counter is 2 and the loop runs for values 2
            // to 100, 99 steps or about 9.9 s.
            do
            {
                Delay(100);
                progress_readbuffer.Value = popUpCounter;
            } while (popUpCounter++ < 100);

            Delay(100);

            // Keep a min display period, then switch backwards
            progress_readbuffer.Value = 0;
        }
    }
}
