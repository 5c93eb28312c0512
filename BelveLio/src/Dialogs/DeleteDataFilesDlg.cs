/*
 * Lets the user mark data files in the inherited selection grid and deletes the marked ones after
 * a Yes/No confirmation. The Delete menu handler walks the grid rows alongside the inherited file
 * array and collects each row whose second column reads "Yes". It asks for confirmation, deletes
 * each collected file and records the ones whose delete threw. The confirmation answer becomes the
 * dialog result, so the caller can then read Count, Files and FilesNotDeleted.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Collections.Generic;

using BelveLio.Resources;
using BelveLio.utils;


namespace BelveLio.Dialogs {
	public class DeleteDataFilesDlg : DataFileSelectionDlg {
		/// <summary>
		/// Files whose File.Delete threw; this list is created only when the user confirms the
		/// deletion.
		/// </summary>
		private List<FileInfo> _filesNotDeleted = null;

		public DeleteDataFilesDlg (String[] files, String name) : base (files, name, true) {
			InitControls ();
		}

		#region getter & setter methods

		/// <summary>
		/// Number of rows marked "Yes"; it is incremented in DeleteMenuItem_Click as rows are
		/// collected.
		/// </summary>
		public int Count { get; private set; }

		public FileInfo[] Files {
			get { return _fileInfo; }
		}

		public FileInfo[] FilesNotDeleted {
			get { return _filesNotDeleted.ToArray (); }
		}

		#endregion

		#region Initialize controls

		private void InitControls () {
			Text = "Select Files to Delete:";
			MenuItem m = new MenuItem ();
			MenuItem m1 = new MenuItem ();
			mainMenu1.MenuItems.Add (m);
			mainMenu1.MenuItems.Add (m1);
			m.Text = "Cancel";
			m.Click += new EventHandler (CancelMenuItem_Click);
			m1.Text = "Delete";
			m1.Click += new System.EventHandler (DeleteMenuItem_Click);
		}

		#endregion

		#region Menu Event Handlers
		private void CancelMenuItem_Click (object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close ();
		}

		private void DeleteMenuItem_Click (object sender, EventArgs e) {
			List<FileInfo> deleteList = new List<FileInfo> ();

			// Row i of the grid is read as describing _fileInfo[i], so the grid rows must stay in
			// the same order as the file array.
			for (int i = 0; i < _dataTab.Rows.Count; i++) {
				DataRow row = _dataTab.Rows [i];
				// check the second column in this grid
				if ("Yes" == ((string)row [1]).Trim ()) {
					deleteList.Add (_fileInfo [i]);
					Count++;
				}
			}
			// With nothing marked, only an error box is shown and the dialog stays open for
			// another try.
			if (Count == 0) {
				MessageBox.Show ("No data files selected to delete. Please try again!", "Files not selected", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
			} else {
				// OK to delete data files...
				DialogResult result = MessageBox.Show (string.Format ("Are you REALLY sure you want to delete {0} data files?{1}",
					Count,
					"\n\nTap \"Yes\" to confirm or \"No\" to cancel the delete operation."),
					"Confirm Deletion",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2
				);
				// if the user says YES, then we'll delete the files
				if (result == DialogResult.Yes) {
					// i counts successful deletions and failures go to _filesNotDeleted, so the
					// two together add up to deleteList.Count.
					int i = 0;
					_filesNotDeleted = new List<FileInfo> ();
					foreach (FileInfo file in deleteList) {
						try {
													File.Delete (file.FullName);
													i++;
												}
												catch (Exception) {
													_filesNotDeleted.Add (file);
												}
					}
					if (i > 0) {
												MessageBox.Show (
													"Deleted " + i.ToString () + " Data Files.",
													"Delete Data Files",
													MessageBoxButtons.OK,
													MessageBoxIcon.Information,
													MessageBoxDefaultButton.Button1
												);
											}
					if (_filesNotDeleted.Count > 0) {
												MessageBox.Show (
													string.Format (
														"{0} files could not be deleted!",
														_filesNotDeleted.Count
														),
													"Delete Data Files",
													MessageBoxButtons.OK,
													MessageBoxIcon.Information,
													MessageBoxDefaultButton.Button1
												);
											}
				}
				// The Yes or No from the confirmation becomes the dialog result, so answering No
				// closes the dialog without deleting anything.
				DialogResult = result;
				Close ();
			}
		}
		#endregion
	}
}
