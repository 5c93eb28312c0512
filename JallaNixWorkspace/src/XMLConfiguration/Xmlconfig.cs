using System;
using System.IO;
using System.Xml;
using JallaNix.Workspace.Configuration;

namespace JallaNix.XMLConfiguration
{
	/// <summary>
	/// An XML settings file: a tree of elements under one root, reached through Settings.
	/// The file last loaded or saved is the current file used by Commit, GetPath and GetFile.
	/// </summary>
	public class Xmlconfig
	{
		private XmlDocument _doc = new XmlDocument();
		private string _file = null;

		/// <summary>
		/// an empty document with no current file; NewXml gives it a root
		/// </summary>
		public Xmlconfig()
		{
		}

		/// <summary>
		/// loads the file; throws when it is missing or not XML, unless create is set and the file is missing
		/// </summary>
		public Xmlconfig(string fullFileName, bool create)
		{
			if (create && !File.Exists(fullFileName))
			{
				NewXml("configuration");
				Save(fullFileName);
				return;
			}
			_doc.Load(fullFileName);
			_file = fullFileName;
		}

		/// <summary>
		/// the root element
		/// </summary>
		public ConfigSetting Settings
		{
			get { return new ConfigSetting(_doc.DocumentElement); }
		}

		/// <summary>
		/// replaces the document with an empty root element
		/// </summary>
		public bool NewXml(string rootElement)
		{
			_doc = new XmlDocument();
			_doc.AppendChild(_doc.CreateElement(rootElement));
			_file = null;
			return true;
		}

		/// <summary>
		/// writes the document to the file, which becomes the current file
		/// </summary>
		public bool Save(string fullFileName)
		{
			try
			{
				_doc.Save(fullFileName);
			}
			catch (Exception e)
			{
				throw new CaltetixConfigurationException("Error saving " + fullFileName + ": " + e.Message);
			}
			_file = fullFileName;
			return true;
		}

		/// <summary>
		/// writes the document back to the current file
		/// </summary>
		public bool Commit()
		{
			if (_file == null)
				return false;
			return Save(_file);
		}

		/// <summary>
		/// removes the elements that hold nothing: no child elements and no attributes
		/// </summary>
		public void Clean()
		{
			Settings.Clean();
		}

		/// <summary>
		/// folder of the current file with its trailing separator ('\' or '/')
		/// </summary>
		public string GetPath()
		{
			return _file.Substring(0, LastSeparator() + 1);
		}

		/// <summary>
		/// name of the current file without its folder
		/// </summary>
		public string GetFile()
		{
			return _file.Substring(LastSeparator() + 1);
		}

		private int LastSeparator()
		{
			return _file.LastIndexOfAny(new char[] { '\\', '/' });
		}
	}
}
