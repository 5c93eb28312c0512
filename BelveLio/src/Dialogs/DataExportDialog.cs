/*
 * Lets the user export the data files marked "Yes" in the inherited table. For each marked file it
 * asks for a destination through SaveFileDlgEx, then either copies the files there or passes the
 * source and target lists to ExtendedFormattingDlg. Row i of _dataTab selects _fileInfo[i], so the
 * two must stay in the same order. The chosen folder is kept in _exportPath, so each later save
 * dialog opens where the previous one ended. Once the user opts for a common folder, the remaining
 * files go there with no further prompt.
 */
using System;
using System.Windows.Forms;
using BelveLio.utils;
using System.IO;
using System.Data;
using System.Collections.Generic;

namespace BelveLio.Dialogs
{
    public class DataExportDialog : DataFileSelectionDlg
	{
        private MenuItem menuCancel;
        private MenuItem menuExport;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Extension given to every target name unless _useFilesExtension is set. The Extension
        /// setter ignores an empty string.
        /// </summary>
        private string _extension = ".gkn";
        /// <summary>
        /// Metadata passed to ExtendedFormattingDlg. With the array constructor it is the first
        /// non-null entry.
        /// </summary>
        private MetaData _metaData = null;
        /// <summary>
        /// Second metadata entry, set only when both array entries are non-null. It is handed on as
        /// the formatting dialog's AltMeta.
        /// </summary>
        private MetaData _multiChanMetaData = null;
        /// <summary>
        /// When true, the selected files go through ExtendedFormattingDlg instead of a plain copy.
        /// </summary>
        protected bool _extendedFormating = false;
        protected bool _useFilesExtension = false;

        /// <summary>
        /// Every other constructor chains to this one, so the Cancel and Export menu items are
        /// always built.
        /// </summary>
        public DataExportDialog(string[] files, string name)
            : base(files, name, true)
        {
	        InitControls();
        }
        /// <summary>
        /// Passing true keeps each source file's own extension for its target instead of Extension.
        /// </summary>
        public DataExportDialog(string[] files, string name, bool useFilesExtension)
            : this(files, name)
        {
            _useFilesExtension = useFilesExtension;
        }

        public DataExportDialog(string[] files, string name, bool extendedFormat, MetaData metaData)
               : this(files, name)
        {
            _extendedFormating = extendedFormat;
            _metaData = metaData;
        }

        /// <summary>
        /// Expects at least two entries. For [a, null] the metadata is a with no second set; for
        /// [null, b] it is b, again with no second set; for [a, b] it is a, with b as the second
        /// set.
        /// </summary>
        public DataExportDialog(string[] files, string name, bool extendedFormat, MetaData[] metaData)
            : this(files, name, extendedFormat, metaData[0] ?? metaData[1])
        {
            _multiChanMetaData = (metaData[0] != null && metaData[1] != null ? metaData[1] : null);
        }
        
        public string ExportPath
        {
            get { return _exportPath; }
            // An empty string is ignored, so the last folder is kept; null is not filtered by this
            // check.
            set { if (value != "") _exportPath = value; }
        }

        public string Extension
        {
            get { return _extension; }
            set { if (value != "") _extension = value; }
        }

		/// <summary>
		/// Adds the two items to the inherited mainMenu1, Cancel first.
		/// </summary>
		private void InitControls()
		{
            this.Text = "Select File to Export";
            menuCancel = new MenuItem();
            menuExport = new MenuItem();

            mainMenu1.MenuItems.Add(menuCancel);
	        mainMenu1.MenuItems.Add(menuExport);

	        menuCancel.Text = "Cancel";
	        menuCancel.Click += new System.EventHandler(menuCancel_Click);

	        menuExport.Text = "Export";
	        menuExport.Click += new System.EventHandler(menuExport_Click);
        }

		private void menuCancel_Click(object sender, System.EventArgs e)
        {
            Close();
		}

		/// <summary>
		/// Collects source and target paths for the marked rows, asking for each target until a
		/// common folder is chosen, then exports them all and closes.
		/// </summary>
		private void menuExport_Click(object sender, System.EventArgs e)
        {            
            int selectCounter = 0;            
            string name = "";
            string ext = "";
            bool useCommonFolder = false;
            string fileName = "";

            List<string> outfiles = new List<string>();
            List<string> srcFiles = new List<string>();

            SaveFileDlgEx fDlg;

            // Counts the selected rows first so each save dialog is told whether more than one
            // file is being exported.
            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                if (((string)_dataTab.Rows[i][1]).Trim() == "Yes")
                    selectCounter++;           
            }

            for (int i = 0; i < _dataTab.Rows.Count; i++)
            {
                DataRow row = _dataTab.Rows[i];

                if (((string)row[1]).Trim() == "Yes")
                {
                    // Splits at the last dot: "run.dat" gives name "run" and ext ".dat", and with
                    // the default settings the target becomes "run.gkn".
                    name = _fileInfo[i].Name;
                    ext = name.Substring(name.LastIndexOf('.'));
                    name = name.Substring(0, name.LastIndexOf('.'));

                    ext = (_useFilesExtension ? ext : _extension);
                    fileName = name + ext;

                    // After the user picks a common folder, later files skip the prompt and keep
                    // name plus extension in the same _exportPath.
                    if (!useCommonFolder)
                    {
                        fDlg = new SaveFileDlgEx(selectCounter > 1);
                        fDlg.Folder = _exportPath;                            
                        fDlg.ControlBox = false;
                        fDlg.SaveWhat = "the data file";
                        fDlg.Extension = ext;
                        fDlg.MenuSaveLabel = "Select";
                        fDlg.FileName = name;

                        // Cancelling drops only this file; the loop goes on with the next selected
                        // row.
                        if (DialogResult.OK != fDlg.ShowDialog())
                        {
                            MessageBox.Show("No file selected!", "Unspecified Data File");
                            fDlg.Dispose();
                            continue;
                        }

                        if (!System.IO.Directory.Exists(fDlg.Folder))
                        {
                            name = fDlg.Folder;
                            // A trailing backslash is trimmed only for the message text; the
                            // folder created below is the dialog's value unchanged.
                            if (name[name.Length - 1] == '\\')
                                name = name.Substring(0, name.Length - 1);

                            DialogResult dRes = MessageBox.Show("The folder, \"" + name + "\" does not exist! Create?",
                                                                   "Folder non-existent",
                                                                   MessageBoxButtons.YesNo,
                                                                   MessageBoxIcon.Warning,
                                                                   MessageBoxDefaultButton.Button2);

                            // Declining ends the whole export at once: no file is copied, not even
                            // those already chosen, and this dialog stays open.
                            if (dRes == DialogResult.No)
                            {
                                fDlg.Dispose();
                                return;
                            }
                            else
                                System.IO.Directory.CreateDirectory(fDlg.Folder);
                        }

                        // Remembering the folder makes it the starting point for the next save
                        // dialog and the base path for common-folder targets.
                        _exportPath = fDlg.Folder;
                        useCommonFolder = fDlg.UseCommonFolder;
                        // The name from the dialog replaces the one built from the source file.
                        fileName = fDlg.FileName;
                        fDlg.Dispose();                            
                    }

                    outfiles.Add(_exportPath + fileName);
                    srcFiles.Add(_fileInfo[i].FullName);
                }
            }


            // Reached when nothing was marked or every save dialog was cancelled; the dialog stays
            // open.
            if (outfiles.Count == 0)
            {
                MessageBox.Show("No files selected for export!", "Unspecified Data File");                    
                return;
            }



            if (_extendedFormating)
            {
                // The source and target lists are index-aligned, one pair per exported file.
                ExtendedFormattingDlg dlg = new ExtendedFormattingDlg(srcFiles, outfiles, _metaData);
                dlg.AltMeta = _multiChanMetaData;
                dlg.ShowDialog();
                dlg.Dispose();
            }
            else
            {                    
                for (int i = 0; i < outfiles.Count; i++)
                {
                    // A target that is the source file itself needs no copy.
                    if (string.Compare(srcFiles[i], Path.GetFullPath(outfiles[i]), true) == 0)
                        continue;
                    // File.Copy without an overwrite flag throws if the target exists, so any old
                    // file is removed first.
                    if (File.Exists(outfiles[i]))
                        File.Delete(outfiles[i]);
                    File.Copy(srcFiles[i], outfiles[i]);
                }
            }

            Close();
		}
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#endregion
    }
}
