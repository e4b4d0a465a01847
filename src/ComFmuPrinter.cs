using System;
using System.Collections.Generic;
using rapidsign2;

namespace Fmu
{
    /// <summary>
    /// The FmuPrinter protocol over a serial port: the answer frame is read byte by byte up to
    /// ETX and its two check digits.
    /// </summary>
    class ComFmuPrinter : FmuPrinter
    {
        /// <summary>
        /// A read that times out throws "PD".
        /// </summary>
        public void SDNP_REQUEST(ComPort port, string command, ref object obj, bool check)
        {
            Request(delegate(byte[] frame)
            {
                port.Write(frame);
                List<byte> answer = new List<byte>();
                byte[] one = new byte[1];
                while (answer.Count < 3 || answer[answer.Count - 3] != ETX)
                {
                    if (port.Read(one) == 0) throw new Exception("PD");
                    answer.Add(one[0]);
                }
                return answer.ToArray();
            }, command, ref obj, check);
        }
    }
}
