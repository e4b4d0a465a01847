using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using rapidsign2;

namespace Fmu
{
    /// <summary>
    /// One exchange with the fiscal signature device over UDP. The protocol itself is Request,
    /// which ComFmuPrinter shares with another transport.
    /// A frame is STX, a one-character code of class Command, the data (UTF-8), ETX and two hex
    /// digits of the XOR of code and data. The device answers with the request's code and the
    /// answer, or with "!" and its error text. A record (Signature, SummaryStatusInfo,
    /// myHeaderInfo) travels as its fields one a line, in the order they are declared; an empty
    /// record means the device has none.
    /// </summary>
    class FmuPrinter
    {
        private const byte STX = 0x02;
        protected const byte ETX = 0x03;
        private const string ErrorCode = "!";
        /// <summary>
        /// Document bytes per SIGN_TEXTBLOCK, so that each block fits one datagram.
        /// </summary>
        private const int BlockSize = 1024;
        private const int Timeout = 3000;

        /// <summary>
        /// CommandSet names that send their argument as it is and answer a string.
        /// </summary>
        private static readonly Dictionary<string, string> m_textCommands = new Dictionary<string, string>
        {
            { CommandSet.MachineNum, Command.MachineNum },
            { CommandSet.STATUS, Command.STATUS },
            { CommandSet.Version, Command.VERSION },
            { CommandSet.Print_DTODFM, Command.PRINT_DTODFM },
            { CommandSet.Print_ZTOZFM, Command.PRINT_ZTOZFM },
            { CommandSet.Read_DTODFM, Command.READ_DTODFM },
            { CommandSet.Read_ZTOZFM, Command.READ_ZTOZFM },
            { CommandSet.SetDateTime, Command.SetDateTime }
        };

        /// <summary>
        /// No answer within Timeout, or an unreachable port, throws "PD".
        /// </summary>
        public void SDNP_REQUEST(UdpClient client, string command, ref object obj, bool check)
        {
            client.Client.ReceiveTimeout = Timeout;
            Request(delegate(byte[] frame)
            {
                try
                {
                    client.Send(frame, frame.Length);
                    IPEndPoint remote = null;
                    return client.Receive(ref remote);
                }
                catch (SocketException)
                {
                    throw new Exception("PD");
                }
            }, command, ref obj, check);
        }

        /// <summary>
        /// obj carries the argument in and the parsed answer out. exchange sends one frame and
        /// returns the answer frame.
        /// </summary>
        protected void Request(Func<byte[], byte[]> exchange, string command, ref object obj, bool check)
        {
            string argument = Convert.ToString(obj);
            string code;
            switch (command)
            {
                case CommandSet.SIGN:
                    obj = ToRecord(typeof(Signature), Sign(exchange, argument, check));
                    break;
                case CommandSet.ZReport:
                    obj = ToRecord(typeof(Signature), Send(exchange, Command.XZREPORT, "Z", check));
                    break;
                case CommandSet.XReport:
                    obj = Send(exchange, Command.XZREPORT, "X", check);
                    break;
                case Command.FetchSign:
                    obj = ToRecord(typeof(Signature), Send(exchange, Command.FetchSign, argument, check));
                    break;
                case CommandSet.FetchZ:
                    obj = ToRecord(typeof(Signature), Send(exchange, Command.READ_CLOSURE, argument, check));
                    break;
                case CommandSet.ZSignCount:
                    obj = ToRecord(typeof(SummaryStatusInfo), Send(exchange, Command.Z_SIGN_COUNT, "", check));
                    break;
                case CommandSet.GetHeader:
                    obj = ToRecord(typeof(myHeaderInfo), Send(exchange, Command.GetHeader, "", check));
                    break;
                case CommandSet.SetHeader:
                    obj = Send(exchange, Command.SetHeader, FromRecord(obj), check);
                    break;
                default:
                    if (!m_textCommands.TryGetValue(command, out code)) throw new Exception("Unsupported command: " + command);
                    obj = Send(exchange, code, argument, check);
                    break;
            }
        }

        /// <summary>
        /// Sends the document in SIGN_START, SIGN_TEXTBLOCK and SIGN_END blocks and returns the
        /// SIGN_END answer. When a block fails the device is told SIGN_ABORT and the failure is
        /// thrown on.
        /// </summary>
        private string Sign(Func<byte[], byte[]> exchange, string text, bool check)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            Send(exchange, Command.SIGN_START, data.Length.ToString(), check);
            try
            {
                for (int offset = 0; offset < data.Length; offset += BlockSize)
                {
                    byte[] block = new byte[Math.Min(BlockSize, data.Length - offset)];
                    Array.Copy(data, offset, block, 0, block.Length);
                    Send(exchange, Command.SIGN_TEXTBLOCK, block, check);
                }
                return Send(exchange, Command.SIGN_END, "", check);
            }
            catch (Exception)
            {
                try
                {
                    Send(exchange, Command.SIGN_ABORT, "", check);
                }
                catch (Exception)
                {
                    // The first failure is the one reported.
                }
                throw;
            }
        }

        private string Send(Func<byte[], byte[]> exchange, string code, string data, bool check)
        {
            return Send(exchange, code, Encoding.UTF8.GetBytes(data), check);
        }

        /// <summary>
        /// A malformed answer, a failed frame check or an answer to another code throws "PD";
        /// an error answer throws the device's text.
        /// </summary>
        private string Send(Func<byte[], byte[]> exchange, string code, byte[] data, bool check)
        {
            byte[] body = new byte[data.Length + 1];
            body[0] = (byte)code[0];
            data.CopyTo(body, 1);
            List<byte> frame = new List<byte>();
            frame.Add(STX);
            frame.AddRange(body);
            frame.Add(ETX);
            frame.AddRange(Encoding.ASCII.GetBytes(FrameCheck(body)));
            byte[] answer = exchange(frame.ToArray());
            if (answer.Length < 5 || answer[0] != STX || answer[answer.Length - 3] != ETX) throw new Exception("PD");
            byte[] answerBody = new byte[answer.Length - 4];
            Array.Copy(answer, 1, answerBody, 0, answerBody.Length);
            if (check && FrameCheck(answerBody) != Encoding.ASCII.GetString(answer, answer.Length - 2, 2)) throw new Exception("PD");
            string answerCode = ((char)answerBody[0]).ToString();
            string text = Encoding.UTF8.GetString(answerBody, 1, answerBody.Length - 1);
            if (answerCode == ErrorCode) throw new Exception(text);
            if (answerCode != code) throw new Exception("PD");
            return text;
        }

        private static string FrameCheck(byte[] body)
        {
            byte check = 0;
            foreach (byte b in body) check ^= b;
            return check.ToString("X2");
        }

        /// <summary>
        /// Fills a record's fields, in declaration order, from the answer's lines; an empty answer
        /// is null.
        /// </summary>
        private static object ToRecord(Type type, string text)
        {
            if (text.Length == 0) return null;
            object record = Activator.CreateInstance(type);
            string[] lines = text.Split('\n');
            FieldInfo[] fields = type.GetFields();
            for (int i = 0; i < fields.Length && i < lines.Length; i++)
            {
                fields[i].SetValue(record, Convert.ChangeType(lines[i], fields[i].FieldType));
            }
            return record;
        }

        private static string FromRecord(object record)
        {
            List<string> lines = new List<string>();
            foreach (FieldInfo field in record.GetType().GetFields())
            {
                lines.Add(Convert.ToString(field.GetValue(record)));
            }
            return string.Join("\n", lines.ToArray());
        }
    }
}
