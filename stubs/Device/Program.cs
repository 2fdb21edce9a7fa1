// Starts the device stand-in on one end of a pseudo-terminal pair:
// mono Device.exe <device end> [table file, default device.txt beside the program]
using System;
using System.IO;

namespace DeviceStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string table = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt");
            new SimulatorDevice(table).Run(args[0]);
        }
    }
}
