// Stands in for the app's PHP back end and file host: runs BackEnd from the command line
// until Ctrl+C or SIGTERM. Usage: Server [--port 8080]
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

internal static class Program
{
    static int Main(string[] args)
    {
        int port = 8080;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] != "--port")
                continue;
            if (i + 1 >= args.Length || !int.TryParse(args[i + 1], NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("Usage: Server [--port 8080]");
                return 2;
            }
        }

        ManualResetEvent stop = new ManualResetEvent(false);
        using (PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); }))
        using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
        using (BackEnd server = BackEnd.Start(port))
        {
            Console.WriteLine("Serving " + server.Url + " (scripts under php/, files under files/)");
            stop.WaitOne();
        }
        return 0;
    }
}
