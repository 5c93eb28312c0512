/*
 * Picks or creates the current workspace of the WorkspaceManager singleton in two stages that
 * share one text box. The name stage takes a new name on the first run, or lays the text box over
 * a combo box of known names. On Select, a known name becomes current and the dialog closes with
 * OK, while a new name moves the form to the folder stage through SetUpFolderSelection. In the
 * folder stage, Select reads any configuration already in the folder, or creates one, resolving
 * name clashes through a ShowOptionsDialog. It then adds the workspace to the manager and makes it
 * current. _selectingName records the stage, and _wrkspcName carries the typed name from the first
 * stage into the second.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using NLog;

using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Configuration;

using MobilePractices.OpenFileDialogEx;

using BelveLio.utils;

namespace BelveLio.Dialogs
{
	public class  WorkspaceSelectionDialog : DialogBase
	{
		private System.ComponentModel.IContainer components;
		private MenuItem menuItem1;
		private MenuItem menuItem2;

		protected Logger log = LogManager.GetLogger("*");

		/// <summary>
		/// Header labels in the coloured panel, given new text when the stage or the first-run mode
		/// changes.
		/// </summary>
		private Label line1, line2, title;
		private bool	firstCall		= false;
		private string	folderSeperator = System.IO.Path.PathSeparator.ToString();

		private ComboBox workspaceNameCB = null;
		private TextBox idField;
		private Button	_browseButton = null;
		private Label lbWorkspace;


		/// <summary>
		/// True while the text box holds a workspace name; SetUpFolderSelection clears it when the
		/// box switches to a folder path, and menuItem2_Click branches on it.
		/// </summary>
		private bool	_selectingName	= true;
		/// <summary>
		/// Name from the first stage, used later to rename an imported configuration or to name a
		/// new one.
		/// </summary>
		private string	_wrkspcName		= "";
		private string _appName			= "";
		/// <summary>
		/// Snapshot of the manager's names taken in InitControls; Select checks membership against
		/// this copy.
		/// </summary>
		private string[] _workspaceNameList = null;
		private WorkspaceManager _myWorkSpaceMgr = null;

		protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null) components.Dispose();
            }
            base.Dispose( disposing );
        }
		private void InitializeComponent()
		{
			this.menuItem1 = new MenuItem();
			this.menuItem2 = new MenuItem();
			this.SuspendLayout();
			//
			// mainMenu1
			//
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			//
			// menuItem1
			//
			this.menuItem1.Text = "Cancel";
			//
			// menuItem2
			//
			this.menuItem2.Text = "Select";
			//
			// WorkspaceSelectionDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.MinimizeBox = false;
			this.Name = "WorkspaceSelectionDialog";
			this.Text = "WorkspaceSelectionDialog";
			this.ResumeLayout(false);

		}
        public WorkspaceSelectionDialog(string appName, bool firstTime)
        {
            InitializeComponent();
            Text = "Select...";
            firstCall = firstTime;

            _myWorkSpaceMgr = WorkspaceManager.Instance;
            _appName = appName;
            InitControls();
        }
        public WorkspaceSelectionDialog(string appName)
            :this(appName, false)
        {
  }

		private void InitControls()
		{
			FormBorderStyle	= FormBorderStyle.FixedDialog;
			Panel	p1		= new Panel();
			p1.Width		= this.Width;
			p1.BackColor	= Color.AliceBlue;
			title			= new Label();
			title.Width		= p1.Width;
			title.Height	= ScaleY(17);
			title.Top		= p1.Top;
			title.Text		= "...Workspace Name";
			title.Font		= new Font("Tahoma",10,FontStyle.Bold);
			p1.Controls.Add(title);


			line1			= new Label();
			line1.Width		= p1.Width;
			line1.Height	= ScaleY(28);
			line1.Top		= title.Bottom + ScaleY(10);
			p1.Controls.Add(line1);

			line2			= new Label();
			line2.Width		= p1.Width;
			line2.Height	= line1.Height;
			line2.Top		= line1.Bottom + ScaleY(10);
			p1.Controls.Add(line2);
		
			
			// Sum of the three label heights plus ScaleY(30), which covers the two 10-unit gaps
			// and a margin below line2.
			p1.Height	= title.Height + line1.Height + line2.Height + ScaleY(30);
			Controls.Add(p1);
			string currentWorkspaceName = "";

			WorkspaceConfig myWksConfig = this._myWorkSpaceMgr.CurrentWorkspace;
			if (null != myWksConfig)
			{
				currentWorkspaceName = myWksConfig.Name;
			}


			p1.Visible		= true;
			menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

			// populate ws combobox
			_workspaceNameList = _myWorkSpaceMgr.WorkspaceNames;
			workspaceNameCB = new System.Windows.Forms.ComboBox();


			// The combo box is filled only when the manager has names, selecting the current
			// workspace if there is one and otherwise the first entry. On the first run an empty
			// list keeps it off the form.
			if (( null != _workspaceNameList) && ( _workspaceNameList.Length > 0) )
			{
				foreach (string xx in _workspaceNameList)
				{
					workspaceNameCB.Items.Add(xx);
				}
				this.Controls.Add(this.workspaceNameCB);
				if (""!= currentWorkspaceName)
				{
					workspaceNameCB.SelectedItem = currentWorkspaceName;
				}
				else
				{
					workspaceNameCB.SelectedIndex = 0;
				}
			}

			lbWorkspace		=	new	Label();
			this.Controls.Add(lbWorkspace);
			lbWorkspace.Height  = ScaleY(14);
			lbWorkspace.Width	= this.Width/2;
			idField = new System.Windows.Forms.TextBox();
			this.Controls.Add(idField);
			lbWorkspace.Visible	= true;
			lbWorkspace.Top		= p1.Bottom + ScaleY(20);


			// First run: the text box stands alone below its label to take a name for the initial
			// workspace.
			if (firstCall)
			{
				line1.Text		= "Enter a unique, descriptive, name for the initial workspace.";
				line2.Text		= "After pressing \"Select\", you'll be asked to specify a location for your new workspace.";
				lbWorkspace.Text= "Workspace name:";
				idField.Top		= lbWorkspace.Bottom + ScaleY(5);
				idField.Left	= ScaleX(20);
				idField.Width	= Width - ScaleX(56);
			}

			else
			{
				if (""!= currentWorkspaceName)
				{
					workspaceNameCB.SelectedItem = currentWorkspaceName;
				}
				
				// get a workspace name
				idField.Text = currentWorkspaceName;

				line1.Visible	= false;
				line2.Text			= "Select the workspace to switch to from the list of names below (or enter a new name):";
				line2.Top				= title.Bottom + ScaleY(20);
				line2.Height			= ScaleY(42);


				lbWorkspace.Text = "Workspace names:";
				this.Controls.Add(this.workspaceNameCB);
				this.workspaceNameCB.Visible = true;
				lbWorkspace.Width		= Width;

				workspaceNameCB.Width	= this.Width - ScaleX(40);
				workspaceNameCB.Top		= lbWorkspace.Bottom + ScaleY(5);
				workspaceNameCB.Left	= ScaleX(20);

				workspaceNameCB.Width	= this.Width - ScaleX(40);
				workspaceNameCB.Top		= lbWorkspace.Bottom + ScaleY(5);
				workspaceNameCB.Left	= ScaleX(20);

				// Otherwise the borderless text box is laid over the combo box's edit area,
				// leaving glyphWidth free for the drop-down arrow. Typing therefore goes into
				// idField while the arrow still opens the list.
				idField.BorderStyle		= BorderStyle.None;
				int glyphWidth			= ScaleX(14);
				idField.Top				= workspaceNameCB.Top + ScaleY(2);
				idField.Left			= workspaceNameCB.Left + ScaleX(2);
				idField.Width			= workspaceNameCB.Width - (glyphWidth + ScaleX(2));
				idField.Height			= workspaceNameCB.Height;
				// The combo was added again above, which on the handheld sends it behind the text
				// box; Mono keeps it in front, so the text box is raised here.
				idField.BringToFront();

				



				idField.Focus();

				
				// Hooked only after the first selection and text are set, so opening the dialog
				// does not overwrite idField.
				this.workspaceNameCB.SelectedIndexChanged += new System.EventHandler(this.workspaceNameCB_SelectedIndexChanged);
			}


		}

		private void workspaceNameCB_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Copies the picked name into idField, because Select reads only idField.Text.
			this.idField.Text = this.workspaceNameCB.Text;
			this.idField.Focus();
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			
			Cursor.Current = Cursors.WaitCursor;
			// new application, no config
			if (firstCall && idField.Text.Length > 0)
			{
				_wrkspcName = idField.Text;
				SetUpFolderSelection();
				// With firstCall cleared and _selectingName cleared by SetUpFolderSelection, the
				// next Select takes the folder branch.
				firstCall = false;
			}

			// either switching to another workspace or creating a new one
			else
			{
				// using existing config
				if (_selectingName)
				{
					_wrkspcName = idField.Text;

					// A name in the snapshot switches the workspace and closes the dialog. If the
					// manager returns null for it, a message is shown and the dialog stays open.
					if( ( null != _workspaceNameList) && ( _workspaceNameList.Contains(_wrkspcName) ))
					{
						WorkspaceConfig	wsc = _myWorkSpaceMgr.getWorkspace(_wrkspcName);
						// load it
						if (null != wsc)
						{
							_myWorkSpaceMgr.CurrentWorkspace = wsc;
							DialogResult = DialogResult.OK;
							Cursor.Current = Cursors.Default;
							Close();
							return;
						}
						// problem! should be there!
						else
						{
							MessageBox.Show("Problem with workspace: " + _wrkspcName + " - please choose another!"
								,"Workspace problem");
							Cursor.Current = Cursors.Default;
							return;
						}
					}
					// A name the manager does not have is taken as a new workspace, and the dialog
					// moves on to asking for its folder.
					SetUpFolderSelection();
				}

				else
				{
					string defaultName	= "wkspc_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

					string wkspcPath		= idField.Text;
					WorkspaceConfig wkConfig		= null;

					// A non-null result means the folder already holds a workspace configuration;
					// null leads to creating one below.
					wkConfig		= WorkspaceConfig.createFromConfiguration(wkspcPath);

					// has config
					if (null != wkConfig)
					{
						// program is unaware of this config
						if (null == _myWorkSpaceMgr.getWorkspace(wkConfig.Name))
						{
							// Example: the first stage typed "Survey" and the folder holds an
							// unregistered configuration named "Field", so the options dialog
							// appears. When the names match, the configuration is added without
							// asking.
							if(!_wrkspcName.Equals(wkConfig.Name) )
							{
								Cursor.Current = Cursors.Default;
								string[] buttonsText = {"Import", "Rename", "Try Again", "Cancel"};
								string msg = _appName + " has detected a workspace (" + wkConfig.Name +") in the folder:\n\""
									+ wkspcPath + "\".\nPress \"Import\" to add the existing workspace to the current config.\n"
									+ "Press \"Rename\" to rename the existing workspace then import it.\n"
									+ "Press \"Try Again\" to select another folder.\n";
								ShowOptionsDialog opt	= new ShowOptionsDialog(msg, "Workspace exists!",
									buttonsText, 0, 0);

								// ShowOptionsDialog maps buttons by position, so Import returns
								// OK, Rename returns Yes, Try Again returns No and Cancel returns
								// Cancel. Any other result, such as Abort, goes to default.
								DialogResult dorr		= opt.ShowDialog();
								opt.Dispose();
								switch ( dorr)
								{

								case DialogResult.OK:
									// Import keeps the configuration's own name and goes on to
									// AddWorkspace.
									break;

								case DialogResult.Yes:
									{
										try
										{
											Cursor.Current = Cursors.WaitCursor;
											// Rename saves the configuration under the first-stage
											// name before adding it. If saving fails, a message is
											// shown and the dialog stays open.
											wkConfig.Name		= _wrkspcName;
											wkConfig.save();
										}
										catch (CaltetixConfigurationException)
										{
											Cursor.Current = Cursors.Default;
											MessageBox.Show("Problem saving workspace: " + _wrkspcName
												,"Workspace problem");
											return;
										}
									}
									break;

								case DialogResult.No :
									// Try Again returns with the dialog still in the folder stage
									// so another path can be entered.
									return;

								case DialogResult.Cancel :
									Cursor.Current		= Cursors.Default;
									DialogResult		= DialogResult.Cancel;
									Close();
									return; 

								default :
									Cursor.Current		= Cursors.Default;
									DialogResult		= DialogResult.Cancel;
									Close();
									// something went wrong
									return;
								}
							}

							try
							{
								// new config has no name, give it a default name
								if (wkConfig.Name.Equals(""))
								{
									if (_wrkspcName.Equals(""))
										wkConfig.Name	= "temp";
									else
										wkConfig.Name	= _wrkspcName;
								}
								_myWorkSpaceMgr.AddWorkspace(wkConfig);
							}
							catch(Exception ex)
							{
								// A failure to add is logged and the dialog closes with Cancel
								// without changing the current workspace.
								log.Error("Error adding workspace: " + ex.Message);
								Cursor.Current		= Cursors.Default;
								DialogResult		= DialogResult.Cancel;
								Close();
								return;
							}
						}
						// manager knows this workspace, use it
						else
						{
							// The manager's own instance is used in place of the copy just loaded
							// from the folder.
							wkConfig		= _myWorkSpaceMgr.getWorkspace(wkConfig.Name);
						}
					}
					// no config file, saveAs here
					else
					{
						// With no configuration in the folder, a new one is saved there under the
						// first-stage name and registered.
						wkConfig	= new WorkspaceConfig("",_wrkspcName,"", wkspcPath, true);
						wkConfig.saveAsNewConfiguration(wkspcPath);
						_myWorkSpaceMgr.AddWorkspace(wkConfig);
					}


					// Every path that reaches this point makes the chosen configuration current
					// and closes the dialog with OK.
					_myWorkSpaceMgr.CurrentWorkspace = wkConfig;
					Cursor.Current		= Cursors.Default;
					DialogResult		= DialogResult.OK;
					Close();
				}
			}
		}



		private void SetUpFolderSelection()
		{
			// This local backslash hides the field of the same name and is the separator used in
			// the suggested path.
			char folderSeperator	= '\\';
			_selectingName			= false;
			this.title.Text = "...Workspace folder";
			lbWorkspace.Text		= "New Workspace Folder:";
			if (null != workspaceNameCB)
				workspaceNameCB.Visible = false;
			idField.Visible			= true;
			// Suggested folder, for example "\Application Data\Caltetix\App\Workspaces\Survey" for
			// app "App" and name "Survey".
			idField.Text			= string.Format("{0}Application Data{0}Caltetix{0}{1}{0}Workspaces{0}{2}",folderSeperator,_appName,_wrkspcName);
			
			lbWorkspace.Width		= Width;
			idField.Top				= lbWorkspace.Bottom + ScaleY(5);
			idField.Left			= ScaleX(20);

			_browseButton			= new Button();
			_browseButton.Text		= "...";
			_browseButton.Top		= idField.Top;
			_browseButton.Width		= ScaleX(25);
			_browseButton.Height	= ScaleY(22);
			// The text box is shortened to make room for the browse button, which is then placed
			// 10 units to its right.
			idField.Width			= Width - (_browseButton.Width + ScaleX(45));
			_browseButton.Left		= idField.Right + ScaleX(10);
			Controls.Add(_browseButton);
			_browseButton.Click		+= new EventHandler(_browseButton_Click);

			line1.Visible			= false;
			line2.Text				= "Enter a workspace folder or use the Browse button [...] to navigate to or create a new folder.";
			line2.Height			= ScaleY(42);
			line2.Top					= title.Bottom + ScaleY(20);
			// Puts back the border that the name stage removed when it laid the text box over the
			// combo box.
			idField.BorderStyle		= BorderStyle.FixedSingle;


			idField.Focus();
			// Puts the caret at the end of the suggested path so a folder name can be added to it.
			idField.SelectionLength = 0;
			idField.SelectionStart	= idField.Text.Length;
			Cursor.Current			= Cursors.Default;
		}

		
		private void _browseButton_Click(object sender, EventArgs e)
		{
			OpenFileDialogEx ofd		= new OpenFileDialogEx();
			ofd.SelectionMode			= OpenFileDialogEx.SelectionModes.OnlyFolderSelection;
			ofd.Text					= "Select Folder";
			// The folder picker opens at the path in the text box. OK replaces the text with the
			// picked folder, and cancelling leaves it unchanged.
			ofd.InitialDirectory		= idField.Text;
			DialogResult dr				= ofd.ShowDialog();
			if (dr == DialogResult.OK)
			{
				idField.Text = ofd.CurrentPath;
			}
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// Closes without touching the manager's current workspace.
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
