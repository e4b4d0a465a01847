/*
 * Declares fixed codes and shapes with no logic: single-character string codes in Command, longer
 * word codes in CommandSet, three small enums, and a RecRule struct that groups token flags,
 * lengths, decimal amounts and lookup tables. Nothing here holds shared mutable state or needs a
 * call order.
 */
using System;
using System.Collections.Generic;

namespace rapidsign2
{
    static class Command
    {
       public const string FetchSign     = "$";

       /// <summary>
       /// Several codes here differ only by letter case (F/f, H/h, T/t, X/x, Z/z), so any match
       /// against them must be case-sensitive, as default string equality is.
       /// </summary>
       public const string TEST          = "F";
       public const string SetHeader     = "H";
       public const string GetHeader     = "h";
       public const string SetDateTime   = "T";
       public const string GetDateTime   = "t";
       public const string MachineNum    = "a";
       public const string DisplayInfo   = "7";
       public const string VERSION       = "v";
       public const string STATUS        = "?";
       public const string SIGN_START    = "{";
       public const string SIGN_BLOCK    = "*";
       public const string SIGN_TEXTBLOCK= "@";
       public const string SIGN_BASE64BLOCK= "&";
       public const string SIGN_END      = "}";
       public const string SIGN_ABORT    = "^";
       public const string READ_CLOSURE  = "R";
       public const string XZREPORT      = "x";
       public const string Z_SIGN_COUNT      = "Z";

       public const string X_RANGE_REPORT    = "X";
       public const string PRINT_DTODFM = "f";
       public const string  PRINT_ZTOZFM = "z";
       public const string READ_DTODFM = "m";
       public const string  READ_ZTOZFM = "n";
       public const string  VERFIYDEV = "c";
       public const string  READ_LOG_REPORT = "Q";
    }

    public static class CommandSet
    {
        /// <summary>
        /// ZReport "Z" is a prefix of ZZ and ZR, so telling these apart needs whole-string equality
        /// rather than a prefix test.
        /// </summary>
        public const string MachineNum  = "M";
        public const string STATUS      = "STATUS";
        public const string SIGN        = "S";
        public const string CONTROL     = "CTL";
        public const string ZReport     = "Z";
        public const string XReport     = "X";
        public const string Version     = "VERSION";
        public const string ZSignCount  = "ZZ";
        public const string FetchZ      = "ZR";
        public const string Print_DTODFM = "GETF";
        public const string  Print_ZTOZFM = "GETZ";
        public const string Read_DTODFM = "READF";
        public const string  Read_ZTOZFM = "READZ";
        public const string SetDateTime = "DATETIME";
        public const string SetHeader = "SETH";
        public const string GetHeader = "GETH";
        public const string Refeed = "REFEED";
    }

    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so reordering them changes their
    /// numbers.
    /// </summary>
    enum DateTimeFormat
    {
        ShortDate,
        Date,
        Time,
        DateTime,
        ShortDateTime
    }

    enum ETextMode
    {
        /// <summary>
        /// Values are pinned 0 to 3, so each number keeps its member even if the order changes;
        /// casting any other int still compiles and gives an unnamed value.
        /// </summary>
        Original   = 0,
        Source     = 1,
        SignSource = 2,
        FileData   = 3
    }

    enum FilePathMode
    {
        Date,
        None
    }

    /// <summary>
    /// A default RecRule has a null list and null dictionaries and zero amounts, and copying the
    /// struct shares the same list and dictionary instances between copies.
    /// </summary>
    struct RecRule
    {
        public bool HasToken;
        public bool HasTotal;
        public bool HasGST;
        public List<string> myList;
        public string myTotalToken;
        public string myGstToken;
        public int myTotalLength;
        public int myGstLength;
        public decimal myTotal;
        public decimal myGst;
        public Dictionary<string, string> fmuDic;
        public Dictionary<string, string> invoicePrinterDic;
    }
}
