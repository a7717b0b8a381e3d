/*
 * Writes and reads named child elements and decodes base64 text; every WriteNode overload ends in
 * the first one, which makes the element in the parent's document and appends it. Numbers are
 * written and read with the invariant culture, so a saved file reads back the same on any locale.
 */
using System;
using System.Xml;

public class XMLHelper {
	public static XmlElement WriteNode(XmlNode parent, string name) {
		// A document's OwnerDocument is null, so when the parent is the document itself it is used
		// to create the element.
		XmlDocument doc = parent as XmlDocument;
		if (doc == null) {
			doc = parent.OwnerDocument;
		}
		XmlElement node = doc.CreateElement(name);
		parent.AppendChild(node);
		return node;
	}

	public static XmlElement WriteNode(XmlNode parent, string name, string value) {
		XmlElement node = WriteNode(parent, name);
		// A null value writes an empty element, which reads back as an empty string rather than
		// null.
		node.InnerText = value == null ? string.Empty : value;
		return node;
	}

	public static XmlElement WriteNode(XmlNode parent, string name, int value) {
		return WriteNode(parent, name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static XmlElement WriteNode(XmlNode parent, string name, long value) {
		return WriteNode(parent, name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static bool NodeExists(XmlNode node, string name) {
		return node.SelectSingleNode(name) != null;
	}

	// Absent nodes read as null.
	public static string ReadStringNode(XmlNode node, string name) {
		XmlNode child = node.SelectSingleNode(name);
		if (child == null) {
			return null;
		}
		return child.InnerText;
	}

	// Absent or unreadable nodes read as 0.
	public static int ReadIntNode(XmlNode node, string name) {
		int result;
		// Integer style allows surrounding spaces and a leading sign, so " -7 " reads as -7.
		int.TryParse(ReadStringNode(node, name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result);
		return result;
	}

	public static long ReadLongNode(XmlNode node, string name) {
		long result;
		long.TryParse(ReadStringNode(node, name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result);
		return result;
	}

	public static string DecodeFrom64(string encoded) {
		return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
	}

	public static string DecodeAsciiFrom64(string encoded) {
		// Bytes above 127 come out as '?' here, unlike the UTF-8 variant above.
		return System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(encoded));
	}
}
