/*
 * Renders an XmlDocument as indented text by writing it through an XmlWriter into an in-memory
 * StringWriter and returning what the buffer holds.
 */
using System.Windows.Forms;
using System.Web;
using System.Xml;
using System.IO;
using System.Text;

namespace RCFgui_Test
{
    /// <summary>
    /// Extension methods for UI.
    /// </summary>
    public static class Extensions
    {
        //pretty print XML
        public static string AsString(this XmlDocument xmlDoc)
        {
            using (var stringWriter = new StringWriter())
            {
                var settings = new XmlWriterSettings()
                {
                    Indent = true,
                    IndentChars = "  ", // default value is two spaces
                    Encoding = Encoding.UTF8
                }; 

                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlDoc.WriteTo(xmlWriter);
                    // Flushing before reading the buffer makes sure output the XmlWriter still
                    // holds reaches the StringWriter.
                    xmlWriter.Flush();
                    return stringWriter.GetStringBuilder().ToString();
                }
            }
        }


    }
}
