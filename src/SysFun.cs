using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using Fmu;

namespace rapidsign2
{
    /// <summary>
    /// Shared helpers: settings in SysConfig.xml beside the program, the log, the registration
    /// check, and the writers of the A, B, C and E files.
    /// </summary>
    static class SysFun
    {
        /// <summary>
        /// The caller's base folder with a trailing delimiter, set by every FSL_ call that takes one.
        /// </summary>
        public static string BackupPosition1 = "";
        public static bool GbAllTheZ = false;

        /// <summary>
        /// Public half of the key that signs registration codes. The private half is kept by the
        /// maker alone.
        /// </summary>
        private const string RegisterKey = "<RSAKeyValue><Modulus>uhl4qEGSAt8nwR6fhg+Ei2VBt1KvAQ9DQwwII6dZnX3dkzbNHaU3w/SDM7VeDdVcKvTKinlxUCjYj2iOhRlogH/1jMHzR7PqjgwmF6jQ5S/Fc8Tek+nj0e7n0mgHBrSxZpKuMp86E6ML7p1VIc/YyUZ/Sl+Lwlo/0kxp3qo4dXe6iDlu56mZNbJr7dZj4xzGgRKr8eqOtZFFfXj1cbZYBuL/8EBTBGD0216WZhinsO7FXA7YYxIflQU4LdCEnWUYFENYvKArSI6NauM/xrA9RXDAMB4FS1GawmesAZ8gu76aS3fhpVQOg++04ZQlOMhn4f2uuZurn7p7aHKnqj66Vw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// B, C and E files are plain UTF-8 without a byte-order mark, as FSL_GetLostB writes them.
        /// </summary>
        private static readonly Encoding TextEncoding = new UTF8Encoding(false);

        private static Profile Config
        {
            get { return new Xml(Application.StartupPath + "\\SysConfig.xml"); }
        }

        private static string CFileDirectory
        {
            get { return Application.StartupPath + "\\CFile\\"; }
        }

        public static string Language
        {
            get { return Config.GetValue("SysConfig", "Language", "en"); }
        }

        private static string BackupDirectory2
        {
            get { return Config.GetValue("SysConfig", "BackupDirectory2", ""); }
        }

        public static string IncPathDelimiter(string path)
        {
            return IncPathDelimiter(path, true);
        }

        /// <summary>
        /// Adds the trailing delimiter; bCreate also creates the folder when it does not exist.
        /// </summary>
        public static string IncPathDelimiter(string path, bool bCreate)
        {
            if (bCreate && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path.EndsWith("\\") ? path : path + "\\";
        }

        public static void WriteLog(bool isError, string text)
        {
            File.AppendAllText(Application.StartupPath + "\\rapidsign2.log", string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}",
                DateTime.Now, isError ? "ERROR" : "INFO", text, Environment.NewLine));
        }

        /// <summary>
        /// A valid registration code is the base64 RSA signature (SHA-256) of the machine number
        /// under RegisterKey, stored in section Register, entry machine number. A null profile
        /// reads SysConfig.xml. An empty or malformed code is invalid.
        /// </summary>
        public static bool CheckRegister(Profile profile, string machineNo)
        {
            string code = (profile ?? Config).GetValue("Register", machineNo, "");
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.FromXmlString(RegisterKey);
                    return rsa.VerifyData(Encoding.ASCII.GetBytes(machineNo), Convert.FromBase64String(code),
                        HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool Is_ReadOnlyFile(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }

        /// <summary>
        /// The encoding named by the file's byte-order mark, else Encoding.Default.
        /// </summary>
        public static Encoding GetDefaultEncoding(string path)
        {
            byte[] head = new byte[3];
            int count;
            using (FileStream stream = File.OpenRead(path))
            {
                count = stream.Read(head, 0, head.Length);
            }
            foreach (Encoding encoding in new Encoding[] { Encoding.UTF8, Encoding.Unicode, Encoding.BigEndianUnicode })
            {
                byte[] preamble = encoding.GetPreamble();
                if (count >= preamble.Length && head.Take(preamble.Length).SequenceEqual(preamble)) return encoding;
            }
            return Encoding.Default;
        }

        public static string Fetch_Text(string path, Encoding encoding)
        {
            return File.ReadAllText(path, encoding);
        }

        public static string Fetch_Txt(string path)
        {
            return Fetch_Text(path, TextEncoding);
        }

        /// <summary>
        /// Finds the document's total and GST with the tokens of SysConfig.xml (TotalToken, GstToken;
        /// TOTAL and GST by default): the amount is the last word of the first line that holds the
        /// token as a word of its own, so SUBTOTAL is not TOTAL. ERR_DATA when there is no total,
        /// ERR_WRONGAMOUNT when an amount is not a number.
        /// </summary>
        public static ErrorInfo CheckEText(string sABCDirectory, ref string note, ref ETextStruct eText)
        {
            Profile ini = Config;
            RecRule rule = new RecRule();
            rule.myTotalToken = ini.GetValue("SysConfig", "TotalToken", "TOTAL");
            rule.myGstToken = ini.GetValue("SysConfig", "GstToken", "GST");
            foreach (string line in note.Split('\n'))
            {
                List<string> words = new List<string>(line.Split(new char[] { ' ', '\t', '\r', ':' }, StringSplitOptions.RemoveEmptyEntries));
                if (!rule.HasTotal && words.Contains(rule.myTotalToken))
                {
                    rule.HasTotal = true;
                    if (!TryAmount(words, out rule.myTotal)) return ErrorInfo.ERR_WRONGAMOUNT;
                }
                if (!rule.HasGST && words.Contains(rule.myGstToken))
                {
                    rule.HasGST = true;
                    if (!TryAmount(words, out rule.myGst)) return ErrorInfo.ERR_WRONGAMOUNT;
                }
            }
            eText.Total = rule.myTotal;
            eText.Gst = rule.myGst;
            return rule.HasTotal ? ErrorInfo.ERR_SUCCESS : ErrorInfo.ERR_DATA;
        }

        private static bool TryAmount(List<string> words, out decimal amount)
        {
            return decimal.TryParse(words[words.Count - 1], NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
        }

        /// <summary>
        /// Writes the A (document), B (signature) and E (amounts) files of a signed document into
        /// &lt;base&gt;\&lt;serial&gt;\20&lt;yyMMdd&gt;\, named as FSL_GetLostB names the B file.
        /// </summary>
        public static void Save_ABEFile(Signature signature, string sABCDirectory, Encoding encoding, string note, ETextStruct eText,
            ref string sAFilePath, ref string sBFilePath, ref string sEFilePath)
        {
            string folder = SignFolder(sABCDirectory, signature);
            string name = signature.DeviceSerialNumber + FileDate(signature) + signature.NextZNumber.PadLeft(4, '0')
                + signature.DailySignNumber.PadLeft(4, '0');
            sAFilePath = WriteFile(folder, name + "_a.txt", note, encoding);
            sBFilePath = WriteFile(folder, name + "_b.txt", signature.ToFileBText(), TextEncoding);
            sEFilePath = WriteFile(folder, name + "_e.txt", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5} {6}",
                signature.DeviceSerialNumber, signature.SignDate, signature.SignTime, signature.DailySignNumber.PadLeft(4, '0'),
                signature.NextZNumber.PadLeft(4, '0'), eText.Total, eText.Gst), TextEncoding);
        }

        /// <summary>
        /// Writes a closure's C file into the CFile folder beside the program and under the base
        /// folder.
        /// </summary>
        public static void Save_CFile(Signature signature)
        {
            Save_CompareCFile(CFileDirectory, signature);
            Save_CSignFile(BackupPosition1, signature, new List<string>());
        }

        /// <summary>
        /// Writes the C file into folder unless the same file with the same content is there.
        /// </summary>
        public static void Save_CompareCFile(string folder, Signature signature)
        {
            string name = CFileName(signature);
            string path = IncPathDelimiter(folder) + name;
            if (File.Exists(path) && Fetch_Txt(path) == signature.Sign) return;
            WriteFile(folder, name, signature.Sign, TextEncoding);
        }

        /// <summary>
        /// Writes the C file under &lt;base&gt;\&lt;serial&gt;\20&lt;yyMMdd&gt;\ and adds its path to list.
        /// </summary>
        public static void Save_CSignFile(string baseFolder, Signature signature, List<string> list)
        {
            list.Add(WriteFile(SignFolder(baseFolder, signature), CFileName(signature), signature.Sign, TextEncoding));
        }

        /// <summary>
        /// Copies into the CFile folder each C file of the machine under the base folder or the
        /// second backup folder that the CFile folder lacks.
        /// </summary>
        public static void SyncAll(string machineNo)
        {
            string cFolder = IncPathDelimiter(CFileDirectory);
            foreach (string folder in new string[] { BackupPosition1, BackupDirectory2 })
            {
                if (folder.Length == 0 || !Directory.Exists(folder)) continue;
                foreach (string file in Directory.GetFiles(folder, machineNo + "*_c.txt", SearchOption.AllDirectories))
                {
                    string target = cFolder + Path.GetFileName(file);
                    if (!File.Exists(target)) File.Copy(file, target);
                }
            }
        }

        /// <summary>
        /// Copies into the second backup folder every file of the machine under the base folder
        /// that it lacks; nothing when no second folder is set.
        /// </summary>
        public static void GetLostDS(string machineNo)
        {
            string backup = BackupDirectory2;
            string source = BackupPosition1 + machineNo;
            if (backup.Length == 0 || !Directory.Exists(source)) return;
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = IncPathDelimiter(backup, false) + file.Substring(BackupPosition1.Length);
                if (File.Exists(target)) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>
        /// Posts the machine number, the key and its last saved closure to url and returns the
        /// server's answer.
        /// </summary>
        public static string UploadData(string machineNo, string url, string key)
        {
            // The closure just saved is the one with the highest Z number, the four digits before "_c.txt".
            string cFile = Directory.GetFiles(CFileDirectory, machineNo + "*_c.txt")
                .OrderBy(file => file.Substring(file.Length - 10, 4)).Last();
            NameValueCollection values = new NameValueCollection();
            values.Add("MachineNo", machineNo);
            values.Add("Key", key);
            values.Add("Data", Fetch_Txt(cFile));
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(url, values));
            }
        }

        /// <summary>
        /// The device gives SignDate as ddMMyy; names and folders use yyMMdd.
        /// </summary>
        private static string FileDate(Signature signature)
        {
            return signature.SignDate.Substring(4, 2) + signature.SignDate.Substring(2, 2) + signature.SignDate.Substring(0, 2);
        }

        private static string SignFolder(string baseFolder, Signature signature)
        {
            return IncPathDelimiter(IncPathDelimiter(baseFolder, false) + IncPathDelimiter(signature.DeviceSerialNumber, false) + "20" + FileDate(signature), false);
        }

        /// <summary>
        /// &lt;serial&gt;&lt;yyMMdd&gt;&lt;HHmm&gt;&lt;Z, 4 digits&gt;_c.txt, the name FSL_GetLostC reads.
        /// </summary>
        private static string CFileName(Signature signature)
        {
            return signature.DeviceSerialNumber + FileDate(signature) + signature.SignTime + signature.NextZNumber.PadLeft(4, '0') + "_c.txt";
        }

        /// <summary>
        /// Writes folder + name, creating folder, and the same file under the second backup folder
        /// when folder lies under the base folder. Returns the path written.
        /// </summary>
        private static string WriteFile(string folder, string name, string text, Encoding encoding)
        {
            File.WriteAllText(IncPathDelimiter(folder) + name, text, encoding);
            string backup = BackupDirectory2;
            if (backup.Length > 0 && folder.StartsWith(BackupPosition1))
            {
                File.WriteAllText(IncPathDelimiter(IncPathDelimiter(backup, false) + folder.Substring(BackupPosition1.Length)) + name, text, encoding);
            }
            return folder + name;
        }
    }

    /// <summary>
    /// Immutable description of a single profile change: its kind, section, entry and value.
    /// </summary>
    public class ProfileChangedArgs : EventArgs
    {
        private readonly ProfileChangeType m_changeType;
        private readonly string m_section;
        private readonly string m_entry;
        private readonly object m_value;

        public ProfileChangedArgs(ProfileChangeType changeType, string section,
                                  string entry, object value)
        {
            m_changeType = changeType;
            m_section = section;
            m_entry = entry;
            m_value = value;
        }

        public ProfileChangeType ChangeType
        {
            get { return m_changeType; }
        }

        public string Section
        {
            get { return m_section; }
        }

        public string Entry
        {
            get { return m_entry; }
        }

        public object Value
        {
            get { return m_value; }
        }
    }

    /// <summary>
    /// Adds a writable Cancel flag to the change data. It starts false, and a handler may set it.
    /// </summary>
    public class ProfileChangingArgs : ProfileChangedArgs
    {
        private bool m_cancel;

        public ProfileChangingArgs(ProfileChangeType changeType, string section,
                                   string entry, object value)
            : base(changeType, section, entry, value)
        {
        }

        public bool Cancel
        {
            get { return m_cancel; }
            set { m_cancel = value; }
        }
    }
}
