// Starts the stand-ins: the fiscal signature device and, with a port and a key, the upload server.
using System;

namespace Stubs
{
    static class Program
    {
        /// <summary>
        /// Arguments: serial [uploadPort uploadKey]. Enter or end of input stops them.
        /// </summary>
        static void Main(string[] args)
        {
            using (new FiscalDevice(args[0]))
            using (args.Length > 2 ? new UploadServer(int.Parse(args[1]), args[2]) : null)
            {
                Console.WriteLine("Device stand-in {0} on UDP 127.0.0.1:{1}{2}", args[0], FiscalDevice.Port,
                    args.Length > 2 ? ", upload stand-in on http://127.0.0.1:" + args[1] + "/" : "");
                Console.ReadLine();
            }
        }
    }
}
