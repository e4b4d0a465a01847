using System;

namespace rapidsign2
{
    // The DCB structure defines the control setting for a communications device.
    [Flags()]
    internal enum DCBFlags
    {
        /// <summary>
        /// Bit positions follow the packed bitfield word of the Win32 DCB.
        /// </summary>
        Binary = 0x0001,	  // binary mode, no EOF check
        Parity = 0x0002,	  // enable parity checking
        OutxCTSFlow = 0x0004,	  // CTS output flow control
        OutxDSRFlow = 0x0008,	  // DSR output flow control
        /// <summary>
        /// DTRControl and RTSControl are two bit fields, not single flags; shift a DTRFlowControl
        /// value left by 4 before storing it, e.g. Handshake 2 becomes 0x20.
        /// </summary>
        DTRControl = 0x0030,	  // DTR flow control type
        DSRSensivity = 0x0040,	  // DSR sensitivity
        TxContinueOnXoff = 0x0080,   // XOFF continues Tx
        OutX = 0x0100,	  // XON/XOFF out flow control
        InX = 0x0200,	  // XON/XOFF in flow control
        ErrorChar = 0x0400,	  // enable error replacement
        Null = 0x0800,	  // enable null stripping
        RTSControl = 0x3000,	  // RTS flow control
        AbortOnError = 0x4000,  // abort all I/O on error
        /// <summary>
        /// Written as negative so the top bit fits in a signed int enum.
        /// </summary>
        Dummy2 = -0x8000	  // reserved
    }

    // Holds the dcb Information of an open comm port.
    internal struct DCB
    {
        /// <summary>
        /// Must be set to the size of this struct before the DCB is passed to Win32, and field
        /// order must match the native layout exactly.
        /// </summary>
        public Int32 DCBlength;            /* sizeof(DCB)                     */
        public Int32 BaudRate;             /* Baudrate at which running       */
        public Int32 Flags;                /* Flags                           */
        public ushort wReserved;            /* Not currently used              */
        public ushort XonLim;               /* Transmit X-ON threshold         */
        public ushort XoffLim;              /* Transmit X-OFF threshold        */
        public byte ByteSize;              /* Number of bits/byte, 4-8        */
        public byte Parity;                /* 0-4=no,odd,even,mark,space      */
        public byte StopBits;              /* 0,1,2 = 1, 1.5, 2               */
        /// <summary>
        /// These are one byte each natively, so char fields need a marshalling charset that keeps
        /// them as single bytes.
        /// </summary>
        public char XonChar;			   /* Tx and Rx X-ON character        */
        public char XoffChar;				   /* Tx and Rx X-OFF character       */
        public char ErrorChar;				   /* Error replacement char	      */
        public char EofChar;				   /* End of Input character	      */
        public char EvtChar;				   /* Received Event character        */
        public ushort wReserved1;           /* Fill for now.                   */
    }
}
