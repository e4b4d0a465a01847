namespace rapidsign2
{
    // This enumeration represents a variety of special values that you can use when
    // using the Win32 CreateFile function to create or open a file, directory,
    // or device.
    internal enum FILEFLAGAttribute
    {
        Normal = 0,
        /// <summary>
        /// Overlapped must be passed to CreateFile for the OVERLAPPED-based Async operations to
        /// work.
        /// </summary>
        Overlapped = unchecked((int)0x40000000),
        /// <summary>
        /// Values use unchecked casts because they are Win32 DWORD bit patterns stored in a signed
        /// int enum.
        /// </summary>
        NoBuffering = unchecked((int)0x20000000),
        RandomAccess = unchecked((int)0x10000000),
        SequentialScan = unchecked((int)0x08000000),
        DeleteOnClose = unchecked((int)0x04000000),
        BackupSemantics = unchecked((int)0x02000000),
        PosixSemantics = unchecked((int)0x01000000)
    }
}
