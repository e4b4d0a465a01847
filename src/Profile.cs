using System;

namespace rapidsign2
{
    /// <summary>
    /// A settings store of sections and entries kept at Name. A missing entry reads back as the
    /// default given by the caller.
    /// </summary>
    public abstract class Profile
    {
        private readonly string m_name;

        protected Profile(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
        }

        public abstract void SetValue(string section, string entry, object value);

        /// <summary>
        /// Returns null when the store, the section or the entry does not exist.
        /// </summary>
        public abstract object GetValue(string section, string entry);

        public string GetValue(string section, string entry, string defaultValue)
        {
            object value = GetValue(section, entry);
            return value == null ? defaultValue : value.ToString();
        }

        public bool GetValue(string section, string entry, bool defaultValue)
        {
            object value = GetValue(section, entry);
            return value == null ? defaultValue : Convert.ToBoolean(value);
        }
    }
}
