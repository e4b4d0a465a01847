namespace rapidsign2
{
    /// <summary>
    /// This enumeration contains possible error Codes for exceptions concerning comm ports.
    /// </summary>
    internal enum ComportError
    {
        ///<summary>
        /// Error opening the comm port 
        ///</summary>
        OpenFailed = 1,
        /// <summary>
        /// Error happened while writing into buffer.
        /// </summary>
        WriteFailed = 2, 
        /// <summary>
        /// Error while reading
        /// </summary>
        ReadFailed = 3,   
        /// <summary>
        /// Bad async structure
        /// </summary>
        InvalidAsync = 4,
        /// <summary>
        /// Error executing synchronous operation
        /// </summary>
        PurgeFailed = 5,
        /// <summary>
        /// Failed to check the overlapped. structures
        /// </summary>
        AsyncCheck = 6,
        /// <summary>
        /// Error while trying to configure the port
        /// </summary>
        SetupComFailed = 9,
        /// <summary>
        /// Error failing out Tx
        /// </summary>
        ClearComFailed = 10,
        /// <summary>
        /// Error getting modem status
        /// </summary>
        ModemStatFailed = 11,
        /// <summary>
        /// Error failing or raising DTR
        /// </summary>
        EscapeComFailed = 12,
        /// <summary>
        /// Error executing TimeOuts
        /// </summary>
        TimeoutsFailed = 8,
        /// <summary>
        /// Error while changing DCB state
        /// </summary>
        SetStateFailed = 7,
        /// <summary>
        /// Error Transmitting singel characters
        /// </summary>
        TransmitFailed = 13,
        /// <summary>
        /// Could not change the properties.
        /// </summary>
        ConnChangeProp = 14,
        /// <summary>
        /// Failed to enumerate the Ports.
        /// </summary>
        EnumPortsFailed = 15,
        //loading
        LoadFailed = 17,
        /// <summary>
        /// failed to store the log
        /// </summary>
        StoreFailed = 16,
        /// <summary>
        /// Error setting or Resetting LEDs.
        /// </summary>
        LedStateFailed = 19,
        /// <summary>
        /// unable to create the thread.
        /// </summary>
        ThreadCreated = 20,
        /// <summary>
        /// Error while checking if there is any event.
        /// </summary>
        WaitFailed = 21,
        /// <summary>
        /// The port already has a connection.
        /// </summary>
        HasLink = 22,
        /// <summary>
        /// No registry entry specified
        /// </summary>
        RegFailed = 18,
        //Bad registry key name or path
        RegError = 23
    }
}
