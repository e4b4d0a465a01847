// Stand-in for the fiscal signature device, not the device itself: it answers rapidsign2's device
// protocol on UDP 127.0.0.1:24222 from its own state (serial number, clock, counters, the open
// day's signatures, the closures and the header), so that the library can run without hardware.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class FiscalDevice : IDisposable
    {
        public const int Port = 24222;
        private const byte STX = 0x02, ETX = 0x03;
        private const int DailyLimit = 1000, HeaderLimit = 50;

        private readonly UdpClient m_socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
        private readonly string m_serial;
        private TimeSpan m_clockOffset = TimeSpan.Zero;
        // A signature or a closure: daily number, ddMMyy, HHmm, serial, Z number, sign; the order
        // in which the library reads a Signature.
        private readonly List<string[]> m_day = new List<string[]>();
        private readonly List<string[]> m_closures = new List<string[]>();
        private int m_total;
        private MemoryStream m_document;
        private int m_blocks;
        private string[] m_header = Enumerable.Repeat("", 12).ToArray();
        private int m_headerWritten;

        public FiscalDevice(string serial)
        {
            m_serial = serial;
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            m_socket.Close();
        }

        private void Serve()
        {
            while (true)
            {
                IPEndPoint client = null;
                byte[] request;
                try
                {
                    request = m_socket.Receive(ref client);
                }
                catch (Exception)
                {
                    return; // closed by Dispose
                }
                byte[] answer = Answer(request);
                m_socket.Send(answer, answer.Length, client);
            }
        }

        private byte[] Answer(byte[] request)
        {
            if (request.Length < 4 || request[0] != STX || request[request.Length - 3] != ETX) return Frame('!', "FRAME ERROR");
            byte[] body = request.Skip(1).Take(request.Length - 4).ToArray();
            if (Check(body) != Encoding.ASCII.GetString(request, request.Length - 2, 2)) return Frame('!', "CHECK ERROR");
            try
            {
                return Frame((char)body[0], Handle((char)body[0], body.Skip(1).ToArray()));
            }
            catch (Exception exc)
            {
                return Frame('!', exc.Message);
            }
        }

        private string Handle(char code, byte[] data)
        {
            string argument = Encoding.UTF8.GetString(data);
            switch (code)
            {
                case 'a':
                    return m_serial;
                case 'v':
                    return "SIGN STAND-IN 1.0";
                case '?':
                    int flags = (m_day.Count > 0 ? 1 : 0) | (m_document != null ? 2 : 0) | (m_headerWritten > 0 ? 4 : 0);
                    return string.Format("a/{0:X2}/{1:X2}", m_day.Count & 0xFF, flags);
                case '{':
                    m_document = new MemoryStream();
                    m_blocks = 0;
                    return "";
                case '@':
                    if (m_document == null) throw new Exception("NO DOCUMENT STARTED");
                    m_document.Write(data, 0, data.Length);
                    m_blocks++;
                    return "";
                case '}':
                    if (m_document == null) throw new Exception("NO DOCUMENT STARTED");
                    if (m_day.Count >= DailyLimit) throw new Exception("DAILY LIMIT REACHED");
                    string[] signature = Record(m_day.Count + 1, m_closures.Count + 1, m_document.ToArray());
                    m_document = null;
                    m_day.Add(signature);
                    m_total++;
                    return Join(signature);
                case '^':
                    m_document = null;
                    return "";
                case 'x':
                    if (argument == "X") return string.Format("DAY SIGNATURES {0}\nNEXT Z {1}\nTOTAL SIGNATURES {2}", m_day.Count, m_closures.Count + 1, m_total);
                    string[] closure = Record(m_day.Count, m_closures.Count + 1,
                        Encoding.ASCII.GetBytes(string.Join("\n", m_day.Select(day => day[5]).ToArray())));
                    m_closures.Add(closure);
                    m_day.Clear();
                    return Join(closure);
                case '$':
                    int index = int.Parse(argument);
                    if (index == 0) return m_day.Count == 0 ? "" : Join(m_day[m_day.Count - 1]);
                    return index <= m_day.Count ? Join(m_day[index - 1]) : "";
                case 'R':
                    int number = int.Parse(argument);
                    return number >= 1 && number <= m_closures.Count ? Join(m_closures[number - 1]) : "";
                case 'Z':
                    return string.Join("\n", new object[] { m_closures.Count, m_total, m_day.Count, m_blocks, DailyLimit - m_day.Count });
                case 'f':
                case 'z':
                    string[] printed = Closures(code, argument);
                    foreach (string line in printed) Console.WriteLine("PRINT " + line);
                    return printed.Length.ToString();
                case 'm':
                case 'n':
                    return string.Join("\n", Closures(code, argument));
                case 'T':
                    m_clockOffset = DateTime.ParseExact(argument, "ddMMyyHHmm", CultureInfo.InvariantCulture) - DateTime.Now;
                    return "";
                case 'H':
                    if (m_headerWritten >= HeaderLimit) throw new Exception("HEADER MEMORY FULL");
                    m_header = argument.Split('\n').Concat(m_header).Take(12).ToArray();
                    m_headerWritten++;
                    return "";
                case 'h':
                    return Join(m_header) + "\n" + m_headerWritten + "\n" + (HeaderLimit - m_headerWritten);
                default:
                    throw new Exception("UNKNOWN COMMAND");
            }
        }

        /// <summary>
        /// A signature over the content, the counters, the serial and the device's clock.
        /// </summary>
        private string[] Record(int dailyNumber, int zNumber, byte[] content)
        {
            DateTime now = DateTime.Now + m_clockOffset;
            string[] record = { dailyNumber.ToString(), now.ToString("ddMMyy"), now.ToString("HHmm"), m_serial, zNumber.ToString(), "" };
            byte[] signed = content.Concat(Encoding.ASCII.GetBytes(Join(record))).ToArray();
            using (SHA1 sha = SHA1.Create())
            {
                record[5] = BitConverter.ToString(sha.ComputeHash(signed)).Replace("-", "");
            }
            return record;
        }

        /// <summary>
        /// The closures in a date range (ddMMyy-ddMMyy, for f and m) or a Z range (n-m, for z
        /// and n), one line each.
        /// </summary>
        private string[] Closures(char code, string range)
        {
            string[] bounds = range.Split('-');
            bool byDate = code == 'f' || code == 'm';
            Func<string, long> value = text => byDate ? DateTime.ParseExact(text, "ddMMyy", CultureInfo.InvariantCulture).Ticks : long.Parse(text);
            long from = value(bounds[0]), to = value(bounds[1]);
            return m_closures.Where(closure => value(byDate ? closure[1] : closure[4]) >= from && value(byDate ? closure[1] : closure[4]) <= to)
                .Select(closure => string.Format("Z{0} {1} {2} SIGNATURES {3} {4}", closure[4].PadLeft(4, '0'), closure[1], closure[2], closure[0], closure[5]))
                .ToArray();
        }

        private static string Join(string[] fields)
        {
            return string.Join("\n", fields);
        }

        private static byte[] Frame(char code, string text)
        {
            byte[] body = new[] { (byte)code }.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
            return new[] { STX }.Concat(body).Concat(new[] { ETX }).Concat(Encoding.ASCII.GetBytes(Check(body))).ToArray();
        }

        private static string Check(byte[] body)
        {
            byte check = 0;
            foreach (byte b in body) check ^= b;
            return check.ToString("X2");
        }
    }
}
