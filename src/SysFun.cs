using System;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualBasic;

namespace rapidsign2
{
    /// <summary>
    /// Immutable description of a single profile change: its kind, section, entry and value.
    /// </summary>
    public class ProfileChangedArgs : EventArgs
    {
        private readonly ProfileChangeType m_changeType;
        private readonly string m_section;
        private readonly string m_entry;
        private readonly object m_value;

        public ProfileChangedArgs(ProfileChangeType changeType, string section,
                                  string entry, object value)
        {
            m_changeType = changeType;
            m_section = section;
            m_entry = entry;
            m_value = value;
        }

        public ProfileChangeType ChangeType
        {
            get { return m_changeType; }
        }

        public string Section
        {
            get { return m_section; }
        }

        public string Entry
        {
            get { return m_entry; }
        }

        public object Value
        {
            get { return m_value; }
        }
    }

    /// <summary>
    /// Adds a writable Cancel flag to the change data. It starts false, and a handler may set it.
    /// </summary>
    public class ProfileChangingArgs : ProfileChangedArgs
    {
        private bool m_cancel;

        public ProfileChangingArgs(ProfileChangeType changeType, string section,
                                   string entry, object value)
            : base(changeType, section, entry, value)
        {
        }

        public bool Cancel
        {
            get { return m_cancel; }
            set { m_cancel = value; }
        }
    }
}
