/*
 * Lays out a pane holding a grouped text field for the export folder and a browse button that
 * opens a folder picker. The field starts from the logger configuration's ExportLocation, and
 * ExportPath reads it back trimmed with a trailing separator. The navigation and settings
 * overrides do nothing here, so the folder leaves the pane only through ExportPath.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Configuration;
using BelveLio;
using BelveLio.Settings;
using MobilePractices.OpenFileDialogEx;

namespace Caltetix.View.Dialog
{
	public class ExportFolderPane : DialogPane
	{
		private string _folderSeperator = "\\";
		private TextBox _folderField = new TextBox();
		private Button _browseButton = new Button();
		private GroupingPanel _exportFolderPane = null;

		#region Constructor

		public ExportFolderPane(Control myParent, DataLoggerConfig logger) : base(myParent, logger)
		{
			// Scales the inherited padding and height before InitControls uses them to place the
			// controls.
			_xPad = ScaleX(_xPad);
			_yPad = ScaleY(_yPad);
			_hite = ScaleY(_hite);

			InitControls();
			_folderField.Text = _dataLoggerCfg.ExportLocation;
			this.Visible = true;
		}
		#endregion

		#region UI inititalization

		private void InitControls()
		{
			_exportFolderPane = new GroupingPanel("Export Folder:", true);
			this.Controls.Add(_exportFolderPane);
			_exportFolderPane.Location = new Point(_xPad, ScaleY(5));
			_exportFolderPane.Visible = true;
			_exportFolderPane.Width = this.Width - _xPad * 2;

			_browseButton.Text = "...";
			_browseButton.Size = new Size(ScaleX(25), ScaleY(20));
			// The field takes the group width less the button and ScaleX(20): with ScaleX(5)
			// before the field and ScaleX(5) between field and button, ScaleX(10) remains after
			// the button.
			_folderField.Width = _exportFolderPane.Width - (_browseButton.Width + ScaleX(20));
			_folderField.Location = new Point(ScaleX(5), _yPad * 2);
			_browseButton.Location = new Point(_folderField.Right + ScaleX(5), _folderField.Top);
			_exportFolderPane.Controls.Add(_folderField);
			_exportFolderPane.Controls.Add(_browseButton);
			// The group's height ends _yPad below the button, so it follows the scaled control
			// sizes.
			_exportFolderPane.Height = _browseButton.Bottom + _yPad;

			_browseButton.Click += new EventHandler(_browseButton_Click);
		}
		#endregion UI inititalization

		#region Event Handlers
		private void _browseButton_Click(object sender, EventArgs e)
		{
			OpenFileDialogEx ofd = new OpenFileDialogEx();
			ofd.SelectionMode = OpenFileDialogEx.SelectionModes.OnlyFolderSelection;
			ofd.Text = "Select Export Folder";
			// Starts the picker at the folder in the field; a cancelled pick leaves the field
			// unchanged.
			ofd.InitialDirectory = _folderField.Text;
			if (ofd.ShowDialog() == DialogResult.OK)
				_folderField.Text = ofd.CurrentPath;
			ofd.Dispose();
		}
		#endregion Event Handlers

		#region abstract class implementations
		public override void setErrorMessage(string message)
		{
			this.errorMessageLabel.Text = message;
		}
		public override void NextButtonClickAction()
		{
		}
		public override void PreviousButtonClickAction()
		{
		}
		public override void setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels model)
		{
		}
		public override void UpdateSettings()
		{
		}
		#endregion abstract class implementations

		#region Properties
		/// <summary>
		/// The export file names are joined straight onto this path, so a non-empty path always
		/// ends with the folder separator.
		/// </summary>
		public string ExportPath
		{
			get
			{
				string path = _folderField.Text.Trim();
				// A field that is empty after trimming stays empty instead of becoming a lone
				// separator.
				if (path.Length > 0 && !path.EndsWith(_folderSeperator))
					path += _folderSeperator;
				return path;
			}
		}
		public string FolderSeperator
		{
			set { _folderSeperator = value; }
		}
		#endregion Properties
	}
}
