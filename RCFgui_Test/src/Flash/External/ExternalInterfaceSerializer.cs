/*
 * Converts between .NET values and the XML that Flash's ExternalInterface exchanges: EncodeInvoke
 * and EncodeResult build strings sent to a movie, and DecodeInvoke and DecodeResult parse what it
 * sends back. Both directions recurse through EncodeValue and DecodeValue, so nested arrays and
 * objects decode as ArrayList and Hashtable. No state is kept between calls.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security;
using System.Text;
using System.Xml;

namespace Flash.External {
	
	//##############################################################################
	
	/// <summary>
	/// The XML of Flash's ExternalInterface: an invoke is
	/// &lt;invoke name=".." returntype="xml"&gt;&lt;arguments&gt;..&lt;/arguments&gt;&lt;/invoke&gt;
	/// and each value is one of string, number, true, false, null, undefined, array (an
	/// ArrayList) and object (a Hashtable), arrays and objects holding property elements.
	/// </summary>
	public static class ExternalInterfaceSerializer {
		
		//==========================================================================
		
		public static string EncodeInvoke(string functionName, object[] arguments) {
			StringBuilder sb = new StringBuilder();
			// The name goes into an attribute, so it is escaped like every string and key; a null
			// arguments array still yields an empty arguments element.
			sb.Append("<invoke name=\"").Append(SecurityElement.Escape(functionName)).Append("\" returntype=\"xml\"><arguments>");
			if (arguments != null) {
				foreach (object value in arguments)
					sb.Append(EncodeValue(value));
			}
			return sb.Append("</arguments></invoke>").ToString();
		}
		
		public static string EncodeResult(object value) {
			return EncodeValue(value);
		}
		
		public static ExternalInterfaceCall DecodeInvoke(string xml) {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			XmlElement invoke = doc.DocumentElement;
			ArrayList arguments = new ArrayList();
			XmlElement argumentsNode = invoke["arguments"];
			if (argumentsNode != null) {
				foreach (XmlNode node in argumentsNode.ChildNodes) {
					// Only element children are decoded, so whitespace between arguments adds
					// nothing.
					if (node is XmlElement)
						arguments.Add(DecodeValue((XmlElement)node));
				}
			}
			return new ExternalInterfaceCall(invoke.GetAttribute("name"), arguments.ToArray());
		}
		
		public static object DecodeResult(string xml) {
			// An empty or null reply decodes to null instead of failing in LoadXml.
			if (string.IsNullOrEmpty(xml))
				return null;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return DecodeValue(doc.DocumentElement);
		}
		
		//==========================================================================
		
		private static string EncodeValue(object value) {
			if (value == null)
				return "<null/>";
			// bool and string are tested before IConvertible, which both implement; otherwise true
			// would go out as the number 1.
			if (value is bool)
				return (bool)value ? "<true/>" : "<false/>";
			if (value is string)
				return "<string>" + SecurityElement.Escape((string)value) + "</string>";
			if (value is IDictionary) {
				StringBuilder sb = new StringBuilder("<object>");
				foreach (DictionaryEntry entry in (IDictionary)value)
					sb.Append("<property id=\"").Append(SecurityElement.Escape(entry.Key.ToString())).Append("\">").Append(EncodeValue(entry.Value)).Append("</property>");
				return sb.Append("</object>").ToString();
			}
			if (value is IList) {
				StringBuilder sb = new StringBuilder("<array>");
				IList list = (IList)value;
				// The index becomes the property id: a list of "a" and 2 gives property 0 holding
				// a string and property 1 holding a number.
				for (int i = 0; i < list.Count; i++)
					sb.Append("<property id=\"").Append(i).Append("\">").Append(EncodeValue(list[i])).Append("</property>");
				return sb.Append("</array>").ToString();
			}
			if (value is IConvertible && !(value is char) && !(value is DateTime))
				return "<number>" + Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "</number>";
			return "<string>" + SecurityElement.Escape(value.ToString()) + "</string>";
		}
		
		private static object DecodeValue(XmlElement node) {
			switch (node.Name) {
				case "string":
					return node.InnerText;
				case "number":
					// Numbers always come back as double, so an int 3 returns as 3.0.
					return double.Parse(node.InnerText, CultureInfo.InvariantCulture);
				case "true":
					return true;
				case "false":
					return false;
				case "array":
					ArrayList array = new ArrayList();
					// Elements are taken in document order; their ids are not read.
					foreach (XmlElement property in node.SelectNodes("property"))
						array.Add(DecodeValue((XmlElement)property.FirstChild));
					return array;
				case "object":
					Hashtable table = new Hashtable();
					foreach (XmlElement property in node.SelectNodes("property"))
						table[property.GetAttribute("id")] = DecodeValue((XmlElement)property.FirstChild);
					return table;
				default:
					// null and undefined
					return null;
			}
		}
		
		//==========================================================================
		
	} // class ExternalInterfaceSerializer
	
	//##############################################################################
	
} // namespace Flash.External
