using System;

namespace rapidsign2
{
    //The COMMTIMEOUTS structure contains time-out parameters for read and write operations.
    internal struct COMMTIMEOUTS
    {
        /// <summary>
        /// Field order and Int32 width must match the Win32 COMMTIMEOUTS layout; values are
        /// milliseconds.
        /// </summary>
        public Int32 ReadIntervalTimeout;
        public Int32 ReadTotalTimeoutMultiplier;
        public Int32 ReadTotalTimeoutConstant;
        public Int32 WriteTotalTimeoutMultiplier;
        public Int32 WriteTotalTimeoutConstant;
    }
}
