/*
 * Static helpers that add child elements, with optional text, and create or update attributes on
 * XML nodes.
 */
using System.Xml;
using System.Xml.XPath;

namespace SelnoVex
{
	/// <summary>
	/// Summary description for XmlUtil.
	/// </summary>
	internal sealed class XmlUtil
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated.
		/// </summary>
		private XmlUtil() {}

		public static XmlNode AppendElement(XmlNode node, string newElementName)
		{
			return AppendElement(node, newElementName, null);
		}
		
		public static XmlNode AppendElement(XmlNode node, string newElementName, string innerValue)
		{
			XmlNode newElement;
			// support either a document node or an element node
			if (node is XmlDocument)
				newElement = node.AppendChild(((XmlDocument)node).CreateElement(newElementName));
			else
				newElement = node.AppendChild(node.OwnerDocument.CreateElement(newElementName));

			// Null adds no text node, but an empty string still adds an empty one.
			if (innerValue != null)
				newElement.AppendChild(newElement.OwnerDocument.CreateTextNode(innerValue));

			return newElement;
		}

		public static XmlAttribute CreateAttribute(XmlDocument xmlDocument, string name, string value)
		{
			XmlAttribute attr = xmlDocument.CreateAttribute(name);
			attr.Value = value;
			return attr;
		}

		public static void SetAttribute(XmlNode node, string attributeName, string attributeValue)
		{
			// An existing attribute gets a new value instead of a duplicate being added.
			if (null != node.Attributes[attributeName])
				node.Attributes[attributeName].Value = attributeValue;
			else
				node.Attributes.Append(XmlUtil.CreateAttribute(node.OwnerDocument, attributeName, attributeValue));
		}
	}
}
