using System.Threading;
using Xunit.Runner.InProc.SystemConsole;

namespace tests
{
    static class Program
    {
        /// <summary>
        /// The runner's own entry point, with a pause at the end: Mono aborts when the process ends
        /// while the runner's exit watchdog is still starting on the thread pool.
        /// </summary>
        static int Main(string[] args)
        {
            int result = ConsoleRunner.Run(args).GetAwaiter().GetResult();
            Thread.Sleep(300);
            return result;
        }
    }
}
