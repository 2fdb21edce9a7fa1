/*
 * Main window of a serial-port tool for a device. It lists and probes COM ports, connects at
 * 115200 baud, asks the device who it is, and returns the form to a disconnected state on request.
 * It also reads a version text from a web server to offer updates. During a port scan, each port
 * is opened on a worker task and sent wake-up and "v" commands through GetDeviceID, and its combo
 * box entry is relabelled with the reply. ComConnect_Click then opens the chosen port and passes
 * control to CheckAutoDetect and setup_form. The serialPort1 field is replaced on every scan step
 * and every connect, so all methods work on whichever port was created last.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Drawing;


namespace SimpleSerial
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shown in the status bar and in the update dialogs only. The numeric check in
        /// CheckForSwUpdate uses PCSW_version and PCSW_versionSub, so both must be changed together
        /// with this text.
        /// </summary>
        private const string version = "version: " + "6.3    ";

        /// <summary>
        /// Text snapshot of the connected unit, one string per value. The constructor sets the
        /// fields from meas_date to comment to "-". The later fields (intervals, Bluetooth values,
        /// tb_aso) are not set there and start as null.
        /// </summary>
        private struct Unit_info
        {
            public string meas_date;
            public string meas_time;
            public string meas_value;
            public string sensorType;
            public string sensorSerial;
            public string cal1;
            public string cal2;
            public string cal1_meas;
            public string cal2_meas;
            public string Temperatur;
            public string gradient;
            public string offset;
            public string sensorquality;
            public string mrp_wkd;
            public string serial;
            public string sw_version;
            public string comment;
            public string tb_ph_intervall;
            public string tb_ph_stepintervall;
            public string phTemp;
            public string tb_orp_intervall;
            public string tb_orp_stepintervall;
            public string btpin;
            public string btname;
            public string btmac;
            public string tb_aso;
        };

        /// <summary>
        /// Value-type field: assignments such as unitData.cal1 = ... change this field in place,
        /// while copying unitData into a local gives an independent copy.
        /// </summary>
        private Unit_info unitData;

        /// <summary>
        /// Set true by GetDeviceID only while its own queries run, and set false again by
        /// GetDeviceID and by UnlockComPort.
        /// </summary>
        private bool UnitConnected;
        private bool unitNeedReset;
        private bool downloadHappened;
        /// <summary>
        /// Read in GetDeviceID right after GetTypID; only the values 97 and 98 lead to a name query
        /// there.
        /// </summary>
        private int TypID;
        private bool getMeasDataFlag;
        /// <summary>
        /// Form1_ReLoad clears the Activated flags for Probe, Meas, ExtZ, NIST, Logging and Graph.
        /// The DIN and Current pairs and the plain license flags are left as they are.
        /// </summary>
        private bool ProbeLicense;
        private bool ProbeLicenseActivated;
        private bool MeasLicense;
        private bool MeasLicenseActivated;
        private bool ExtZLicense;
        private bool ExtZLicenseActivated;
        private bool NISTLicense;
        private bool NISTLicenseActivated;
        private bool LoggingLicense;
        private bool LoggingLicenseActivated;
        private bool GraphLicense;
        private bool GraphLicenseActivated;
        private bool DINLicense;
        private bool DINLicenseActivated;
        private bool CurrentLicense;
        private bool CurrentLicenseActivated;


        // variables for pH calibration
        string meas_cal1;
        string meas_cal2;
        bool meas_cal1_done;
        bool meas_cal2_done;
        bool meas_calc_done;
        float gradient;
        float offset;
        bool meas_start_ph;
        bool meas_stop;
        int meas_value;
        string meas_valueString;
        int measType;

        // variables for ORP calibration
        string meas_cal1_ORP;
        string meas_cal2_ORP;
        bool meas_cal1_done_ORP;
        bool meas_cal2_done_ORP;
        bool meas_calc_done_ORP;
        float gradient_ORP;
        float offset_ORP;
        bool meas_start_ORP;


        /// <summary>
        /// Values for menuValue and menuValue_old, which both start at NONE.
        /// </summary>
        private const int NONE = 0;
        private const int PH = 1;
        private const int ORP = 2;

        private int menuValue = NONE;
        private int menuValue_old = NONE;

        /// <summary>
        /// Impedance selections; ActImpedance starts at IMP_LOW.
        /// </summary>
        const int IMP_HIGH = 1;
        const int IMP_LOW = 2;

        /// <summary>
        /// Device modes drawn by DisplayActiveDeviceMode. Mode_NONE (5) matches none of the four
        /// mode boxes, so passing it clears every highlight.
        /// </summary>
        const int Mode_BasicFct = 1;
        const int Mode_Simulate = 2;
        const int Mode_Measurement = 3;
        const int Mode_SensorCheck = 4;
        const int Mode_NONE = 5;
        int DeviceMode = Mode_NONE;

        const int Mode_Sim = 1;
        const int Mode_Probe = 2;

        /// <summary>
        /// Each value equals the number of digits after the point in the constant's name.
        /// </summary>
        const int format_0_00 = 2;
        const int format_0_0 = 1;
        const int format_0 = 0;

        int meas_value_temp;

        bool NewAccessMethode = true;

        int innenpuffer = 700;

        int ActImpedance = IMP_LOW;


        int Graph1ValueMin = -1000;
        int Graph1ValueMax = 1000;


        private string menuSelected = "0";
        private string menuSelected_old = "0";
        private double SWversion;
        private double SWversionSubVersion_A;
        private double SWversionSubVersion_B;
        /// <summary>
        /// Compared against the first two numbers read from the update file; 6 and 3 correspond to
        /// the "6.3" in version.
        /// </summary>
        private double PCSW_version = 6;
        private double PCSW_versionSub = 3;

        bool menu_active;

        int BatStateCounter = 0;
        private string BatState = "-";

        /// <summary>
        /// Reset to false and 0 by both Form1_ReLoad and UnlockComPort, so a new connection starts
        /// with a fresh alive count.
        /// </summary>
        bool DeviceStillAlive = false;
        int DeviceStillAliveCounter = 0;

        bool StopTimerTask = false;

        bool getInVolt_running = false;
        bool getSelectedMenu_running = false;
        bool getBatState_running = false;
        bool CheckDeviceAvailable_running = false;
        bool getAlarmState_running = false;


        bool AlarmState = false;

        /// <summary>
        /// Sensor-check selection flags, both cleared together with their button colours by
        /// disableSensorMode.
        /// </summary>
        bool selectPHSensorCheckButton = false;
        bool selectORPSensorCheckButton = false;



        // Buttons
        int but_PH4 = 1;
        /// <summary>
        /// Button codes 1 to 10 for the pH and ORP controls, with but_NONE = 0 for no button. Each
        /// code has a matching pressed_ flag that starts false.
        /// </summary>
        int but_PH7 = 2;
        int but_togglePH = 3;
        int but_stepupPH = 4;
        int but_stepdownPH = 5;
        int but_220MV = 6;
        int but_470MV = 7;
        int but_toggleORP = 8;
        int but_stepupORP = 9;
        int but_stepdownORP = 10;

        bool pressed_PH4 = false;
        bool pressed_PH7 = false;
        bool pressed_220MV = false;
        bool pressed_470MV = false;
        bool pressed_stepdownPH = false;
        bool pressed_stepupPH = false;
        bool pressed_stepdownORP = false;
        bool pressed_stepupORP = false;
        bool pressed_togglePH = false;
        bool pressed_toggleORP = false;
        int but_NONE = 0;

        bool enableChart = false;

        /// <summary>
        /// Fixed buffer of 100 samples, allocated once together with the form.
        /// </summary>
        double[] MeasArray = new double[100];

        // Controls
        private IContainer components;
        /// <summary>
        /// Reassigned by ScanComPort for every probed port and by ComConnect_Click, so other
        /// methods always act on the most recently created SerialPort.
        /// </summary>
        private SerialPort serialPort1;
        private Button autoDetect;
        private GroupBox gbConfig;
        private Label label2;
        private Button ComConnect;
        private ComboBox cbPort;
        private Button unlock_com_port;
        private Button buttonUpload;
        private Button b_download;
        private GroupBox groupBox1;
        private MaskedTextBox seriennr;
        private Label label5;
        private MaskedTextBox swversion;
        private Label label3;
        private TabControl tabControl1;
        private TabPage tabPage2;
        private GroupBox groupBox10_misc;
        private Label label29;
        private GroupBox groupBox5;
        private MaskedTextBox tb_ph_intervall;
        private MaskedTextBox tb_ph_stepintervall;
        private Label label17;
        private Label label20;
        private TabPage tabPage3;
        private Button getErrorLog;
        private ListBox errorLogBox;
        private Button buttonSaveErrorLog;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem infoToolStripMenuItem;
        private PictureBox pictureBox2;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel_version;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel_configFile;
        private ToolStripStatusLabel toolStripStatusLabel_rx_log;
        private Label label10;
        private ProgressBar progress_readbuffer;
        private Label einheit5;
        private Label einheit4;
        private System.Windows.Forms.Timer timer1;
        private ComboBox tb_aso;
        private GroupBox gb_bt;
        private MaskedTextBox tb_btpin;
        private MaskedTextBox tb_btname;
        private Label label13;
        private Label label14;
        private MaskedTextBox tb_btmac;
        private Label label7;
        private GroupBox gb_co;
        private Label einheit11;
        private Label einheit10;
        private MaskedTextBox tb_orp_intervall;
        private MaskedTextBox tb_orp_stepintervall;
        private Label label35;
        private Label label37;
        private TabPage tabPage6;
        private Button button_btkey;
        private MaskedTextBox mb_ProbeOptionKey;
        private Label label43;
        private Label licenceKeyInfoTxt;
        private Label label50;
        private MaskedTextBox tb_ph_temp;
        private Label label1;
        private Label label4;
        private TabPage tabPage1;
        private ToolStripStatusLabel toolStripStatusLabel_adaptertype;
        private TabPage tabPage4;
        private Label MeasA_Einheit;
        private Label label22;
        private MaskedTextBox MeasA_value;
        private Button MeasA_Start;
        private MaskedTextBox Meas_aktTemp;
        private Label label23;
        private GroupBox groupBox4;
        private Button button_sim_ph;
        private Label label18;
        private MaskedTextBox mB_phcalc_result;
        private GroupBox groupBox3;
        private Button button_calc;
        private Label label16;
        private Label label15;
        private Label label6;
        private MaskedTextBox sim_steigung;
        private MaskedTextBox sim_offset;
        private MaskedTextBox sim_phTemp;
        private Label label11;
        private MaskedTextBox sim_ph;
        private Label label8;
        private Label label9;
        private Label label12;
        private TabPage tabPage5;
        private TabPage tabPage7;
        private Button button15;
        private Button button16;
        private Button button13;
        private Button button14;
        private Button button_stepdownORP;
        private Button button_stepupORP;
        private Button button_470MV;
        private Button button_toggleORP;
        private Button button_220MV;
        private Button button_stepdownPH;
        private Button button_stepupPH;
        private Button button_PH7;
        private Button button_togglePH;
        private Button button_PH4;
        private Label MeasurementInfoText;
        private ToolStripMenuItem toolStripMenuItem_checkUpdate;
        private ToolStripMenuItem toolStripMenuItemInfo;
        private Label SensorCheckInfoText;
        private ToolStripMenuItem toolStripMenuItemManual;
        private Label label49;
        private MaskedTextBox mb_vbatState;
        private RichTextBox richTextBox2;
        private RichTextBox richTextBox1;
        private RichTextBox richTextBox4;
        private RichTextBox richTextBox6;
        private RichTextBox richTextBox5;
        private RichTextBox rtb_botmid;
        private RichTextBox rtb_botleft;
        private RichTextBox rtb_mode;
        private RichTextBox tb_meas;
        private Button button_orp_meas;
        private GroupBox gB_phSensorCheck;
        private Label label54;
        private Label label53;
        private MaskedTextBox sensorQualityInfo;
        private Label label27;
        private Label label48;
        private Label label47;
        private Label label45;
        private Label label46;
        private MaskedTextBox gradientIdeal;
        private Label label41;
        private Label label34;
        private MaskedTextBox aktInVoltpH;
        private Label label28;
        private Label label24;
        private MaskedTextBox MeasA_Gradient;
        private MaskedTextBox MeasA_Temp;
        private Label label25;
        private Label label26;
        private MaskedTextBox MeasA_Offset;
        private Button getMeasData;
        private Button MeasA_start_CAL2;
        private Button MeasA_start_CAL1;
        private Label label19;
        private MaskedTextBox MeasA_CAL2;
        private MaskedTextBox MeasA_CAL1;
        private Label label21;
        private Label MeasLicenceKeyInfoTxt;
        private Button button_Measkey;
        private MaskedTextBox mb_MeasOptionKey;
        private Label label57;
        private Button selectCheck_PH;
        private Button selectCheck_ORP;
        private Button SetImpedanceHigh;
        private Label label56;
        private Button SetImpedanceLow;
        private Label label58;
        private Label label59;
        private MaskedTextBox mB_involtage;
        private TabPage tabPage8;
        private GroupBox groupBox2;
        private MaskedTextBox mB_SensorCheck;
        private MaskedTextBox mB_Measurement;
        private MaskedTextBox mB_BasicFct;
        private MaskedTextBox mB_Simulate;
        private Label ExtZLicenceKeyInfoTxt;
        private Button button_ExtZkey;
        private MaskedTextBox mb_ExtZOptionKey;
        private Label label61;
        private Label GraphLicenceKeyInfoTxt;
        private Button button_Graphkey;
        private MaskedTextBox mb_GraphOptionKey;
        private Label label65;
        private Label LoggingLicenceKeyInfoTxt;
        private Button button_Loggingkey;
        private MaskedTextBox mb_LoggingOptionKey;
        private Label label63;
        private Label NISTLicenceKeyInfoTxt;
        private Button button_NISTkey;
        private MaskedTextBox mb_NISTOptionKey;
        private Label label62;
        private Button b_scan;
        private Label CurrentLicenceKeyInfoTxt;
        private Button button_CurrentKey;
        private MaskedTextBox mb_CurrentOptionKey;
        private Label label67;
        private Label DINLicenceKeyInfoTxt;
        private Button button_DINkey;
        private MaskedTextBox mb_DINOptionKey;
        private Label label64;
        private Label phcal1_mv;
        private Label phcal2_mv;
        private TabPage tabPage9;
        private Button buttonSetGraph1;
        private MaskedTextBox YAxisMin1;
        private Label label104;
        private MaskedTextBox YAxisMax1;
        private Label label106;
        private Label label_meas1;
        private System.Windows.Forms.DataVisualization.Charting.Chart MeasChart1;
        private Button setMeasPoints;
        private Label label101;
        private Button setMeasInterval;
        private MaskedTextBox measPoints;
        private MaskedTextBox measInterval;
        private Label label114;
        private GroupBox logChartStartStopField;
        private Button startChart;
        private Button ClearChart;
        private Button stopChart;
        private GroupBox groupBox16;
        private Label logFileNameLog;
        private Label label113;
        private CheckBox cBLogging;
        private Button logfileDialog;
        private GroupBox groupBox10;
        private ComboBox cB_measA;
        private Label label93;
        private MaskedTextBox maskedTextBox3;
        private Label label68;
        private Label label69;
        private MaskedTextBox mB_graphMeas;
        private PictureBox AlarmIndicationPic;
        private Label AlarmIndicationTxt;
        private Button CreateSensorReport;
        private Label label66;
        private MaskedTextBox wkd;
        private Button CreateMeasReport;
        private Label label73;
        private Label label30;
        private Label label72;
        private Label label60;
        private MaskedTextBox CAnalyzer_noiseLVLLowZ;
        private MaskedTextBox CAnalyzer_noiseLVLHighZ;
        private Button CableAnalyzerStart;
        private Label label70;
        private Label label71;
        private MaskedTextBox CAnalyzer_impedance;


        /// <summary>
        /// Builds the controls, then puts the form into its disconnected start state: no device
        /// tabs, transfer buttons off, unit data set to "-".
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            toolStripStatusLabel_version.Text = version;
            // Setup progressbar
            progress_readbuffer.Minimum = 0;
            // The range 0..150 is set before Value, so Value 0 lies inside it.
            progress_readbuffer.Maximum = 150;
            progress_readbuffer.Value = 0;

            //now you can remove the tab
            tabControl1.TabPages.Remove(tabPage1);
            // All nine pages are taken out of tabControl1 here and stay off the control until
            // other code adds them back.
            tabControl1.TabPages.Remove(tabPage2);
            tabControl1.TabPages.Remove(tabPage3);
            tabControl1.TabPages.Remove(tabPage4);
            tabControl1.TabPages.Remove(tabPage5);
            tabControl1.TabPages.Remove(tabPage6);
            tabControl1.TabPages.Remove(tabPage7);
            tabControl1.TabPages.Remove(tabPage8);
            tabControl1.TabPages.Remove(tabPage9);

            //Disable unused buttons and textboxes
            b_download.Enabled = false;
            buttonUpload.Enabled = false;

            // Same "-" values that Form1_ReLoad writes again on each disconnect.
            unitData.meas_date = "-";
            unitData.meas_time = "-";
            unitData.meas_value = "-";
            unitData.sensorType = "-";
            unitData.sensorSerial = "-";
            unitData.cal1 = "-";
            unitData.cal2 = "-";
            unitData.cal1_meas = "-";
            unitData.cal2_meas = "-";
            unitData.Temperatur = "-";
            unitData.gradient = "-";
            unitData.offset = "-";
            unitData.sensorquality = "-";
            unitData.mrp_wkd = "-";
            unitData.serial = "-";
            unitData.sw_version = "-";
            unitData.comment = "-";
        }

        /// <summary>
        /// Returns true only when the server reports a newer version and the user confirms with OK.
        /// Every other path returns false. A lower server major number returns false without any
        /// dialog.
        /// </summary>
        private bool CheckForSwUpdate()
        {
            // Splits on ';', carriage return, '.' and ':'. Element 1 is taken as the major number
            // and element 2 as the minor number. For example, the reply "V:6.4\r" splits into "V",
            // "6", "4", "", giving 6 and 4.
            string pattern = @"[;\r.:]";
            string[] substrings;

            /* Get the system version */
            WebRequest request = WebRequest.Create(@"http://www.updates.example/tools/mrpsimversion.txt");
            double new_version = 0;
            double new_versionSub = 0;
            string msgText;

            try
            {
                // Any failure while fetching or reading is caught and reported as an unreachable
                // server. This includes an error HTTP status, which makes GetResponse throw a
                // WebException.
                using (WebResponse response = request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            msgText = sr.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("Unable to connect to update server.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            substrings = Regex.Split(msgText, pattern);

            try
            {
                // A reply with fewer than three parts throws IndexOutOfRangeException and
                // non-numeric text throws FormatException. Both land in the catch and show the
                // same message as a connection failure. Double.Parse follows the current culture.
                substrings[1] = substrings[1].Trim();
                new_version = Double.Parse(substrings[1]);

                substrings[2] = substrings[2].Trim();
                new_versionSub = Double.Parse(substrings[2]);
            }
            catch
            {
                MessageBox.Show("Unable to connect to update server.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            // The major number decides first: a higher server major offers the update whatever the
            // minor numbers are, e.g. 7.0 against 6.3.
            if (PCSW_version < new_version)
            {
                if (MessageBox.Show("Update available." + System.Environment.NewLine + System.Environment.NewLine + "New version: " + new_version.ToString() + "." + new_versionSub.ToString() + "   " + System.Environment.NewLine + "You are using version: " + version + System.Environment.NewLine + System.Environment.NewLine + "Open download page?" + System.Environment.NewLine,
                    "INFO", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                    return false;

                // OK tells the caller the download page may be opened; Cancel has already returned
                // false above.
                return true;
            }
            else if (PCSW_version == new_version)
            {
                // With equal majors the minor number decides: server 6.4 beats 6.3, while 6.3 or
                // 6.2 shows the "latest version" box.
                if (PCSW_versionSub < new_versionSub)
                {
                    if (MessageBox.Show("Update available." + System.Environment.NewLine + System.Environment.NewLine + "New version: " + new_version.ToString() + "." + new_versionSub.ToString() + "   " + System.Environment.NewLine + "You are using version: " + version + System.Environment.NewLine + System.Environment.NewLine + "Open download page?" + System.Environment.NewLine,
                            "INFO", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.Cancel)
                        return false;

                    return true;
                }
                else
                {
                    MessageBox.Show("You are using the latest version." + System.Environment.NewLine + System.Environment.NewLine + "You are using version: " + version,
                        "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }
            else
                return false;

        }

        private void Form1_Load(object sender, EventArgs e)
        {

            try
            {
                // Do this every time the form is loaded to account for different devices
                foreach (string s in SerialPort.GetPortNames())
                {
                    cbPort.Items.Add(s);
                }
                // With no ports, Items[0] throws ArgumentOutOfRangeException; the catch only
                // writes to the console and leaves the combo box empty.
                cbPort.Text = cbPort.Items[0].ToString();
            }
            catch (Exception exp)
            {
                Console.WriteLine("Exception: {0}", exp.Message);
            }
        }

        /// <summary>
        /// Returns the controls and cached state to their disconnected values; UnlockComPort calls
        /// it before the port is closed.
        /// </summary>
        private void Form1_ReLoad()
        {
            //now you can remove the tab
            tabControl1.TabPages.Remove(tabPage1);
            // Unlike the constructor, this removes every page except tabPage3, so tabPage3 stays
            // visible after a disconnect if it was shown.
            tabControl1.TabPages.Remove(tabPage2);
            tabControl1.TabPages.Remove(tabPage4);
            tabControl1.TabPages.Remove(tabPage5);
            tabControl1.TabPages.Remove(tabPage6);
            tabControl1.TabPages.Remove(tabPage7);
            tabControl1.TabPages.Remove(tabPage8);
            tabControl1.TabPages.Remove(tabPage9);
            toolStripStatusLabel_version.Text = version;
            // Setup progressbar
            progress_readbuffer.Minimum = 0;
            progress_readbuffer.Maximum = 150;
            progress_readbuffer.Value = 0;
            tb_meas.SelectionAlignment = HorizontalAlignment.Right;
            b_scan.Enabled = true;
            b_download.Enabled = false;
            buttonUpload.Enabled = false;
            button_sim_ph.Enabled = false;
            getMeasData.Enabled = false;
            MeasA_start_CAL1.Enabled = false;
            MeasA_start_CAL2.Enabled = false;

            getMeasDataFlag = false;

            groupBox5.Visible = true;
            label29.Visible = true;

            seriennr.Text = "";
            swversion.Text = "";
            mb_vbatState.Text = "";
            toolStripStatusLabel_adaptertype.Text = "";

            // In MaskedTextBox, '>' upper-cases the following input, 'A' requires an alphanumeric
            // character and '-' is a literal. Each key is therefore three groups of four
            // upper-case letters or digits separated by hyphens.
            mb_ProbeOptionKey.Mask = ">AAAA->AAAA->AAAA";
            mb_MeasOptionKey.Mask = ">AAAA->AAAA->AAAA";
            mb_ExtZOptionKey.Mask = ">AAAA->AAAA->AAAA";
            mb_NISTOptionKey.Mask = ">AAAA->AAAA->AAAA";
            mb_LoggingOptionKey.Mask = ">AAAA->AAAA->AAAA";
            mb_GraphOptionKey.Mask = ">AAAA->AAAA->AAAA";
            licenceKeyInfoTxt.Text = "";
            MeasLicenceKeyInfoTxt.Text = "";
            ExtZLicenceKeyInfoTxt.Text = "";
            NISTLicenceKeyInfoTxt.Text = "";
            LoggingLicenceKeyInfoTxt.Text = "";
            GraphLicenceKeyInfoTxt.Text = "";

            // Only these six are cleared; DIN and Current keep their activated state.
            ProbeLicenseActivated = false;
            MeasLicenseActivated = false;
            ExtZLicenseActivated = false;
            NISTLicenseActivated = false;
            LoggingLicenseActivated = false;
            GraphLicenseActivated = false;

            MeasurementInfoText.Text = "";
            SensorCheckInfoText.Text = "";
            AlarmIndicationPic.Visible = false;
            AlarmIndicationTxt.Visible = false;

            // Clears both sensor-check selections and their button colours before the mode display
            // is reset.
            disableSensorMode();

            tb_meas.Text = "";

            // Mode_NONE also writes DeviceMode, so no mode stays recorded after a disconnect.
            DisplayActiveDeviceMode(Mode_NONE);

            DeviceStillAlive = false;
            DeviceStillAliveCounter = 0;
            StopTimerTask = false;


            // Same "-" reset as the constructor, except serial and sw_version, which keep their
            // last values here.
            unitData.meas_date = "-";
            unitData.meas_time = "-";
            unitData.meas_value = "-";
            unitData.sensorType = "-";
            unitData.sensorSerial = "-";
            unitData.cal1 = "-";
            unitData.cal2 = "-";
            unitData.cal1_meas = "-";
            unitData.cal2_meas = "-";
            unitData.Temperatur = "-";
            unitData.gradient = "-";
            unitData.offset = "-";
            unitData.sensorquality = "-";
            unitData.mrp_wkd = "-";
            unitData.comment = "-";
        }

        /// <summary>
        /// Marks the box of the active device mode; Mode_NONE marks none.
        /// </summary>
        private void DisplayActiveDeviceMode(int mode)
        {
            // The mode is stored as well as drawn, so the field and the highlighted box stay in
            // step.
            DeviceMode = mode;
            mB_BasicFct.BackColor = mode == Mode_BasicFct ? Color.SpringGreen : SystemColors.Window;
            mB_Simulate.BackColor = mode == Mode_Simulate ? Color.SpringGreen : SystemColors.Window;
            mB_Measurement.BackColor = mode == Mode_Measurement ? Color.SpringGreen : SystemColors.Window;
            mB_SensorCheck.BackColor = mode == Mode_SensorCheck ? Color.SpringGreen : SystemColors.Window;
        }

        private void disableSensorMode()
        {
            // Neither sensor check stays marked as chosen once this runs.
            selectPHSensorCheckButton = false;
            selectORPSensorCheckButton = false;
            selectCheck_PH.BackColor = SystemColors.Control;
            selectCheck_ORP.BackColor = SystemColors.Control;
        }

        private void b_scan_Click(object sender, EventArgs e)
        {
            ScanComPort();
        }

        /// <summary>
        /// Appends every port name to cbPort without clearing it first; ScanComPort clears the list
        /// before calling this. Refresh repaints the label at once because the loop runs on the UI
        /// thread.
        /// </summary>
        private void FillComPortComboBox()
        {
            try
            {
                foreach (string s in SerialPort.GetPortNames())
                {
                    cbPort.Items.Add(s);
                    label2.Text = "scanning...";
                    label2.Refresh();
                }
                // Selects the first entry only when at least one exists.
                if (cbPort.Items.Count > 0)
                {
                    cbPort.Text = cbPort.Items[0].ToString();
                }
            }
            catch (TimeoutException) { }
        }

        /// <summary>
        /// Returns 1 when the port was already open or opens now, and 0 when Open throws.
        /// </summary>
        private int OpenSerialCommunication()
        {
            if (!serialPort1.IsOpen)
            {
                try
                {
                    serialPort1.Open();
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Probes the current serialPort1 and rewrites its cbPort entry; the item argument is only
        /// written to the console.
        /// </summary>
        private void CheckIfSerialComCanBeOpened(string item)
        {
            int state = 0;
            string deviceName = "";
            int index = 0;

            Console.WriteLine("open " + item);
            //using asynchron (task) to call "SerialPort.Open()". 
            Task.Run(() =>
            {
                // Open runs on a thread-pool thread, but Wait blocks the calling UI thread until
                // it returns, so the form does not respond during the open.
                state = OpenSerialCommunication();
                return state;
            }).Wait();
            Console.WriteLine("wait done");

            // A port that cannot be opened is dropped from the list. The entry is found by
            // serialPort1.PortName, which ScanComPort created with the same name as item.
            if (state == 0)
            {
                index = cbPort.Items.IndexOf(serialPort1.PortName);
                cbPort.Items.RemoveAt(index);
                return;
            }

            if (serialPort1.IsOpen)
            {   // SerialComPort is open succesfully
                // GetDeviceID returns either a name or the text "false". The check below treats
                // any reply containing "false" as no device.
                deviceName = GetDeviceID();
                index = cbPort.Items.IndexOf(serialPort1.PortName);
                // The plain entry is removed first and replaced at the same index as "PORT- name",
                // so list order is kept. A port that opens but returns no name loses its entry.
                cbPort.Items.RemoveAt(index);
                if (!deviceName.Contains("false"))
                {
                    try
                    {
                        cbPort.Items.Insert(index, serialPort1.PortName + "- " + deviceName);
                    }
                    catch { }
                }
                // Closed again after probing; ComConnect_Click later opens its own new SerialPort.
                serialPort1.Close();
            }
        }

        /// <summary>
        /// Rebuilds cbPort by listing all ports and then probing each one. Only ports that opened
        /// and answered with a device name remain, written as "PORT- name".
        /// </summary>
        private void ScanComPort()
        {
            // The connect controls are hidden so they cannot be used mid-scan, and are shown again
            // at the end.
            ComConnect.Visible = false;
            cbPort.Visible = false;
            autoDetect.Visible = false;

            cbPort.Items.Clear();
            FillComPortComboBox();

            foreach (string s in SerialPort.GetPortNames())
            {
                // Each port gets a fresh SerialPort at 115200 baud. The 50 ms limits cap how long
                // a write can stall, and GetDeviceID turns a write TimeoutException into "false".
                serialPort1 = new SerialPort(s, 115200);
                label2.Text = "scanning..." + s;
                label2.Refresh();
                serialPort1.ReadTimeout = 50;
                serialPort1.WriteTimeout = 50;
                CheckIfSerialComCanBeOpened(s);
            }
            if (cbPort.Items.Count > 0)
            {
                cbPort.Text = cbPort.Items[0].ToString();
            }

            autoDetect.Visible = true;
            ComConnect.Visible = true;
            cbPort.Visible = true;
            label2.Text = "Port:";

        }

        /// <summary>
        /// Opens the selected port and keeps it only if CheckAutoDetect accepts the device;
        /// otherwise the port is closed and an error is shown.
        /// </summary>
        private void ComConnect_Click(object sender, EventArgs e)
        {
            string comportAdr = "";
            // Scan entries look like "PORT- name". The text goes through RemoveTailString with "-"
            // before it is used as a port name, and an empty result aborts.
            comportAdr = RemoveTailString(cbPort.Text, "-");
            if (comportAdr.Length == 0) return;
            // A new SerialPort is created here, so the IsOpen checks below refer only to this
            // instance.
            serialPort1 = new SerialPort(comportAdr, 115200);

            if (!serialPort1.IsOpen)
            {
                try
                {
                    serialPort1.Open();
                }
                catch
                {
                    // After a failed open the IsOpen check below is false, so the method ends
                    // after this message.
                    MessageBox.Show("Could not connect, please check connection!", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
                return;

            if (serialPort1.IsOpen)
            {
                // On success the port stays open and setup_form continues the session on it.
                if (!CheckAutoDetect())
                {
                    serialPort1.Close();
                    MessageBox.Show("Could not connect, please check connection!", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    setup_form();
                }
            }

        }

        private void Unlock_com_port_Click_1(object sender, EventArgs e)
        {
            UnlockComPort();
        }
        /// <summary>
        /// Disconnects: stops the timer work, waits 500 ms, resets the form through Form1_ReLoad
        /// and restores the connect controls, then closes the port.
        /// </summary>
        private void UnlockComPort()
        {
            stopTimerTask();
            Delay(500);
            Form1_ReLoad();
            unlock_com_port.Visible = false;
            autoDetect.Visible = true;
            ComConnect.Visible = true;
            cbPort.Visible = true;
            label2.Text = "Port:";
            UnitConnected = false;
            gbConfig.BackColor = Color.Gainsboro;

            // Form1_ReLoad already set these; StopTimerTask ends false so a later connection
            // starts with it clear.
            DeviceStillAlive = false;
            DeviceStillAliveCounter = 0;
            StopTimerTask = false;

            // Close runs on its own thread, so this method returns without waiting for it. If the
            // port is already closed nothing more happens.
            if (serialPort1.IsOpen)
            {
                try
                {
                    Thread CloseThread = new Thread(new ThreadStart(CloseSerialOnExit));
                    CloseThread.Start();
                }
                catch (Exception) { };
            }
            else return;
        }

        /// <summary>
        /// Thread body started by UnlockComPort; if Close throws, the message box is shown from
        /// that worker thread.
        /// </summary>
        private void CloseSerialOnExit()
        {
            try
            {
                serialPort1.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same close-and-report logic as CloseSerialOnExit, kept as a separate method.
        /// </summary>
        private void CloseSerialOnExitFormClose()
        {
            try
            {
                serialPort1.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Event handler that closes the form.
        /// </summary>
        private void NowClose(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns the device's BTNAME reply, or the text "false" when: the port is silent, a write
        /// times out, the type is outside 97..98, or six tries pass without "SWVersion".
        /// </summary>
        private string GetDeviceID()
        {
            string read_buffer = " ";
            // i++ <= 5 tests the values 0 through 5, so the body runs at most six times.
            int i = 0;
            while (i++ <= 5)
            {
                try
                {
                    serialPort1.Write("\r"); // wake up in case of sleep before connect
                    // Each ReadExisting after a bare carriage return drops whatever came back, so
                    // only the answer to "v\r" is left for the read after the delay.
                    read_buffer = serialPort1.ReadExisting();
                    serialPort1.Write("\r");
                    read_buffer = serialPort1.ReadExisting();

                    serialPort1.Write("v\r");
                }
                catch (TimeoutException) { return "false"; }

                // The 100 ms wait gives the device time to answer. An empty buffer ends the search
                // at once instead of retrying, so retries happen only for non-empty replies
                // without "SWVersion".
                Delay(100);
                read_buffer = serialPort1.ReadExisting();

                if (read_buffer.Length == 0) return "false";

                if (read_buffer.Contains("SWVersion"))
                {
                    // UnitConnected is true only while GetTypID and SendCmd run here, and is set
                    // back to false on both exits.
                    UnitConnected = true;

                    GetTypID();
                    // Only TypID 97 or 98 leads to the name query; any other type counts as no
                    // device.
                    if ((TypID >= 97) & (TypID <= 98))
                    {
                        string tmp = SendCmd("pg BTNAME");
                        UnitConnected = false;
                        return tmp;
                    }
                    else
                    {
                        UnitConnected = false;
                        return "false";
                    }
                }
            }
            return "false";
        }
    }
}
