/*
 * Each call loads the whole file, and SetValue saves it back, so nothing is kept between calls and
 * every write rewrites the file. GetValue finds the entry through FindChild and returns its text
 * or null. SetValue finds or adds the section and the entry through FindChild and AddChild before
 * storing the value's text.
 */
using System.IO;
using System.Xml;

namespace rapidsign2
{
    /// <summary>
    /// Profile kept in an XML file of &lt;section name=".."&gt; elements holding
    /// &lt;entry name=".."&gt;value&lt;/entry&gt; elements. SetValue creates the file when it does not exist.
    /// </summary>
    public class Xml : Profile
    {
        public Xml(string fileName) : base(fileName)
        {
        }

        public override void SetValue(string section, string entry, object value)
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(Name))
            {
                doc.Load(Name);
            }
            else
            {
                doc.AppendChild(doc.CreateElement("profile"));
            }
            XmlElement sectionNode = FindChild(doc.DocumentElement, "section", section) ?? AddChild(doc.DocumentElement, "section", section);
            XmlElement entryNode = FindChild(sectionNode, "entry", entry) ?? AddChild(sectionNode, "entry", entry);
            // null is stored as an empty entry, which GetValue then returns as "" rather than
            // null, so the caller's default no longer applies.
            entryNode.InnerText = value == null ? "" : value.ToString();
            doc.Save(Name);
        }

        public override object GetValue(string section, string entry)
        {
            if (!File.Exists(Name)) return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(Name);
            // FindChild returns null for a null parent, so a missing section gives a null entry
            // instead of throwing.
            XmlElement entryNode = FindChild(FindChild(doc.DocumentElement, "section", section), "entry", entry);
            return entryNode == null ? null : entryNode.InnerText;
        }

        private static XmlElement FindChild(XmlElement parent, string tag, string name)
        {
            if (parent == null) return null;
            // GetElementsByTagName searches all descendants, not only direct children, and the
            // first match in document order wins.
            foreach (XmlElement child in parent.GetElementsByTagName(tag))
            {
                if (child.GetAttribute("name") == name) return child;
            }
            return null;
        }

        private static XmlElement AddChild(XmlElement parent, string tag, string name)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(tag);
            child.SetAttribute("name", name);
            parent.AppendChild(child);
            return child;
        }
    }
}
