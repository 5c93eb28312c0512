/*
 * Runs a modal dialog that adds or edits one ProbeConfig inside its parent configuration object,
 * usually a ProbeLibConfig. It hosts one DialogPane at a time: a GeneralProbePane first, swapped
 * for a ProbeConversionPane and back by the panes' Next and Previous buttons. Focus events from
 * the pane show or hide the on-screen Keyboard and shift the pane so the focused control stays
 * visible. Save and "Save and Upload" both run SaveSensor, which validates the probe, writes it
 * into the library and saves both. The Closing handler detaches every handler attached in
 * InitControls and MakeNewSensorPane and disposes the current pane.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;

using BelveLio;
using BelveLio.Dialogs;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

using NLog;

namespace BelveLio.Settings.Probe
{
	public class ProbePropertiesDialog : PropertiesDialog
	{
		private static Logger _logger = LogManager.GetLogger("*");

		/// <summary>
		/// Passes a null probe, so the main constructor creates a new one. This body runs after the
		/// main constructor's body, so "Add Probe" replaces its "Edit Probe" title.
		/// </summary>
		public ProbePropertiesDialog(TreeNode parentNode)
			: this(parentNode, (ProbeConfig)null)
		{
			this.Text = "Add Probe";
		}
        
		/// <summary>
		/// The newProbe flag only sets _newToLib, which makes SaveSensor add the probe to the
		/// library even though an existing ProbeConfig was passed in.
		/// </summary>
		public ProbePropertiesDialog(TreeNode parentNode, ProbeConfig probe, bool newProbe)
			: this(parentNode, probe)
		{
			this.Text = "Add Probe";
            _newToLib = newProbe;
		}

		/// <summary>
		/// The node's Tag is cast to BaseConfigObject, so a Tag holding any other type throws
		/// InvalidCastException before the dialog is built.
		/// </summary>
		public ProbePropertiesDialog(TreeNode parentNode, ProbeConfig probe)
			: this((BaseConfigObject)parentNode.Tag, probe)
		{
            _parentNode = parentNode;
		}

        public ProbePropertiesDialog(BaseConfigObject parent, ProbeConfig probe, bool newProbe)
            : this(parent, probe)
        {
            this.Text = "Add Probe";
            _newToLib = newProbe;
        }

		/// <summary>
		/// Main constructor that every other constructor chains to; it runs before the callers'
		/// bodies, so their Text and _newToLib assignments win.
		/// </summary>
		public ProbePropertiesDialog(BaseConfigObject parent, ProbeConfig probe)
		{
			_parent = parent;

			if(null == probe)	// if we are adding a new probe
			{
                // A new probe gets a freshly generated id and is marked _newProbe, so SaveSensor
                // takes the AddProbe path and the type combo stays enabled.
                _probe = new ProbeConfig(ProbeConfig.GenerateNewId());
                _newProbe = true;
                _probe.InitializeProbe();
			}
			else				// if are updating an existing probe
			{
				// Edits go to the object returned by Clone with the same id; SaveSensor later
				// looks the library's instance up by that id and copies the edited fields onto it.
				_probe = probe.Clone(probe.Id);
			}

		    // Keeps the caller's argument, which is null when adding.
		    _currentProbe = probe;
        
            this.Text = "Edit Probe";
			InitializeComponent();
            
			// menu visiblity is set inside this method
			this.ControlBox = false;
			this.InitControls();
        }
				
		public ProbeConfig Probe
		{
			get { return _probe; }
		}

        public bool UploadPending
        {
            get{ return _uploadPending; }
        }

		/// <summary>
		/// Builds the first pane and attaches the focus, navigation, keyboard, menu and closing
		/// handlers; ProbePropertiesDialog_Closing detaches the same set.
		/// </summary>
		private void InitControls()
		{
			_sensorPane = new GeneralProbePane(this, _probe);
			this.Controls.Add(_sensorPane);

            // register the panes for the events
            _sensorPane.GotFocusEvent += new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent += new FocusChangedEvent(_sensorPane_LostFocusEvent);
            
            _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);

            // Keyboard is reached through the type, so this subscription holds a reference to the
            // dialog until the Closing handler removes it.
            Keyboard.EnabledChanged += new EventHandler(Keyboard_EnabledChanged);

            menuUploadSettings = new MenuItem();
            this.menu.MenuItems.Add(menuUploadSettings);

            this.menuCancel.Click += new EventHandler(menuCancel_Click);
            this.menuSaveSettings.Click += new EventHandler(menuSaveSettings_Click);
            this.menuUploadSettings.Text = "Save and Upload Settings";
            this.menuUploadSettings.Click += new EventHandler(menuUploadSettings_Click);
            Cursor.Current = Cursors.Default;

            _digitalProbe = ((GeneralProbePane)_sensorPane).IsDigital;
            ((GeneralProbePane)_sensorPane).TypeChanged += new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);
            // Upload is offered only for digital probes; ProbePropertiesDialog_TypeChanged
            // re-evaluates this when the user picks another type.
            menuUploadSettings.Enabled = _digitalProbe;
            /// This will save us at least one save
            /// Only enable the combo box at the very beginning
            ((GeneralProbePane)_sensorPane).TypeComboEnabled = _newProbe || (_probe != null && _probe.Type == ProbeType.INVALID);

            this.Closing += new System.ComponentModel.CancelEventHandler(ProbePropertiesDialog_Closing);            
		}

        /// <summary>
        /// Swaps the visible pane. UpdateSettings runs first so values typed into the outgoing pane
        /// reach _probe before it is disposed, and the new pane is then built from that same
        /// _probe.
        /// </summary>
        private void MakeNewSensorPane(Type sensorPaneType)
        {
            _sensorPane.UpdateSettings();
            this.Controls.Remove(_sensorPane);
            _sensorPane.Dispose();

            // The pane type needs a public constructor with two parameters that accepts this
            // dialog and the ProbeConfig, since GetConstructors returns public constructors only.
            ConstructorInfo[] obj = sensorPaneType.GetConstructors();

            foreach (ConstructorInfo ci in obj)
            {
                // only interested in the constructor with 2 parameters
                if (ci.GetParameters().Length == 2)
                {
                    object paramList = ci.Invoke(new object[] { this, _probe });
                    
                    _sensorPane = (DialogPane)paramList;

                    _sensorPane.PreviousButtonClick += new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
                    _sensorPane.NextButtonClick += new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);

                    _sensorPane.GotFocusEvent += new FocusChangedEvent(_sensorPane_GotFocusEvent);
                    _sensorPane.LostFocusEvent += new FocusChangedEvent(_sensorPane_LostFocusEvent);

                    this.Controls.Add(_sensorPane);
                }
            }
        }

        /// <summary>
        /// Pulls the pane's values into the probe, then detaches the pane from the tab page
        /// selected by _currentSensorIndex; with no tab pages it returns null without touching any
        /// page.
        /// </summary>
        private TabPage UpdateAndRemovePage()
        {
            _sensorPane.UpdateSettings();

            if (tabControl1.TabPages.Count == 0) return null;

            TabPage page = tabControl1.TabPages[_currentSensorIndex];
            
            page.Controls.Remove(_sensorPane);

            return page;
        }

        /// <summary>
        /// _paneShift of -1 means the pane is in its normal position. When the keyboard appears, a
        /// stored shift is applied, or one is computed from the focused control. When it
        /// disappears, the same amount is applied negated and the marker is reset.
        /// </summary>
        private void Keyboard_EnabledChanged(object sender, EventArgs e)
        {
            if (Keyboard.Enabled)
            {
                if (_paneShift > -1)
                {
                    _sensorPane.ShiftPane(_paneShift);
                }
                else
                {
                    Control ctrl = _sensorPane.ControlWithFocus();

                    if (ctrl != null)
                    {
                        // will calculate the new pane shift amount
                        CalculatePaneShift(ctrl, _sensorPane);

                        // The -1 test is repeated because the calculation may still leave no shift
                        // to apply.
                        if (_paneShift > -1)
                            _sensorPane.ShiftPane(_paneShift);
                    }
                }
            }
            else
            {
                // return the pane to its non shifted position
                if (_paneShift > -1)
                {
                    _sensorPane.ShiftPane(- _paneShift);

                    _paneShift = -1;
                }
            }
        }

        private void ProbePropertiesDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _sensorPane.GotFocusEvent -= new FocusChangedEvent(_sensorPane_GotFocusEvent);
            _sensorPane.LostFocusEvent -= new FocusChangedEvent(_sensorPane_LostFocusEvent);
            _sensorPane.PreviousButtonClick -= new PrevNextButtonClickEvent(_sensorPane_PreviousButtonClick);
            _sensorPane.NextButtonClick -= new PrevNextButtonClickEvent(_sensorPane_NextButtonClick);

            Keyboard.EnabledChanged -= new EventHandler(Keyboard_EnabledChanged);

            this.menuCancel.Click -= new EventHandler(menuCancel_Click);
            this.menuSaveSettings.Click -= new EventHandler(menuSaveSettings_Click);
            this.menuUploadSettings.Click -= new EventHandler(menuUploadSettings_Click);

            this.menuUploadSettings.Dispose();

            // TypeChanged is only attached while the general pane is showing, because the Next
            // handler detaches it before switching, so it is removed only in that case.
            if (_sensorPane.GetType() == typeof(GeneralProbePane))
                ((GeneralProbePane)_sensorPane).TypeChanged -= new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);


            _sensorPane.Dispose();

        }

        /// <summary>
        /// Re-reads the digital flag from the general pane whenever its type selection changes,
        /// which enables or disables the upload menu item.
        /// </summary>
        private void ProbePropertiesDialog_TypeChanged(object o, EventArgs ea)
        {
            _digitalProbe = ((GeneralProbePane)_sensorPane).IsDigital;
            this.menuUploadSettings.Enabled = _digitalProbe;

            bool i = ((GeneralProbePane)_sensorPane).IsIPI;
        }

        private void _sensorPane_LostFocusEvent(object sender, EventArgs e)
        {
            Keyboard.Enabled = false;
        }

        /// <summary>
        /// The shift is calculated before the keyboard is enabled, so Keyboard_EnabledChanged can
        /// use the stored _paneShift instead of looking up the focused control again.
        /// </summary>
        private void _sensorPane_GotFocusEvent(object sender, EventArgs e)
        {
            CalculatePaneShift((Control)sender, _sensorPane);
            Keyboard.Enabled = true;
        }

        /// <summary>
        /// TypeChanged is detached before the general pane is disposed and replaced by the
        /// conversion pane.
        /// </summary>
        private void _sensorPane_NextButtonClick(object sender, System.EventArgs e)
        {
            ((GeneralProbePane)_sensorPane).TypeChanged -= new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);

            MakeNewSensorPane(typeof(ProbeConversionPane));

            this.Invalidate();
        }

        /// <summary>
        /// Rebuilds the general pane and re-attaches TypeChanged. Here the type combo depends only
        /// on _newProbe, so an existing probe's type cannot be changed from this pane.
        /// </summary>
        private void _sensorPane_PreviousButtonClick(object sender, System.EventArgs e)
		{
            MakeNewSensorPane(typeof(GeneralProbePane));
            
            ((GeneralProbePane)_sensorPane).TypeChanged += new TypeChangeEvent(ProbePropertiesDialog_TypeChanged);

            /// After the type is found we cannot change it since we will loose "alot" of information
            /// so the type combo box is only enabled for a new probe
            ((GeneralProbePane)_sensorPane).TypeComboEnabled = _newProbe;

            this.Invalidate();
        }

        private void menuSaveSettings_Click(object sender, System.EventArgs e)
        {
            if (SaveSensor())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void menuCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Returns DialogResult.Yes rather than OK and sets _uploadPending, so the caller can tell
        /// this path from a plain save through UploadPending.
        /// </summary>
        private void menuUploadSettings_Click(object sender, EventArgs e)
        {

            if (SaveSensor())
            {
                _uploadPending = true;
                DialogResult = DialogResult.Yes;
            }
        }

        /// <summary>
        /// Returns false, and leaves the dialog open, when the name is empty, the type is INVALID
        /// or the library throws CaltetixConfigurationException. Every exit resets the wait cursor.
        /// </summary>
        protected bool SaveSensor()
        {
            int iMdlBegin = -1;
            string mdlUnits = "";

            Cursor.Current = Cursors.WaitCursor;
            // Copies the current pane's inputs into _probe before any validation reads them.
            _sensorPane.UpdateSettings();

            ProbeConfig newProbe = null;
                                    
            #region .   Minimal Required Fields    .

            if (string.IsNullOrEmpty(_probe.Name))
            {
                MessageBox.Show("Please select a valid name for the probe.", "Missing parameter", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                Cursor.Current = Cursors.Default;
                return false;
            }
            if (_probe.Type == ProbeType.INVALID)
            {
                MessageBox.Show("Please select a probe type.", "Missing parameter", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                Cursor.Current = Cursors.Default;
                return false;
            }

            #endregion

            // The creation date is passed back through UpdateCreationDate only when one exists.
            // LastEdited uses a fixed month/day/year 24-hour format under InvariantCulture,
            // whatever the device culture.
            string dtCre = _probe.DateCreated;
            if (dtCre.Length > 0) _probe.UpdateCreationDate(dtCre);
            _probe.LastEdited = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            try
            {
                // A new probe, or one flagged by the newProbe constructor argument, is added to
                // the library and saved directly.
                if (_newProbe || _newToLib)
                {
                    if (_parent.GetType() == typeof(ProbeLibConfig))
                    {
                        ((ProbeLibConfig)_parent).AddProbe(_probe);
                        _probe.save();

                        newProbe = _probe;
                    }
                }
                else
                {
                    // For an existing probe, the edited fields are copied onto the library's
                    // instance, found by id, rather than replacing it, so other holders of that
                    // instance see the change.
                    if (_parent.GetType() == typeof(ProbeLibConfig))
                    {
                        newProbe = ((ProbeLibConfig)_parent).GetProbe(_probe.Id);
                    }
                    ///
                    /// Load the current sensor and Change it's settings
                    /// Seen by all instances
                    /// 

                    newProbe.Name = _probe.Name;
                    newProbe.Description = _probe.Description;
                    newProbe.LastEdited = _probe.LastEdited;

                    newProbe.Type = _probe.Type;
                    newProbe.SerialNumber = _probe.SerialNumber;
                    newProbe.ZeroReadingA = _probe.ZeroReadingA;
                    newProbe.ZeroReadingB = _probe.ZeroReadingB;

                    newProbe.GageFactorA = _probe.GageFactorA;
                    newProbe.GageFactorB = _probe.GageFactorB;

                    newProbe.GageOffsetA = _probe.GageOffsetA;
                    newProbe.GageOffsetB = _probe.GageOffsetB;                    
                }
            }
            catch (CaltetixConfigurationException gce)
            {
                MessageBox.Show(gce.Message, "Probe settings problem", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                Cursor.Current = Cursors.Default;
                return false;
            }

            if (newProbe.ModelNum == null) newProbe.ModelNum = "";
            
            // mdlUnits is the model number from its first '-' on, upper-cased. For example,
            // "AB-12m" gives "-12M", which contains M, so no prompt appears.
            iMdlBegin = newProbe.ModelNum.IndexOf('-');
            if (iMdlBegin >= 0) mdlUnits = newProbe.ModelNum.Substring(iMdlBegin).ToUpper();

            // Only ANALOG probes need units. If the suffix has neither M nor E, the user is asked.
            // This code treats OK as English and Yes as Metric. Any other result leaves the model
            // number unchanged.
            if (newProbe.Type == ProbeType.ANALOG)
            {
                if (!mdlUnits.Contains("M") && !mdlUnits.Contains("E"))
                {
                    string[] possibleValues = new string[] { "English", "Metric" };
                    string askUnits = "Probe's units cannot be determined from the the model number. Please select units below:";

                    ShowOptionsDialog dlg = new ShowOptionsDialog(askUnits, "Probe units unknown", possibleValues, 0, 0);
                    DialogResult dlgResult = dlg.ShowDialog();
                    dlg.Dispose();

                    // Builds the suffix to append. For "AB12" there is no dash, so choosing
                    // English gives "AB12-E". For "AB-12" the dash exists, so the result is
                    // "AB-12E".
                    mdlUnits = "";
                    if (iMdlBegin < 0) mdlUnits = "-";

                    switch (dlgResult)
                    {
                        case DialogResult.OK:
                            mdlUnits += "E"; newProbe.ModelNum += mdlUnits;
                            break;
                        case DialogResult.Yes:
                            mdlUnits += "M"; newProbe.ModelNum += mdlUnits;
                            break;
                    }
                }
            }

            newProbe.save();

            // From here on the Probe property returns the library's instance rather than the
            // edited copy.
            _probe = newProbe;

            if (_parent.GetType() == typeof(ProbeLibConfig))
            {
                ((ProbeLibConfig)_parent).save();
            }

            Cursor.Current = Cursors.Default;

            return true;
        }

        /// <summary>
        /// Created and disposed by this class rather than the designer, so the Closing handler
        /// disposes it explicitly.
        /// </summary>
        private MenuItem menuUploadSettings = null;
        private System.ComponentModel.IContainer components = null;

        private bool _newProbe = false;     // is probe first time into the library
        private bool _newToLib = false;     // has probe been downloaded from logger

        private bool _digitalProbe = false;

        private bool _uploadPending = false;

        /// <summary>
        /// Index of the tab page UpdateAndRemovePage detaches the pane from; nothing in this class
        /// changes it from 0.
        /// </summary>
        private int _currentSensorIndex = 0;

        BaseConfigObject _parent = null;

        ProbeConfig _probe = null;
        ProbeConfig _currentProbe = null;

        #region . Pane Representations .
        
        /// <summary>
        /// The pane currently shown; navigation replaces it, so its handlers are re-attached each
        /// time.
        /// </summary>
        DialogPane _sensorPane = null;

        #endregion
    
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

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
