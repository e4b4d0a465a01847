namespace rapidsign2
{
    // This structure is delivered to the main library user if any
    // asynchronous operation finished.
    internal struct Async
    {
        /// <summary>
        /// Mirrors the Win32 OVERLAPPED layout, so it must stay first and unchanged.
        /// </summary>
        public OVERLAPPED overLapped;    // OverLapped structure
        public OperationKind Kind;       // Read or write
        public int Size;                 // Bytes Read or bytes Written
    }
}
