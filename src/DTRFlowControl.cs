namespace rapidsign2
{
    // This enumeration represents the internal DTR flow control in
    // the DCB structure of a comm port.
    internal enum DTRFlowControl
    {
        /// <summary>
        /// Stored in the DTRControl bits of DCB.Flags after shifting left by 4.
        /// </summary>
        Disable = 0x00,
        Enable = 0x01,
        Handshake = 0x02
    }
}
