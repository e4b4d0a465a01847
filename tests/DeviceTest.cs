using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using rapidsign2;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Each test gets a new device stand-in, an empty base folder, and no settings or cached C
    /// files beside the program.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        // The stand-in listens on this machine.
        protected const string Device = "127.0.0.1";
        protected const string Serial = "SN0001";
        protected readonly rapidsign Sign = new rapidsign();
        protected readonly string BaseDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        protected readonly string CFileDir = Path.Combine(Application.StartupPath, "CFile");
        protected readonly string ConfigFile = Path.Combine(Application.StartupPath, "SysConfig.xml");
        protected FiscalDevice DeviceStandIn = new FiscalDevice(Serial);

        protected DeviceTest()
        {
            File.Delete(ConfigFile);
            if (Directory.Exists(CFileDir)) Directory.Delete(CFileDir, true);
            Directory.CreateDirectory(BaseDir);
        }

        public void Dispose()
        {
            DeviceStandIn.Dispose();
            Directory.Delete(BaseDir, true);
        }

        /// <summary>
        /// The connection rapidsign opens for every call.
        /// </summary>
        protected IDisposable Connect()
        {
            return (IDisposable)Private("CreateConnector").Invoke(Sign, new object[] { Device });
        }

        /// <summary>
        /// Runs "S" (with the document text), "Z", "X" or "CTL" as FSL_Command does once the
        /// registration check has passed. refs gets sSign and the A, B and E file paths.
        /// </summary>
        internal ErrorInfo Run(string command, string document, out string[] refs)
        {
            SysFun.BackupPosition1 = SysFun.IncPathDelimiter(BaseDir);
            string note = "";
            ETextStruct eText = new ETextStruct();
            if (document != null)
            {
                string signFile = Path.Combine(BaseDir, "document.txt");
                File.WriteAllText(signFile, document);
                note = SysFun.Fetch_Text(signFile, SysFun.GetDefaultEncoding(signFile));
                SysFun.CheckEText(BaseDir, ref note, ref eText);
            }
            using (IDisposable connector = Connect())
            {
                object[] args = { connector, Device, BaseDir, command, note, eText, Encoding.Default, null, null, null, null };
                ErrorInfo result = (ErrorInfo)Private("ExecuteCommand").Invoke(Sign, args);
                refs = new[] { (string)args[7], (string)args[8], (string)args[9], (string)args[10] };
                return result;
            }
        }

        internal ErrorInfo Run(string command)
        {
            string[] refs;
            return Run(command, null, out refs);
        }

        protected static string[] Files(string folder, string pattern)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern, SearchOption.AllDirectories) : new string[0];
        }

        private static MethodInfo Private(string name)
        {
            return typeof(rapidsign).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }
    }
}
