/*
 * Implements FiscalSignInterface for COM callers: each FSL_ call opens its own serial or UDP
 * connector to the signing device, sends device commands through ExecuteMCommand, and disposes the
 * connector when the call ends. Results are written as A, B, C and E files through SysFun. Every
 * call that takes a base folder stores it in SysFun.BackupPosition1 before doing anything else,
 * because SysFun's writers and sync helpers read that shared static. Device failures come back as
 * exception-message strings: "PD" becomes ERR_COMMUNICATION_ERROR, and any other message is
 * thrown. Get_ErrorCode turns each ErrorInfo into the short code returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Fmu;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace rapidsign2
{
    [Guid("FF749CF9-AD51-4cb2-B5BD-1C40D1E32692"),ClassInterface(ClassInterfaceType.None)]
    public class rapidsign : FiscalSignInterface
    {
        /// <summary>
        /// Returns an open ComPort when sDevice starts with "COM" in any case, such as "com3". Any
        /// other value is treated as a network address and gets a UdpClient on port 24222. The
        /// caller owns the result and disposes it; every FSL_ method does this with a using block.
        /// The language is set first, so LangHelper texts shown later on this connector are in the
        /// configured language.
        /// </summary>
        private IDisposable CreateConnector(string sDevice)
        {
            LangHelper.Set_Language(SysFun.Language);
            if (sDevice.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
            {
                ComPort connector = new ComPort();
                connector.ComName = sDevice;
                connector.BaudRate = 115200;
                connector.DataBits = DataBits.Eight;
                connector.Open();
                return connector;
            }
            else
            {
                UdpClient connector = new UdpClient(sDevice, 24222);
                // IPAddress.Parse accepts only a literal IPv4 or IPv6 address, so a host name here
                // throws FormatException, after the client is closed.
                try
                {
                    connector.Connect(IPAddress.Parse(sDevice), 24222);
                }
                catch
                {
                    connector.Close();
                    throw;
                }
                return connector;
             }
        }
        /// <summary>
        /// Reads the device's machine number with command "M". A "PD" reply maps to
        /// ERR_COMMUNICATION_ERROR, and any other error text is thrown. sMachineNo is set only on
        /// success.
        /// </summary>
        private ErrorInfo GetMachineNo(object connector, ref string sMachineNo)
        {
            object result = null;
            string errors = ExecuteMCommand(connector, "M", ref result, true);
            if (errors == "PD") return ErrorInfo.ERR_COMMUNICATION_ERROR;
            if (errors.Length > 0) throw new Exception(errors);
            sMachineNo = Convert.ToString(result);
            return ErrorInfo.ERR_SUCCESS;

        }
        /// <summary>
        /// Shared path for signing, Z reports and the control dialog. It validates the base folder,
        /// reads the machine number, checks its registration, and then hands the command to
        /// ExecuteCommand. "SIGN" is rewritten to the device command "S". Any other sCommand passes
        /// through unchanged, and ExecuteCommand rejects names it does not know with
        /// ERR_BADARGUMENT.
        /// </summary>
        public short FSL_Command(string sABCDirectory, string sCommand, string sDevice, string sSignFile, ref string sSign, ref string sAFilePath, ref string sBFilePath, ref string sEFilePath)
        { 
            if (sABCDirectory == null || !Directory.Exists(sABCDirectory))
            {
                return Get_ErrorCode(ErrorInfo.ERR_INVALIDBASEDIR);
            }
            // Must come before any SysFun write: Save_CSignFile, WriteFile's mirroring to the
            // second backup folder, and SyncAll all take the base folder from this static.
            SysFun.BackupPosition1 = SysFun.IncPathDelimiter(sABCDirectory);
            string sMachineNo = null;
           using (IDisposable connector = CreateConnector(sDevice))
            {
                ErrorInfo errorInfo = GetMachineNo(connector, ref sMachineNo);
                if (errorInfo!=ErrorInfo.ERR_SUCCESS) return Get_ErrorCode(errorInfo);
                // A null profile makes CheckRegister read SysConfig.xml. An unregistered machine
                // is refused before any command reaches the device.
                if(!SysFun.CheckRegister(null,sMachineNo)) return Get_ErrorCode(ErrorInfo.ERR_UNREGISTER);
                string note = "";
                // The A file is later written in this encoding, whatever encoding
                // GetDefaultEncoding found when the sign file was read.
                Encoding encoding = Encoding.Default;
                ETextStruct eText = new ETextStruct();
                if (string.Equals(sCommand, "SIGN", StringComparison.OrdinalIgnoreCase))
                {
                    // A missing, null or read-only sign file is refused with ERR_FILEIO_ERROR
                    // before anything is sent to the device.
                    if (sSignFile == null || !File.Exists(sSignFile)
                        || SysFun.Is_ReadOnlyFile(sSignFile))
                    {
                        return Get_ErrorCode(ErrorInfo.ERR_FILEIO_ERROR);
                    }
                    note = SysFun.Fetch_Text(sSignFile, SysFun.GetDefaultEncoding(sSignFile));
                    errorInfo = SysFun.CheckEText(sABCDirectory, ref note, ref eText);
                    // ERR_DATA (no total line) does not stop signing. eText then keeps its default
                    // Total and Gst, and those values are what the E file records. ERR_WRONGAMOUNT
                    // stops the call.
                    if (errorInfo != ErrorInfo.ERR_SUCCESS && errorInfo!=ErrorInfo.ERR_DATA)
                    {
                        return Get_ErrorCode(errorInfo);
                    }
                    sCommand = "S";
                }
                return Get_ErrorCode(ExecuteCommand(connector, sDevice, sABCDirectory, sCommand, note, eText, encoding
                    , ref sSign, ref sAFilePath, ref sBFilePath, ref sEFilePath));
            }
        }
        /// <summary>
        /// Signs sSignFile. On success sSign holds the B-file text, and the three ref paths name
        /// the A, B and E files written.
        /// </summary>
        public short FSL_SignDocument(string sABCDirectory, string sDevice, string sSignFile, ref string sSign, ref string sAFilePath, ref string sBFilePath, ref string sEFilePath)
        {
            return FSL_Command(sABCDirectory, "SIGN", sDevice, sSignFile, ref sSign, ref sAFilePath, ref sBFilePath, ref sEFilePath);
        }
        /// <summary>
        /// The Z request starts with a null sSign, so the device receives null as the payload for
        /// "Z".
        /// </summary>
        public short FSL_IssueZreport(string sABCDirectory, string sDevice)
        {
            string sSign = null;
            string sAFilePath = null;
            string sBFilePath = null;
            string sEFilePath = null;
            return FSL_Command(sABCDirectory, "Z", sDevice, null, ref sSign, ref sAFilePath, ref sBFilePath, ref sEFilePath);
        }
        /// <summary>
        /// Opens the service dialog on the device. This only returns after the dialog is closed.
        /// </summary>
        public short FSL_PopupControl(string sABCDirectory, string sDevice)
        {
            string sSign = null;
            string sAFilePath = null;
            string sBFilePath = null;
            string sEFilePath = null;
            return FSL_Command(sABCDirectory, "CTL", sDevice, null, ref sSign, ref sAFilePath, ref sBFilePath, ref sEFilePath);
        }
        /// <summary>
        /// Recreates missing B files for one day's signatures. It asks "$" with "0" for the count,
        /// then asks "$" for each index from 1 to that count. Files are written only when every
        /// index returned a Signature. B files already on disk are left as they are.
        /// </summary>
        public short FSL_GetLostB(string sABCDirectory, string sDevice)
        {
            if (sABCDirectory == null || !Directory.Exists(sABCDirectory))
            {
                return Get_ErrorCode(ErrorInfo.ERR_INVALIDBASEDIR);
            }
            SysFun.BackupPosition1 = SysFun.IncPathDelimiter(sABCDirectory);
            using(IDisposable connector = CreateConnector(sDevice))
            {
                int iLastZ = 0;
                object result = "0";
                string errors = "";
                // GbAllTheZ is true only around the count query. The finally block resets it even
                // when the query throws.
                SysFun.GbAllTheZ = true;
                try
                {
                    errors = ExecuteMCommand(connector, "$", ref result, true);
                    if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                    if (errors.Length > 0) throw new Exception(errors);
                    if (result != null && result.GetType() == typeof(Signature))
                    {
                        // The count is the DailySignNumber of the reply. For example, "12" leads
                        // to queries "1" through "12".
                        iLastZ = Convert.ToInt32(((Signature)result).DailySignNumber);
                    }
                }
                finally
                {
                    SysFun.GbAllTheZ = false;
                }
                // A count of zero means nothing was signed, so the call reports success without
                // further queries.
                if (iLastZ == 0) return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
                List<Signature> signatures = new List<Signature>();
                List<int> indexes = new List<int>();
                for (int i = 1; i <= iLastZ; i++)
                {
                    result = i.ToString();
                    errors = ExecuteMCommand(connector, "$", ref result, true);
                    if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                    if (errors.Length > 0) throw new Exception(errors);
                    // A null reply stops the loop early. The count check below then prevents any
                    // file from being written.
                    if (result == null)
                    {
                        break;
                    }
                    if (result.GetType() == typeof(Signature))
                    {
                        Signature signature = (Signature)result;
                        indexes.Add(i);
                        signatures.Add(signature);
                    }
                }
                // A partial set (fewer Signatures than the count) is dropped silently and reported
                // as success.
                if (iLastZ != signatures.Count) return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
                {
                    int iCounter = 0;
                    foreach (Signature signature in signatures)
                    {
                        // SignDate arrives as ddMMyy and is reordered to yyMMdd, so "DDMMYY"
                        // becomes "YYMMDD". The folder is <base>\<serial>\20YYMMDD.
                        string sDate = signature.SignDate.Substring(4, 2) + signature.SignDate.Substring(2, 2) + signature.SignDate.Substring(0, 2);
                        string directory = SysFun.IncPathDelimiter(SysFun.BackupPosition1) + SysFun.IncPathDelimiter(signature.DeviceSerialNumber, false) + "20" + sDate;
                        // The name is serial + yyMMdd + 4-digit Z + 4-digit index + "_b.txt". This
                        // is the name Save_ABEFile gives a B file, because the loop index i stands
                        // in for DailySignNumber. For example, NextZNumber "7" and index 12 give
                        // ...00070012_b.txt.
                        string filePath = directory + "\\" + signature.DeviceSerialNumber + sDate + signature.NextZNumber.PadLeft(4, '0') + indexes[iCounter].ToString().PadLeft(4, '0') + "_b.txt";
                        if (!File.Exists(filePath))
                        {
                            if (!Directory.Exists(directory))
                            {
                                Directory.CreateDirectory(directory);
                            }
                            // File.CreateText writes UTF-8 without a byte-order mark, the same
                            // form SysFun uses for B files. Unlike SysFun.WriteFile, this write is
                            // not mirrored to the second backup folder.
                            using (StreamWriter sw = File.CreateText(filePath))
                            {
                                sw.Write(signature.ToFileBText());
                            }
                        }
                        iCounter++;
                    }
                    return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
                }
            }
        }
        /// <summary>
        /// Sends "VERSION" to the device and reports only whether it answered.
        /// </summary>
        public short FSL_Refeed(string sABCDirectory, string sDevice)
        {
            if (sABCDirectory == null || !Directory.Exists(sABCDirectory))
            {
                return Get_ErrorCode( ErrorInfo.ERR_INVALIDBASEDIR);
            }
            SysFun.BackupPosition1 = SysFun.IncPathDelimiter(sABCDirectory);
            using (IDisposable connector = CreateConnector(sDevice))
            {
                object result = null;
                string errors = ExecuteMCommand(connector, "VERSION", ref result, true);
                if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                if (errors.Length > 0) throw new Exception(errors);
                return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
            }
        }
        /// <summary>
        /// Unlike the other entries, this reports failure by throwing rather than returning a code.
        /// "PD" becomes the localized connection-failure text.
        /// </summary>
        public void FSL_Check(string sDevice)
        {
            using (IDisposable connector = CreateConnector(sDevice))
            {
                object result = null;
                string errors = ExecuteMCommand(connector, "VERSION", ref result, true);
                if (errors == "PD") throw new Exception(LangHelper.PrinterConnectFailure);
                if (errors.Length > 0) throw new Exception(errors);
            }
        }
        /// <summary>
        /// Sends "STATUS" and splits the reply on '/'. The second and third fields are read as
        /// hexadecimal: for a reply of the form "x/1A/00", iStatus1 is 26 and iStatus2 is 0. A
        /// reply with fewer than three fields throws.
        /// </summary>
        public short FSL_Status(string sDevice, ref int iStatus1, ref int iStatus2)
        {
            using (IDisposable connector = CreateConnector(sDevice))
            {
                object result = null;
                string errors = ExecuteMCommand(connector, "STATUS", ref result, true);
                if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                if (errors.Length > 0) throw new Exception(errors);
                string status = Convert.ToString(result);
                string[] statuses = status.Split('/');
                iStatus1 = Convert.ToInt32(statuses[1], 16);
                iStatus2 = Convert.ToInt32(statuses[2], 16);
                return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
            }
        }
        /// <summary>
        /// Rebuilds the C files (Z closures) for this machine. It reads the last Z number and the
        /// machine number, first fills the CFile folder beside the program from the base and backup
        /// folders, then asks the device ("ZR") for each closure that is still missing or
        /// duplicated. Finally it rewrites every C file under the base folder and copies the
        /// machine's remaining files to the second backup folder.
        /// </summary>
        public short FSL_GetLostC(string sABCDirectory, string sDevice)
        {
            int lastZ=0;
            string strMachineNo = "";
            if (sABCDirectory == null || !Directory.Exists(sABCDirectory))
            {
                return Get_ErrorCode(ErrorInfo.ERR_INVALIDBASEDIR);
            }
            SysFun.BackupPosition1 = SysFun.IncPathDelimiter(sABCDirectory);
            using (IDisposable connector = CreateConnector(sDevice))
            {
                // As in FSL_GetLostB, GbAllTheZ covers only the "ZZ" and "M" queries and is reset
                // in finally.
                SysFun.GbAllTheZ = true;
                object result;
                string errors;
                try
                {
                    result = "0";
                    errors = ExecuteMCommand(connector, "ZZ", ref result, true);
                    if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                    if (errors.Length > 0) throw new Exception(errors);
                    if (result != null && result.GetType() == typeof(SummaryStatusInfo))
                    {
                        // LastZClosureNumber of the "ZZ" summary is the count of closures to
                        // check, from 1 to lastZ.
                        lastZ = Convert.ToInt32(((SummaryStatusInfo)result).LastZClosureNumber);
                    }
                    result = null;
                    errors = ExecuteMCommand(connector, "M", ref result, true);
                    if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                    if (errors.Length > 0) throw new Exception(errors);
                    if (result != null && errors.Length == 0)
                    {
                        strMachineNo = Convert.ToString(result);
                    }
                }
                finally
                {
                    SysFun.GbAllTheZ = false;
                }
                // With no closures, or no machine number, there is nothing to rebuild, and the
                // call reports success.
                if (lastZ == 0 || strMachineNo.Length == 0)
                {
                    return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
                }
                // SyncAll copies into the CFile folder any C file the base or backup folder has
                // and the CFile folder lacks. Closures already saved elsewhere are therefore not
                // requested from the device again.
                SysFun.SyncAll(strMachineNo);
                string tempFileDirectory = Application.StartupPath + "\\CFile";
                if (!Directory.Exists(tempFileDirectory))
                {
                    Directory.CreateDirectory(tempFileDirectory);
                }
                if(Directory.GetFiles(tempFileDirectory, strMachineNo + "_c.txt").Length!=lastZ)
                {
                List<int> indexes = new List<int>();
                for (int i = 1; i <= lastZ; i++)
                {
                    string str = i.ToString().PadLeft(4, '0');
                    // The ten wildcards span the yyMMdd date and HHmm time that CFileName puts
                    // between the serial and the 4-digit Z number. Z 5, for example, is searched
                    // as serial + ten '?' + "0005_c.txt".
                    string[] tempFiles = Directory.GetFiles(tempFileDirectory, strMachineNo + "".PadLeft(10, '?') + str + "_c.txt");
                    // None or several files for one Z number: every copy is deleted and that Z is
                    // queued, so exactly one fresh file is written below.
                    if (tempFiles.Length != 1)
                    {
                        for (int j = tempFiles.Length - 1; j >= 0; j--)
                        {
                            File.Delete(tempFiles[j]);
                        }
                        indexes.Add(i);
                    }
                }
                for (int i = 0; i < indexes.Count; i++)
                {
                    result = indexes[i].ToString();
                    // Each queued Z number is fetched with "ZR". Save_CompareCFile writes it into
                    // the CFile folder, and skips the write when an identical file is already
                    // present.
                    errors = ExecuteMCommand(connector, "ZR", ref result, true);
                    if (errors == "PD") return Get_ErrorCode(ErrorInfo.ERR_COMMUNICATION_ERROR);
                    if (errors.Length > 0) throw new Exception(errors);
                    // A null reply stops the fetching. The Z numbers after it stay missing until a
                    // later call.
                    if (result == null)
                    {
                        break;
                    }
                    if (result.GetType() == typeof(Signature))
                    {
                        SysFun.Save_CompareCFile(tempFileDirectory, (Signature)result);
                    }
                }
                }
                List<string> dtStrs = new List<string>();
                string[] dtFiles = Directory.GetFiles(tempFileDirectory, strMachineNo + "*_c.txt");
                foreach (string dtFile in dtFiles)
                {
                    Signature cSignature = new Signature();
                    string dtName = Path.GetFileName(dtFile);
                    cSignature.DeviceSerialNumber = strMachineNo;
                    // The name is parsed back into a Signature: after the serial come 6 characters
                    // of yyMMdd, 4 of time and 4 of Z. The date is turned back into ddMMyy because
                    // Save_CSignFile's naming expects the device order.
                    dtName = dtName.Substring(strMachineNo.Length, dtName.Length - strMachineNo.Length);
                    cSignature.SignDate = dtName.Substring(0, 6);
                    cSignature.SignDate = cSignature.SignDate.Substring(4, 2) + cSignature.SignDate.Substring(2, 2) + cSignature.SignDate.Substring(0, 2);
                    cSignature.SignTime = dtName.Substring(6, 4);
                    cSignature.NextZNumber = dtName.Substring(10, 4);
                    cSignature.Sign = SysFun.Fetch_Txt(dtFile);
                    // Rewrites every C file of the machine under <base>\<serial>\20yyMMdd. Because
                    // that folder lies under BackupPosition1, WriteFile mirrors the same file into
                    // the second backup folder when one is set.
                    SysFun.Save_CSignFile(SysFun.BackupPosition1, cSignature, dtStrs);
                }
                // Last, every file of the machine under the base folder that the second backup
                // folder lacks is copied there.
                SysFun.GetLostDS(strMachineNo);
                return Get_ErrorCode(ErrorInfo.ERR_SUCCESS);
            }
        }
        /// <summary>
        /// Opens its own connector, so FSL_SetRegisterParam can call it without a base folder.
        /// </summary>
        public short FSL_GetMachineNo( string sDevice, ref string sMachineNo)
        {
            using (IDisposable connector = CreateConnector(sDevice))
            {
                 return  Get_ErrorCode( GetMachineNo(connector, ref sMachineNo));
            }
        }
        
        /// <summary>
        /// Any server answer other than exactly "OK" is ERR_UPLOADDATA. Exceptions from the upload
        /// are caught by the Z branch of the private ExecuteMCommand and reported as
        /// ERR_FILEIO_ERROR.
        /// </summary>
        private ErrorInfo FSL_UploadData(string sABCDirectory, string sUrl, string sKey,string sMachineNo)
        {
            return SysFun.UploadData(sMachineNo,sUrl,sKey)=="OK"?
                ErrorInfo.ERR_SUCCESS:ErrorInfo.ERR_UPLOADDATA;
        }
        /// <summary>
        /// These Server entries are read back after each Z report to decide whether to upload, and
        /// where and with which key.
        /// </summary>
        public void FSL_SetUploadParam(bool bEnableUpload, string sURL, string sKey)
        {
            
            Profile m_Profile = new Xml(Application.StartupPath + "\\SysConfig.xml");
            m_Profile.SetValue("Server", "MOFEnable", bEnableUpload);
            m_Profile.SetValue("Server", "MOFServer", sURL);
            m_Profile.SetValue("Server", "MOFKey", sKey);
        }
        /// <summary>
        /// Stores sRegister under the device's machine number, then verifies it. The result is 0
        /// for a valid code and 1 for an invalid one, and an invalid code stays saved. A device
        /// error returns its own code before anything is saved.
        /// </summary>
        public short FSL_SetRegisterParam(string sDevice,string sRegister)
        {
            Profile m_Profile = new Xml(Application.StartupPath + "\\SysConfig.xml");
            string sMachineNo = null;
            short result = FSL_GetMachineNo(sDevice, ref sMachineNo);
            if (result != (short)ErrorInfo.ERR_SUCCESS) return result;
            m_Profile.SetValue("Register", sMachineNo  ,sRegister);
            
            return SysFun.CheckRegister(m_Profile, sMachineNo)?(short)0:(short)1;
        }
        /// <summary>
        /// Sets the second backup folder. An empty path turns off mirroring in WriteFile and
        /// copying in GetLostDS.
        /// </summary>
        public void FSL_SetBackupFolder(string sPath)
        {
            Profile m_Profile = new Xml(Application.StartupPath + "\\SysConfig.xml");
            m_Profile.SetValue("SysConfig", "BackupDirectory2", sPath);
        }
        public void FSL_DllVersion(ref string dllVersion)
        {
            dllVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Dispatches a device command: "S", "Z" and "X" go to the signing overload of
        /// ExecuteMCommand, and "CTL" opens the service form. An exception whose message is "PD"
        /// becomes ERR_COMMUNICATION_ERROR. Any other exception is logged and rethrown to the COM
        /// caller.
        /// </summary>
        private ErrorInfo ExecuteCommand(object oDevice, string sDevice, string sABCDirectory, string sCommand, string sNote,
            ETextStruct eText, Encoding encoding, ref string sSign, ref string sAFilePath, ref string sBFilePath, ref string sEFilePath)
        {
            try
            {
                SysFun.WriteLog(false, string.Format("ExecuteCommand:{0}...", sCommand));
                switch (sCommand)
                {
                    case "S":
                    case "Z":
                    case "X":
                        return ExecuteMCommand(oDevice, sABCDirectory, sCommand, sNote, eText, encoding
                            , ref sSign, ref sAFilePath, ref sBFilePath, ref sEFilePath);
                    case "CTL":
                        using (FmuServiceForm ssForm = new FmuServiceForm())
                        {
                            // The form receives this instance and the open connector, so it can
                            // send commands over the same connection while it is shown.
                            ssForm.sPrinter = this;
                            ssForm.ODevice = oDevice;
                            ssForm.ShowDialog();
                        }
                        return ErrorInfo.ERR_SUCCESS;
                    default:
                        break;
                }
                SysFun.WriteLog(true, "ExecuteCommand>>>UnSupport Command!");
                return ErrorInfo.ERR_BADARGUMENT;
            }
            catch (Exception exc)
            {
                SysFun.WriteLog(true, string.Format("ExecuteCommand:{0} fail, {1}", sCommand, exc.Message));
                if (exc.Message == "PD") return ErrorInfo.ERR_COMMUNICATION_ERROR;
                throw exc;
            }
            finally
            {
                SysFun.WriteLog(false, string.Format("ExecuteCommand:{0} Exit", sCommand));
            }
        }

        /// <summary>
        /// Low-level request for simple queries. sObject carries the argument in and the reply out.
        /// Errors are never thrown: the result is "" on success, and also "" when the reply is null
        /// (only logged). On failure it is the exception's message, which callers compare with
        /// "PD".
        /// </summary>
        internal string ExecuteMCommand(object oDevice, string sCommand, ref object sObject,bool bCheck)
        {
            SysFun.WriteLog(false, string.Format("ExecuteMCommand1:{0}...", sCommand));
            try
            {
                // The connector's type chooses the protocol class: a UdpClient uses FmuPrinter,
                // and anything else is cast to ComPort.
                if (oDevice.GetType() == typeof(UdpClient))
                {
                    FmuPrinter nPrinter = new FmuPrinter();
                    nPrinter.SDNP_REQUEST((UdpClient)oDevice, sCommand, ref sObject, true);
                    if (sObject == null)
                    {
                        SysFun.WriteLog(true , string.Format("ExecuteMCommand1:{0}>>>NET>>sObject = null", sCommand));
                        return "";
                    }
                }
                else
                {
                    ComFmuPrinter ccPrinter = new ComFmuPrinter();
                    ccPrinter.SDNP_REQUEST((ComPort)oDevice, sCommand, ref sObject, true);
                    if (sObject == null)
                    {
                        SysFun.WriteLog(true, string.Format("ExecuteMCommand1:{0}>>>sObject = null", sCommand));
                        return "";
                    }
                }
                return "";
            }
            catch (Exception exc)
            {
                SysFun.WriteLog(false, string.Format("ExecuteMCommand1:{0} Fail,{1}", sCommand, exc.Message));
                return exc.Message;
            }
            finally
            {
                SysFun.WriteLog(false, string.Format("ExecuteMCommand1:{0} Exit", sCommand));
            }
        }

        /// <summary>
        /// Signing overload: sends the command with its payload and saves the result. "S" sends the
        /// document text and writes the A, B and E files. "Z" sends sSign, writes the C files and
        /// may upload. Other commands, such as "X", get no saving and return ERR_SUCCESS. A null
        /// reply is ERR_BADARGUMENT. Exceptions from the request itself are not caught here but by
        /// ExecuteCommand.
        /// </summary>
        private ErrorInfo ExecuteMCommand(object oDevice, string sABCDirectory, string sCommand, string sNote, 
            ETextStruct eText, Encoding sEncoding
            , ref string sSign, ref string sAFIlePath, ref string sBFilePath, ref string sEFilePath)
        {
            SysFun.WriteLog(false, string.Format("ExecuteMCommand:{0}...", sCommand));
            try
            {
                ErrorInfo errorInfo = ErrorInfo.ERR_SUCCESS;
                object sObject = null;
                switch (sCommand)
                {
                    case "S":
                        sObject = sNote;
                        break;
                    case "Z":
                        sObject = sSign;
                        break;
                    default:
                        break;
                }
                if (oDevice.GetType() == typeof(UdpClient))
                {
                    FmuPrinter nPrinter = new FmuPrinter();
                    nPrinter.SDNP_REQUEST((UdpClient)oDevice, sCommand, ref sObject,true);
                    if (sObject == null)
                    {
                        SysFun.WriteLog(true, string.Format("ExecuteMCommand:{0}>>>NET>>sObject = null", sCommand));
                        return ErrorInfo.ERR_BADARGUMENT;
                    }
                }
                else
                {
                    ComFmuPrinter ccPrinter = new ComFmuPrinter();
                    ccPrinter.SDNP_REQUEST((ComPort)oDevice, sCommand, ref sObject, true);
                    if (sObject == null)
                    {
                        SysFun.WriteLog(true, string.Format("ExecuteMCommand:{0}>>>sObject = null", sCommand));
                        return ErrorInfo.ERR_BADARGUMENT;
                    }
                }
                switch (sCommand)
                {
                    case "S":
                        if(sObject.GetType()==typeof(Signature))
                        {
                            Signature signature = (Signature)sObject;
                            try
                            {
                                // sSign is set before the files are saved, so it holds the B text
                                // even when Save_ABEFile then fails with ERR_FILEIO_ERROR.
                                sSign = signature.ToFileBText();
                                SysFun.Save_ABEFile(signature, sABCDirectory, sEncoding
                                    ,sNote,eText
                                    , ref sAFIlePath, ref sBFilePath, ref sEFilePath);
                            }
                            catch (Exception exc)
                            {
                                SysFun.WriteLog(true, string.Format("ExecuteMCommand:{0}>>>Save_ABEFile Fail, {1}", sCommand, exc.Message));
                                return ErrorInfo.ERR_FILEIO_ERROR;
                            }
                        }
                        else
                        {
                            SysFun.WriteLog(true, string.Format("ExecuteMCommand:{0}>>>Invalid Signature,  sObject = {1}"
                                , sCommand, Convert.ToString(sObject)));
                                return ErrorInfo.ERR_BADARGUMENT;
                        }
                        break;
                    case "Z":
                        if(sObject.GetType()==typeof(Signature))
                        {
                            Signature signature = (Signature)sObject;
                            try
                            {
                                // The C file is saved before any upload, because UploadData sends
                                // the newest C file from the CFile folder that Save_CFile has just
                                // written.
                                SysFun.Save_CFile(signature);
                                Profile ini = new Xml(Application.StartupPath + "\\SysConfig.xml");
                                string sUrl = ini.GetValue("Server", "MOFServer" ,"");
                                string sKey = ini.GetValue("Server", "MOFKey" ,"");
                                // With upload enabled, the Z result is the upload result, so a
                                // saved closure can still report ERR_UPLOADDATA.
                                if (ini.GetValue("Server", "MOFEnable", false)) return FSL_UploadData(sABCDirectory, sUrl, sKey, signature.DeviceSerialNumber);
                            }
                            catch (Exception exc)
                            {
                                SysFun.WriteLog(true, string.Format("ExecuteMCommand:{0}>>>Save_CFile Fail, {1}", sCommand, exc.Message));
                                return ErrorInfo.ERR_FILEIO_ERROR;
                            }
                        }
                        else
                        {
                            SysFun.WriteLog(true, string.Format("ExecuteMCommand:{0}>>>Invalid Signature,  sObject = {1}"
                                , sCommand, Convert.ToString(sObject)));
                            return ErrorInfo.ERR_BADARGUMENT;
                        }
                        break;
                    default:
                        break;
                }
                return errorInfo;
            }
            finally
            {
                SysFun.WriteLog(false, string.Format("ExecuteMCommand:{0} Exit", sCommand));
            }
        }
        /// <summary>
        /// Maps ErrorInfo to the numeric codes of the COM interface, from 0 for success to 18 for
        /// an unregistered device. A value not listed here falls through to 0.
        /// </summary>
        private short Get_ErrorCode(ErrorInfo errorInfo)
        {
            short rtn = 0;
            switch (errorInfo)
            {
                case ErrorInfo.ERR_SUCCESS:
                    rtn = 0;
                    break;
                case ErrorInfo.ERR_BADARGUMENT:
                    rtn = 1;
                    break;
                case ErrorInfo.ERR_FILEIO_ERROR:
                    rtn = 2;
                    break;
                case ErrorInfo.ERR_COMMUNICATION_ERROR:
                    rtn = 3;
                    break;
                case ErrorInfo.ERR_UNRECOVERABLE_ERROR:
                    rtn = 4;
                    break;
                case ErrorInfo.ERR_UNEXPECTED_ERROR:
                    rtn = 5;
                    break;
                case ErrorInfo.ERR_INVALIDDEVICEID:
                    rtn = 6;
                    break;
                case ErrorInfo.ERR_INVALIDBASEDIR:
                    rtn = 7;
                    break;
                case ErrorInfo.ERR_DEVFILELOAD_ERR:
                    rtn = 8;
                    break;
                case ErrorInfo.ERR_NOTSELECTED:
                    rtn = 9;
                    break;
                case ErrorInfo.ERR_INVALIDINPUTFILE:
                    rtn = 10;
                    break;
                case ErrorInfo.ERR_DATA:
                    rtn = 11;
                    break;
                case ErrorInfo.ERR_UNKNOWNDOC:
                    rtn = 12;
                    break;
                case ErrorInfo.ERR_ERRPARAM:
                    rtn = 13;
                    break;
                case ErrorInfo.ERR_WRONGTOTAL:
                    rtn = 14;
                    break;
                case ErrorInfo.ERR_WRONGSIGN:
                    rtn = 15;
                    break;
                case ErrorInfo.ERR_WRONGAMOUNT:
                    rtn = 16;
                    break;
                case ErrorInfo.ERR_UPLOADDATA:
                    rtn = 17;
                    break;
                case ErrorInfo.ERR_UNREGISTER:
                    rtn = 18;
                    break;
            }
            return rtn;
        }
    }
}
