using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace JallaNix.XMLConfiguration
{
	/// <summary>
	/// One element of an Xmlconfig. Its value is kept in the attribute "value".
	/// </summary>
	public class ConfigSetting
	{
		private const string VALUE_ATTR = "value";
		private XmlElement _element;

		internal ConfigSetting(XmlElement element)
		{
			_element = element;
		}

		/// <summary>
		/// the element at a '/'-separated path below this one; missing elements are created,
		/// and a segment "name##" always appends a new element "name"
		/// </summary>
		public ConfigSetting this[string path]
		{
			get
			{
				XmlElement current = _element;
				foreach (string segment in path.Split('/'))
				{
					if (segment.Length == 0)
						continue;
					XmlElement next = null;
					string name = segment;
					if (segment.EndsWith("##"))
						name = segment.Substring(0, segment.Length - 2);
					else
						next = FirstChild(current, name);
					if (next == null)
					{
						next = current.OwnerDocument.CreateElement(name);
						current.AppendChild(next);
					}
					current = next;
				}
				return new ConfigSetting(current);
			}
		}

		public string Name
		{
			get { return _element.Name; }
		}

		/// <summary>
		/// the value, "" when unset; setting null or "" removes it
		/// </summary>
		public string Value
		{
			get { return _element.GetAttribute(VALUE_ATTR); }
			set
			{
				if (String.IsNullOrEmpty(value))
					_element.RemoveAttribute(VALUE_ATTR);
				else
					_element.SetAttribute(VALUE_ATTR, value);
			}
		}

		/// <summary>
		/// true only for "true" in any case
		/// </summary>
		public bool BoolValue
		{
			get { return String.Compare(Value, "true", StringComparison.OrdinalIgnoreCase) == 0; }
			set { Value = value.ToString(); }
		}

		public int IntValue
		{
			get { return ValueToInt(0); }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public double DoubleValue
		{
			get { return ValueToDouble(0); }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		public int ValueToInt(int defaultValue)
		{
			int result;
			if (Int32.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		public double ValueToDouble(double defaultValue)
		{
			double result;
			if (Double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		public string StringValue(string defaultValue)
		{
			string val = Value;
			return (val == "") ? defaultValue : val;
		}

		/// <summary>
		/// the direct child elements with this name, in document order
		/// </summary>
		public List<ConfigSetting> GetNamedChildren(string name)
		{
			List<ConfigSetting> children = new List<ConfigSetting>();
			foreach (XmlNode node in _element.ChildNodes)
				if (node is XmlElement && node.Name == name)
					children.Add(new ConfigSetting((XmlElement)node));
			return children;
		}

		public void RemoveChildren()
		{
			List<XmlElement> children = new List<XmlElement>();
			foreach (XmlNode node in _element.ChildNodes)
				if (node is XmlElement)
					children.Add((XmlElement)node);
			foreach (XmlElement child in children)
				_element.RemoveChild(child);
		}

		/// <summary>
		/// the attribute's value, "" when absent
		/// </summary>
		public string GetAttributeValue(string name)
		{
			return _element.GetAttribute(name);
		}

		public void SetAttributeValue(string name, string value)
		{
			_element.SetAttribute(name, value ?? "");
		}

		/// <summary>
		/// removes the child elements (at any depth) that hold no element and no attribute
		/// </summary>
		internal void Clean()
		{
			List<XmlElement> empty = new List<XmlElement>();
			foreach (XmlNode node in _element.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
					continue;
				ConfigSetting setting = new ConfigSetting(child);
				setting.Clean();
				if (!setting.HasChildElements() && !child.HasAttributes)
					empty.Add(child);
			}
			foreach (XmlElement child in empty)
				_element.RemoveChild(child);
		}

		private bool HasChildElements()
		{
			return FirstChild(_element, null) != null;
		}

		/// <summary>
		/// first child element with this name (any name when null)
		/// </summary>
		private static XmlElement FirstChild(XmlElement parent, string name)
		{
			foreach (XmlNode node in parent.ChildNodes)
				if (node is XmlElement && (name == null || node.Name == name))
					return (XmlElement)node;
			return null;
		}
	}
}
