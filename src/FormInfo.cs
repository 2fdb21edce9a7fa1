/*
 * Builds a small fixed-size dialog in code that shows the application's product name and its
 * two-part assembly version, closed by the OK button or the Enter key.
 */
using System.Windows.Forms;

namespace SimpleSerial
{
    /// <summary>
    /// The about window: program name and version.
    /// </summary>
    public class FormInfo : Form
    {
        public FormInfo()
        {
            Label labelInfo = new Label();
            labelInfo.Location = new System.Drawing.Point(20, 20);
            labelInfo.Size = new System.Drawing.Size(260, 40);
            labelInfo.Text = Application.ProductName + System.Environment.NewLine + "version: " + typeof(FormInfo).Assembly.GetName().Version.ToString(2);
            Button buttonOK = new Button();
            buttonOK.Location = new System.Drawing.Point(105, 70);
            buttonOK.Text = "OK";
            buttonOK.Click += (sender, e) => Close();
            Controls.Add(labelInfo);
            Controls.Add(buttonOK);
            // Pressing Enter clicks OK, and its handler closes the window.
            AcceptButton = buttonOK;
            ClientSize = new System.Drawing.Size(300, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Info";
        }
    }
}
