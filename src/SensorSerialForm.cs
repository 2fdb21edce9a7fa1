/*
 * A modal dialog that asks for a sensor serial and a comment. Clicking OK, or pressing Enter
 * through AcceptButton, runs the Click handler, which copies both text boxes into the public
 * fields before ShowDialog returns DialogResult.OK. Cancel or Escape closes the dialog without
 * touching the fields. Callers should therefore read the fields only after an OK result.
 */
using System.Windows.Forms;

namespace MRPsim
{
    /// <summary>
    /// Asks for the sensor serial and a comment before a report is written; both are filled on OK.
    /// </summary>
    public class SensorSerialForm : Form
    {
        /// <summary>
        /// Both stay null until OK is clicked. If the same instance is shown again and cancelled,
        /// they keep the values from the earlier OK.
        /// </summary>
        public string sensorSerial;
        public string sensorComment;

        private TextBox textBoxSerial = new TextBox();
        private TextBox textBoxComment = new TextBox();

        public SensorSerialForm()
        {
            Label labelSerial = new Label();
            labelSerial.Location = new System.Drawing.Point(10, 15);
            labelSerial.Text = "Sensor serial:";
            textBoxSerial.Location = new System.Drawing.Point(110, 12);
            textBoxSerial.Size = new System.Drawing.Size(200, 20);
            textBoxSerial.Name = "textBoxSerial";
            Label labelComment = new Label();
            labelComment.Location = new System.Drawing.Point(10, 45);
            labelComment.Text = "Comment:";
            textBoxComment.Location = new System.Drawing.Point(110, 42);
            textBoxComment.Size = new System.Drawing.Size(200, 20);
            textBoxComment.Name = "textBoxComment";
            Button buttonOK = new Button();
            buttonOK.Location = new System.Drawing.Point(110, 80);
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            // Setting DialogResult makes a click close the modal dialog with OK, and the Click
            // handler below still runs before ShowDialog returns.
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Click += (sender, e) =>
            {
                sensorSerial = textBoxSerial.Text;
                sensorComment = textBoxComment.Text;
            };
            Button buttonCancel = new Button();
            buttonCancel.Location = new System.Drawing.Point(210, 80);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { labelSerial, textBoxSerial, labelComment, textBoxComment, buttonOK, buttonCancel });
            // Enter performs a click on OK, so the fields are filled for Enter as well. Escape
            // acts as Cancel.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(330, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Sensor";
        }
    }
}
