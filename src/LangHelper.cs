using System.Globalization;
using System.Resources;

namespace rapidsign2
{
    /// <summary>
    /// Localized messages. The texts live in LangHelper.resx; a language is added as
    /// LangHelper.&lt;culture&gt;.resx and chosen by Set_Language.
    /// </summary>
    static class LangHelper
    {
        private static readonly ResourceManager m_resources = new ResourceManager("rapidsign2.LangHelper", typeof(LangHelper).Assembly);
        private static CultureInfo m_culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// A language without its own resource file gets the neutral (English) texts.
        /// </summary>
        public static void Set_Language(string language)
        {
            m_culture = new CultureInfo(language);
        }

        public static string PrinterConnectFailure
        {
            get { return m_resources.GetString("PrinterConnectFailure", m_culture); }
        }
    }
}
