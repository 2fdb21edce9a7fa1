using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SimpleSerial
{
    partial class Form1
    {
        /// <summary>
        /// Creates the controls of the window, each placed at a fixed position in its parent.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            serialPort1 = new System.IO.Ports.SerialPort(components);
            timer1 = new Timer(components);
            autoDetect = new Button();
            gbConfig = new GroupBox();
            label2 = new Label();
            ComConnect = new Button();
            cbPort = new ComboBox();
            unlock_com_port = new Button();
            buttonUpload = new Button();
            b_download = new Button();
            groupBox1 = new GroupBox();
            seriennr = new MaskedTextBox();
            label5 = new Label();
            swversion = new MaskedTextBox();
            label3 = new Label();
            tabControl1 = new TabControl();
            tabPage2 = new TabPage();
            groupBox10_misc = new GroupBox();
            label29 = new Label();
            groupBox5 = new GroupBox();
            tb_ph_intervall = new MaskedTextBox();
            tb_ph_stepintervall = new MaskedTextBox();
            label17 = new Label();
            label20 = new Label();
            tabPage3 = new TabPage();
            getErrorLog = new Button();
            errorLogBox = new ListBox();
            buttonSaveErrorLog = new Button();
            menuStrip1 = new MenuStrip();
            infoToolStripMenuItem = new ToolStripMenuItem();
            pictureBox2 = new PictureBox();
            statusStrip1 = new StatusStrip();
            toolStripStatusLabel_version = new ToolStripStatusLabel();
            toolStripStatusLabel1 = new ToolStripStatusLabel();
            toolStripStatusLabel_configFile = new ToolStripStatusLabel();
            toolStripStatusLabel_rx_log = new ToolStripStatusLabel();
            label10 = new Label();
            progress_readbuffer = new ProgressBar();
            einheit5 = new Label();
            einheit4 = new Label();
            tb_aso = new ComboBox();
            gb_bt = new GroupBox();
            tb_btpin = new MaskedTextBox();
            tb_btname = new MaskedTextBox();
            label13 = new Label();
            label14 = new Label();
            tb_btmac = new MaskedTextBox();
            label7 = new Label();
            gb_co = new GroupBox();
            einheit11 = new Label();
            einheit10 = new Label();
            tb_orp_intervall = new MaskedTextBox();
            tb_orp_stepintervall = new MaskedTextBox();
            label35 = new Label();
            label37 = new Label();
            tabPage6 = new TabPage();
            button_btkey = new Button();
            mb_ProbeOptionKey = new MaskedTextBox();
            label43 = new Label();
            licenceKeyInfoTxt = new Label();
            label50 = new Label();
            tb_ph_temp = new MaskedTextBox();
            label1 = new Label();
            label4 = new Label();
            tabPage1 = new TabPage();
            toolStripStatusLabel_adaptertype = new ToolStripStatusLabel();
            tabPage4 = new TabPage();
            MeasA_Einheit = new Label();
            label22 = new Label();
            MeasA_value = new MaskedTextBox();
            MeasA_Start = new Button();
            Meas_aktTemp = new MaskedTextBox();
            label23 = new Label();
            groupBox4 = new GroupBox();
            button_sim_ph = new Button();
            label18 = new Label();
            mB_phcalc_result = new MaskedTextBox();
            groupBox3 = new GroupBox();
            button_calc = new Button();
            label16 = new Label();
            label15 = new Label();
            label6 = new Label();
            sim_steigung = new MaskedTextBox();
            sim_offset = new MaskedTextBox();
            sim_phTemp = new MaskedTextBox();
            label11 = new Label();
            sim_ph = new MaskedTextBox();
            label8 = new Label();
            label9 = new Label();
            label12 = new Label();
            tabPage5 = new TabPage();
            tabPage7 = new TabPage();
            button15 = new Button();
            button16 = new Button();
            button13 = new Button();
            button14 = new Button();
            button_stepdownORP = new Button();
            button_stepupORP = new Button();
            button_470MV = new Button();
            button_toggleORP = new Button();
            button_220MV = new Button();
            button_stepdownPH = new Button();
            button_stepupPH = new Button();
            button_PH7 = new Button();
            button_togglePH = new Button();
            button_PH4 = new Button();
            MeasurementInfoText = new Label();
            toolStripMenuItem_checkUpdate = new ToolStripMenuItem();
            toolStripMenuItemInfo = new ToolStripMenuItem();
            SensorCheckInfoText = new Label();
            toolStripMenuItemManual = new ToolStripMenuItem();
            label49 = new Label();
            mb_vbatState = new MaskedTextBox();
            richTextBox2 = new RichTextBox();
            richTextBox1 = new RichTextBox();
            richTextBox4 = new RichTextBox();
            richTextBox6 = new RichTextBox();
            richTextBox5 = new RichTextBox();
            rtb_botmid = new RichTextBox();
            rtb_botleft = new RichTextBox();
            rtb_mode = new RichTextBox();
            tb_meas = new RichTextBox();
            button_orp_meas = new Button();
            gB_phSensorCheck = new GroupBox();
            label54 = new Label();
            label53 = new Label();
            sensorQualityInfo = new MaskedTextBox();
            label27 = new Label();
            label48 = new Label();
            label47 = new Label();
            label45 = new Label();
            label46 = new Label();
            gradientIdeal = new MaskedTextBox();
            label41 = new Label();
            label34 = new Label();
            aktInVoltpH = new MaskedTextBox();
            label28 = new Label();
            label24 = new Label();
            MeasA_Gradient = new MaskedTextBox();
            MeasA_Temp = new MaskedTextBox();
            label25 = new Label();
            label26 = new Label();
            MeasA_Offset = new MaskedTextBox();
            getMeasData = new Button();
            MeasA_start_CAL2 = new Button();
            MeasA_start_CAL1 = new Button();
            label19 = new Label();
            MeasA_CAL2 = new MaskedTextBox();
            MeasA_CAL1 = new MaskedTextBox();
            label21 = new Label();
            MeasLicenceKeyInfoTxt = new Label();
            button_Measkey = new Button();
            mb_MeasOptionKey = new MaskedTextBox();
            label57 = new Label();
            selectCheck_PH = new Button();
            selectCheck_ORP = new Button();
            SetImpedanceHigh = new Button();
            label56 = new Label();
            SetImpedanceLow = new Button();
            label58 = new Label();
            label59 = new Label();
            mB_involtage = new MaskedTextBox();
            tabPage8 = new TabPage();
            groupBox2 = new GroupBox();
            mB_SensorCheck = new MaskedTextBox();
            mB_Measurement = new MaskedTextBox();
            mB_BasicFct = new MaskedTextBox();
            mB_Simulate = new MaskedTextBox();
            ExtZLicenceKeyInfoTxt = new Label();
            button_ExtZkey = new Button();
            mb_ExtZOptionKey = new MaskedTextBox();
            label61 = new Label();
            GraphLicenceKeyInfoTxt = new Label();
            button_Graphkey = new Button();
            mb_GraphOptionKey = new MaskedTextBox();
            label65 = new Label();
            LoggingLicenceKeyInfoTxt = new Label();
            button_Loggingkey = new Button();
            mb_LoggingOptionKey = new MaskedTextBox();
            label63 = new Label();
            NISTLicenceKeyInfoTxt = new Label();
            button_NISTkey = new Button();
            mb_NISTOptionKey = new MaskedTextBox();
            label62 = new Label();
            b_scan = new Button();
            CurrentLicenceKeyInfoTxt = new Label();
            button_CurrentKey = new Button();
            mb_CurrentOptionKey = new MaskedTextBox();
            label67 = new Label();
            DINLicenceKeyInfoTxt = new Label();
            button_DINkey = new Button();
            mb_DINOptionKey = new MaskedTextBox();
            label64 = new Label();
            phcal1_mv = new Label();
            phcal2_mv = new Label();
            tabPage9 = new TabPage();
            buttonSetGraph1 = new Button();
            YAxisMin1 = new MaskedTextBox();
            label104 = new Label();
            YAxisMax1 = new MaskedTextBox();
            label106 = new Label();
            label_meas1 = new Label();
            MeasChart1 = new Chart();
            setMeasPoints = new Button();
            label101 = new Label();
            setMeasInterval = new Button();
            measPoints = new MaskedTextBox();
            measInterval = new MaskedTextBox();
            label114 = new Label();
            logChartStartStopField = new GroupBox();
            startChart = new Button();
            ClearChart = new Button();
            stopChart = new Button();
            groupBox16 = new GroupBox();
            logFileNameLog = new Label();
            label113 = new Label();
            cBLogging = new CheckBox();
            logfileDialog = new Button();
            groupBox10 = new GroupBox();
            cB_measA = new ComboBox();
            label93 = new Label();
            maskedTextBox3 = new MaskedTextBox();
            label68 = new Label();
            label69 = new Label();
            mB_graphMeas = new MaskedTextBox();
            AlarmIndicationPic = new PictureBox();
            AlarmIndicationTxt = new Label();
            CreateSensorReport = new Button();
            label66 = new Label();
            wkd = new MaskedTextBox();
            CreateMeasReport = new Button();
            label73 = new Label();
            label30 = new Label();
            label72 = new Label();
            label60 = new Label();
            CAnalyzer_noiseLVLLowZ = new MaskedTextBox();
            CAnalyzer_noiseLVLHighZ = new MaskedTextBox();
            CableAnalyzerStart = new Button();
            label70 = new Label();
            label71 = new Label();
            CAnalyzer_impedance = new MaskedTextBox();
            SuspendLayout();

            timer1.Interval = 1000;
            timer1.Tick += new System.EventHandler(timer1_Tick);

            infoToolStripMenuItem.Text = "Info";
            infoToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { toolStripMenuItem_checkUpdate, toolStripMenuItemManual, toolStripMenuItemInfo });
            toolStripMenuItem_checkUpdate.Text = "Check for update";
            toolStripMenuItem_checkUpdate.Click += new System.EventHandler(toolStripMenuItem_checkUpdate_Click);
            toolStripMenuItemManual.Text = "Manual";
            toolStripMenuItemManual.Click += new System.EventHandler(toolStripMenuItemManual_Click);
            toolStripMenuItemInfo.Text = "About";
            toolStripMenuItemInfo.Click += new System.EventHandler(toolStripMenuItemInfo_Click);
            menuStrip1.Items.Add(infoToolStripMenuItem);
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel_version, toolStripStatusLabel1, toolStripStatusLabel_configFile, toolStripStatusLabel_rx_log, toolStripStatusLabel_adaptertype });

            Place(gbConfig, this, 10, 30, 300, 95, "Connection");

            Place(label2, gbConfig, 10, 17, 280, 18, "Port:");
            Place(cbPort, gbConfig, 10, 37, 200, 21, "");
            Place(b_scan, gbConfig, 220, 35, 70, 25, "scan");
            b_scan.Click += new System.EventHandler(b_scan_Click);
            Place(ComConnect, gbConfig, 10, 64, 90, 25, "connect");
            ComConnect.Click += new System.EventHandler(ComConnect_Click);
            Place(autoDetect, gbConfig, 110, 64, 90, 25, "auto detect");
            autoDetect.Click += new System.EventHandler(AutoDetect_Click);
            Place(unlock_com_port, gbConfig, 10, 64, 90, 25, "unlock");
            unlock_com_port.Visible = false;
            unlock_com_port.Click += new System.EventHandler(Unlock_com_port_Click_1);

            Place(b_download, this, 320, 35, 100, 25, "Download");
            b_download.Click += new System.EventHandler(B_download_Click);
            Place(buttonUpload, this, 320, 65, 100, 25, "Upload");
            buttonUpload.Click += new System.EventHandler(ButtonUpload_Click);
            Place(label10, this, 320, 100, 60, 20, "Progress");
            Place(progress_readbuffer, this, 380, 98, 140, 20, "");
            Place(groupBox1, this, 530, 30, 330, 95, "Device");

            Place(label5, groupBox1, 10, 20, 60, 20, "Serial:");
            Place(seriennr, groupBox1, 75, 18, 90, 20, "");
            seriennr.ReadOnly = true;
            Place(label3, groupBox1, 170, 20, 60, 20, "Firmware:");
            Place(swversion, groupBox1, 235, 18, 85, 20, "");
            swversion.ReadOnly = true;
            Place(label66, groupBox1, 10, 50, 60, 20, "Calibrated:");
            Place(wkd, groupBox1, 75, 48, 90, 20, "");
            wkd.ReadOnly = true;
            Place(label49, groupBox1, 170, 50, 60, 20, "Battery:");
            Place(mb_vbatState, groupBox1, 235, 48, 85, 20, "");
            mb_vbatState.ReadOnly = true;

            Place(pictureBox2, this, 870, 35, 130, 60, "");
            Place(AlarmIndicationPic, this, 870, 100, 20, 20, "");
            AlarmIndicationPic.Visible = false;
            AlarmIndicationPic.BackColor = Color.Red;
            Place(AlarmIndicationTxt, this, 895, 102, 100, 20, "Alarm");
            AlarmIndicationTxt.Visible = false;
            Place(tabControl1, this, 10, 130, 1000, 545, "");

            Place(tabPage7, tabControl1, 4, 22, 992, 519, "Device");

            Place(richTextBox1, tabPage7, 20, 20, 300, 40, "");
            richTextBox1.ReadOnly = true;
            Place(richTextBox2, tabPage7, 20, 65, 300, 40, "");
            richTextBox2.ReadOnly = true;
            Place(richTextBox4, tabPage7, 20, 110, 145, 30, "");
            richTextBox4.ReadOnly = true;
            Place(richTextBox5, tabPage7, 175, 110, 145, 30, "");
            richTextBox5.ReadOnly = true;
            Place(richTextBox6, tabPage7, 20, 145, 300, 30, "");
            richTextBox6.ReadOnly = true;
            Place(rtb_botleft, tabPage7, 20, 180, 95, 30, "");
            rtb_botleft.ReadOnly = true;
            Place(rtb_botmid, tabPage7, 120, 180, 95, 30, "");
            rtb_botmid.ReadOnly = true;
            Place(rtb_mode, tabPage7, 220, 180, 100, 30, "");
            rtb_mode.ReadOnly = true;
            Place(tb_meas, tabPage7, 20, 215, 300, 40, "");
            tb_meas.ReadOnly = true;
            Place(button_PH4, tabPage7, 340, 20, 90, 30, "pH 4");
            Place(button_PH7, tabPage7, 340, 55, 90, 30, "pH 7");
            Place(button_togglePH, tabPage7, 340, 90, 90, 30, "pH toggle");
            Place(button_stepupPH, tabPage7, 340, 125, 90, 30, "pH up");
            Place(button_stepdownPH, tabPage7, 340, 160, 90, 30, "pH down");
            Place(button_220MV, tabPage7, 440, 20, 90, 30, "220 mV");
            Place(button_470MV, tabPage7, 440, 55, 90, 30, "470 mV");
            Place(button_toggleORP, tabPage7, 440, 90, 90, 30, "ORP toggle");
            Place(button_stepupORP, tabPage7, 440, 125, 90, 30, "ORP up");
            Place(button_stepdownORP, tabPage7, 440, 160, 90, 30, "ORP down");
            Place(button13, tabPage7, 540, 20, 90, 30, "F1");
            Place(button14, tabPage7, 540, 55, 90, 30, "F2");
            Place(button15, tabPage7, 540, 90, 90, 30, "F3");
            Place(button16, tabPage7, 540, 125, 90, 30, "F4");
            Place(groupBox2, tabPage7, 660, 20, 200, 145, "Mode");

            Place(mB_BasicFct, groupBox2, 10, 20, 180, 20, "Basic functions");
            mB_BasicFct.ReadOnly = true;
            Place(mB_Simulate, groupBox2, 10, 50, 180, 20, "Simulation");
            mB_Simulate.ReadOnly = true;
            Place(mB_Measurement, groupBox2, 10, 80, 180, 20, "Measurement");
            mB_Measurement.ReadOnly = true;
            Place(mB_SensorCheck, groupBox2, 10, 110, 180, 20, "Sensor check");
            mB_SensorCheck.ReadOnly = true;

            Place(label58, tabPage7, 660, 185, 90, 20, "Input voltage:");
            Place(mB_involtage, tabPage7, 750, 183, 80, 20, "");
            mB_involtage.ReadOnly = true;
            Place(label59, tabPage7, 835, 185, 30, 20, "mV");

            Place(tabPage1, tabControl1, 4, 22, 992, 519, "pH simulation");

            Place(groupBox3, tabPage1, 20, 20, 360, 190, "Calculation");

            Place(label8, groupBox3, 10, 25, 100, 20, "pH:");
            Place(sim_ph, groupBox3, 120, 23, 80, 20, "");
            Place(label11, groupBox3, 10, 55, 100, 20, "Temperature:");
            Place(sim_phTemp, groupBox3, 120, 53, 80, 20, "");
            Place(label12, groupBox3, 205, 55, 50, 20, "°C");
            Place(label6, groupBox3, 10, 85, 100, 20, "Gradient:");
            Place(sim_steigung, groupBox3, 120, 83, 80, 20, "");
            Place(label16, groupBox3, 205, 85, 50, 20, "mV/pH");
            Place(label15, groupBox3, 10, 115, 100, 20, "Offset:");
            Place(sim_offset, groupBox3, 120, 113, 80, 20, "");
            Place(label9, groupBox3, 205, 115, 50, 20, "mV");
            Place(button_calc, groupBox3, 120, 150, 80, 25, "calculate");

            Place(groupBox4, tabPage1, 400, 20, 300, 110, "Simulation");

            Place(label18, groupBox4, 10, 25, 80, 20, "Result:");
            Place(mB_phcalc_result, groupBox4, 100, 23, 80, 20, "");
            mB_phcalc_result.ReadOnly = true;
            Place(button_sim_ph, groupBox4, 100, 60, 80, 25, "simulate");

            Place(tabPage2, tabControl1, 4, 22, 992, 519, "Settings");

            Place(groupBox5, tabPage2, 20, 20, 330, 135, "pH");

            Place(label17, groupBox5, 10, 25, 120, 20, "Interval:");
            Place(tb_ph_intervall, groupBox5, 140, 23, 80, 20, "");
            Place(einheit5, groupBox5, 225, 25, 40, 20, "s");
            Place(label20, groupBox5, 10, 55, 120, 20, "Step interval:");
            Place(tb_ph_stepintervall, groupBox5, 140, 53, 80, 20, "");
            Place(einheit4, groupBox5, 225, 55, 40, 20, "s");
            Place(label50, groupBox5, 10, 85, 120, 20, "Temperature:");
            Place(tb_ph_temp, groupBox5, 140, 83, 80, 20, "");
            Place(label1, groupBox5, 225, 85, 90, 20, "x 0.1 °C");
            Place(label4, groupBox5, 10, 110, 300, 20, "for the pH simulation");

            Place(gb_co, tabPage2, 370, 20, 330, 95, "ORP");

            Place(label35, gb_co, 10, 25, 120, 20, "Interval:");
            Place(tb_orp_intervall, gb_co, 140, 23, 80, 20, "");
            Place(einheit11, gb_co, 225, 25, 40, 20, "s");
            Place(label37, gb_co, 10, 55, 120, 20, "Step interval:");
            Place(tb_orp_stepintervall, gb_co, 140, 53, 80, 20, "");
            Place(einheit10, gb_co, 225, 55, 40, 20, "s");

            Place(gb_bt, tabPage2, 20, 170, 330, 110, "Bluetooth");

            Place(label13, gb_bt, 10, 25, 120, 20, "PIN:");
            Place(tb_btpin, gb_bt, 140, 23, 80, 20, "");
            Place(label14, gb_bt, 10, 55, 120, 20, "Name:");
            Place(tb_btname, gb_bt, 140, 53, 150, 20, "");
            Place(label7, gb_bt, 10, 85, 120, 20, "MAC:");
            Place(tb_btmac, gb_bt, 140, 83, 150, 20, "");
            tb_btmac.ReadOnly = true;

            Place(groupBox10_misc, tabPage2, 370, 130, 330, 60, "Misc");

            Place(label29, groupBox10_misc, 10, 25, 120, 20, "Auto switch off:");
            Place(tb_aso, groupBox10_misc, 140, 22, 100, 21, "");
            tb_aso.DropDownStyle = ComboBoxStyle.DropDownList;
            tb_aso.Items.AddRange(new object[] { "ENABLE", "DISABLE" });

            Place(tabPage6, tabControl1, 4, 22, 992, 519, "Options");

            Place(label43, tabPage6, 20, 23, 80, 20, "Probe");
            Place(mb_ProbeOptionKey, tabPage6, 110, 20, 150, 20, "");
            Place(button_btkey, tabPage6, 270, 18, 80, 25, "activate");
            Place(licenceKeyInfoTxt, tabPage6, 360, 23, 200, 20, "");
            Place(label57, tabPage6, 20, 58, 80, 20, "Measurement");
            Place(mb_MeasOptionKey, tabPage6, 110, 55, 150, 20, "");
            Place(button_Measkey, tabPage6, 270, 53, 80, 25, "activate");
            Place(MeasLicenceKeyInfoTxt, tabPage6, 360, 58, 200, 20, "");
            Place(label61, tabPage6, 20, 93, 80, 20, "Cable analyzer");
            Place(mb_ExtZOptionKey, tabPage6, 110, 90, 150, 20, "");
            Place(button_ExtZkey, tabPage6, 270, 88, 80, 25, "activate");
            Place(ExtZLicenceKeyInfoTxt, tabPage6, 360, 93, 200, 20, "");
            Place(label62, tabPage6, 20, 128, 80, 20, "NIST");
            Place(mb_NISTOptionKey, tabPage6, 110, 125, 150, 20, "");
            Place(button_NISTkey, tabPage6, 270, 123, 80, 25, "activate");
            Place(NISTLicenceKeyInfoTxt, tabPage6, 360, 128, 200, 20, "");
            Place(label63, tabPage6, 20, 163, 80, 20, "Logging");
            Place(mb_LoggingOptionKey, tabPage6, 110, 160, 150, 20, "");
            Place(button_Loggingkey, tabPage6, 270, 158, 80, 25, "activate");
            Place(LoggingLicenceKeyInfoTxt, tabPage6, 360, 163, 200, 20, "");
            Place(label65, tabPage6, 20, 198, 80, 20, "Graph");
            Place(mb_GraphOptionKey, tabPage6, 110, 195, 150, 20, "");
            Place(button_Graphkey, tabPage6, 270, 193, 80, 25, "activate");
            Place(GraphLicenceKeyInfoTxt, tabPage6, 360, 198, 200, 20, "");
            Place(label64, tabPage6, 20, 233, 80, 20, "DIN");
            Place(mb_DINOptionKey, tabPage6, 110, 230, 150, 20, "");
            Place(button_DINkey, tabPage6, 270, 228, 80, 25, "activate");
            Place(DINLicenceKeyInfoTxt, tabPage6, 360, 233, 200, 20, "");
            Place(label67, tabPage6, 20, 268, 80, 20, "Current");
            Place(mb_CurrentOptionKey, tabPage6, 110, 265, 150, 20, "");
            Place(button_CurrentKey, tabPage6, 270, 263, 80, 25, "activate");
            Place(CurrentLicenceKeyInfoTxt, tabPage6, 360, 268, 200, 20, "");

            Place(tabPage3, tabControl1, 4, 22, 992, 519, "Error log");

            Place(getErrorLog, tabPage3, 20, 20, 120, 25, "Get error log");
            getErrorLog.Click += new System.EventHandler(GetErrorLog_Click);
            Place(buttonSaveErrorLog, tabPage3, 150, 20, 120, 25, "Save");
            Place(errorLogBox, tabPage3, 20, 55, 700, 380, "");

            Place(tabPage4, tabControl1, 4, 22, 992, 519, "Measurement");

            Place(label22, tabPage4, 20, 20, 100, 20, "Value:");
            Place(MeasA_value, tabPage4, 130, 18, 90, 20, "");
            MeasA_value.ReadOnly = true;
            Place(MeasA_Einheit, tabPage4, 225, 20, 50, 20, "mV");
            Place(MeasA_Start, tabPage4, 290, 16, 80, 25, "Start");
            Place(label23, tabPage4, 20, 50, 100, 20, "Temperature:");
            Place(Meas_aktTemp, tabPage4, 130, 48, 90, 20, "");
            Place(label21, tabPage4, 20, 90, 100, 20, "CAL1:");
            Place(MeasA_CAL1, tabPage4, 130, 88, 90, 20, "");
            MeasA_CAL1.ReadOnly = true;
            Place(MeasA_start_CAL1, tabPage4, 290, 86, 80, 25, "CAL1");
            Place(label19, tabPage4, 20, 120, 100, 20, "CAL2:");
            Place(MeasA_CAL2, tabPage4, 130, 118, 90, 20, "");
            MeasA_CAL2.ReadOnly = true;
            Place(MeasA_start_CAL2, tabPage4, 290, 116, 80, 25, "CAL2");
            Place(label25, tabPage4, 20, 150, 100, 20, "Cal. temp.:");
            Place(MeasA_Temp, tabPage4, 130, 148, 90, 20, "");
            MeasA_Temp.ReadOnly = true;
            Place(label24, tabPage4, 20, 180, 100, 20, "Gradient:");
            Place(MeasA_Gradient, tabPage4, 130, 178, 90, 20, "");
            MeasA_Gradient.ReadOnly = true;
            Place(label26, tabPage4, 20, 210, 100, 20, "Offset:");
            Place(MeasA_Offset, tabPage4, 130, 208, 90, 20, "");
            MeasA_Offset.ReadOnly = true;
            Place(getMeasData, tabPage4, 20, 250, 120, 25, "Get data");
            Place(button_orp_meas, tabPage4, 150, 250, 120, 25, "ORP meas");
            Place(CreateMeasReport, tabPage4, 280, 250, 150, 25, "Measurement report");
            CreateMeasReport.Click += new System.EventHandler(CreateMeasReport_Click);
            Place(MeasurementInfoText, tabPage4, 20, 290, 600, 40, "");

            Place(tabPage5, tabControl1, 4, 22, 992, 519, "Sensor check");

            Place(selectCheck_PH, tabPage5, 20, 20, 100, 30, "pH");
            Place(selectCheck_ORP, tabPage5, 130, 20, 100, 30, "ORP");
            Place(label56, tabPage5, 260, 27, 80, 20, "Impedance:");
            Place(SetImpedanceHigh, tabPage5, 340, 20, 80, 30, "high");
            Place(SetImpedanceLow, tabPage5, 430, 20, 80, 30, "low");
            Place(gB_phSensorCheck, tabPage5, 20, 70, 500, 180, "pH sensor check");

            Place(label34, gB_phSensorCheck, 10, 25, 120, 20, "Input voltage:");
            Place(aktInVoltpH, gB_phSensorCheck, 140, 23, 80, 20, "");
            aktInVoltpH.ReadOnly = true;
            Place(label41, gB_phSensorCheck, 225, 25, 40, 20, "mV");
            Place(label45, gB_phSensorCheck, 10, 55, 120, 20, "Ideal gradient:");
            Place(gradientIdeal, gB_phSensorCheck, 140, 53, 80, 20, "");
            gradientIdeal.ReadOnly = true;
            Place(label46, gB_phSensorCheck, 225, 55, 40, 20, "%");
            Place(label27, gB_phSensorCheck, 10, 85, 120, 20, "Quality:");
            Place(sensorQualityInfo, gB_phSensorCheck, 140, 83, 80, 20, "");
            sensorQualityInfo.ReadOnly = true;
            Place(label28, gB_phSensorCheck, 225, 85, 40, 20, "%");
            Place(label47, gB_phSensorCheck, 10, 115, 120, 20, "CAL1:");
            Place(phcal1_mv, gB_phSensorCheck, 140, 115, 80, 20, "");
            Place(label53, gB_phSensorCheck, 225, 115, 40, 20, "mV");
            Place(label48, gB_phSensorCheck, 10, 145, 120, 20, "CAL2:");
            Place(phcal2_mv, gB_phSensorCheck, 140, 145, 80, 20, "");
            Place(label54, gB_phSensorCheck, 225, 145, 40, 20, "mV");

            Place(SensorCheckInfoText, tabPage5, 20, 260, 500, 40, "");
            Place(CreateSensorReport, tabPage5, 20, 310, 150, 25, "Sensor report");
            CreateSensorReport.Click += new System.EventHandler(CreateSensorReport_Click);

            Place(tabPage8, tabControl1, 4, 22, 992, 519, "Cable analyzer");

            Place(CableAnalyzerStart, tabPage8, 20, 20, 120, 30, "Start Test");
            CableAnalyzerStart.Click += new System.EventHandler(CableAnalyzerStart_Click);
            Place(label60, tabPage8, 20, 70, 130, 20, "Noise high Z:");
            Place(CAnalyzer_noiseLVLHighZ, tabPage8, 160, 68, 80, 20, "");
            CAnalyzer_noiseLVLHighZ.ReadOnly = true;
            Place(label72, tabPage8, 245, 70, 40, 20, "mV");
            Place(label30, tabPage8, 20, 100, 130, 20, "Noise low Z:");
            Place(CAnalyzer_noiseLVLLowZ, tabPage8, 160, 98, 80, 20, "");
            CAnalyzer_noiseLVLLowZ.ReadOnly = true;
            Place(label73, tabPage8, 245, 100, 40, 20, "mV");
            Place(label71, tabPage8, 20, 130, 130, 20, "Resistance:");
            Place(CAnalyzer_impedance, tabPage8, 160, 128, 80, 20, "");
            CAnalyzer_impedance.ReadOnly = true;
            Place(label70, tabPage8, 245, 130, 50, 20, "kOhm");

            Place(tabPage9, tabControl1, 4, 22, 992, 519, "Graph");

            Place(MeasChart1, tabPage9, 20, 20, 640, 400, "");
            MeasChart1.ChartAreas.Add(new ChartArea());
            MeasChart1.Series.Add(new Series("Series1"));
            Place(label_meas1, tabPage9, 20, 425, 200, 20, "pH");
            Place(groupBox10, tabPage9, 680, 10, 300, 110, "Measure");

            Place(label93, groupBox10, 10, 25, 60, 20, "Value:");
            Place(cB_measA, groupBox10, 80, 22, 100, 21, "");
            cB_measA.DropDownStyle = ComboBoxStyle.DropDownList;
            cB_measA.Items.AddRange(new object[] { "PH", "ORP" });
            cB_measA.SelectedIndex = 0;
            Place(label68, groupBox10, 10, 52, 60, 20, "Actual:");
            Place(maskedTextBox3, groupBox10, 80, 50, 100, 20, "");
            maskedTextBox3.ReadOnly = true;
            Place(label69, groupBox10, 10, 80, 60, 20, "Meas:");
            Place(mB_graphMeas, groupBox10, 80, 78, 100, 20, "");
            mB_graphMeas.ReadOnly = true;

            Place(label104, tabPage9, 690, 132, 50, 20, "Y min:");
            Place(YAxisMin1, tabPage9, 745, 130, 70, 20, "-1000");
            Place(label106, tabPage9, 690, 162, 50, 20, "Y max:");
            Place(YAxisMax1, tabPage9, 745, 160, 70, 20, "1000");
            Place(buttonSetGraph1, tabPage9, 825, 143, 60, 25, "set");
            buttonSetGraph1.Click += new System.EventHandler(buttonSetGraph1_Click);
            Place(label101, tabPage9, 690, 197, 50, 20, "Points:");
            Place(measPoints, tabPage9, 745, 195, 70, 20, "100");
            Place(setMeasPoints, tabPage9, 825, 192, 60, 25, "set");
            setMeasPoints.Click += new System.EventHandler(setMeasPoints_Click);
            Place(label114, tabPage9, 690, 227, 50, 20, "Interval:");
            Place(measInterval, tabPage9, 745, 225, 70, 20, "1000");
            Place(setMeasInterval, tabPage9, 825, 222, 60, 25, "set");
            Place(logChartStartStopField, tabPage9, 680, 255, 300, 60, "Chart");

            Place(startChart, logChartStartStopField, 10, 22, 80, 28, "Start");
            startChart.BackColor = Color.DimGray;
            startChart.ForeColor = Color.White;
            startChart.Click += new System.EventHandler(startChart_Click);
            Place(stopChart, logChartStartStopField, 100, 22, 80, 28, "Stop");
            stopChart.Click += new System.EventHandler(stopChart_Click);
            Place(ClearChart, logChartStartStopField, 190, 22, 80, 28, "Clear");
            ClearChart.Click += new System.EventHandler(ClearChart_Click);

            Place(groupBox16, tabPage9, 680, 325, 300, 90, "Logging");

            Place(cBLogging, groupBox16, 10, 22, 120, 20, "Log to file");
            Place(logfileDialog, groupBox16, 140, 20, 80, 25, "File...");
            Place(label113, groupBox16, 10, 55, 40, 20, "File:");
            Place(logFileNameLog, groupBox16, 50, 55, 240, 20, "-");

            Controls.Add(menuStrip1);
            Controls.Add(statusStrip1);
            MainMenuStrip = menuStrip1;
            ClientSize = new Size(1020, 700);
            Text = "pH/ORP Simulator";
            FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            Load += new System.EventHandler(Form1_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        private static void Place(Control control, Control parent, int x, int y, int width, int height, string text)
        {
            control.Location = new Point(x, y);
            control.Size = new Size(width, height);
            control.Text = text;
            parent.Controls.Add(control);
        }
    }
}
