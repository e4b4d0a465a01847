/*
 * Enumerations of serial-port settings: flow control, purge flags, parity, stop bits and whether
 * an operation reads or writes.
 */
namespace rapidsign2
{
    enum RTSFlowControl
    {
        Disable,

        Enable,

        Handshake,

        Toggle,
    }

    enum Purge
    {
        /// <summary>
        /// Each purge value is a separate bit, so flags combine with OR; for example, TXCLEAR |
        /// RXCLEAR gives 0x000C.
        /// </summary>
        TXABORT = 0x0001,
        RXABORT = 0x0002,
        TXCLEAR = 0x0004,
        RXCLEAR = 0x0008
    }

    enum FlowControl
    {
        Hardware,
        Software,
        None,
        Custom
    }

    enum ParityBits { None, Odd, Even, Mark, Space }
    enum StopBits { OneStopBit, One5StopBits, TwoStopBits }
    enum OperationKind
    {
        Write,
        Read
    }


}
