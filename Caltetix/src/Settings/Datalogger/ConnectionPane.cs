/*
 * Builds the datalogger connection settings page: a row of Direct, Modem and Network radio buttons
 * above a direct-connection group holding COM port, baud rate, network address and network group
 * controls, with an error label underneath for baud-rate warnings. InitControls runs once from
 * either constructor, fills the controls from the DataLoggerConfig held by the DialogPane base (or
 * from defaults when it is null) and wires the event handlers. Whether a NetworkConfig was passed
 * decides if the address and group controls are enabled. Callers then read the choices back
 * through the get methods; UpdateSettings writes nothing itself.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;

using BelveLio;
using BelveLio.Settings;
using BelveLio.Resources;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;


namespace Caltetix.Settings.Datalogger
{
    class ConnectionPane : DialogPane
    {
        // connection controls
        RadioButton directConnectionRB = new RadioButton();
        RadioButton networkConnectionRB = new RadioButton();
        ComboBox networkAddressesCB = null;
        ComboBox directComPortsCB = null;
        ComboBox modemComPortsCB = null;

        /// <summary>
        /// Captions for the three connection-type radio buttons, applied at the start of
        /// InitControls.
        /// </summary>
        static string CONNECTION_DIRECT = "Direct";
        static string CONNECTION_NETWORK = "Network";
        static string CONNECTION_MODEM = "Modem";

        RadioButton modemConnectionRB = new RadioButton();
        /// <summary>
        /// Set only by the three-argument constructor; when present it enables the network address
        /// and group controls and supplies the group name and the group ID.
        /// </summary>
        NetworkConfig parentNetworkConfig;
        List<string> comPorts = new List<string>();


        // network internet connection controls

        string[] networkAddresses = new string[33];
        /// <summary>
        /// Read-only box that shows the parent network group's name, or stays empty when there is
        /// no network config.
        /// </summary>
        TextBox networkGroupName = new TextBox();
        /// <summary>
        /// Starts as the two-rate list; populateBaudRates replaces it with the list for the
        /// logger's model, and a model it has no case for keeps whatever list was here before.
        /// </summary>
        string[] baudRates = {"9600","115200"};
        ComboBox directBaudRatesCB = new ComboBox();
        
        
        ComboBox modemBaudRatesCB = new ComboBox();
        TextBox ipAddressField = new TextBox();
        TextBox portField = new TextBox();
        Label connectionIcon = new Label();

        Label modemConnectionIcon = new Label();
        Label networkConnectionIcon = new Label();
        TextBox modemNumberField = new TextBox();

        GroupingPanel directConnectPane = null;
        GroupingPanel modemConnectPane = null;
        GroupingPanel networkConnectPane = null;
        ImageButton _infoButton = null;


        /// <summary>
        /// default constructor
        /// </summary>
        public ConnectionPane(Control myParent, DataLoggerConfig dataLogger)
            : base(myParent, dataLogger)
        {
            // Without a network config the address and group controls stay disabled and
            // getNetworkGroupId returns null.
            parentNetworkConfig = null;
            InitControls();
        }


        public ConnectionPane(Control myParent, DataLoggerConfig dataLogger, NetworkConfig networkConfig )
            : base ( dataLogger ) 
        {
            Parent = myParent;
            parentNetworkConfig = networkConfig;
            InitControls();
        }


        private void InitControls( )
        {
            // The pads are scaled in place, so they must be scaled exactly once; each constructor
            // calls InitControls a single time.
            _xPad = ScaleX( _xPad );
            _yPad = ScaleY( _yPad );

            directConnectionRB.Text = CONNECTION_DIRECT;
            networkConnectionRB.Text = CONNECTION_NETWORK;
            modemConnectionRB.Text = CONNECTION_MODEM;

            ipAddressField.Text = _dataLoggerCfg == null ? "" : _dataLoggerCfg.IntervalLength.ToString();
            portField.Text = _dataLoggerCfg == null ? "" : DataLoggerModel.types[ (int)_dataLoggerCfg.Model ];
            modemNumberField.Text = _dataLoggerCfg == null ? "" : _dataLoggerCfg.ConnModemNumber;

            // A logger inside a network group is limited to a direct connection, so the modem and
            // network buttons are disabled.
            if (null != parentNetworkConfig)
            {
                networkGroupName.Text = parentNetworkConfig.Name;
                directConnectionRB.Enabled = true;
                networkConnectionRB.Enabled = false;
                modemConnectionRB.Enabled = false;
            }
            else
            {   // do nothing...
            }

            // do the icons...
            connectionIcon.Size = new Size( ScaleX(130), ScaleY(130) );
            connectionIcon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // If given, get the network address...
            networkAddresses[0] = "";
            // Stays at index 0, which shows address 1, when there is no config, the stored address
            // is not above zero, or it matches none of 1 to 32.
            int _x = 0;
            networkAddressesCB = new ComboBox();
            // Builds 32 items, "1" to "32"; slot 0 of networkAddresses stays empty and is never
            // added to the combo box, so index and address differ by one.
            for (int i = 1; i < 33; i++)
            {                
                networkAddresses[i] = i.ToString();
                if ((null != _dataLoggerCfg) && (_dataLoggerCfg.ConnNetworkAddress > 0) && (_dataLoggerCfg.ConnNetworkAddress.ToString().Equals(networkAddresses[i])))
                {
                    // The combo box index is one less than the address number, so a stored
                    // address of 5 selects item 4, whose text is "5".
                    _x = i - 1;
                }
                networkAddressesCB.Items.Add( networkAddresses[i] );
            }
            networkAddressesCB.Size = new Size( ScaleX(80), ScaleY(12) );
            networkGroupName.Size = new Size( ScaleX(80), ScaleY(12) );
            networkGroupName.ReadOnly = true;
            networkAddressesCB.SelectedIndex = _x;

            // get the com port settings...
            Program.Log.Debug("Searching serial ports...");
            // Sorting gives both COM port lists the same order; with no ports present both lists
            // stay empty and getUsbComPort returns null.
            string[] _myPortList = SerialPort.GetPortNames();
            Array.Sort( _myPortList );
          
            directComPortsCB = new ComboBox();
            modemComPortsCB = new ComboBox();

            foreach (string myPort in _myPortList)
            {
                directComPortsCB.Items.Add( myPort );
                modemComPortsCB.Items.Add( myPort );
            }  // end _myPortList foreach loop


            // define the connection type radio buttons...
            GroupingPanel connectTypePane = new GroupingPanel( "Connection Type", true );
            connectTypePane.Location = new Point( _xPad, ScaleY( 5 ) );
            connectTypePane.Controls.Add( directConnectionRB );
            connectTypePane.Controls.Add( modemConnectionRB );
            connectTypePane.Controls.Add( networkConnectionRB );

            // Integer arithmetic: a scaled pad of 10 places the radio buttons at y = 25, and a pad
            // of 7 places them at 17.
            int _ypos = 5 * _yPad / 2;

            directConnectionRB.Size = new Size( ScaleX(60), ScaleY(16) );
            directConnectionRB.Location = new Point( _xPad, _ypos );

            modemConnectionRB.Size = new Size( ScaleX(60), ScaleY(16) );
            // Each button is positioned from the Right of the one before it, so each size must be
            // set before the next Location is computed.
            modemConnectionRB.Location = new Point( directConnectionRB.Right + _xPad, _ypos );

            networkConnectionRB.Size = new Size( ScaleX(70), ScaleY(16) );
            networkConnectionRB.Location = new Point( modemConnectionRB.Right + _xPad, _ypos );

            connectTypePane.Size = new Size( Width - ScaleX(10), modemConnectionRB.Bottom + _yPad);            
            Controls.Add( connectTypePane );

            // Checked is set before the handlers are attached, so
            // directConnectionRB_CheckedChanged does not run here while directConnectPane is still
            // null.
            directConnectionRB.Checked = true;
            directConnectionRB.CheckedChanged += new EventHandler( directConnectionRB_CheckedChanged );
            modemConnectionRB.CheckedChanged += new EventHandler( modemConnectionRB_CheckedChanged );
            networkConnectionRB.CheckedChanged += new EventHandler( networkConnectionRB_CheckedChanged );

            directConnectPane = new GroupingPanel( "Direct Connection Settings", true );
            directConnectPane.Location = new Point( _xPad, connectTypePane.Bottom + _yPad );
            directConnectPane.Width = Width - ScaleX( 10 ); ;
            directConnectPane.Xpad = ScaleX(30);
            directConnectPane.InterPadX = ScaleX(5);
            directConnectPane.Ypad = ScaleY(8);
            directConnectPane.ValueWidth = ScaleX( 65 );
            directConnectPane.InitialPad = ScaleY(25);
            directConnectPane.InterPad = ScaleY(5);
            directConnectPane.CtrlHite = ScaleY(18);
            // GroupingPanel stacks each row below the previous one, so the order of these calls is
            // the order on screen.
            directConnectPane.AddPropertyDisplayRow( "COM Port:", directComPortsCB );
            directConnectPane.AddPropertyDisplayRow( "Baud Rate:", directBaudRatesCB );
            directConnectPane.AddPropertyDisplayRow( "Network Address:", networkAddressesCB );
            directConnectPane.AddPropertyDisplayRow( "Network Group:", networkGroupName );

            
            //image button for com port information...
            _infoButton = new ImageButton(true, MyResources.GetImage(_hiRes ? "IMG_Info_32x32" : "IMG_Info_16x16"));
            directConnectPane.Controls.Add(_infoButton);   
            // Placed only after the rows are added, because only then does directComPortsCB have
            // its final position inside the group.
            _infoButton.Location = new Point(directComPortsCB.Right + _xPad, directComPortsCB.Top);
            _infoButton.Click += new EventHandler(_infoButton_Click);



            // The height is taken only after every row and the info button are in place, so the
            // group encloses all of them.
            directConnectPane.Height = directConnectPane.GroupBottom;
            Controls.Add( directConnectPane );

            // Attached before the baud rates are filled and selected, so selecting the stored rate
            // below runs the handler and shows any version warning for it.
            directBaudRatesCB.SelectedValueChanged += new EventHandler(directBaudRatesCB_SelectedValueChanged);

            // With no config the LC2 list, 9600 and 115200, is used, matching the LC2 fallback in
            // the baud-rate handler.
            if (null != _dataLoggerCfg) populateBaudRates(_dataLoggerCfg.Model);
            else populateBaudRates(DataLoggerModel.DataLoggerModels.LC2);

            // The switch tests a fixed value, so only the serial-port branch runs: the direct
            // button stays checked and every modem and IP control is disabled.
            switch (ConnectionType.SERIAL_PORT_CONNECTION)
            {
                case ConnectionType.SERIAL_PORT_CONNECTION:
                    directConnectionRB.Checked = true;
                    modemConnectionRB.Enabled = false;
                    networkConnectionRB.Enabled = false;
                    modemNumberField.Enabled = false;
                    modemComPortsCB.Enabled = false;
                    modemBaudRatesCB.Enabled = false;
                    // Both branches of this test set the same state: the address and group
                    // controls are enabled only when a network config was given.
                    if (null == _dataLoggerCfg)
                    {  
                        if (null != parentNetworkConfig)
                        {
                            networkAddressesCB.Enabled = true;
                            networkGroupName.Enabled = true;
                        }
                        else
                        {
                            networkAddressesCB.Enabled = false;
                            networkGroupName.Enabled = false;
                        }
                    }
                    else
                    {
                        if (null != parentNetworkConfig)
                        {
                            networkAddressesCB.Enabled = true;
                            networkGroupName.Enabled = true;
                        }
                        else
                        {
                            networkAddressesCB.Enabled = false;
                            networkGroupName.Enabled = false;
                        }
                    }
                    ipAddressField.Enabled = false;
                    portField.Enabled = false;
                    break;
            }

            Controls.Add( errorMessageLabel );
            // A new logger starts with no COM port selected and 9600 baud; a stored port that is
            // not in the sorted list leaves no item selected.
            setUsbComPort(_dataLoggerCfg == null ? "" : _dataLoggerCfg.ConnDirectPort);
            setUsbBaudRate(_dataLoggerCfg == null ? 9600 : _dataLoggerCfg.ConnDirectBaudRate);

            // The label sits one pad below the direct group at the group's width, so warnings from
            // the baud-rate handler appear under the settings.
            errorMessageLabel.Visible = true;
            errorMessageLabel.Location = new Point(directConnectPane.Left, directConnectPane.Bottom + _yPad);
            errorMessageLabel.Size = new Size( directConnectPane.Width, ScaleY( 30 ) );

            Visible = true;

        }  // end InitControls


        private void _infoButton_Click(object sender, EventArgs e)
        {
            MessageBox.Show( "For hand-held field PCs, COM1 is typically reserved for RS-232 comunications. " + 
                    "Some hand-held PCs, such as the Archer, reserve either COM0 or COM2 for a USB \"virtual\" " +
                    "COM port. The Nautiz X7 is pre-loaded with a driver at the Caltetix factory to use COM8 for " +
                    "its USB \"virtual\" COM port." , "Selecting COM Ports" );
        }  // end _infoButton_Click

        
                         
        /// <summary>
        /// Warns when the chosen rate needs a particular firmware version for the logger's model,
        /// falling back to LC2 when there is no config. For example, an LC2x16 at 57600 shows the
        /// below-1.5.x message, an LC3 at 115200 clears the label, and 9600 clears it for every
        /// model.
        /// </summary>
        private void directBaudRatesCB_SelectedValueChanged( object sender, EventArgs e )
        {
            ComboBox _cb = (ComboBox)sender;
            string _br = _cb.Text;
            DataLoggerModel.DataLoggerModels _model = _dataLoggerCfg == null
                ? DataLoggerModel.DataLoggerModels.LC2 : _dataLoggerCfg.Model;

            if( _br == "115200" )
            {
                switch( _model )
                {
                    case DataLoggerModel.DataLoggerModels.LC2:
                        errorMessageLabel.Text = "To use this baud rate datalogger version must be " +
                            "5.0.x or above.";
                        break;
                    case DataLoggerModel.DataLoggerModels.LC3:
                        errorMessageLabel.Text = "";
                        break;
                    case DataLoggerModel.DataLoggerModels.LC2x4:
                    case DataLoggerModel.DataLoggerModels.LC2x16:
                        errorMessageLabel.Text = "To use this baud rate datalogger version must be " +
                            "3.0.x or above.";
                        break;
                }
            }
            else if ( (_br == "57600")
                    && (_model==DataLoggerModel.DataLoggerModels.LC2x4
                        || _model==DataLoggerModel.DataLoggerModels.LC2x16))
            {
                errorMessageLabel.Text = "To use this baud rate datalogger version must be less than " +
                    "1.5.x";
            }
            else
            {
                errorMessageLabel.Text = "";
            }
        }  // end directBaudRatesCB_SelectedValueChanged

                                     
        /// <summary>
        /// Each of these three handlers shows its settings group only while its own button is
        /// checked; sender is the button whose state changed.
        /// </summary>
        private void networkConnectionRB_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton _rb = (RadioButton)sender;
            networkConnectPane.Visible = _rb.Checked;
        }


        private void modemConnectionRB_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton _rb = (RadioButton)sender;
            modemConnectPane.Visible = _rb.Checked;
        }


        private void directConnectionRB_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton _rb = (RadioButton)sender;
            directConnectPane.Visible = _rb.Checked;
        }


        #region public methods

        public override void setErrorMessage( string message )
        {
            errorMessageLabel.Text = message;            
        }


        public override void NextButtonClickAction()
        {
        }


        public override void PreviousButtonClickAction()
        {
        }


        /// <summary>
        /// Returns UNKNOWN when none of the radio buttons is checked.
        /// </summary>
        public ConnectionType getConnectionType()
        {
            ConnectionType _connType = ConnectionType.UNKNOWN;
            // Checked in direct, network, modem order, so the first checked button in that order
            // decides the result.
            if (directConnectionRB.Checked)
            {
                _connType = ConnectionType.SERIAL_PORT_CONNECTION;
            }
            else if (networkConnectionRB.Checked)
            {
                _connType = ConnectionType.NETWORK_CONNECTION;
            }
            else if (modemConnectionRB.Checked)
            {
                _connType = ConnectionType.MODEM_CONNECTION;
            }

            return _connType;
        }


        public void setConnectionType(string model)
        {
        }          
          

        public string getIpAddress()
        {
            return ipAddressField.Text;
        }


        public void setIpAddress(string ipAddress)
        {
            ipAddressField.Text = ipAddress;
        }


        /// <summary>
        /// Returns 0 when the port text is not a number, for example when the field is empty.
        /// </summary>
        public int getIpPort()
        {
            int _port = 0;

            try
            {
                _port = int.Parse( portField.Text );
            }
            catch (FormatException)
            {
            }

            return _port;
        }


        public void setIpPort(string port)
        {
            portField.Text = port;
        }


        public void setIpPort( int ipPort )
        {
            string _port = null;

            try
            {
                _port = ipPort.ToString();
            }
            catch (FormatException)
            {
            }

            portField.Text = _port;
        }


        /// <summary>
        /// Parses the selected rate; when nothing is selected SelectedItem is null, int.Parse
        /// throws ArgumentNullException, and the 9600 default is returned instead.
        /// </summary>
        public int getUsbBaudRate()
        {
            int _baud = 9600;
            
            try
            {
                _baud = int.Parse( (string)directBaudRatesCB.SelectedItem );
            }
            catch (FormatException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            
            return _baud;
        }


        /// <summary>
        /// Same 9600 fallback as getUsbBaudRate when no modem rate is selected or the text is not a
        /// number.
        /// </summary>
        public int getModemBaudRate()
        {
            int _baud = 9600;

            try
            {
                _baud = int.Parse((string)modemBaudRatesCB.SelectedItem);
            }

            catch (FormatException)
            {
            }
            catch (ArgumentNullException)
            {
            }

            return _baud;
        }


        /// <summary>
        /// Rebuilds the direct baud-rate list for a model: LC1 gets 9600 only, LC2 and LC3 get 9600
        /// and 115200, and LC2x4 and LC2x16 also get 57600 between them. Any other model keeps
        /// whatever list baudRates held before the call.
        /// </summary>
        protected void populateBaudRates( DataLoggerModel.DataLoggerModels loggerType )
        {
            // setup the baud rates for the device...

            switch( loggerType )
            {
                case DataLoggerModel.DataLoggerModels.LC1:
                    baudRates = new string[] { "9600" };
                    break;

                case DataLoggerModel.DataLoggerModels.LC2:
                case DataLoggerModel.DataLoggerModels.LC3:
                    baudRates = new string[] { "9600", "115200" };
                    break;

                case DataLoggerModel.DataLoggerModels.LC2x4:
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    baudRates = new string[] { "9600", "57600", "115200" };
                    break;           
            }

            // first unpopulate, then refill combo box
            directBaudRatesCB.Items.Clear();
            foreach( string br in baudRates )
            {
                directBaudRatesCB.Items.Add( br );
            }

            if( null != _dataLoggerCfg )
            {
                directBaudRatesCB.SelectedValue = _dataLoggerCfg.ConnDirectBaudRate.ToString();
            }
        }


        public void setUsbBaudRate(string baudRate)
        {
            directBaudRatesCB.SelectedItem = baudRate;
        }


        public void setUsbBaudRate( int baudRate )
        {
            directBaudRatesCB.SelectedItem = baudRate.ToString();
        }


        public void setModemBaudRate( int baudRate )
        {
            modemBaudRatesCB.SelectedItem = baudRate.ToString();
        }


        /// <summary>
        /// Returns null when no port is selected, which is the case when no serial ports were
        /// found.
        /// </summary>
        public string getUsbComPort()
        {
            return (string)directComPortsCB.SelectedItem;
        }


        public void setUsbComPort(string comPort)
        {
            directComPortsCB.SelectedItem = comPort;
        }


        public string getModemComPort()
        {
            return (string)modemComPortsCB.SelectedItem;
        }


        public void setModemComPort(string comPort)
        {
            modemComPortsCB.SelectedItem = comPort;
        }


        public void setModemNumber( string number )
        {
            modemNumberField.Text = number;
        }


        public string getModemNumber()
        {
            return modemNumberField.Text;
        }


        /// <summary>
        /// True only when the pane was built with a network config, the same test that enables the
        /// address and group controls.
        /// </summary>
        public bool isNetworkAddressEnabled()
        {
            return (null != parentNetworkConfig);
        }


        /// <summary>
        /// This is the address shown, which by the numbering above is one more than the combo box
        /// index.
        /// </summary>
        public int getNetworkAddress()
        {
            return networkAddressesCB.SelectedIndex + 1;
        }

        
        public string getNetworkGroupId()
        {
            if (null != parentNetworkConfig)
            {
                return parentNetworkConfig.Id;
            }
            else
            {
                return null;
            }   
        }


        /// <summary>
        /// The baud-rate list is built only during InitControls from the config's model; this
        /// override leaves it as it is.
        /// </summary>
        public override void setLoggerModel( DataLoggerModel.DataLoggerModels model )
        {            
        }


        /// <summary>
        /// User this method to retrieve the values from the controls
        /// and assign them to the variables.
        /// </summary>
        public override void UpdateSettings()
        {
            // nothing for this pane!
        }

        #endregion  // public methods

    } // end ConnectionPane class

} // end Caltetix.Settings.Datalogger namespace
