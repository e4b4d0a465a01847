/*
 * Dispatches on args[0] to one rapidsign method, passes it args[1] onward by position, and hands
 * its return value and the shared ref variables to Print. Methods that return nothing are reported
 * with the literal text "void". An exception from the call or from the dispatch itself, such as a
 * missing argument raising IndexOutOfRangeException or a bad bool for FSL_SetUploadParam, ends the
 * run with only its message printed.
 */
using System;
using rapidsign2;

/// <summary>
/// Plays the calling program: example FSL_name arguments... calls that method of rapidsign and
/// prints the return code and every ref value, or the exception's message.
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        rapidsign sign = new rapidsign();
        // These ref targets are shared by every case. A value the called method leaves alone
        // prints as empty (null) or 0.
        string s1 = null, s2 = null, s3 = null, s4 = null;
        int i1 = 0, i2 = 0;
        try
        {
            // With no arguments at all, args[0] itself throws, so only the exception's message is
            // printed.
            switch (args[0])
            {
                case "FSL_Command":
                    // The sign file argument is optional. With only four arguments in all, null is
                    // passed in its place.
                    Print(sign.FSL_Command(args[1], args[2], args[3], args.Length > 4 ? args[4] : null, ref s1, ref s2, ref s3, ref s4), s1, s2, s3, s4);
                    break;
                case "FSL_SignDocument":
                    Print(sign.FSL_SignDocument(args[1], args[2], args[3], ref s1, ref s2, ref s3, ref s4), s1, s2, s3, s4);
                    break;
                case "FSL_IssueZreport":
                    Print(sign.FSL_IssueZreport(args[1], args[2]));
                    break;
                case "FSL_PopupControl":
                    Print(sign.FSL_PopupControl(args[1], args[2]));
                    break;
                case "FSL_GetLostB":
                    Print(sign.FSL_GetLostB(args[1], args[2]));
                    break;
                case "FSL_GetLostC":
                    Print(sign.FSL_GetLostC(args[1], args[2]));
                    break;
                case "FSL_Refeed":
                    Print(sign.FSL_Refeed(args[1], args[2]));
                    break;
                case "FSL_Check":
                    sign.FSL_Check(args[1]);
                    Print("void");
                    break;
                case "FSL_Status":
                    Print(sign.FSL_Status(args[1], ref i1, ref i2), i1, i2);
                    break;
                case "FSL_GetMachineNo":
                    Print(sign.FSL_GetMachineNo(args[1], ref s1), s1);
                    break;
                case "FSL_SetUploadParam":
                    // bool.Parse accepts only "True" or "False" in any letter case, with
                    // surrounding whitespace allowed. Anything else throws FormatException, which
                    // the catch below reports.
                    sign.FSL_SetUploadParam(bool.Parse(args[1]), args[2], args[3]);
                    Print("void");
                    break;
                case "FSL_SetRegisterParam":
                    Print(sign.FSL_SetRegisterParam(args[1], args[2]));
                    break;
                case "FSL_SetBackupFolder":
                    sign.FSL_SetBackupFolder(args[1]);
                    Print("void");
                    break;
                case "FSL_DllVersion":
                    sign.FSL_DllVersion(ref s1);
                    Print("void", s1);
                    break;
                default:
                    Console.WriteLine("Unknown call: " + args[0]);
                    break;
            }
        }
        catch (Exception exc)
        {
            Console.WriteLine(exc.Message);
        }
    }

    /// <summary>
    /// For example, Print(0, "x", null) writes "return: 0", then "ref: x", then "ref: ", giving
    /// each ref value its own line in the order passed.
    /// </summary>
    private static void Print(object returned, params object[] refValues)
    {
        Console.WriteLine("return: " + returned);
        foreach (object value in refValues)
        {
            Console.WriteLine("ref: " + value);
        }
    }
}
