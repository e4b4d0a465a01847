using System;

namespace rapidsign2
{
    // This enumeration contains identifiers
    // for different modem signals.
    [Flags()]
    internal enum ComSignal
    {
        /// <summary>
        /// These are the MS_ bits returned by GetCommModemStatus, not the ComEvent bits of the same
        /// names.
        /// </summary>
        CTS = 0x0010,  // clear to send
        DSR = 0x0020,  // data set ready
        Ring = 0x0040,  // ring indicator
        RLSD = 0x0080  // carrier detector
    }

    // Delegate for Modem status changed event.
    public delegate void ComSignalEvent(object sender, bool OnOff);
}
