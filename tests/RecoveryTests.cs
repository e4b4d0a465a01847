using System.IO;
using System.Linq;
using rapidsign2;
using Xunit;

namespace tests
{
    public class RecoveryTests : DeviceTest
    {
        [Fact]
        public void GetLostBRewritesADeletedBFile()
        {
            string[] refs = null;
            for (int i = 1; i <= 3; i++) Run("S", "TOTAL " + i + ".00", out refs);
            string[] before = Files(BaseDir, "*_?.txt").OrderBy(f => f).ToArray();
            // The B file of the second of the three signatures is removed, and its text is kept to
            // compare with the rebuilt file.
            string lost = Files(BaseDir, "*0002_b.txt").Single();
            string text = File.ReadAllText(lost);
            File.Delete(lost);
            Assert.Equal(0, Sign.FSL_GetLostB(BaseDir, Device));
            Assert.Equal(text, File.ReadAllText(lost));
            Assert.Equal(before, Files(BaseDir, "*_?.txt").OrderBy(f => f).ToArray());
        }

        [Fact]
        public void GetLostBWithoutSignaturesBaseFolderOrDevice()
        {
            Assert.Equal(0, Sign.FSL_GetLostB(BaseDir, Device));
            Assert.Empty(Files(BaseDir, "*"));
            Assert.Equal(7, Sign.FSL_GetLostB(Path.Combine(BaseDir, "missing"), Device));
            DeviceStandIn.Dispose();
            Assert.Equal(3, Sign.FSL_GetLostB(BaseDir, Device));
        }

        [Fact]
        public void GetLostCRestoresCachedAndBaseFolderCFiles()
        {
            Assert.Equal(0, Sign.FSL_GetLostC(BaseDir, Device));
            Assert.Empty(Files(BaseDir, "*"));
            Assert.Empty(Files(CFileDir, "*"));
            string[] refs;
            Run("S", "TOTAL 1.00", out refs);
            Run("Z");
            Run("Z");
            // Sorting both lists by path pairs each cached closure with its copy in the base
            // folder, so saved can be checked against the same texts.
            string[] cached = Files(CFileDir, "*_c.txt").OrderBy(f => f).ToArray();
            string[] texts = cached.Select(File.ReadAllText).ToArray();
            string[] saved = Files(BaseDir, "*_c.txt").OrderBy(f => f).ToArray();
            foreach (string file in cached) File.Delete(file);
            File.Delete(saved[0]);
            Assert.Equal(0, Sign.FSL_GetLostC(BaseDir, Device));
            Assert.Equal(texts, cached.Select(File.ReadAllText).ToArray());
            Assert.Equal(texts, saved.Select(File.ReadAllText).ToArray());
        }

        [Fact]
        public void DeviceErrorAnswerIsReturnedAsItsText()
        {
            using (System.IDisposable connector = Connect())
            {
                object result = "not a number";
                // When result holds no number, the returned error text must be neither empty nor
                // PD.
                string errors = Sign.ExecuteMCommand(connector, "ZR", ref result, true);
                Assert.NotEqual("", errors);
                Assert.NotEqual("PD", errors);
            }
        }
    }
}
