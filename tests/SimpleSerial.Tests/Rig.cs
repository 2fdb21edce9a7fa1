// Test helper: a fresh cable (socat pty pair) with the device stand-in on its far end and a silent
// one, the window shown as Program shows it, clicks on its controls, and an answer to each dialog.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimpleSerial.Tests
{
    public sealed class Rig : IDisposable
    {
        public const string DevicePort = "/dev/ttyUSB7";
        public const string SilentPort = "/dev/ttyUSB8";
        public static readonly string Opened = Path.Combine(Path.GetTempPath(), "simpleserial-opened.txt");

        public readonly TestDevice Device = new TestDevice();
        public readonly Form1 Form;
        /// <summary>The device's end of its cable.</summary>
        public readonly string DeviceEnd;
        /// <summary>The answers for the next dialogs: a DialogResult, or an Action on the dialog.</summary>
        public readonly Queue<object> Answers = new Queue<object>();
        /// <summary>The texts of the dialogs answered so far.</summary>
        public readonly List<string> Shown = new List<string>();

        private readonly List<Process> cables = new List<Process>();
        private readonly System.Windows.Forms.Timer answerTimer = new System.Windows.Forms.Timer();

        static Rig()
        {
            PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            // xdg-open is replaced by a script that notes what it was handed.
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "simpleserial-bin")).FullName;
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + Opened + "\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public Rig(bool device = true)
        {
            File.Delete(Opened);
            if (device)
            {
                DeviceEnd = Cable(DevicePort);
                new Thread(() => { try { Device.Run(DeviceEnd); } catch (IOException) { } }) { IsBackground = true }.Start();
            }
            Cable(SilentPort);
            Form = new Form1();
            answerTimer.Interval = 50;
            answerTimer.Tick += AnswerDialogs;
            answerTimer.Start();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        /// <summary>A field of the downloaded unit data.</summary>
        public string Unit(string field)
        {
            object unitData = Get<object>("unitData");
            return (string)unitData.GetType().GetField(field).GetValue(unitData);
        }

        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        /// <summary>Clicks a button as a user does, on its page.</summary>
        public void Click(string button)
        {
            Control control = Get<Control>(button);
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TabPage && parent.Parent is TabControl)
                    ((TabControl)parent.Parent).SelectedTab = (TabPage)parent;
            }
            Application.DoEvents();
            ((Button)control).PerformClick();
            Application.DoEvents();
        }

        public void Connect()
        {
            Get<ComboBox>("cbPort").Text = DevicePort;
            Click("ComConnect");
            Assert.Equal("Port locked to: " + DevicePort, Get<Label>("label2").Text);
        }

        /// <summary>The field names of the pages shown.</summary>
        public List<string> Pages()
        {
            FieldInfo[] fields = typeof(Form1).GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            return Get<TabControl>("tabControl1").TabPages.Cast<TabPage>()
                .Select(page => fields.First(f => f.GetValue(Form) == page).Name).ToList();
        }

        public string Text(string box)
        {
            return Get<Control>(box).Text;
        }

        /// <summary>Keeps the window's timer events flowing for a while.</summary>
        public void Wait(int ms)
        {
            for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < ms; Thread.Sleep(10))
                Application.DoEvents();
        }

        /// <summary>An answer for the sensor serial dialog: fills both boxes and presses OK.</summary>
        public static Action<Form> Fill(string serial, string comment)
        {
            return dialog =>
            {
                dialog.Controls.Find("textBoxSerial", false)[0].Text = serial;
                dialog.Controls.Find("textBoxComment", false)[0].Text = comment;
                ((Button)dialog.Controls.Find("buttonOK", false)[0]).PerformClick();
            };
        }

        /// <summary>An answer for a save dialog: types the path and presses Save.</summary>
        public static Action<Form> SaveAs(string path)
        {
            return dialog =>
            {
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            };
        }

        /// <summary>The text of a PDF file, by pdftotext.</summary>
        public static string PdfText(string path)
        {
            ProcessStartInfo start = new ProcessStartInfo("pdftotext", "\"" + path + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
                return process.StandardOutput.ReadToEnd();
        }

        /// <summary>What was handed to xdg-open, once it has been.</summary>
        public string WaitForOpened()
        {
            for (int i = 0; i < 100 && !File.Exists(Opened); i++)
                Wait(50);
            return File.ReadAllText(Opened).Trim();
        }

        private string Cable(string port)
        {
            string end = Path.Combine(Path.GetTempPath(), "end-" + Path.GetFileName(port));
            File.Delete(end);
            cables.Add(Process.Start("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + end));
            while (!File.Exists(end) || !File.Exists(port))
                Thread.Sleep(20);
            return end;
        }

        private void AnswerDialogs(object sender, EventArgs e)
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Shown.Add(text != null ? (string)text.GetValue(dialog) : dialog.Text);
                object answer = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
                if (answer is Action<Form>)
                    ((Action<Form>)answer)(dialog);
                else
                    dialog.DialogResult = (DialogResult)answer;
            }
        }

        public void Dispose()
        {
            answerTimer.Dispose();
            if (!Form.IsDisposed)
                Form.Close();
            Form.Dispose();
            foreach (Process cable in cables)
            {
                Process.Start("kill", cable.Id.ToString()).WaitForExit();
                cable.WaitForExit();
            }
            Application.DoEvents();
        }
    }

    /// <summary>The device stand-in, with answers a test scripts for some commands.</summary>
    public class TestDevice : SimulatorDevice
    {
        /// <summary>The answer to a command, or null for the stand-in's own.</summary>
        public Func<string, string> Script = command => null;
        public readonly List<string> Commands = new List<string>();

        public TestDevice() : base("device.txt")
        {
        }

        protected override string Answer(string command)
        {
            lock (Commands)
                Commands.Add(command);
            return Script(command) ?? base.Answer(command);
        }

        public int Count(string command)
        {
            lock (Commands)
                return Commands.Count(c => c == command);
        }
    }
}
