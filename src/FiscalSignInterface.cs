/*
 * Declares the dual COM interface through which callers reach rapidsign, serving both early-bound
 * vtable calls and late-bound IDispatch calls by name. Results come back through the ref
 * parameters, and the short return is the call's code. Reordering, adding or changing members here
 * changes the vtable layout that early-bound callers compiled against this Guid depend on.
 */
using System.Runtime.InteropServices;

namespace rapidsign2
{
    /// <summary>
    /// The COM interface of rapidsign: exactly its public FSL_* methods. The fixed Guid is the
    /// interface identity that callers are built against.
    /// </summary>
    [Guid("3B0C7E52-9A41-4D6B-8E1F-2C5A7D9E4F10"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface FiscalSignInterface
    {
        /// <summary>
        /// sSignFile may be null; the example program passes null when no sign file is given.
        /// </summary>
        short FSL_Command(string sABCDirectory, string sCommand, string sDevice, string sSignFile, ref string sSign, ref string sAFilePath, ref string sBFilePath, ref string sEFilePath);
        short FSL_SignDocument(string sABCDirectory, string sDevice, string sSignFile, ref string sSign, ref string sAFilePath, ref string sBFilePath, ref string sEFilePath);
        short FSL_IssueZreport(string sABCDirectory, string sDevice);
        short FSL_PopupControl(string sABCDirectory, string sDevice);
        short FSL_GetLostB(string sABCDirectory, string sDevice);
        short FSL_Refeed(string sABCDirectory, string sDevice);
        void FSL_Check(string sDevice);
        short FSL_Status(string sDevice, ref int iStatus1, ref int iStatus2);
        short FSL_GetLostC(string sABCDirectory, string sDevice);
        short FSL_GetMachineNo(string sDevice, ref string sMachineNo);
        void FSL_SetUploadParam(bool bEnableUpload, string sURL, string sKey);
        short FSL_SetRegisterParam(string sDevice, string sRegister);
        void FSL_SetBackupFolder(string sPath);
        void FSL_DllVersion(ref string dllVersion);
    }
}
