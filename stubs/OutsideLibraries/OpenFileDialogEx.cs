// Stand-in for MobilePractices.OpenFileDialogEx (a file and folder picker for handhelds):
// hands on to Windows Forms' own OpenFileDialog (files) and FolderBrowserDialog (folders).
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace MobilePractices.OpenFileDialogEx
{
	public class OpenFileDialogEx : Component
	{
		/// <summary>
		/// What the user picks: a file (the default) or a folder.
		/// </summary>
		public enum SelectionModes
		{
			FileOnly,
			OnlyFolderSelection
		}

		private SelectionModes _selectionMode = SelectionModes.FileOnly;
		private string _text = "";
		private string _initialDirectory = "";
		private string _filter = "";
		private string _fileName = "";
		private string _currentPath = "";

		public SelectionModes SelectionMode
		{
			set { _selectionMode = value; }
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public string InitialDirectory
		{
			set { _initialDirectory = value; }
		}

		/// <summary>
		/// A pattern such as "*.lvde", or a Windows Forms filter ("description|pattern").
		/// </summary>
		public string Filter
		{
			set { _filter = value; }
		}

		/// <summary>
		/// The chosen file, with its path.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		/// <summary>
		/// The chosen folder, or the folder of the chosen file.
		/// </summary>
		public string CurrentPath
		{
			get { return _currentPath; }
		}

		public DialogResult ShowDialog()
		{
			DialogResult dr;
			if (_selectionMode == SelectionModes.OnlyFolderSelection)
			{
				using (FolderBrowserDialog fbd = new FolderBrowserDialog())
				{
					fbd.Description = _text;
					fbd.SelectedPath = _initialDirectory;
					dr = fbd.ShowDialog();
					if (dr == DialogResult.OK)
						_currentPath = fbd.SelectedPath;
				}
				return dr;
			}

			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				ofd.Title = _text;
				ofd.InitialDirectory = _initialDirectory;
				ofd.FileName = _fileName;
				// A new name may be typed, e.g. to rename a file before it is written.
				ofd.CheckFileExists = false;
				if (_filter.Length > 0)
					ofd.Filter = _filter.IndexOf('|') < 0 ? _filter + "|" + _filter : _filter;
				dr = ofd.ShowDialog();
				if (dr == DialogResult.OK)
				{
					_fileName = ofd.FileName;
					_currentPath = Path.GetDirectoryName(ofd.FileName);
				}
			}
			return dr;
		}
	}
}
