/*
 * Builds the general settings page for a datalogger: ID, name, model, description and creation
 * date in one grouped panel, with an error label below it. With no DataLoggerConfig the fields
 * start with a freshly generated ID, an empty name and date, and the model at position 1 of
 * DataLoggerModel.types; otherwise they are filled from the config. The ID and date fields are
 * read-only, and the getters return whatever the controls currently hold.
 */
using System.Windows.Forms;
using System.Drawing;

using BelveLio;
using BelveLio.Settings;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

namespace Caltetix.Settings.Datalogger
{
    public class GeneralInfoPane : DialogPane
    {

        private TextBox idField = new TextBox();
        private TextBox nameField = new TextBox();
        private TextBox modelField = new TextBox();
        private TextBox descriptionField = new TextBox();
        private TextBox dateCreatedField = new TextBox();
        private ComboBox modelCB = new ComboBox();

        private GroupingPanel genSetsPane = null;

        public GeneralInfoPane(Control myParent, DataLoggerConfig logger)
            : base(myParent, logger)
        {
           InitControls();
        }           

        private void InitControls()
        {
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);

            // A new ID is generated for each pane built without a config.
            idField.Text = _dataLoggerCfg == null ? DataLoggerConfig.generateNewId() : _dataLoggerCfg.Id;
            nameField.Text = _dataLoggerCfg == null ? "" : _dataLoggerCfg.Name;
            modelCB.Text = _dataLoggerCfg == null ? DataLoggerModel.types[ 1 ] : DataLoggerModel.types[ (int)_dataLoggerCfg.Model ];      
            dateCreatedField.Text = _dataLoggerCfg == null ? "" : _dataLoggerCfg.DateCreated;

            // add the model combo box items...
            foreach (string type in DataLoggerModel.types)
            {
                modelCB.Items.Add( type ) ;
            }

            // and add the general settings pane to the tab...
            genSetsPane = new GroupingPanel( "General Settings", true );
            genSetsPane.Location = new Point( 0, 0 );
            genSetsPane.Width = Width;
            genSetsPane.Margin = new int[4] { _yPad, 0, _xPad, _xPad };
            genSetsPane.Xpad = _xPad;
            genSetsPane.Ypad = _yPad;
            genSetsPane.InterPad = ScaleY( 5 );
            genSetsPane.CtrlHite = ScaleY( 14 );
            genSetsPane.ValueWidth = ScaleX( 130 );
            genSetsPane.InitialPad = ScaleY( 25 );
            genSetsPane.CtrlFont = new Font( "Tahoma", 8.5f, FontStyle.Regular );
                       
            descriptionField.Multiline = true;
            descriptionField.WordWrap = true;

            if (null != _dataLoggerCfg)
            {
                nameField.Text = _dataLoggerCfg.Name;
                descriptionField.Text = _dataLoggerCfg.Description;
            }

            genSetsPane.AddPropertyDisplayRow( "Datalogger ID:", idField );
            genSetsPane.AddPropertyDisplayRow( "Name:", nameField );
            genSetsPane.AddPropertyDisplayRow( "Model: ", modelCB );
           
            // The description row is added at the default height, then the panel's running height
            // is corrected: the default is taken off, the box is made 2.5 times a name field's
            // height, and the new height is added back so the date row lands below the taller box.
            // With a 20-pixel name field the description becomes 50 pixels.
            genSetsPane.AddPropertyDisplayRow( "Description: ", descriptionField );
            genSetsPane.AccumulatedHite -= descriptionField.Height;
            descriptionField.Height = (int)(nameField.Height * 2.5);
            genSetsPane.AccumulatedHite += descriptionField.Height;
            genSetsPane.AddPropertyDisplayRow( "Date created: ", dateCreatedField );

            idField.ReadOnly = true;
            dateCreatedField.ReadOnly = true;
            modelCB.Enabled = true;

            // The panel ends one pad below its last row, the date created field.
            genSetsPane.Height = genSetsPane.PrevCtrl.Bottom + _yPad;
            genSetsPane.Visible = true;

            Controls.Add( genSetsPane );
            Controls.Add( errorMessageLabel );
            errorMessageLabel.Visible = true;
            errorMessageLabel.Location = new Point( genSetsPane.Left, genSetsPane.Bottom + _yPad);
            errorMessageLabel.Width = genSetsPane.Width;
            errorMessageLabel.Height = ScaleY( 30 );

            Visible = true;

        }  //  end InitControls


        /// <summary>
        /// Puts the cursor in the name field, the first editable entry, since the ID above it is
        /// read-only.
        /// </summary>
        protected void setInitialFocus()
        {
            nameField.Focus();
        }


        #region public methods

        public override void setErrorMessage(string message)
        {
            errorMessageLabel.Text = message;
        }


        public override void NextButtonClickAction()
        {
        }


        public override void PreviousButtonClickAction()
        {
        }


        public string getDataLoggerId()
        {
            return idField.Text;
        }


        public void setDataLoggerId(string id)
        {
            idField.Text = id;
        }


        public string getDataLoggerName()
        {
            return nameField.Text;
        }


        public void setDataLoggerName(string name)
        {
            nameField.Text = name;
        }


        public string getLoggerModel()
        {
            // Text, not SelectedItem: a new logger's default model is set as Text before the items
            // are added, so nothing is selected until the user picks one.
            string loggerModel = modelCB.Text;
            return loggerModel;
        }


        /// <summary>
        /// Relies on the enum's numeric values matching positions in DataLoggerModel.types, as the
        /// model lookup in InitControls does; once a valid model is set the combo box is disabled
        /// so the model can no longer be changed. INVALID leaves both the selection and the enabled
        /// state unchanged.
        /// </summary>
        public override void setLoggerModel( DataLoggerModel.DataLoggerModels model )
        {
            if( DataLoggerModel.DataLoggerModels.INVALID != model )
            {
                modelCB.SelectedIndex = (int)model;
                modelCB.Enabled = false;
            }
        }


        public string getDescription()
        {
            return descriptionField.Text;
        }


        public void setDescription(string description)
        {
            descriptionField.Text = description;
        }


        public void setUpdateMode()
        {
            idField.ReadOnly = true;
        }


        public override void UpdateSettings()
        {
            // nothing for this pane!
        }

        #endregion  // public methods

    }  //  end GeneralInfoPane class

}  // end Caltetix.Settings.Datalogger namespace
