using System.Security;
using System.Security.Permissions;

namespace rapidsign2
{
    // Error codes are defined and set in communication and serial
    //layer Error information improves automated execution of the module and debugging process.
    internal enum ErrorInfo
    {
        /// <summary>
        /// Zero means success; all other values are failures, so test against ERR_SUCCESS rather
        /// than for a specific code.
        /// </summary>
        ERR_SUCCESS = 0, // Success
        ERR_BADARGUMENT = 1,
        ERR_FILEIO_ERROR = 2, // File open/save error
        ERR_COMMUNICATION_ERROR = 3, // Port error or timeout
        /// <summary>
        /// Despite its name, this code is used when cancellation is requested.
        /// </summary>
        ERR_UNRECOVERABLE_ERROR = 4, // Cancel requested
        ERR_UNEXPECTED_ERROR = 5, // Something wrong
        ERR_INVALIDDEVICEID = 6, // Invalid RapidSing Model detected
        ERR_INVALIDBASEDIR = 7,
        ERR_DEVFILELOAD_ERR = 8, // Error Loading terminal
        ERR_NOTSELECTED = 9, // Dismiss by the user
        ERR_INVALIDINPUTFILE = 10,
        ERR_DATA = 11,
        ERR_UNKNOWNDOC = 12,
        ERR_ERRPARAM = 13,
        ERR_WRONGTOTAL = 14,
        ERR_WRONGSIGN = 15,
        ERR_WRONGAMOUNT = 16,
        ERR_UPLOADDATA = 17, // Error uploading document
        ERR_UNREGISTER = 18
    }
}
