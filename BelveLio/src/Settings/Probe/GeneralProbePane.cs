/*
 * Shows a probe's general settings in a dialog pane and writes the user's edits back into the same
 * ProbeConfig. The ProbeConfig-taking constructor fills the text boxes and type combo from the
 * probe, lays them out as labelled rows, and wires focus, text and type-change handlers. Changing
 * the type raises TypeChanged and, when a listener is attached, re-derives whether the serial
 * number is editable. UpdateSettings copies the name, description, type and, for non-digital types
 * only, the trimmed serial number back onto the probe.
 */
#region Imports

using System;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Models;

using JallaNix.Workspace.Configuration;

#endregion

namespace BelveLio.Settings.Probe
{
    public class GeneralProbePane : DialogPane
    {
        #region Events/Delegates

        /// <summary>
        /// Raised from the type combo's SelectedValueChanged handler, with the combo as sender and
        /// an empty EventArgs.
        /// </summary>
        public event TypeChangeEvent TypeChanged;

        #endregion

        #region Attributes

        private TextBox _idField = new TextBox();
        private TextBox _serialNumField = new TextBox();
        private TextBox _nameField = new TextBox();
        private TextBox _descriptionField = new TextBox();
        private TextBox _dateCreatedField = new TextBox();
        private TextBox _lastEditedField = new TextBox();
        private ComboBox _typeCB = new ComboBox();

        /// <summary>
        /// Only the ProbeConfig constructor sets this, and only that constructor calls
        /// InitControls, so the designer constructors leave it null.
        /// </summary>
        private ProbeConfig _probe = null;

		private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors/Initializers

		public GeneralProbePane()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        public GeneralProbePane( System.ComponentModel.IContainer container )
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add( this );
			InitializeComponent();
		}

        public GeneralProbePane( Control myParent, ProbeConfig myProbe )
            : base( myParent )
        {
            _probe = myProbe;

            // Needs _probe already assigned, since every field is filled from it.
            InitControls();
        }

        private void InitControls()
        {
            // Padding is scaled here, before any layout below reads _xPad or _yPad.
            _xPad = ScaleX( _xPad );
            _yPad = ScaleY( _yPad );
            
            _idField.Text = _probe.Id;
            _nameField.Text = _probe.Name;
            _descriptionField.Text = _probe.Description;
            _serialNumField.Text = _probe.SerialNumber;
            _lastEditedField.Text = ConvertDate( _probe.LastEdited );

            // Adds the first five TypeNames entries, so the array must hold at least five names.
            for (int cnt = 0 ; cnt < 5 ; ++cnt )
                _typeCB.Items.Add( ProbeModel.TypeNames[cnt] );

            // INVALID shows as empty text. Any other type indexes TypeNames by its enum value, so the
            // array order must match ProbeType.
            _typeCB.Text = (_probe.Type == ProbeType.INVALID) ? "" : ProbeModel.TypeNames[(int)_probe.Type];

            _dateCreatedField.Text = ConvertDate( _probe.DateCreated );

            _myPane = new GroupingPanel( "General Probe Settings", true );
            _myPane.Location = new System.Drawing.Point( 0,0 );

            _myPane.Width = this.Width;
            _myPane.Margin = new int[] { _yPad, 0, _xPad, _xPad };
            _myPane.Xpad = 2*_xPad;
            _myPane.Ypad = _yPad;
            _myPane.InterPad = ScaleY( 5 );
            _myPane.CtrlHite = ScaleY( 14 );
            _myPane.ValueWidth = ScaleX( 125 );
            _myPane.InitialPad = ScaleY( 20 );
            _myPane.CtrlFont = new System.Drawing.Font( "Tahoma", 9, FontStyle.Regular );

            _descriptionField.Multiline = true;
            _descriptionField.WordWrap = true;

            _myPane.AddPropertyDisplayRow( "Probe ID:", _idField );
            _myPane.AddPropertyDisplayRow( "Serial #:", _serialNumField );
            _myPane.AddPropertyDisplayRow( "Probe name:", _nameField );
            _myPane.AddPropertyDisplayRow( "Description:", _descriptionField );
            // Takes the description row's height back out of the running total, doubles the
            // field's height, then adds the new height. For example, with a name field 20 high,
            // the total grows by 40 minus the old height, so later rows sit below the taller box.
            _myPane.AccumulatedHite -= _descriptionField.Height;
            _descriptionField.Height = (int)(_nameField.Height*2.0);
            _myPane.AccumulatedHite += _descriptionField.Height;
            _myPane.AddPropertyDisplayRow( "Probe type:", _typeCB );
            _myPane.AddPropertyDisplayRow( "Created on:", _dateCreatedField );
            _myPane.AddPropertyDisplayRow( "Last edited:", _lastEditedField );
            // Sizes the group to end one vertical pad below the last row added.
            _myPane.Height = _myPane.PrevCtrl.Bottom + _yPad;
            _myPane.Visible = true;

            // The error label is hidden until setErrorMessage shows it.
            Controls.Add( errorMessageLabel );
            errorMessageLabel.Size = new System.Drawing.Size( _myPane.Width - 2*_xPad, _myPane.CtrlHite );
            errorMessageLabel.Visible = false;

            _idField.ReadOnly = true;
            // The serial number is locked for DIGITAL and DIG_TILTMTR probes, which matches
            // UpdateSettings never writing the serial number back for those two types.
            _serialNumField.ReadOnly = (_probe.Type == ProbeType.DIGITAL || _probe.Type == ProbeType.DIG_TILTMTR);
            _dateCreatedField.ReadOnly = true;
            _lastEditedField.ReadOnly = true;

            Controls.Add( _myPane );

            // Focus handlers go on the serial field only when it is editable at load time.
            if(!_serialNumField.ReadOnly)
            {
                _serialNumField.GotFocus += new EventHandler( ControlGotFocus );
                _serialNumField.LostFocus += new EventHandler( ControlLostFocus );
            }
            _nameField.GotFocus += new EventHandler( ControlGotFocus );
            _nameField.LostFocus += new EventHandler( ControlLostFocus );
            _descriptionField.GotFocus += new EventHandler( ControlGotFocus );
            _descriptionField.LostFocus += new EventHandler( ControlLostFocus );

            _typeCB.SelectedValueChanged += new EventHandler( _typeCB_SelectedValueChanged );

            _nextBtn.Size = new System.Drawing.Size( ScaleX( 24 ), ScaleY( 24 ) );
            _nextBtn.Location = new System.Drawing.Point( Right - ScaleX( 29 ), Bottom - ScaleY( 30 ) );

            _prevBtn.Size = new System.Drawing.Size( ScaleX( 24 ), ScaleY( 24 ) );
            _prevBtn.Location = new System.Drawing.Point( _xPad, Bottom - ScaleY( 30 ) );
            // Places the label to the right of the previous button and centres it vertically on
            // the button. A 24-high button and a 14-high label give a top offset of (24 - 14) / 2
            // = 5.
            errorMessageLabel.Location = new System.Drawing.Point( _prevBtn.Right + _xPad,
                _prevBtn.Top + (_prevBtn.Height - errorMessageLabel.Height) / 2 );
            _prevBtn.Visible = true;
            // The previous button is visible but disabled, and the disabled variant of its image
            // is loaded below.
            _prevBtn.Enabled = false;
            _nextBtn.Visible = true;
            _nextBtn.Enabled = true;

            if( _hiRes ) 
            {
                _nextBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Next_48x48" );
                _prevBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Prev_48x48_Disab" );
            }
            else 
            {
                _nextBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Next_24x24" );
                _prevBtn.Image = BelveLio.Resources.MyResources.GetImage( "IMG_Prev_24x24_Disab" );
            }
            _nameField.TextChanged += new EventHandler( NameField_TextChanged );
        }

        private void _typeCB_SelectedValueChanged( object sender, EventArgs e )
        {
            // After listeners have run, the serial field's read-only state follows the combo text
            // through IsDigital, but only inside this branch, where a TypeChanged listener is
            // attached.
            EventArgs ea = new EventArgs();

            if( TypeChanged != null )
            {
                TypeChanged( sender, ea );
                _serialNumField.ReadOnly = IsDigital;
            }
        }

        #region Accessors

        public bool IsDigital
        {
            // Compares the visible combo text with TypeNames entries 1 and 4, so it reflects the
            // current selection rather than the saved probe type.
            get{ return ((_typeCB.Text == ProbeModel.TypeNames[1]) || (_typeCB.Text == ProbeModel.TypeNames[4])); }
        }

        public bool IsIPI
        {
            get { return false; }
        }

        public string ProbeId
        {
            get{ return _idField.Text; }
        }

        public bool TypeComboEnabled
        {
            get{ return _typeCB.Enabled; }
            set{ _typeCB.Enabled = value; }
        }

        #endregion

        /// <summary>
        /// Shows the label and sets its text. Nothing here hides it again.
        /// </summary>
        public override void setErrorMessage( string blah )
        {
            errorMessageLabel.Visible = true;
            errorMessageLabel.Text = blah;
        }

        public override void setLoggerModel( DataLoggerModel.DataLoggerModels model )
        { }

        public override void NextButtonClickAction()
        {
        }

        public override void PreviousButtonClickAction()
        {
        }

        /// <summary>
        /// The ProbeId field is read-only and is not written back, nor are the creation and edit
        /// dates.
        /// </summary>
        public override void UpdateSettings()
        {
            _probe.Name = _nameField.Text;
            _probe.Description = _descriptionField.Text;
            // Converts the combo text back to a ProbeType through ProbeModel.GetType.
            _probe.Type = ProbeModel.GetType( _typeCB.Text );
            // For non-digital types the serial number is trimmed of surrounding whitespace before
            // it is stored.
            if (_probe.Type != ProbeType.DIGITAL && _probe.Type != ProbeType.DIG_TILTMTR)
                _probe.SerialNumber = _serialNumField.Text.Trim();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // A second call returns at once. The flag is set only after base.Dispose has run.
            if (_isDisposed)
                return;

			if( disposing )
			{
                if (components != null)
                {
                    components.Dispose();
                }
			}

            if (!_serialNumField.ReadOnly)
            {
                // Each removal builds a new delegate, which still removes the earlier subscription
                // because delegates compare equal by target and method.
                _serialNumField.GotFocus -= new EventHandler( ControlGotFocus );
                _serialNumField.LostFocus -= new EventHandler( ControlLostFocus );
            }
            _nameField.GotFocus -= new EventHandler( ControlGotFocus );
            _nameField.LostFocus -= new EventHandler( ControlLostFocus );
            _nameField.TextChanged -= new EventHandler( NameField_TextChanged );
            _descriptionField.GotFocus -= new EventHandler( ControlGotFocus );
            _descriptionField.LostFocus -= new EventHandler( ControlLostFocus );

            if( _typeCB.Enabled ) _typeCB.SelectedValueChanged -= new EventHandler( _typeCB_SelectedValueChanged );

            // The field controls are disposed here whether disposing is true or false.
            _idField.Dispose();
            _serialNumField.Dispose();
            _nameField.Dispose();
            _descriptionField.Dispose();
            _dateCreatedField.Dispose();
            _lastEditedField.Dispose();
            _typeCB.Dispose();

            base.Dispose( disposing );
            _isDisposed = true;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
		}
		#endregion

        #endregion
	} // END class GeneralProbePane : DialogPane
} // END namespace BelveLio.Settings.Probe
