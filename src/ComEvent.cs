using System;

namespace rapidsign2
{
    // This enumeration contains the valid values for the Id of the CommEvent.
    // Detailed description of each event can be found in WaitCommEvent section of MSDN.
    [Flags()]
    internal enum ComEvent
    {
        /// <summary>
        /// Values are the Win32 EV_ event mask bits; combine them with bitwise OR for SetCommMask.
        /// </summary>
        RxChar = 0x0001,  // Character received
        RxFlag = 0x0002,  // Receive flag
        TxEmpty = 0x0004,  // Transmit empty
        CTS = 0x0008,  // Clear to send
        DSR = 0x0010,  // Data set ready
        RLSD = 0x0020,  // Carrier detector
        Break = 0x0040,  // Break
        Error = 0x0080,  // Line status error
        Ring = 0x0100,  // Ring indicator
        Free = 0x0200,  // Free 512 byte buffer
        Rx80Full = 0x0400, // Receive buffer to 80% percent full
        /// <summary>
        /// Event1 and Event2 are provider specific and carry no fixed meaning.
        /// </summary>
        Event1 = 0x0800, // Reserved
        Event2 = 0x1000   // Reserved
    }

    // Delegate for ComNotify event.
    public delegate void ComNotifyEvent(object sender);
}
