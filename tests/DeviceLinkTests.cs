using System;
using System.IO;
using rapidsign2;
using Xunit;

namespace tests
{
    public class DeviceLinkTests : DeviceTest
    {
        [Fact]
        public void GetMachineNoAnswersTheSerial()
        {
            string machineNo = null;
            Assert.Equal(0, Sign.FSL_GetMachineNo(Device, ref machineNo));
            Assert.Equal(Serial, machineNo);
        }

        [Fact]
        public void StatusGivesTheDevicesHexStatusBytes()
        {
            string[] refs;
            Run("S", "TOTAL 1.00", out refs);
            int status1 = -1, status2 = -1;
            // Both values start at -1, so a call that leaves them untouched fails the check.
            Assert.Equal(0, Sign.FSL_Status(Device, ref status1, ref status2));
            // one signature in the open day; flag 1: the day is open
            Assert.Equal(1, status1);
            Assert.Equal(1, status2);
        }

        [Fact]
        public void CheckThrowsTheConnectFailureWithoutDevice()
        {
            Sign.FSL_Check(Device);
            DeviceStandIn.Dispose();
            Exception exc = Assert.Throws<Exception>(() => Sign.FSL_Check(Device));
            Assert.Equal(LangHelper.PrinterConnectFailure, exc.Message);
        }

        [Fact]
        public void RefeedChecksBaseFolderAndDevice()
        {
            Assert.Equal(0, Sign.FSL_Refeed(BaseDir, Device));
            Assert.Equal(7, Sign.FSL_Refeed(Path.Combine(BaseDir, "missing"), Device));
            DeviceStandIn.Dispose();
            Assert.Equal(3, Sign.FSL_Refeed(BaseDir, Device));
        }

        [Fact]
        public void DllVersionIsTheAssemblyVersion()
        {
            string version = null;
            Sign.FSL_DllVersion(ref version);
            Assert.Equal(typeof(rapidsign).Assembly.GetName().Version.ToString(), version);
        }

        [Fact]
        public void UploadParamAndBackupFolderLandInSysConfig()
        {
            Sign.FSL_SetUploadParam(true, "http://localhost:1/", "key1");
            Sign.FSL_SetBackupFolder(BaseDir);
            // A new Xml on ConfigFile reads back what the two setters stored, and the last check
            // shows that an absent key gives the default.
            Profile profile = new Xml(ConfigFile);
            Assert.True(profile.GetValue("Server", "MOFEnable", false));
            Assert.Equal("http://localhost:1/", profile.GetValue("Server", "MOFServer", ""));
            Assert.Equal("key1", profile.GetValue("Server", "MOFKey", ""));
            Assert.Equal(BaseDir, profile.GetValue("SysConfig", "BackupDirectory2", ""));
            Assert.Equal("none", profile.GetValue("SysConfig", "Missing", "none"));
        }

        [Fact]
        public void UnregisteredMachineGetsNoSigningZReportOrPanel()
        {
            string code = Convert.ToBase64String(new byte[256]);
            // The call returns 1, yet it still stores the code under the serial in the Register
            // section.
            Assert.Equal(1, Sign.FSL_SetRegisterParam(Device, code));
            Assert.Equal(code, new Xml(ConfigFile).GetValue("Register", Serial, ""));
            string sign = null, a = null, b = null, e = null;
            string document = Path.Combine(BaseDir, "document.txt");
            File.WriteAllText(document, "TOTAL 1.00");
            Assert.Equal(18, Sign.FSL_SignDocument(BaseDir, Device, document, ref sign, ref a, ref b, ref e));
            Assert.Equal(18, Sign.FSL_IssueZreport(BaseDir, Device));
            Assert.Equal(18, Sign.FSL_PopupControl(BaseDir, Device));
            // No signing or report file is written and status1 stays 0, so no signature reached
            // the device.
            Assert.Empty(Files(BaseDir, "*_?.txt"));
            int status1 = -1, status2 = -1;
            Sign.FSL_Status(Device, ref status1, ref status2);
            Assert.Equal(0, status1);
        }

        [Fact]
        public void EmptyOrMalformedRegistrationCodeIsInvalid()
        {
            foreach (string code in new[] { "", "not base64!", "AAAA" })
            {
                Profile profile = new Xml(ConfigFile);
                profile.SetValue("Register", Serial, code);
                Assert.False(SysFun.CheckRegister(profile, Serial));
                Assert.False(SysFun.CheckRegister(null, Serial));
            }
        }
    }
}
