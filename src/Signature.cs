namespace Fmu
{
    /// <summary>
    /// The device's answer for a signed document or a day's closure, kept as the strings the device
    /// sends. The device sends the fields one a line in the order they are declared here.
    /// </summary>
    public class Signature
    {
        public string DailySignNumber;
        /// <summary>
        /// ddMMyy, as the device gives it.
        /// </summary>
        public string SignDate;
        /// <summary>
        /// HHmm.
        /// </summary>
        public string SignTime;
        public string DeviceSerialNumber;
        public string NextZNumber;
        public string Sign;

        /// <summary>
        /// The text of a B file: one line with the sign, the counters, date, time and serial.
        /// </summary>
        public string ToFileBText()
        {
            return string.Format("{0} {1} {2} {3} {4} {5}", Sign, DailySignNumber.PadLeft(4, '0'),
                NextZNumber.PadLeft(4, '0'), SignDate, SignTime, DeviceSerialNumber);
        }
    }
}
