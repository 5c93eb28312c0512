/*
 * Collects export settings: a read-only preview of the date and time layout, the file format and
 * data separator, and three checkboxes for serial dates, column headers and metadata. InitControls
 * builds the three grouped panels and wires the handlers. InitParams then fills every control from
 * _dataLoggerCfg, computing _dateFormat and _timeFormat before it sets the file format, whose
 * TextChanged handler rebuilds the preview from them. Choosing VDV pins the preview to a fixed
 * layout and disables the checkboxes, and the properties read the controls back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Configuration;
using JallaNix.XMLConfiguration;
using BelveLio;
using BelveLio.utils;
using BelveLio.Settings;

namespace Caltetix.View.Dialog
{
	public class ExportOptionsPane : DialogPane
	{
		/// <summary>
		/// Date and time parts of the preview, built in InitParams from the logger's format types;
		/// they become "UNKNOWN" for a type with no case.
		/// </summary>
		private string _dateFormat = null;
		private string _timeFormat = null;
		private Label _formatField = new Label();
		private CheckBox _ordinalDateCheckBox = new CheckBox();
		private CheckBox _addColumnHeaderCheckBox = new CheckBox();
		private CheckBox _addMetaDataCheckBox = new CheckBox();
		private ComboBox _fileFormats = new ComboBox();
		private ComboBox _dataSeparatorOptions = new ComboBox();
		private GroupingPanel _exportDataFormatPane = null;
		private GroupingPanel _exportFileOptionsPane = null;
		private GroupingPanel _exportFormatOptionsPane = null;

		#region Constructor



		public ExportOptionsPane(Control myParent, JallaNix.Workspace.Configuration.DataLoggerConfig logger) : base(myParent, logger)
		{
			// Pads and height are scaled first, because InitControls derives every position and
			// size from them.
			_xPad = ScaleX(_xPad);
			_yPad = ScaleY(_yPad);
			_hite = ScaleY(_hite);

			// InitParams follows InitControls so that the handlers wired there update the preview
			// and checkbox states when it loads the stored values.
			InitControls();
			InitParams();
			this.Visible = true;
		}
		#endregion

		#region UI inititalization

		private void InitControls()
		{
			_exportDataFormatPane = new GroupingPanel("Export Data Format:", true);
			this.Controls.Add(_exportDataFormatPane);	
			_exportDataFormatPane.Location = new Point(_xPad, ScaleY(5));
			_exportDataFormatPane.Visible = true;
			_exportDataFormatPane.Controls.Add(_formatField);
			// Initial preview text, later replaced by UpdateFormatField or by the VDV case of the
			// file-format handler.
			_formatField.Text = "yyyy,DDD,HHmm,ss";
			_exportDataFormatPane.Width = this.Width - _xPad * 2;
			_formatField.Size = new Size(ScaleX(150), _hite + ScaleY(3));
			_formatField.TextAlign = ContentAlignment.MiddleCenter;
			_formatField.Location = new Point((_exportDataFormatPane.Width - _formatField.Width) / 2, _yPad * 2);
			_exportDataFormatPane.Height = _formatField.Bottom + _yPad;

			_exportFileOptionsPane = new GroupingPanel("Export File Format:", true);
			this.Controls.Add(_exportFileOptionsPane);
			_exportFileOptionsPane.Location = new Point(_xPad, _exportDataFormatPane.Bottom + (_yPad / 2));
			_exportFileOptionsPane.Visible = true;
			// VDV has no dot; the other entries carry one, which ExportFileFormat strips and
			// SetSelectedExportFormat adds.
			_fileFormats.Items.Add("VDV");
			_fileFormats.Items.Add(".CSV");
			_fileFormats.Items.Add(".DAT");
			_fileFormats.Items.Add(".TXT");
			_fileFormats.DropDownStyle = ComboBoxStyle.DropDownList;


			_exportFileOptionsPane.Width = this.Width - 2 * _xPad;
			_exportFileOptionsPane.Ypad = ScaleY(5);
			_exportFileOptionsPane.Xpad = ScaleX(5);
			_exportFileOptionsPane.InitialPad = ScaleY(20);
			_exportFileOptionsPane.InterPad = ScaleY(3);
			_exportFileOptionsPane.CtrlHite = ScaleY(15);
			_exportFileOptionsPane.CenterControls = true;
			_exportFileOptionsPane.ValueWidth = ScaleX(80);
			_exportFileOptionsPane.PropertyAlign = ContentAlignment.MiddleLeft;
			// Comma is offered only when the current culture's decimal separator is not a comma,
			// so decimal commas in values cannot be read as field breaks; otherwise Items[0] is
			// Semicolon.
			if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ",")
				_dataSeparatorOptions.Items.Add("Comma");
			_dataSeparatorOptions.Items.Add("Semicolon");
			_dataSeparatorOptions.Items.Add("Tab");
			_exportFileOptionsPane.AddPropertyDisplayRow("File Format: ", _fileFormats);
			_exportFileOptionsPane.AddPropertyDisplayRow("Data Separator: ", _dataSeparatorOptions);
			// Lines up the separator combo with the file-format combo, and right-aligns the
			// control held in its Tag with the one in the file-format combo's Tag.
			_dataSeparatorOptions.Left = _fileFormats.Left;
			((Control)_dataSeparatorOptions.Tag).Left = ((Control)_fileFormats.Tag).Right - ((Control)_dataSeparatorOptions.Tag).Width;
			_exportFileOptionsPane.Height = _dataSeparatorOptions.Bottom + _yPad;
			// Wired before InitParams sets the format, so the preview and checkbox states are
			// computed once the stored format is applied.
			_fileFormats.TextChanged += new EventHandler(_fileFormats_TextChanged);
		
			_exportFormatOptionsPane = new GroupingPanel("Export Format Options:", true);
			this.Controls.Add(_exportFormatOptionsPane);
			_exportFormatOptionsPane.Location = new Point(_xPad, _exportFileOptionsPane.Bottom + _yPad);
			_exportFormatOptionsPane.Visible = true;
			_ordinalDateCheckBox.Text = "Dates in Serial Date (Y1900) format";
			_addColumnHeaderCheckBox.Text = "Add column header to export file";
			_addMetaDataCheckBox.Text = "Add meta data to export file";
			_exportFormatOptionsPane.Width = this.Width - 2 * _xPad;
			
			_exportFormatOptionsPane.Ypad = ScaleY(5);
			_exportFormatOptionsPane.Xpad = ScaleX(5);
			_exportFormatOptionsPane.InitialPad = ScaleY(20);
			_exportFormatOptionsPane.InterPad = ScaleY(3);
			_exportFormatOptionsPane.CtrlHite = ScaleY(15);
			_exportFormatOptionsPane.CenterControls = true;
			_exportFormatOptionsPane.ValueWidth = ScaleX(185);

			_exportFormatOptionsPane.AddPropertyDisplayRow("", _ordinalDateCheckBox);
			_exportFormatOptionsPane.AddPropertyDisplayRow("", _addColumnHeaderCheckBox);
			_exportFormatOptionsPane.AddPropertyDisplayRow("", _addMetaDataCheckBox);

			_exportFormatOptionsPane.Height = _addMetaDataCheckBox.Bottom + _yPad;

			_ordinalDateCheckBox.CheckStateChanged += new EventHandler(_ordinalDateCheckBox_CheckStateChanged);

		}
	
		private void InitParams()
		{
			string sep = ",";
			// Example: a Julian date with HOUR_MINUTE time gives "yyyy,DDD" and "HHmm,ss", so the
			// preview reads "yyyy,DDD,HHmm,ss".
			switch (_dataLoggerCfg.DateFormatType)
			{
				case DateFormat.Type.DATE_FORMAT_JULIAN:
					_dateFormat = "yyyy,DDD";
					break;
				case DateFormat.Type.DATE_FORMAT_MMDD:
					_dateFormat = "yyyy" + sep + "mm" + sep + "dd";
					break;
				case DateFormat.Type.EUR_STYLE:
					_dateFormat = "dd" + sep + "mm" + sep + "yyyy";
					break;
				default:
					_dateFormat = "UNKNOWN";
					break;
			}
			switch (_dataLoggerCfg.TimeFormatType)
			{
				case TimeFormat.Type.HOUR_MINUTE:
					_timeFormat = "HHmm,ss";
					break;
				case TimeFormat.Type.HOUR_DOT_MINUTE:
					_timeFormat = "HH,mm,ss";
					break;
				
				case TimeFormat.Type.STANDARD_TIME:
					_timeFormat = "HH:mm:ss";
					break;
				default:
					_timeFormat = "UNKNOWN";
					break;
			}
			// Setting Checked may raise CheckStateChanged, whose handler uses _dateFormat and
			// _timeFormat, which are already set above.
			_ordinalDateCheckBox.Checked = _dataLoggerCfg.IsExportDateOrdinal;
			SetSelectedExportFormat(_dataLoggerCfg.ExportFileFormat);
			// A stored separator that is not in the list, such as Comma under a decimal-comma
			// culture, falls back to the first item.
			if (_dataSeparatorOptions.Items.Contains(_dataLoggerCfg.ExportSeparatorChar))
				_dataSeparatorOptions.Text = _dataLoggerCfg.ExportSeparatorChar;
			else
				_dataSeparatorOptions.Text = (string)_dataSeparatorOptions.Items[0];
			_addColumnHeaderCheckBox.Checked = _dataLoggerCfg.IsWriteFileHeadersEnabled;
			_addMetaDataCheckBox.Checked = _dataLoggerCfg.ExportMetaData;
		}
		/// <summary>
		/// Maps a stored format without a dot to its combo entry, e.g. "CSV" to ".CSV"; "VDV" stays
		/// as is, and any other value, null included, selects ".DAT".
		/// </summary>
		private void SetSelectedExportFormat(string format)
		{
			string frmt = "";
			switch (format)
			{
				case "VDV":
					frmt = format;
					break;
				case "CSV":
				case "DAT":
				case "TXT":
					frmt = "." + format;
					break;
				default:
					frmt = ".DAT";
					break;
			}
			_fileFormats.Text = frmt;
		}
		/// <summary>
		/// With serial dates the preview drops the date and time pattern entirely.
		/// </summary>
		private void UpdateFormatField()
		{
			if (_ordinalDateCheckBox.Checked)
				_formatField.Text = "yyyy, ordinal date (Y1900)";
			else
				_formatField.Text = _dateFormat + "," + _timeFormat;	
		}
		#endregion UI inititalization

		#region Event Handlers
		/// <summary>
		/// The VDV preview is fixed, so toggling the checkbox leaves it alone.
		/// </summary>
		private void _ordinalDateCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			if (_fileFormats.Text != "VDV")
			{
				UpdateFormatField();
			}

		}
		/// <summary>
		/// The preview is rebuilt first and then overwritten for VDV, whose layout is fixed; the
		/// three checkboxes are enabled only for the non-VDV formats.
		/// </summary>
		private void _fileFormats_TextChanged(object sender, EventArgs e)
		{
			bool tf = true;
			string str = ((ComboBox)sender).Text;
			UpdateFormatField();
			if (_fileFormats.Text == "VDV")
			{
				_formatField.Text = "yyyy,DDD,HHmm,ss";
				tf = false;
			}
			_ordinalDateCheckBox.Enabled = tf;
			_addColumnHeaderCheckBox.Enabled = tf;
			_addMetaDataCheckBox.Enabled = tf;
		}
		#endregion Event Handlers

		#region abstract class implementations
		public override void setErrorMessage(string message)
		{
			this.errorMessageLabel.Text = message;
		}
		/// <summary>
		/// The wizard navigation and settings hooks do nothing for this pane.
		/// </summary>
		public override void NextButtonClickAction()
		{
		}
		public override void PreviousButtonClickAction()
		{
		}
		public override void  setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels model)
		{
		}

		public override void UpdateSettings()
		{
		}
		
		#endregion abstract class implementations

		#region Properties

		public bool ColumnHeaderSelected
		{ get { return _addColumnHeaderCheckBox.Checked; }
		}
		/// <summary>
		/// Returns the name shown in the list ("Comma", "Semicolon" or "Tab"), not the separator
		/// character.
		/// </summary>
		public string DataSeparator
		{
			get { return _dataSeparatorOptions.Text; }
		}
		public string ExportFileFormat
		{
			get
			{
				string result = _fileFormats.Text;
				// Only the dotted entries have four characters, so ".CSV" becomes "CSV" while
				// "VDV" passes through unchanged.
				if (result.Length == 4)
					result = result.Substring(1);
				return result;
			}
		}
		public bool IncludeMetaData
		{
			get { return _addMetaDataCheckBox.Checked; }
		}
		public bool OrdinalDateFormatSelected
		{ get { return _ordinalDateCheckBox.Checked; }
		}
		#endregion properties
	}
}
