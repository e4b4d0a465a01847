using System;

namespace rapidsign2
{
    // The COMSTAT structure contains information about a communications device.
    [Flags()]
    internal enum ComStatFlags
    {
        /// <summary>
        /// Bits match the packed flag word at the start of the Win32 COMSTAT.
        /// </summary>
        fCtsHold = 1,	// Tx waiting for CTS signal
        fDsrHold = 0x2,	// Tx waiting for DSR signal
        fRlsdHold = 0x4,	// Tx waiting for RLSD signal
        fXoffHold = 0x8,	// Tx waiting, XOFF char rec'd
        fXoffSent = 0x10,  // Tx waiting, XOFF char sent
        fEof = 0x20,  // EOF character sent
        fTxim = 0x40   // character waiting for Tx; char queued with TransmitCommChar
    }

    /// <summary>
    /// Layout must stay flags, cbInQue, cbOutQue to match what ClearCommError fills in.
    /// </summary>
    internal struct COMSTAT
    {
        public ComStatFlags flags;	  // Status Flags
        public UInt32 cbInQue;	      // Num bytes in receive queue
        public UInt32 cbOutQue;	      // Num bytes in transmit queue
    }
}
