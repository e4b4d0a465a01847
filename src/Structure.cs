/*
 * Plain value types with public fields and no behavior: signature counters stored as text, six
 * numbered header font and text pairs with written and remaining counts, and a five-field
 * OVERLAPPED record.
 */
namespace rapidsign2
{
    struct SummaryStatusInfo
    {
        public string LastZClosureNumber;

        public string TotalProgressiveNumberOfSignatures;

        public string DialyNumberOfSignatures;

        public string CurrentSignatureBlockCount;

        public string RemainingDialySignatures;
    }

    struct myHeaderInfo
    {
        public string HeaderFont1;
        public string HeaderInfo1;
        public string HeaderFont2;
        public string HeaderInfo2;
        public string HeaderFont3;
        public string HeaderInfo3;
        public string HeaderFont4;
        public string HeaderInfo4;
        public string HeaderFont5;
        public string HeaderInfo5;
        public string HeaderFont6;
        public string HeaderInfo6;
        public int HeaderWritenCount;
        public int HeaderRemainingCount;

    }
    /// <summary>
    /// Structs use sequential layout by default, so these int fields keep their declaration order
    /// when passed to native code.
    /// </summary>
    struct OVERLAPPED
    {
        public int Internal;
        public int InternalHigh;
        public int Offset;
        public int OffsetHigh;
        public int hEvent;
    }
}
