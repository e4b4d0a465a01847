using System.IO;
using rapidsign2;
using Stubs;
using Xunit;

namespace tests
{
    public class SigningTests : DeviceTest
    {
        [Fact]
        public void SignsDocumentsIntoABEFiles()
        {
            string[] first, second;
            Assert.Equal(ErrorInfo.ERR_SUCCESS, Run("S", "SHOP\nSUBTOTAL 11.75\nGST 0.75\nTOTAL 12.50\n", out first));
            Assert.Equal(ErrorInfo.ERR_SUCCESS, Run("S", "NO AMOUNTS\n", out second));
            // The second word of the signature counts documents: 0001 for the first and 0002 for
            // the next.
            Assert.Equal("0001", first[0].Split(' ')[1]);
            Assert.Equal("0002", second[0].Split(' ')[1]);
            Assert.Equal(first[0], File.ReadAllText(first[2]));
            Assert.Equal("NO AMOUNTS\n", File.ReadAllText(second[1]));
            // In the E file, word 0 is the serial, words 3 and 4 are counters, and words 5 and 6
            // come from the TOTAL and GST lines; a document without them ends in 0 0.
            string[] e = File.ReadAllText(first[3]).Split(' ');
            Assert.Equal(new[] { Serial, "0001", "0001", "12.50", "0.75" }, new[] { e[0], e[3], e[4], e[5], e[6] });
            Assert.EndsWith("0002 0001 0 0", File.ReadAllText(second[3]));
            // Backslashes become the local separator so the A file path matches on any system; its
            // folder under the serial starts with 20.
            Assert.StartsWith(Path.Combine(BaseDir, Serial, "20"), first[1].Replace('\\', Path.DirectorySeparatorChar));
        }

        [Fact]
        public void ZReportSavesTheClosureAndUploadsIt()
        {
            string[] refs;
            Run("S", "TOTAL 1.00", out refs);
            using (UploadServer server = new UploadServer(24280, "key1"))
            {
                Sign.FSL_SetUploadParam(true, "http://127.0.0.1:24280/", "key1");
                Assert.Equal(ErrorInfo.ERR_SUCCESS, Run("Z"));
                string cached = Assert.Single(Files(CFileDir, Serial + "*_c.txt"));
                string saved = Assert.Single(Files(BaseDir, Serial + "*_c.txt"));
                Assert.Equal(Path.GetFileName(cached), Path.GetFileName(saved));
                // The upload server received the serial as MachineNo and the saved closure text as
                // Data.
                Assert.Equal(new[] { Serial, File.ReadAllText(saved) }, Assert.Single(server.Uploads));

                Sign.FSL_SetUploadParam(true, "http://127.0.0.1:24280/", "wrong");
                Assert.Equal(ErrorInfo.ERR_UPLOADDATA, Run("Z"));
                // With the wrong key the upload fails, yet the second closure is still kept in
                // both folders and the server stores nothing new.
                Assert.Equal(2, Files(CFileDir, Serial + "*0002_c.txt").Length + Files(BaseDir, Serial + "*0002_c.txt").Length);
                Assert.Single(server.Uploads);
            }
        }

        [Fact]
        public void XReportLeavesTheDayOpen()
        {
            string[] refs;
            Run("S", "TOTAL 1.00", out refs);
            Assert.Equal(ErrorInfo.ERR_SUCCESS, Run("X"));
            int status1 = 0, status2 = 0;
            Sign.FSL_Status(Device, ref status1, ref status2);
            Assert.Equal(1, status1);
            Assert.Empty(Files(CFileDir, "*"));
        }

        [Fact]
        public void SecondBackupFolderGetsEveryFile()
        {
            string backup = Path.Combine(BaseDir, "backup2");
            Sign.FSL_SetBackupFolder(backup);
            string[] refs;
            Run("S", "TOTAL 1.00", out refs);
            Run("Z");
            string[] written = Files(Path.Combine(BaseDir, Serial), "*.txt");
            Assert.Equal(4, written.Length);
            foreach (string file in written)
            {
                // Cutting BaseDir and one separator off the path leaves the path relative to the
                // base folder, so the copy must sit at the same relative place under backup.
                string copy = Path.Combine(backup, file.Substring(BaseDir.Length + 1));
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(copy));
            }
        }

        [Fact]
        public void CheckETextFindsAmountsByTheConfiguredTokens()
        {
            ETextStruct eText = new ETextStruct();
            string note = "TOTAL twelve";
            Assert.Equal(ErrorInfo.ERR_WRONGAMOUNT, SysFun.CheckEText(BaseDir, ref note, ref eText));
            note = "SUM 3.00";
            // With no settings file, a line starting with SUM is not taken as the total, so the
            // answer is ERR_DATA until TotalToken is set to SUM.
            Assert.Equal(ErrorInfo.ERR_DATA, SysFun.CheckEText(BaseDir, ref note, ref eText));
            new Xml(ConfigFile).SetValue("SysConfig", "TotalToken", "SUM");
            Assert.Equal(ErrorInfo.ERR_SUCCESS, SysFun.CheckEText(BaseDir, ref note, ref eText));
            Assert.Equal(3.00m, eText.Total);
        }

        [Fact]
        public void DocumentEncodingComesFromItsByteOrderMark()
        {
            string path = Path.Combine(BaseDir, "unicode.txt");
            File.WriteAllText(path, "TOTAL 1.00", System.Text.Encoding.Unicode);
            Assert.Equal("TOTAL 1.00", SysFun.Fetch_Text(path, SysFun.GetDefaultEncoding(path)));
            // A UTF-8 file without a byte order mark falls back to Encoding.Default.
            File.WriteAllText(path, "TOTAL 1.00", new System.Text.UTF8Encoding(false));
            Assert.Equal(System.Text.Encoding.Default, SysFun.GetDefaultEncoding(path));
        }
    }
}
