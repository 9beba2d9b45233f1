// The stand-ins as a program: `dotnet run --project stubs/Devices -- [folder]` starts them, prints
// the phone's environment as `export NAME=value` lines and runs until standard input closes or Ctrl-C.
using System;
using System.IO;
using System.Threading;

namespace Devices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "modbusbutton3-devices");
            var standIns = StandIns.Start(folder);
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
