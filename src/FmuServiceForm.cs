/*
 * Lists the service commands, and on Run turns the argument text into the value the chosen command
 * sends. It passes that value to rapidsign's ExecuteMCommand with the stored device and frame
 * checks on, then fills the result box. sPrinter and ODevice are public fields that btnRun_Click
 * uses, so whoever opens the form has to set them before Run is clicked. A malformed argument is
 * reported before anything reaches the device, and "PD" from the call is shown as the localized
 * connection failure text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using rapidsign2;

namespace Fmu
{
    /// <summary>
    /// The device's service panel: runs one service command at a time over the open connection
    /// and shows the answer or the error text.
    /// </summary>
    public partial class FmuServiceForm : Form
    {
        public rapidsign sPrinter;
        public object ODevice;

        /// <summary>
        /// The commands that no FSL_ call reaches, and the read-only ones.
        /// </summary>
        private static readonly string[] m_commands =
        {
            CommandSet.XReport, CommandSet.Version, CommandSet.STATUS, CommandSet.MachineNum, CommandSet.ZSignCount,
            CommandSet.Print_DTODFM, CommandSet.Print_ZTOZFM, CommandSet.Read_DTODFM, CommandSet.Read_ZTOZFM,
            CommandSet.SetDateTime, CommandSet.GetHeader, CommandSet.SetHeader
        };

        public FmuServiceForm()
        {
            InitializeComponent();
            lstCommands.Items.AddRange(m_commands);
            // Selecting the first entry keeps SelectedItem non-null, which btnRun_Click casts
            // without a check.
            lstCommands.SelectedIndex = 0;
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            string command = (string)lstCommands.SelectedItem;
            object obj;
            // Trim removes surrounding whitespace, including a trailing newline typed in the
            // multiline box, before parsing.
            string error = ParseArgument(command, txtArgument.Text.Trim(), out obj);
            // The call's return is used as the error text, empty meaning success, and obj as the
            // answer.
            if (error.Length == 0) error = sPrinter.ExecuteMCommand(ODevice, command, ref obj, true);
            if (error == "PD") error = LangHelper.PrinterConnectFailure;
            txtResult.Text = error.Length > 0 ? error : ToText(obj);
        }

        /// <summary>
        /// Returns an error text for a malformed argument, else "" with obj set to what the command
        /// sends.
        /// </summary>
        private static string ParseArgument(string command, string text, out object obj)
        {
            obj = text;
            switch (command)
            {
                case CommandSet.Print_DTODFM:
                case CommandSet.Read_DTODFM:
                    // For example, "010124-310124" splits into two bounds, each parsed exactly as
                    // ddMMyy. "010124" alone, or a text with three parts, fails.
                    if (!IsRange(text, bound => IsDate(bound, "ddMMyy"))) return "A date range is expected as ddMMyy-ddMMyy.";
                    break;
                case CommandSet.Print_ZTOZFM:
                case CommandSet.Read_ZTOZFM:
                    // For example, "3-7" passes, while "3-" fails because an empty bound does not
                    // parse as int.
                    if (!IsRange(text, bound => int.TryParse(bound, out _))) return "A Z range is expected as n-m.";
                    break;
                case CommandSet.SetDateTime:
                    if (!IsDate(text, "ddMMyyHHmm")) return "A date and time is expected as ddMMyyHHmm.";
                    break;
                case CommandSet.SetHeader:
                    // Carriage returns are dropped so that Windows line breaks from the text box
                    // give one element per line. An empty box still gives one empty line.
                    string[] lines = text.Replace("\r", "").Split('\n');
                    if (lines.Length > 6) return "At most six header lines are allowed.";
                    object header = new myHeaderInfo();
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Line i goes to field HeaderInfo(i+1), so the second line goes to
                        // HeaderInfo2. Fields past the line count keep the values a new
                        // myHeaderInfo has.
                        typeof(myHeaderInfo).GetField("HeaderInfo" + (i + 1)).SetValue(header, lines[i]);
                    }
                    obj = header;
                    break;
            }
            return "";
        }

        private static bool IsRange(string text, Predicate<string> isBound)
        {
            string[] bounds = text.Split('-');
            return bounds.Length == 2 && isBound(bounds[0]) && isBound(bounds[1]);
        }

        private static bool IsDate(string text, string format)
        {
            return DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }

        /// <summary>
        /// A string as it is; a record field by field.
        /// </summary>
        private static string ToText(object answer)
        {
            // Convert.ToString turns a null answer into "".
            if (answer == null || answer is string) return Convert.ToString(answer);
            List<string> lines = new List<string>();
            foreach (FieldInfo field in answer.GetType().GetFields())
            {
                // Writes one "Name: value" line per public field, for example "SignDate: 010124".
                lines.Add(field.Name + ": " + field.GetValue(answer));
            }
            return string.Join(Environment.NewLine, lines.ToArray());
        }
    }
}
