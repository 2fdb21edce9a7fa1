/*
 * Polls the unit's input voltage on a timer through SendCmd into meas_value and, while charting is
 * on, pushes each reading into the rolling MeasArray buffer and redraws the chart. The chart's
 * axis limits are set for pH or ORP from the sensor-type combo box. Start, stop, axis-limit,
 * point-count and clear buttons change the shared fields that this timer path reads: enableChart,
 * Graph1ValueMin/Max and MeasArray. Two report builders ask for a serial and a comment, then a
 * save path, and draw one PDF page from unitData with PdfSharp. A cable test stops the polling
 * timer, runs two noise checks and an impedance estimate on background tasks, shows the results
 * and restarts polling.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SimpleSerial
{
    public partial class Form1 : Form
    {

        #region charting

        #region update the Meas-Chart

        /// <summary>
        /// Runs on each timer tick while enableChart is set, and once from ConfigureMeasCharts. It
        /// shifts the newest meas_value into MeasArray, applies Graph1ValueMin/Max to the Y axis
        /// and replots every slot but the last. With four slots, [a,b,c,d] and a new value v become
        /// [b,c,v,v]; indices 0 to 2 draw b, c, v, so the duplicated last slot is skipped and
        /// Length - 1 points show.
        /// </summary>
        private void UpdateMeasChart()
        {
            //Remove previous points
            MeasChart1.Series["Series1"].Points.Clear();

            UpdateChartArray();
            // The axis comes from the fields, so limits set by buttonSetGraph1_Click or
            // ConfigureMeasCharts only take effect at the next redraw.
            MeasChart1.ChartAreas[0].AxisY.Minimum = Graph1ValueMin;
            MeasChart1.ChartAreas[0].AxisY.Maximum = Graph1ValueMax;

            for (int i = 0; i < MeasArray.Length - 1; i++)
            {
                // The sensor type is checked for each point. A selection with neither PH nor ORP
                // hides the chart and label instead of plotting. With a one-slot buffer the loop
                // never runs, so nothing is plotted and the label stays as it was.
                if (cB_measA.SelectedItem.ToString().Contains("PH"))
                {
                    MeasChart1.Series["Series1"].Points.AddY(MeasArray[i]);
                    label_meas1.Visible = true;
                    label_meas1.Text = "pH";
                }
                else if (cB_measA.SelectedItem.ToString().Contains("ORP"))
                {
                    MeasChart1.Series["Series1"].Points.AddY(MeasArray[i]);
                    label_meas1.Visible = true;
                    label_meas1.Text = "ORP [mV]";
                }
                else
                {
                    MeasChart1.Visible = false;
                    label_meas1.Visible = false;
                }
            }
        }
        #endregion

        #region Configure Meas Chart

        /// <summary>
        /// Sets the unit label, the axis text boxes and Graph1ValueMin/Max to fixed ranges for the
        /// selected sensor type, shows the chart for PH or ORP, then redraws. For any other
        /// selection the text boxes keep the user's values. The axis set here from those boxes is
        /// then replaced by Graph1ValueMin/Max when UpdateMeasChart runs at the end.
        /// </summary>
        private void ConfigureMeasCharts()
        {
            //Aufgrund der Ausgabe von der Seriellen Schnittstelle muss der Text im ComboBox geprüft werden
            if (cB_measA.SelectedItem.ToString().Contains("PH"))
            {
                label_meas1.Visible = true;
                label_meas1.Text = "pH";
                YAxisMin1.Text = "-2";
                YAxisMax1.Text = "15";
                Graph1ValueMin = -2;
                Graph1ValueMax = 15;
            }
            else if (cB_measA.SelectedItem.ToString().Contains("ORP"))
            {
                label_meas1.Visible = true;
                label_meas1.Text = "ORP [mV]";
                YAxisMin1.Text = "-1000";
                YAxisMax1.Text = "1000";
                Graph1ValueMin = -1000;
                Graph1ValueMax = 1000;
            }
            else
            {
                MeasChart1.Visible = false;
                label_meas1.Visible = false;
            }

            //Korrekten Wertebereich sicherstellen
            if (Int32.Parse(YAxisMin1.Text) >= Int32.Parse(YAxisMax1.Text))
            {
                // Keeps the minimum below the maximum: min 20 and max 15 in the boxes become min
                // 14. Both boxes are read with Int32.Parse, so they must hold integer text.
                YAxisMin1.Text = ((Int32.Parse(YAxisMax1.Text)) - 1).ToString();
            }
            MeasChart1.ChartAreas[0].AxisY.Minimum = Int32.Parse(YAxisMin1.Text);
            MeasChart1.ChartAreas[0].AxisY.Maximum = Int32.Parse(YAxisMax1.Text);


            if (cB_measA.SelectedItem.ToString().Contains("PH"))
            {
                MeasChart1.Visible = true;
            }
            else if (cB_measA.SelectedItem.ToString().Contains("ORP"))
            {
                MeasChart1.Visible = true;
            }
            else
            {
                MeasChart1.Visible = false;
            }

            // The redraw also pushes meas_value into the buffer, so starting the chart adds one
            // sample outside the timer.
            UpdateMeasChart();

        }
        #endregion

        #region Update Chart Array

        /// <summary>
        /// Appends meas_value on the right of MeasArray. It writes the value to the last slot, then
        /// shifts every slot one to the left, so the oldest value drops out at index 0 and the
        /// newest ends up in both of the last two slots. The value is also written to the console
        /// and shown in tb_meas.
        /// </summary>
        private void UpdateChartArray()
        {

            try
            {
                MeasArray[MeasArray.Length - 1] = meas_value;
                Array.Copy(MeasArray, 1, MeasArray, 0, MeasArray.Length - 1); //now move array to the left with arrya.copy
                Console.WriteLine("meas: " + meas_value.ToString());
                tb_meas.Text = meas_value.ToString();
            }
            catch (FormatException)
            {
                Console.WriteLine("Unable to convert.");
            }
            catch (OverflowException)
            {
                Console.WriteLine("is out of range of the Int32 type.");
            }


        }
        #endregion

        #region StartStopChart
        /// <summary>
        /// Picks the measurement mode from the combo box. It warns, but still starts, if the
        /// matching calibration flag is not set. It then configures the chart and sets enableChart
        /// so that timer ticks redraw it.
        /// </summary>
        private void startChart_Click(object sender, EventArgs e)
        {
            if (cB_measA.SelectedItem.ToString().Contains("PH"))
            {
                if (!meas_calc_done)
                {
                    System.Windows.Forms.MessageBox.Show("Please calibrate your sensor.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Only meas_start_ph is set in this branch; meas_start_ORP keeps whatever value it
                // had.
                meas_start_ph = true;
            }
            else if (cB_measA.SelectedItem.ToString().Contains("ORP"))
            {
                if (!meas_calc_done_ORP)
                {
                    System.Windows.Forms.MessageBox.Show("Please calibrate your sensor.", "INFO", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                meas_start_ORP = true;
                meas_start_ph = false;
            }
            else
            {
                meas_start_ORP = false;
                meas_start_ph = false;
            }
            ConfigureMeasCharts();
            enableChart = true;
            // The button colors mark the running state, and stopChart_Click restores them.
            startChart.BackColor = Color.SpringGreen;
            startChart.ForeColor = Color.DimGray;
        }

        /// <summary>
        /// Only stops the redraws. The timer keeps polling meas_value and updating mB_involtage,
        /// and MeasArray keeps its contents.
        /// </summary>
        private void stopChart_Click(object sender, EventArgs e)
        {
            enableChart = false;
            startChart.BackColor = Color.DimGray;
            startChart.ForeColor = Color.White;
        }
        #endregion

        #region Configure Graph
        /// <summary>
        /// Copies the text-box limits into Graph1ValueMin/Max, which the axis picks up on the next
        /// UpdateMeasChart. Example: min 1600 and max 2000 become max 1500, then min 1500, then min
        /// 1499. Negative limits pass unchanged.
        /// </summary>
        private void buttonSetGraph1_Click(object sender, EventArgs e)
        {
            Graph1ValueMin = Int32.Parse(YAxisMin1.Text);
            Graph1ValueMax = Int32.Parse(YAxisMax1.Text);
            // Both limits are capped at 1500. If min >= max after capping, min is set to max - 1.
            if (Graph1ValueMax > 1500)
            {
                Graph1ValueMax = 1500;
                YAxisMax1.Text = Graph1ValueMax.ToString();
            }
            if (Graph1ValueMin > 1500)
            {
                Graph1ValueMin = 1500;
                YAxisMin1.Text = Graph1ValueMin.ToString();
            }

            if (Graph1ValueMin >= Graph1ValueMax)
            {
                Graph1ValueMin = Graph1ValueMax - 1;
                YAxisMin1.Text = Graph1ValueMin.ToString();
            }

        }
        #endregion

        #region


        /// <summary>
        /// Resizes the rolling buffer. Array.Resize keeps values from index 0 up, so shrinking
        /// drops the newest samples on the right. Growing appends zero slots, which plot as zeros
        /// until they are shifted out. A size of 1 leaves UpdateMeasChart with nothing to plot.
        /// </summary>
        private void setMeasPoints_Click(object sender, EventArgs e)
        {

            Int32 size = 1;

            // Text that is not a number leaves the point count as it is.
            if (!Int32.TryParse(measPoints.Text, out size))
            {
                return;
            }

            // The point count is clamped to 1..5000.
            if (size > 5000)
            {
                size = 5000;
            }

            if (size <= 0)
            {
                size = 1;
            }

            Array.Resize(ref MeasArray, size);
        }
        #endregion

        /// <summary>
        /// Zeroes every slot but the last. That slot is never plotted, and the next
        /// UpdateChartArray overwrites it. The chart shows the change at its next redraw.
        /// </summary>
        private void ClearChart_Click(object sender, EventArgs e)
        {

            for (int i = 0; i < MeasArray.Length - 1; i++)
            {
                MeasArray[i] = 0.0d;
            }
        }
        #endregion

        #region Create PDF Document
        /// <summary>
        /// Builds the sensor check report. It asks for the sensor serial and comment and stops if
        /// that dialog is not confirmed. It proposes a file name from serial, sensor type and
        /// current time, and on a confirmed save path draws one page of labels and unitData values
        /// and writes it. Cancelling the save dialog still leaves the new serial and comment stored
        /// in unitData.
        /// </summary>
        private void CreatPDFSensorCheckProtokoll()
        {

            DateTime date = DateTime.Now;
            String Formated_value;
            string filename = "MRPSensorCheck.pdf";


            MRPsim.SensorSerialForm serialForm = new MRPsim.SensorSerialForm();
            if (serialForm.ShowDialog() == DialogResult.OK) { 

            unitData.sensorSerial = serialForm.sensorSerial;
            unitData.comment = serialForm.sensorComment;
            }
            else
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            string fileNameDate = "";

            // The name part is day-month-year followed by hour-minute-second, joined with dashes.
            // tt appends the current culture's AM/PM designator, which may be empty.
            fileNameDate = DateTime.Today.ToString("dd-MM-yyyy-") + string.Format("{0:HH-mm-sstt}", DateTime.Now);

            sfd.Filter = "pdf files (*.pdf)|*.pdf";
            sfd.DefaultExt = "pdf";
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            sfd.AddExtension = true;
            sfd.FileName = unitData.sensorSerial + "_" + unitData.sensorType + "_" + fileNameDate + ".pdf";


            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filename = sfd.FileName;
                PdfDocument MRPprotokoll = new PdfDocument();



                MRPprotokoll.Info.Title = "MRP, SensorCheck Report";
                MRPprotokoll.Info.Author = "RENBEVIA GmbH";
                MRPprotokoll.Info.Subject = "MRP, SensorCheck Report";
                MRPprotokoll.Info.Keywords = "RENBEVIA, MRP, SensorCheck, Report";

                PdfPage page = MRPprotokoll.AddPage();

                XGraphics gfx = XGraphics.FromPdfPage(page);
                XFont fontTitle = new XFont("Calibri", 28, XFontStyleEx.Regular);
                XFont font = new XFont("Calibri", 15, XFontStyleEx.Regular);
                // The logo is loaded from a Resources folder under the current working directory,
                // which is not necessarily the folder of the executable.
                XImage image = XImage.FromFile(Directory.GetCurrentDirectory() + "\\Resources\\CMTLABlogo.jpg");
                // Converts the logo width from pixels to points (pixels * 72 / dpi) and centers it
                // in a 250-point band that starts 350 points from the left. Example: 300 pixels at
                // 150 dpi is 144 points, x is 53 and the image is drawn at 403.
                double x = (250 - image.PixelWidth * 72 / image.HorizontalResolution) / 2;
                gfx.DrawImage(image, x + 350, 50);

                // Labels sit in a blue column at x 30, with rows 20 points apart and wider gaps
                // between groups. The matching values are drawn later in black at the same y
                // positions.
                gfx.DrawString("MRP Sensor Check Report", fontTitle, XBrushes.Black, page.Width / 2 - 140, 150);
                gfx.DrawString("Sensor Serial:", font, XBrushes.CornflowerBlue, 30, 200);
                gfx.DrawString("Comment:", font, XBrushes.CornflowerBlue, 30, 220);
                gfx.DrawString("Meas Date:", font, XBrushes.CornflowerBlue, 30, 260);
                gfx.DrawString("Meas Time:", font, XBrushes.CornflowerBlue, 30, 280);
                gfx.DrawString("Sensor Type:", font, XBrushes.CornflowerBlue, 30, 300);
                gfx.DrawString("Parameter", font, XBrushes.CornflowerBlue, 30, 350);
                gfx.DrawString("Value", font, XBrushes.CornflowerBlue, 230, 350);
                gfx.DrawString("Meas Value", font, XBrushes.CornflowerBlue, 330, 350);
                gfx.DrawString("CAL1:", font, XBrushes.CornflowerBlue, 30, 370);
                gfx.DrawString("CAL2:", font, XBrushes.CornflowerBlue, 30, 390);
                // The temperature row appears only for the pH sensor check, and the value section
                // repeats this test.
                if (selectPHSensorCheckButton)
                {
                    gfx.DrawString("Temperature:", font, XBrushes.CornflowerBlue, 30, 410);
                }
                gfx.DrawString("Gradient:", font, XBrushes.CornflowerBlue, 30, 440);
                gfx.DrawString("Offset:", font, XBrushes.CornflowerBlue, 30, 460);
                gfx.DrawString("Sensor Quality:", font, XBrushes.CornflowerBlue, 30, 480);
                gfx.DrawString("MRP Firmware Version:", font, XBrushes.CornflowerBlue, 30, 530);
                gfx.DrawString("MRP Serial:", font, XBrushes.CornflowerBlue, 30, 550);
                gfx.DrawString("MRP last Factory Calibration:", font, XBrushes.CornflowerBlue, 30, 570);
                gfx.DrawString("https://www.renbevia.de/mrp", font, XBrushes.CornflowerBlue, 30, 650);



                // Builds a two-digit day and month and a four-digit year from a literal 20 plus
                // the zero-padded years since 2000, which reads correctly for years 2000 to 2099.
                // Only the empty-string assignment belongs to the else; the appends after it on
                // the same line always run.
                if (date.Day < 10) Formated_value = "0";
                else Formated_value = ""; Formated_value += date.Day.ToString(); Formated_value += ".";
                if (date.Month < 10) Formated_value += "0";
                Formated_value += date.Month.ToString(); Formated_value += "."; Formated_value += "20"; if (date.Year - 2000 < 10) Formated_value += "0";
                Formated_value += (date.Year - 2000).ToString();
                unitData.meas_date = Formated_value;


                // The time uses the same padding: hour 9, minute 5 and second 7 give 09:05:07.
                if (date.Hour < 10) Formated_value = "0";
                else Formated_value = ""; Formated_value += date.Hour.ToString(); Formated_value += ":";
                if (date.Minute < 10) Formated_value += "0";
                Formated_value += date.Minute.ToString(); Formated_value += ":";
                if (date.Second < 10) Formated_value += "0";
                Formated_value += date.Second.ToString();
                unitData.meas_time = Formated_value;

                //Messdaten der MRP
                x = 230;
                // Values use x, now 230, as the left edge of the value column, at the y positions
                // of their labels.
                gfx.DrawString(unitData.sensorSerial, font, XBrushes.Black, x, 200);
                gfx.DrawString(unitData.comment, font, XBrushes.Black, x, 220);
                gfx.DrawString(unitData.meas_date, font, XBrushes.Black, x, 260);
                gfx.DrawString(unitData.meas_time, font, XBrushes.Black, x, 280);
                gfx.DrawString(unitData.sensorType, font, XBrushes.Black, x, 300);


                gfx.DrawString(unitData.cal1, font, XBrushes.Black, x, 370);
                gfx.DrawString(unitData.cal2, font, XBrushes.Black, x, 390);
                // The measured calibration values form a third column 100 points further right,
                // under the Meas Value heading at 330.
                gfx.DrawString(unitData.cal1_meas, font, XBrushes.Black, x + 100, 370);
                gfx.DrawString(unitData.cal2_meas, font, XBrushes.Black, x + 100, 390);
                if (selectPHSensorCheckButton)
                {
                    gfx.DrawString(unitData.Temperatur, font, XBrushes.Black, x, 410);
                }
                gfx.DrawString(unitData.gradient, font, XBrushes.Black, x, 440);
                gfx.DrawString(unitData.offset, font, XBrushes.Black, x, 460);
                gfx.DrawString(unitData.sensorquality, font, XBrushes.Black, x, 480);

                gfx.DrawString(unitData.sw_version, font, XBrushes.Black, x, 530);
                gfx.DrawString(unitData.serial, font, XBrushes.Black, x, 550);
                gfx.DrawString(unitData.mrp_wkd, font, XBrushes.Black, x, 570);
                // The drawing context and the logo image are released before the document is
                // saved.
                gfx.Dispose();
                image.Dispose();



                MRPprotokoll.Save(filename);
                // The saved file is passed to Process.Start and the report button is disabled;
                // nothing in this method enables it again.
                Process.Start(filename);
                CreateSensorReport.Enabled = false;
            }
        }

        private void CreateSensorReport_Click(object sender, EventArgs e)
        {
            CreatPDFSensorCheckProtokoll();
        }

        /// <summary>
        /// Follows the same dialog and page flow as the sensor check report, but prints the
        /// measured value, an optional temperature row and location rows. meas_start_ph, set by
        /// startChart_Click, chooses the pH or mV title and whether the temperature row is drawn.
        /// </summary>
        private void CreatPDFMessprotokoll()
        {
            DateTime date = DateTime.Now;
            String Formated_value;
            string filename = "MRPMeasurementReport.pdf";

            MRPsim.SensorSerialForm serialForm = new MRPsim.SensorSerialForm();
            if (serialForm.ShowDialog() == DialogResult.OK)
            {

                unitData.sensorSerial = serialForm.sensorSerial;
                unitData.comment = serialForm.sensorComment;
            }
            else
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            string fileNameDate = "";

            fileNameDate = DateTime.Today.ToString("dd-MM-yyyy-") + string.Format("{0:HH-mm-sstt}", DateTime.Now);

            sfd.Filter = "pdf files (*.pdf)|*.pdf";
            sfd.DefaultExt = "pdf";
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            sfd.AddExtension = true;
            // Unlike the check report, the default name starts with Meas_ and leaves out the
            // sensor serial.
            sfd.FileName = "Meas_" + unitData.sensorType + "_" + fileNameDate + ".pdf";


            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filename = sfd.FileName;
                PdfDocument MRPprotokoll = new PdfDocument();

                MRPprotokoll.Info.Title = "MRP, Measurement Report";
                MRPprotokoll.Info.Author = "RENBEVIA GmbH";
                MRPprotokoll.Info.Subject = "MRP, Measurement Report";
                MRPprotokoll.Info.Keywords = "RENBEVIA, MRP, Messung, Protokoll, Report, Measurement";

                PdfPage page = MRPprotokoll.AddPage();

                XGraphics gfx = XGraphics.FromPdfPage(page);
                XFont fontTitle = new XFont("Calibri", 24, XFontStyleEx.Regular);
                XFont font = new XFont("Calibri", 15, XFontStyleEx.Regular);
                XImage image = XImage.FromFile(Directory.GetCurrentDirectory() + "\\Resources\\CMTLABlogo.jpg");
                double x = (250 - image.PixelWidth * 72 / image.HorizontalResolution) / 2;
                gfx.DrawImage(image, x + 350, 50);
                if (meas_start_ph)
                {
                    gfx.DrawString("MRP pH Measurement Report", fontTitle, XBrushes.Black, page.Width / 2 - 150, 150);
                }
                else
                {
                    gfx.DrawString("MRP mV Measurement Report", fontTitle, XBrushes.Black, page.Width / 2 - 150, 150);
                }
                gfx.DrawString("Sensor Serial:", font, XBrushes.CornflowerBlue, 30, 200);
                gfx.DrawString("Comment:", font, XBrushes.CornflowerBlue, 30, 220);
                gfx.DrawString("Meas Date:", font, XBrushes.CornflowerBlue, 30, 260);
                gfx.DrawString("Meas Time:", font, XBrushes.CornflowerBlue, 30, 280);
                gfx.DrawString("Sensor Type:", font, XBrushes.CornflowerBlue, 30, 300);
                gfx.DrawString("Meas Value:", font, XBrushes.CornflowerBlue, 30, 340);
                if (meas_start_ph)
                {
                    gfx.DrawString("Temperature:", font, XBrushes.CornflowerBlue, 30, 360);
                }
                gfx.DrawString("Latitude:", font, XBrushes.CornflowerBlue, 30, 400);
                gfx.DrawString("Longitude:", font, XBrushes.CornflowerBlue, 30, 420);
                gfx.DrawString("Altitude:", font, XBrushes.CornflowerBlue, 30, 440);
                gfx.DrawString("MRP Firmware Version:", font, XBrushes.CornflowerBlue, 30, 540);
                gfx.DrawString("MRP Serial:", font, XBrushes.CornflowerBlue, 30, 560);
                gfx.DrawString("MRP last Factory Calibration:", font, XBrushes.CornflowerBlue, 30, 580);
                gfx.DrawString("https://www.renbevia.de/mrp", font, XBrushes.CornflowerBlue, 30, 650);



                if (date.Day < 10) Formated_value = "0";
                else Formated_value = ""; Formated_value += date.Day.ToString(); Formated_value += ".";
                if (date.Month < 10) Formated_value += "0";
                Formated_value += date.Month.ToString(); Formated_value += "."; Formated_value += "20"; if (date.Year - 2000 < 10) Formated_value += "0";
                Formated_value += (date.Year - 2000).ToString();
                unitData.meas_date = Formated_value;


                if (date.Hour < 10) Formated_value = "0";
                else Formated_value = ""; Formated_value += date.Hour.ToString(); Formated_value += ":";
                if (date.Minute < 10) Formated_value += "0";
                Formated_value += date.Minute.ToString(); Formated_value += ":";
                if (date.Second < 10) Formated_value += "0";
                Formated_value += date.Second.ToString();
                unitData.meas_time = Formated_value;

                //Messdaten der MRP
                x = 230;
                gfx.DrawString(unitData.sensorSerial, font, XBrushes.Black, x, 200);
                gfx.DrawString(unitData.comment, font, XBrushes.Black, x, 220);
                gfx.DrawString(unitData.meas_date, font, XBrushes.Black, x, 260);
                gfx.DrawString(unitData.meas_time, font, XBrushes.Black, x, 280);
                gfx.DrawString(unitData.sensorType, font, XBrushes.Black, x, 300);
                gfx.DrawString(unitData.meas_value, font, XBrushes.Black, x, 340);
                if (meas_start_ph)
                {
                    gfx.DrawString(unitData.Temperatur, font, XBrushes.Black, x, 360);
                }
                // Latitude, longitude and altitude are always written as a dash.
                gfx.DrawString("-", font, XBrushes.Black, x, 400);
                gfx.DrawString("-", font, XBrushes.Black, x, 420);
                gfx.DrawString("-", font, XBrushes.Black, x, 440);

                gfx.DrawString(unitData.sw_version, font, XBrushes.Black, x, 540);
                gfx.DrawString(unitData.serial, font, XBrushes.Black, x, 560);
                gfx.DrawString(unitData.mrp_wkd, font, XBrushes.Black, x, 580);
                gfx.Dispose();
                image.Dispose();




                MRPprotokoll.Save(filename);
                Process.Start(filename);
                CreateMeasReport.Enabled = false;
            }
        }

        private void CreateMeasReport_Click(object sender, EventArgs e)
        {
            CreatPDFMessprotokoll();
        }
        #endregion

        #region Timer Task

        /// <summary>
        /// On each tick, while a unit is connected and polling is not stopped, reads a new voltage
        /// into meas_value and shows it in mB_involtage. If charting is on, it also redraws the
        /// chart.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (UnitConnected && !StopTimerTask)
            {
                getInVolt();
                mB_involtage.Text = meas_value.ToString();
                if (enableChart)
                {
                    UpdateMeasChart();
                }
            }
        }

        /// <summary>
        /// Stops the periodic requests; returns true once none of them is running any more.
        /// </summary>
        private bool stopTimerTask()
        {
            // The flag is set before the timer stops, so a tick handler that runs after this call
            // skips its request.
            StopTimerTask = true;
            timer1.Stop();
            // A request that started before this call may still be waiting in SendCmd.
            // CableAnalyzerStart_Click keeps calling until this returns true.
            return !getInVolt_running;
        }

        private void startTimerTask()
        {
            StopTimerTask = false;
            timer1.Start();
        }

        /// <summary>
        /// Reads the input voltage in mV into meas_value; a reply that is not a number leaves it.
        /// </summary>
        private void getInVolt()
        {
            int value;
            // getInVolt_running brackets the SendCmd call so that stopTimerTask can tell whether a
            // request is still in progress.
            getInVolt_running = true;
            if (int.TryParse(SendCmd("pg involtage"), out value))
            {
                meas_value = value;
            }
            getInVolt_running = false;
        }
        #endregion

        #region Cable Analyzer

        /// <summary>
        /// Prepares the unit for the cable test: it switches ocheck and alarm off and selects menu
        /// 11. ExitCableAnalyzer turns ocheck back on and selects menu 11 again.
        /// </summary>
        private void InitCableAnalyzer()
        {
            SendCmd("ps ocheck off");
            SendCmd("ps alarm off");
            SendCmd("ps menu 11");
        }

        /// <summary>
        /// Sets the output to 0 and high input impedance, waits with Delay(1000), then reads once.
        /// CheckNoiseHighImpPollValue reads again afterwards, so meas_value holds the second
        /// reading.
        /// </summary>
        private void CheckNoiseHighImp()
        {

            SendCmd("ps voltage 0");
            SendCmd("ps impedance high");
            Delay(1000);
            getInVolt();//damit das Eingangssignal auch wirklich gelesen wird!!
        }

        /// <summary>
        /// Runs on a worker task from TASK_ExtImpCheck. The high-impedance noise value taken
        /// afterwards is meas_value from the second read.
        /// </summary>
        private void CheckNoiseHighImpPollValue()
        {
            CheckNoiseHighImp();
            getInVolt();
        }

        private void CheckNoiseLowImpPollValue()
        {
            CheckNoiseLowImp();
            getInVolt();
        }

        /// <summary>
        /// Low-impedance counterpart of CheckNoiseHighImp, with the same zero output, delay and
        /// first read.
        /// </summary>
        private void CheckNoiseLowImp()
        {
            SendCmd("ps voltage 0");
            SendCmd("ps impedance low");
            Delay(1000);
            getInVolt();//damit das Eingangssignal auch wirklich gelesen wird!!
        }

        // Startet die Messung der Impedanz
        private long ExtImpCheck()
        {
            // Estimates the external resistance Rx from a 1000 mV output and the voltage read
            // back, with Rr as reference value. It computes Rx = (cmd * Rr / (|cmd - reading| + 1)
            // - Rr) / 1000 in integer steps, and the converter below labels the result as kOhm.
            // Int64 is needed because cmd * Rr reaches 100,010,000,000 in the high-impedance case.
            Int64 cmd = 1000; //mV Eingangsspannung 
            Int64 Actualmeas = 0; //Ueact 
            Int64 Rx = 0;
            Int64 Rr = 10000; //Referenzwert
            Int64 enm = 0;
            Int64 den = 0;

            //Schritt 1: Bestimmung der Genauigkeit bei niedrigem Eingangswiderstand
            SendCmd("ps impedance low");
            SendCmd("ps voltage 1000");
            Delay(1000);
            // Two reads follow the delay, and meas_value keeps the second.
            getInVolt();//damit das Eingangssignal auch wirklich gelesen wird!!
            getInVolt();


            //Schritt 2: Messung der realen Spannung im HighZ
            if (meas_value > 995)//RangeCheck1 is in Range
            {
                // A reading above 995 mV at low impedance switches to high impedance and the
                // larger Rr. Otherwise low impedance and Rr 10000 stay.
                SendCmd("ps impedance high");
                Rr = 100010000; //Out of Range for LowZ messung
            }
            Delay(1000);
            getInVolt();//damit das Eingangssignal auch wirklich gelesen wird!!
            getInVolt();
            Actualmeas = meas_value;
            enm = cmd * Rr;
            // The +1 keeps the divisor at least 1 when the reading equals the 1000 mV output. With
            // Rr 10000 and a reading of 900: 10,000,000 / 101 = 99009, minus 10000 is 89009,
            // divided by 1000 gives 89. With Rr 100010000 and a reading of 999: 100,010,000,000 /
            // 2 = 50,005,000,000, minus Rr is 49,904,990,000, giving 49,904,990.
            den = Math.Abs(cmd - Actualmeas) + 1;
            Rx = ((enm / den) - Rr) / 1000;

            // The output is set back to 0 before the result is returned.
            SendCmd("ps voltage 0");
            return Rx;

        }

        private void ExitCableAnalyzer()
        {
            SendCmd("ps ocheck on");
            SendCmd("ps menu 11");

        }
        /// <summary>
        /// Scales Rx, taken as kOhm, down by powers of 1000 with integer division and sets label70
        /// to the matching unit. Example: 49,904,990 is at least 1,000,000, so it becomes 49 with
        /// GOhm, while 89 stays 89 kOhm. Zero and negative values fall through to kOhm unchanged.
        /// </summary>
        private long ConvertRxToSmallerNumberAndSetLable(long RxIn)
        {
            if (RxIn >= 1000000000)//TeraOHm?
            {
                RxIn /= 1000000000;
                label70.Text = "TOhm";
            }
            else if (RxIn >= 1000000)//GigaOHm?
            {
                RxIn /= 1000000;
                label70.Text = "GOhm";
            }
            else if (RxIn >= 1000)// MegaOHm?
            {
                RxIn /= 1000;
                label70.Text = "MOhm";
            }
            else // kOhm
            {
                label70.Text = "kOhm";
            }
            return RxIn;
        }
        /// <summary>
        /// Runs the cable test. It resets the result boxes, prepares the unit on the UI thread,
        /// then awaits three Task.Run steps in order: high-impedance noise, low-impedance noise,
        /// impedance. After each await the method continues on the UI thread and copies meas_value
        /// before the next step overwrites it. Finally it restores the unit, shows the results and
        /// restarts the polling that CableAnalyzerStart_Click stopped.
        /// </summary>
        private async void TASK_ExtImpCheck()
        {
            Int32 NoiseLow = 0;
            Int32 NoiseHigh = 0;
            Int64 Rx = 0;
            CableAnalyzerStart.Text = "Test Running";
            CableAnalyzerStart.Enabled = false;
            // Refresh repaints the button at once, so the new text shows before the unit commands
            // are sent.
            CableAnalyzerStart.Refresh();
            CAnalyzer_noiseLVLHighZ.Text = "0";
            CAnalyzer_impedance.Text = "0";
            CAnalyzer_noiseLVLLowZ.Text = "0";

            InitCableAnalyzer();

            //Task Block:
            await Task.Run(() => CheckNoiseHighImpPollValue());//Schritt1
            NoiseHigh = meas_value;
            await Task.Run(() => CheckNoiseLowImpPollValue());//Schritt 2
            NoiseLow = meas_value;
            // The lambda assigns the captured Rx, which is read only after this await completes.
            await Task.Run(() => Rx = ExtImpCheck());
            ExitCableAnalyzer();
            CAnalyzer_noiseLVLHighZ.Text = NoiseHigh.ToString();
            CAnalyzer_noiseLVLLowZ.Text = NoiseLow.ToString();
            CAnalyzer_impedance.Text = ConvertRxToSmallerNumberAndSetLable(Rx).ToString();
            CableAnalyzerStart.Text = "Start Test";
            CableAnalyzerStart.Enabled = true;
            CableAnalyzerStart.Refresh();
            startTimerTask();
        }

        /// <summary>
        /// Stops polling first so that no timer request is in progress when the test starts. It
        /// retries stopTimerTask with Delay(100) between tries. On the 1002nd failed check, after
        /// 1001 delays, it restarts the timer and returns without running the test.
        /// </summary>
        private void CableAnalyzerStart_Click(object sender, EventArgs e)
        {
            int timeoutCounter = 0;
            //Stop the Data acquisition Tasks!
            while (!stopTimerTask())
            {
                if (timeoutCounter++ > 1000)
                {
                    startTimerTask();
                    return;
                }
                Delay(100);
            }
            // TASK_ExtImpCheck is async void, so this handler returns at its first await while the
            // test continues.
            TASK_ExtImpCheck();
        }
        #endregion

        /// <summary>
        /// When disposing, releases the components container if one exists, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
