using System;
using System.Xml;

namespace IXVALIN
{
    /// <summary>
    /// A settings file: a root element whose children are named by key, e.g.
    /// &lt;Radio&gt;&lt;SerialPort&gt;COM3&lt;/SerialPort&gt;&lt;/Radio&gt;. A missing key reads as "".
    /// </summary>
    public class XmlDoc
    {
        private XmlDocument _doc;

        public XmlDoc(string path)
        {
            _doc = new XmlDocument();
            _doc.Load(path);
        }

        public XmlDoc(XmlDocument doc)
        {
            _doc = doc;
        }

        /// <summary>
        /// Returns null when the text does not parse.
        /// </summary>
        public static XmlDoc FromXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return null;
            }
            return new XmlDoc(doc);
        }

        public bool Save(string path)
        {
            try
            {
                _doc.Save(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The text of the first element named name, or "".
        /// </summary>
        public string GetValue(string name)
        {
            XmlNodeList nodes = _doc.GetElementsByTagName(name);
            if (nodes.Count > 0)
                return nodes[0].InnerText;
            return "";
        }

        public bool GetBool(string name)
        {
            return Numeric.ToBool(GetValue(name));
        }

        public int GetInt(string name)
        {
            return Numeric.ToInt(GetValue(name));
        }
    }
}
