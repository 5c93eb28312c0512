/*
 * Shows and collects a datalogger's memory settings in two groups. The first group shows either a
 * read-only sentence or, for LC2, an 8000/16000 radio pair; the second is a wrapping versus
 * fill-and-stop radio pair. InitControls lays out every control and lets setLoggerModel pick what
 * the first group shows, using the config's model, or LC1 when there is no config. setLoggerModel
 * stores the model's total in totalReadingsType and hands the display to setMemTotalsDisplay.
 * Callers read the choices back through getTotalReadings and isMemoryWrappingEnabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BelveLio.Settings;
using BelveLio;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
namespace Caltetix.Settings.Datalogger
{
    /// <summary>
    /// Summary description for LoggerMemoryPane.
    /// </summary>
    public class LoggerMemoryPane : DialogPane
    {        static private string TOTAL_READINGS_8K = "8000 readings ";
        static private string TOTAL_READINGS_16K = "16000 readings";
        private RadioButton  memoryWrappingRB = new RadioButton();
        private RadioButton  memoryFillStopRB = new RadioButton();
        private RadioButton  totalReadigns8KRB = new RadioButton();
        private RadioButton  totalReadigns16KRB = new RadioButton();
        private Label LC1warningMsg = new Label();
        private TextBox totalReadsLabel = new TextBox();
        private GroupingPanel totalArraysPane = null;
        private GroupingPanel memoryPane = null;
        /// <summary>
        /// Set by setLoggerModel for fixed-capacity models and read back through
        /// TotalReadings.fromString; empty for RU, whose radio buttons give the total.
        /// </summary>
        private string totalReadingsType = "";

        static private string MEMORY_WRAPPING = "Enable Wrapping";
        static private string MEMORY_FILL_STOP = "Enable Fill and Stop";
	
        public LoggerMemoryPane(Control myParent, DataLoggerConfig dataLogger) : base(myParent, dataLogger)
        {
            InitControls();
        }

        private void InitControls(){
            _hite = ScaleY(16);
            // The pads are scaled in place, so a second run would scale them twice; the
            // constructor is the only caller.
            _xPad = ScaleX(_xPad); _yPad = ScaleY(_yPad);
            // This is the top offset for the first control below a group's header: 2.25 pads with
            // integer division, so a scaled _yPad of 8 gives 16 + 2 = 18.
            int headerOffset = ((2*_yPad) + (_yPad/4));

            totalReadigns8KRB.Text = TOTAL_READINGS_8K;
            totalReadigns16KRB.Text = TOTAL_READINGS_16K;
            // Both radio buttons start hidden; setLoggerModel and setMemTotalsDisplay show them
            // only for LC2.
            totalReadigns8KRB.Visible = false;
            totalReadigns16KRB.Visible = false;
            // The text box is made read-only, borderless and multiline so that it reads as a
            // wrapping label.
            totalReadsLabel.ReadOnly = true;
            totalReadsLabel.WordWrap = true;
            totalReadsLabel.Multiline = true;
            totalReadsLabel.BorderStyle = BorderStyle.None;
            totalReadsLabel.BackColor = SystemColors.ControlLightLight;
            LC1warningMsg.ForeColor = Color.Red;
            LC1warningMsg.Visible = false;

            //Totals Pane
            totalArraysPane = new GroupingPanel("Total Data Arrays Options", true);
            totalArraysPane.Controls.Add(totalReadigns8KRB);
            totalArraysPane.Controls.Add(totalReadsLabel);
            totalArraysPane.Controls.Add(totalReadigns16KRB);
            totalArraysPane.Location = new System.Drawing.Point(_xPad, ScaleY(5));
            totalArraysPane.Width = Width - ScaleX(10);
            totalReadigns8KRB.Size = new Size(Width - _xPad*6, _hite);
            totalReadigns16KRB.Size = new Size(Width - _xPad*6, _hite);
            totalReadsLabel.Size = new Size(Width - ScaleX(30), ScaleY(40));
            totalReadigns8KRB.Location = new System.Drawing.Point(_xPad*3, headerOffset);
            // The sentence sits at the same spot as the 8000 button; only one of them is visible
            // for a given model.
            totalReadsLabel.Location = new System.Drawing.Point(_xPad, headerOffset);
            totalReadigns16KRB.Location = new System.Drawing.Point(_xPad*3,(totalReadigns8KRB.Bottom + (_yPad/2)));
            // The initial height fits only the sentence; the LC2 branch of setLoggerModel grows
            // the group to the bottom of the 16000 button.
            totalArraysPane.Height =totalReadsLabel.Bottom + _yPad;

            // This has to come after totalArraysPane exists, because the LC2 branch resizes it.
            // The memory radio buttons are field-initialized, so the Enabled states set here carry
            // into the memory group built below.
            if(null != _dataLoggerCfg)
                setLoggerModel(_dataLoggerCfg.Model);
            else
                setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC1);

            //memory Pane
            memoryPane = new GroupingPanel("Memory Wrap Options", true);
            memoryWrappingRB.Text = MEMORY_WRAPPING;
            memoryFillStopRB.Text = MEMORY_FILL_STOP;
            // Exactly one of the pair is checked: wrapping when there is no config, otherwise
            // whichever matches IsMemoryWrappingEnabled.
            memoryWrappingRB.Checked = _dataLoggerCfg==null || _dataLoggerCfg.IsMemoryWrappingEnabled;
            memoryFillStopRB.Checked =  _dataLoggerCfg!=null && !_dataLoggerCfg.IsMemoryWrappingEnabled;
            memoryPane.Controls.Add(memoryWrappingRB);
            memoryPane.Controls.Add(memoryFillStopRB);
            memoryPane.Location = new System.Drawing.Point(_xPad, totalArraysPane.Bottom  + ScaleY(8));
            memoryWrappingRB.Size = new Size(Width - _xPad*6, _hite);
            memoryFillStopRB.Size = new Size(Width - _xPad*6, _hite);
            memoryWrappingRB.Location = new System.Drawing.Point(_xPad*3, headerOffset);
            memoryFillStopRB.Location = new System.Drawing.Point(_xPad*3,(memoryWrappingRB.Bottom + (_yPad/2)));
            memoryPane.Size = new Size(Width - ScaleX(10), memoryFillStopRB.Bottom + _yPad);

            //Final Population
            Controls.Add(totalArraysPane);
            Controls.Add(memoryPane);
            Controls.Add(errorMessageLabel);
            Controls.Add(LC1warningMsg);
            // The warning sits under the memory group at half its height, and the base class's
            // error label goes under the warning.
            LC1warningMsg.Location = new System.Drawing.Point(memoryPane.Left, memoryPane.Bottom + _yPad/2);
            LC1warningMsg.Size = new Size(memoryPane.Width, memoryPane.Height/2);
            errorMessageLabel.Visible = true;
            errorMessageLabel.Location = new System.Drawing.Point(memoryPane.Left, LC1warningMsg.Bottom + _yPad);
            errorMessageLabel.Width = memoryPane.Width;
            Visible = true;
        }

        /// <summary>
        /// Only the text changes; InitControls already made the label visible.
        /// </summary>
        public override void setErrorMessage(string message)
        {
            errorMessageLabel.Text = message;
        }

        /// <summary>
        /// Moving forward or back does nothing in this pane.
        /// </summary>
        public override void NextButtonClickAction()
        {

        }

        public override void PreviousButtonClickAction()
        {

        }

        public TotalReadings.Type getTotalReadings(){
           // The radio buttons count only for RU, whichever tab is shown, so a leftover Checked
           // state from an earlier RU selection is ignored for other models.
           if(totalReadingsType == "" && totalReadigns8KRB.Checked)//IT19..Managing Mem tab or Model Tab changing model
               return TotalReadings.Type.RT_8000;
           if(totalReadingsType == "" && totalReadigns16KRB.Checked)//IT19..Managing Mem tab or Model Tab changing model
               return TotalReadings.Type.RT_16000;
           // Otherwise the stored string is parsed. For INVALID that string is "UNKNOWN"; for
           // fixed-capacity models it is what getLoggerSetting made from the model's maximum
           // memory total.
           return TotalReadings.fromString(totalReadingsType);
        }

        public override void setLoggerModel(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels model)
        {
            // Every visibility and enabled state that a branch below can change is reset first, so
            // switching models leaves no controls from the previous model.
            totalReadigns8KRB.Visible = false;
            totalReadigns16KRB.Visible = false;
            LC1warningMsg.Visible = false;
            totalReadsLabel.Visible = false;
            memoryWrappingRB.Enabled = true;
            memoryFillStopRB.Enabled = true;
            switch(model){
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC1:
                    // LC1 has a fixed total and no memory choice. Both memory buttons are disabled
                    // but keep their Checked state, which isMemoryWrappingEnabled still returns.
                    totalReadingsType = TotalReadings.getLoggerSetting(DataLoggerConfig.getMaxMemoryTotal(model));
                    totalReadsLabel.Visible = true;
                    memoryWrappingRB.Enabled = false;
                    memoryFillStopRB.Enabled = false;
                    LC1warningMsg.Visible = true;
                    LC1warningMsg.Text = "Memory Fill and Stop not available for\n LC-1 Dataloggers.";
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2:
                        // An empty type tells getTotalReadings to read the radio buttons; 8000 is
                        // checked as a default that setMemTotalsDisplay may replace from the
                        // config.
                        totalReadingsType = "";
                        totalReadigns8KRB.Visible = true;
                        totalReadigns16KRB.Visible = true;
                        totalReadigns8KRB.Enabled = true;
                        totalReadigns16KRB.Enabled = true;
                        totalReadigns8KRB.Checked = true;
                        totalArraysPane.Height = totalReadigns16KRB.Bottom + _yPad;
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x4:
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2x16:
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC3:
                        totalReadingsType = TotalReadings.getLoggerSetting(DataLoggerConfig.getMaxMemoryTotal(model));
                        totalReadsLabel.Visible = true;
                    break;
                case JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.INVALID:
                    // INVALID stores "UNKNOWN", which setMemTotalsDisplay then shows in its
                    // sentence.
                    totalReadingsType = "UNKNOWN";
                    LC1warningMsg.Visible = true;
                    LC1warningMsg.Text =  "Datalogger Model not set yet!";
                    memoryWrappingRB.Enabled = false;
                    memoryFillStopRB.Enabled = false;
                    break;
                // Any other model only gets the reset above and keeps the totalReadingsType of the
                // previous call.
                default:
                    break;
            }
            setMemTotalsDisplay(model);
        }

        private void setMemTotalsDisplay(JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels myModel){
            // For LC2 the radios replace the sentence. A config total of RT_8000 or RT_16000
            // checks the matching button, and checking one unchecks the other since both share
            // totalArraysPane.
            if(myModel == JallaNix.Workspace.Models.DataLoggerModel.DataLoggerModels.LC2)
            {
                totalReadigns8KRB.Visible = true;
                totalReadigns16KRB.Visible = true;
                totalReadsLabel.Visible = false;
                if(null != _dataLoggerCfg){
                    if(_dataLoggerCfg.TotalReadingsType == TotalReadings.Type.RT_8000)
                        totalReadigns8KRB.Checked = true;
                    else if(_dataLoggerCfg.TotalReadingsType == TotalReadings.Type.RT_16000)
                        totalReadigns16KRB.Checked = true;
                }else{//Comming from Create LoggerDialog.
                    totalReadigns8KRB.Checked   = true;
                }
            }else{
                // Every other model, INVALID included, shows the sentence, even though
                // setLoggerModel hid it for INVALID; INVALID gives "Total readings for this
                // datalogger is UNKNOWN."
                totalReadsLabel.Visible = true;
                totalReadsLabel.Text = "Total readings for this datalogger is " + totalReadingsType + ".";
            }
        }

        /// <summary>
        /// This returns the Checked state even while the buttons are disabled, so LC1 and INVALID
        /// report whatever InitControls set.
        /// </summary>
        public bool isMemoryWrappingEnabled(){
            return memoryWrappingRB.Checked;
        }

        /// <summary>
        /// Leaves _dataLoggerCfg unchanged; the pane's choices live only in its controls.
        /// </summary>
        public override void UpdateSettings()
        {
        }	
    }//End 
}//End namespace.
