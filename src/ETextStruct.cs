namespace rapidsign2
{
    /// <summary>
    /// The amounts SysFun.CheckEText found in a document; zero when the document has no such line.
    /// They go into the document's E file.
    /// </summary>
    struct ETextStruct
    {
        public decimal Total;
        public decimal Gst;
    }
}
