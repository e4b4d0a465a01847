using System;
using System.Collections.Generic;

namespace rapidsign2
{
    // Valid values for the "error" field.

    [Flags()]
    internal enum ComError
    {
        /// <summary>
        /// Several bits may be set at once, so test each flag rather than comparing for equality.
        /// </summary>
        RxOver = 0x0001, // Receive Queue overflow
        Overrun = 0x0002, // Receive Overrun Error
        RxParity = 0x0004, // Receive Parity Error
        Frame = 0x0008, // Receive Framing error
        Break = 0x0010, // Break Detected
        /// <summary>
        /// PTO and TxFull are listed out of numeric order; the values, not the order, carry
        /// meaning.
        /// </summary>
        PTO = 0x0200, // Parallel Timeout
        TxFull = 0x0100, // Tx Queue is full
        IOE = 0x0400, // Parallel IO Error
        DNS = 0x0800, // Parallel device not selected
        OOP = 0x1000, // Parallel out of paper
        Mode = 0x8000  // Request router unsupported mode
    }

    // delegate for Errorevent
    internal delegate void ComErrorEvent(object sender,
                                              List<ComError> Errors);
}
