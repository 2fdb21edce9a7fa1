// Stand-in for the pH/ORP simulator device, which is not here. It answers the serial protocol the
// program speaks, on one end of a pseudo-terminal pair: "v", a bare CR, "pg"/"ps" on a parameter
// table seeded from a name=value file, "xx" (restart), and "ei all" (the error log, paged). The
// input voltage is computed from the output voltage across the load against the output impedance.
// Every licence option answers DISABLE; only a test's own in-process call of EnableOption turns
// one on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DeviceStandIn
{
    public class SimulatorDevice
    {
        private const int LogPageLines = 4;
        private static readonly string[] Writable = { "phinterval", "phstepupinterval", "temp", "btpin", "btname",
            "redoxinterval", "redoxstepupinterval", "aso", "voltage", "impedance", "ocheck", "alarm", "menu" };

        private readonly Dictionary<string, string> table = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> enabledOptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> log = new List<string>();
        private readonly Random random = new Random();
        private int logPosition = -1;
        private DateTime restartUntil = DateTime.MinValue;

        public SimulatorDevice(string tablePath)
        {
            foreach (string line in File.ReadAllLines(tablePath))
            {
                int split = line.IndexOf('=');
                if (line.StartsWith("#") || split < 0)
                    continue;
                string name = line.Substring(0, split);
                string value = line.Substring(split + 1);
                if (name == "log")
                    log.Add(value);
                else if (name == "load")
                    LoadOhm = double.Parse(value);
                else if (name == "noise")
                    NoiseMv = int.Parse(value);
                else
                    table[name] = value;
            }
        }

        /// <summary>Resistance across the output, in ohm.</summary>
        public double LoadOhm { get; set; }

        /// <summary>The input reading varies by up to this many mV either way.</summary>
        public int NoiseMv { get; set; }

        public string this[string name]
        {
            get { lock (table) return table[name]; }
            set { lock (table) table[name] = value; }
        }

        public void EnableOption(string option)
        {
            lock (table) enabledOptions.Add(option);
        }

        /// <summary>Answers the commands that arrive on the given end of the pair, until it closes.</summary>
        public void Run(string portPath)
        {
            using (FileStream port = new FileStream(portPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                byte[] buffer = new byte[256];
                StringBuilder line = new StringBuilder();
                int count;
                while ((count = port.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        char c = (char)buffer[i];
                        if (c != '\r')
                        {
                            if (c != '\n')
                                line.Append(c);
                            continue;
                        }
                        string reply = Answer(line.ToString().Trim());
                        line.Clear();
                        byte[] bytes = Encoding.ASCII.GetBytes(reply);
                        port.Write(bytes, 0, bytes.Length);
                        port.Flush();
                    }
                }
            }
        }

        /// <summary>The whole answer to one command line: its echo, then the reply lines.</summary>
        protected virtual string Answer(string command)
        {
            lock (table)
            {
                if (DateTime.Now < restartUntil)
                    return "";
                if (command.Length == 0)
                    return logPosition >= 0 ? "\r\n" + LogPage() : "sim:\r\n";
                logPosition = -1;
                string echo = command + "\r\n";
                string[] words = command.Split(new[] { ' ' }, 3);
                if (command == "v")
                    return echo + "SWVersion: " + table["version"] + "\r\n";
                if (command == "xx")
                {
                    restartUntil = DateTime.Now.AddSeconds(1);
                    return echo + "OK;xx;;;;;;;;END\r\n";
                }
                if (command == "ei all")
                {
                    logPosition = 0;
                    return echo + LogPage();
                }
                if (words[0] == "pg" && words.Length == 2)
                {
                    string value = Get(words[1]);
                    if (value != null)
                        return echo + "OK;" + command + ";" + value + ";END\r\n";
                }
                if (words[0] == "ps" && words.Length == 3 && Array.IndexOf(Writable, words[1].ToLower()) >= 0)
                {
                    table[words[1]] = words[2];
                    return echo + "OK;" + command + ";" + words[2] + ";;;;;;;END\r\n";
                }
                return echo + "NOK;para?;" + (words.Length > 1 ? words[1] : command) + ";END\r\n";
            }
        }

        private string Get(string name)
        {
            if (name.EndsWith("option", StringComparison.OrdinalIgnoreCase))
                return enabledOptions.Contains(name) ? "ENABLE" : "DISABLE";
            if (name.Equals("involtage", StringComparison.OrdinalIgnoreCase))
                return InputVoltage().ToString();
            string value;
            return table.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// The output voltage divided between the load and the output impedance (low 10 kOhm,
        /// high 100.01 MOhm), plus noise.
        /// </summary>
        private int InputVoltage()
        {
            double impedance = table["impedance"].Equals("high", StringComparison.OrdinalIgnoreCase) ? 100010000 : 10000;
            double voltage = double.Parse(table["voltage"]) * LoadOhm / (LoadOhm + impedance);
            return (int)voltage + random.Next(-NoiseMv, NoiseMv + 1);
        }

        /// <summary>
        /// The next few log entries, then either an ENTER prompt or, after the last, an empty line.
        /// </summary>
        private string LogPage()
        {
            StringBuilder page = new StringBuilder();
            for (int i = 0; i < LogPageLines && logPosition < log.Count; i++)
                page.Append(log[logPosition++]).Append("\r\n");
            if (logPosition < log.Count)
                return page.Append("press ENTER for more\r\n").ToString();
            logPosition = -1;
            return page.Append("\r\n").ToString();
        }
    }
}
