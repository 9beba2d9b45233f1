// The stand-ins as a program: `dotnet run --project stubs/Devices -- [folder] [--model N]` starts them,
// prints the phone's environment as `export NAME=value` lines and runs until standard input closes or
// Ctrl-C. `--model N` gives the data collector the model word N (register 107, 3 when not given).
using System;
using System.IO;
using System.Threading;

namespace Devices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int model = Array.IndexOf(args, "--model");
            string folder = args.Length > 0 && model != 0 ? args[0] : Path.Combine(Path.GetTempPath(), "modbusbutton3-devices");
            var standIns = StandIns.Start(folder);
            if (model >= 0) standIns.DataCollector.Registers[107] = ushort.Parse(args[model + 1]);
            foreach (var pair in standIns.Environment) Console.WriteLine("export " + pair.Key + "=" + pair.Value);
            Console.Out.Flush();
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
            standIns.Stop();
        }
    }
}
