/*
 * Wraps one Win32 comm handle that Open creates and that Write, Read and Dispose all use, so Open
 * has to run first. Open builds the device path from ComName, applies BaudRate, DataBits and a
 * fixed timeout, and then discards any pending I/O. Every Win32 failure goes through Fail, which
 * throws with the port name, the step that failed and the last Win32 error code. Dispose closes
 * the handle and resets it, so a second Dispose does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace rapidsign2
{
    /// <summary>
    /// A serial port opened through the Win32 comm API (kernel32), so it runs on Windows only:
    /// no parity, one stop bit, reads that give up after Timeout milliseconds.
    /// </summary>
    class ComPort : IDisposable
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const int OPEN_EXISTING = 3;
        /// <summary>
        /// This value is in milliseconds and is used as the total constant for both reads and
        /// writes. Because the other COMMTIMEOUTS fields stay zero, a read returns when the buffer
        /// is full or when this much time has passed, whichever comes first.
        /// </summary>
        private const int Timeout = 3000;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode,
            IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(IntPtr hFile, ref DCB lpDCB);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommTimeouts(IntPtr hFile, ref COMMTIMEOUTS lpCommTimeouts);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool PurgeComm(IntPtr hFile, int dwFlags);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToWrite,
            out int lpNumberOfBytesWritten, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, int nNumberOfBytesToRead,
            out int lpNumberOfBytesRead, IntPtr lpOverlapped);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// The handle starts invalid, so a Dispose before Open closes nothing.
        /// </summary>
        private IntPtr m_handle = INVALID_HANDLE_VALUE;

        public string ComName;
        public int BaudRate;
        public DataBits DataBits;

        public void Open()
        {
            // The \\.\ prefix is the Win32 device namespace, which port names above COM9 need.
            // Share mode 0 opens the port exclusively, so another open of the same port fails
            // while this handle is held.
            m_handle = CreateFile("\\\\.\\" + ComName, GENERIC_READ | GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING,
                (int)FILEFLAGAttribute.Normal, IntPtr.Zero);
            // Each check throws through Fail and stops Open there. When a later step fails, the
            // handle already created stays in m_handle until Dispose.
            if (m_handle == INVALID_HANDLE_VALUE) Fail(ComportError.OpenFailed);
            DCB dcb = new DCB();
            // SetCommState requires DCBlength to hold the structure's size.
            dcb.DCBlength = Marshal.SizeOf(dcb);
            dcb.BaudRate = BaudRate;
            dcb.ByteSize = (byte)DataBits;
            dcb.Parity = (byte)ParityBits.None;
            dcb.StopBits = (byte)StopBits.OneStopBit;
            // The shifts place the DTR and RTS control values into the DCB bit fields that start
            // at bits 4 and 12.
            dcb.Flags = (int)DCBFlags.Binary | ((int)DTRFlowControl.Enable << 4) | ((int)RTSFlowControl.Enable << 12);
            if (!SetCommState(m_handle, ref dcb)) Fail(ComportError.SetStateFailed);
            COMMTIMEOUTS timeouts = new COMMTIMEOUTS();
            timeouts.ReadTotalTimeoutConstant = Timeout;
            timeouts.WriteTotalTimeoutConstant = Timeout;
            if (!SetCommTimeouts(m_handle, ref timeouts)) Fail(ComportError.TimeoutsFailed);
            // Clears anything queued in either direction, so bytes left over from before Open are
            // not read as the first answer.
            if (!PurgeComm(m_handle, (int)(Purge.TXABORT | Purge.RXABORT | Purge.TXCLEAR | Purge.RXCLEAR))) Fail(ComportError.PurgeFailed);
        }

        public void Write(byte[] data)
        {
            int written;
            // A write that sends fewer bytes than data.Length fails just as a false return does.
            if (!WriteFile(m_handle, data, data.Length, out written, IntPtr.Zero) || written != data.Length) Fail(ComportError.WriteFailed);
        }

        /// <summary>
        /// Returns the number of bytes read into buffer; 0 when nothing came within Timeout.
        /// </summary>
        public int Read(byte[] buffer)
        {
            int read;
            // With the timeouts set in Open, a timeout is not an error: ReadFile succeeds with
            // read at 0, and callers take that as no answer.
            if (!ReadFile(m_handle, buffer, buffer.Length, out read, IntPtr.Zero)) Fail(ComportError.ReadFailed);
            return read;
        }

        public void Dispose()
        {
            if (m_handle != INVALID_HANDLE_VALUE) CloseHandle(m_handle);
            m_handle = INVALID_HANDLE_VALUE;
        }

        private void Fail(ComportError error)
        {
            // The message reads, for example, "COM3 OpenFailed: 2". SetLastError = true on the
            // imports makes the number the code left by the call that just failed.
            throw new Exception(string.Format("{0} {1}: {2}", ComName, error, Marshal.GetLastWin32Error()));
        }
    }
}
