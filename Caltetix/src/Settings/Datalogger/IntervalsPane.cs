using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelveLio.Settings;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;

namespace Caltetix.Settings.Datalogger
{
    /// <summary>
    /// Wizard-style pane with two pages: the interval type and start/stop times first, then the
    /// interval table. The next and previous buttons switch between them.
    /// </summary>
    class IntervalsPane : DialogPane
    {
        #region Fields
        /// <summary>
        /// Field labels for the styling and use of the single log interval
        /// </summary>
        private static string INTERVAL_SINGLE = "Single interval: ";
        /// <summary>
        /// Radio button text for choosing the table of stepped intervals instead of one fixed
        /// interval.
        /// </summary>
        private static string INTERVAL_LOGARITHMIC = "Logarithmic intervals (see table):";

        /// <summary>
        /// Red warning, hidden by default, that setLoggerModel shows when the model passed in is
        /// still LOGGER_MODEL_5200D.
        /// </summary>
        private Label NoLoggerWarningMsg = new Label();

        /// <summary>
        /// The panel holding the single log interval input fields and the handling functions
        /// </summary>
        private BelveLio.GroupingPanel intervalPane = null;

        /// <summary>
        /// Single interval input fields and associated checkbox
        /// </summary>
        private RadioButton singleIntervalRB = new RadioButton();
        private TextBox singleIntervalLength;

        /// <summary>
        /// The panel holding the start and stop time input fields and the handling functions
        /// </summary>
        private BelveLio.GroupingPanel startStopPane = null;

        /// <summary>
        /// Field labels for the styling and use of the start and stop time
        /// </summary>
        private TextBox startTimeField;
        private CheckBox startTimeCheckBox = new CheckBox();
        private TextBox stopTimeField;
        private CheckBox stopTimeCheckBox = new CheckBox();

        /// <summary>
        /// The logarithmic interval input fields and associated checkbox
        /// </summary>
        private RadioButton logarithmicIntervalRB = new RadioButton();

        /// <summary>
        /// The panel holding the logarithmic interval input fields and the reset button
        /// </summary>
        private BelveLio.GroupingPanel logarithmicIntervalsPane = null;

        /// <summary>
        /// Lists to store the input fields for intervals' length and their respective iterations
        /// </summary>
        private List<TextBox> logarithmicIntervalLengthFields = new List<TextBox>();
        /// <summary>
        /// Kept index-aligned with logarithmicIntervalLengthFields: row i's length and iteration
        /// boxes sit at the same index in both lists, and getLogarithmicIntervals pairs them by
        /// that index.
        /// </summary>
        private List<TextBox> logarithmicIntervalIterationsFields = new List<TextBox>();

        /// <summary>
        /// Default values that the current models use to setup a sensible table.
        /// </summary>
        static string[,] defaultIntervals =
        {
            { "10",  "100" },
            { "20",   "90" },
            { "30",   "80" },
            { "40",   "70" },
            { "50",   "60" },
            { "60",   "0" },
        };
        /// <summary>
        /// Only the length column of this table is read. Iterations always come from
        /// defaultIntervals, so both tables must keep six rows.
        /// </summary>
        static string[,] defaultIntervals16Channel =
        {
            { "30",  "100" },
            { "40",   "90" },
            { "50",   "80" },
            { "60",   "70" },
            { "90",   "60" },
            { "120",   "0" },
        };
        /// <summary>
        /// Counts the header row plus each added interval row. Nothing shown reads it.
        /// </summary>
        private int rowCounter = 0;

        #endregion

        #region iniitialisation

        public IntervalsPane(Control myParent, JallaNix.Workspace.Configuration.DataLoggerConfig dataLogger)
            : base(myParent, dataLogger)
        {
            // Padding is scaled once here, before any layout uses it, so every offset below
            // already accounts for the display scale.
            _xPad = ScaleX(_xPad);
            _yPad = ScaleY(_yPad);

            InitControls();
        }//ctor

        private void InitControls()
        {
            //Lets build the left Panel
            singleIntervalLength = new TextBox();
            singleIntervalRB.Text = INTERVAL_SINGLE;
            logarithmicIntervalRB.Text = INTERVAL_LOGARITHMIC;
            startTimeField = new TextBox();
            stopTimeField = new TextBox();

            //Settings implemented in form of an update
            if (null == _dataLoggerCfg)
            {
                // This branch only runs when the config is null, so the overload falls back to
                // LOGGER_MODEL_5200D. At this point the table rows do not exist yet, so only the
                // single interval text gets a value.
                setDefaultInterval(_dataLoggerCfg);

                //Default to the single log interval
                singleIntervalRB.Checked = true;
                logarithmicIntervalRB.Checked = false;

                startTimeField.Text = "";
                stopTimeField.Text = "";
                startTimeCheckBox.Checked = false;
                stopTimeCheckBox.Checked = false;

                startTimeField.Enabled = false;
                stopTimeField.Enabled = false;
            }
            else
            {
                // With an existing config, the stored values win over any defaults.
                singleIntervalLength.Text = _dataLoggerCfg.IntervalLength.ToString();
                singleIntervalRB.Checked = _dataLoggerCfg.IsSingleIntervalEnabled;
                logarithmicIntervalRB.Checked = !_dataLoggerCfg.IsSingleIntervalEnabled;

                startTimeField.Text = _dataLoggerCfg.StartTime;
                stopTimeField.Text = _dataLoggerCfg.StopTime;
                startTimeCheckBox.Checked = _dataLoggerCfg.IsStartTimeEnabled;
                stopTimeCheckBox.Checked = _dataLoggerCfg.IsStopTimeEnabled;

                startTimeField.Enabled = _dataLoggerCfg.IsStartTimeEnabled;
                stopTimeField.Enabled = _dataLoggerCfg.IsStopTimeEnabled;
            }

            //Warning message for no logger model selected
            NoLoggerWarningMsg.ForeColor = System.Drawing.Color.Red;
            NoLoggerWarningMsg.Visible = false;

            //Force settings
            if (!singleIntervalRB.Checked)
            {
                // In table mode the single interval reads as 0, and GetSingleIntervalLength
                // returns 0 for it.
                singleIntervalLength.Text = "0";
                singleIntervalLength.Enabled = false;
            }

            //Set sizes
            singleIntervalLength.Size = new System.Drawing.Size(ScaleX(50), ScaleY(16));
            singleIntervalRB.Size = new System.Drawing.Size(ScaleX(100), ScaleY(16));
            logarithmicIntervalRB.Size = new System.Drawing.Size(ScaleX(200), ScaleY(16));

            //Add event handler
            singleIntervalLength.TextChanged += new EventHandler(NumberField_TextChanged);

            //add Texts for the fields
            Label IntervalImplied = new Label();
            IntervalImplied.Text = "(seconds)";
            IntervalImplied.Size = new System.Drawing.Size(ScaleX(55), ScaleY(14));

            //Finally lets add it to the form
            //Panel
            intervalPane = new BelveLio.GroupingPanel("Interval type", true);
            intervalPane.Location = new System.Drawing.Point(ScaleX(5), ScaleY(5));

            //Adding them to the panel linked with the radio button
            intervalPane.Controls.Add(singleIntervalRB);
            intervalPane.Controls.Add(logarithmicIntervalRB);
            intervalPane.Controls.Add(singleIntervalLength);
            intervalPane.Controls.Add(IntervalImplied);

            //Setting the locations inside 'SinglePane'
            int yOffset = _yPad * 5 / 2;
            singleIntervalRB.Location = new System.Drawing.Point(_xPad, yOffset);
            singleIntervalLength.Location = new System.Drawing.Point(singleIntervalRB.Right + _xPad, yOffset - ScaleY(3));
            IntervalImplied.Location = new System.Drawing.Point(singleIntervalLength.Right + ScaleX(2), yOffset);

            //Setting the logarithmic radio button and the pane size
            logarithmicIntervalRB.Location = new System.Drawing.Point(_xPad, singleIntervalRB.Bottom + _yPad);
            // The pane height follows the last radio button, so adding rows below it means
            // changing this line.
            intervalPane.Size = new System.Drawing.Size(Width - ScaleX(10), logarithmicIntervalRB.Bottom + _yPad);

            //Add event handler
            singleIntervalRB.CheckedChanged += new EventHandler(singleIntervalRB_CheckedChanged);

            //Lets build the central panel for start and stop time
            startStopPane = new BelveLio.GroupingPanel("Start and Stop Time", true);

            //Set texts
            startTimeCheckBox.Text = "Use start time: ";
            stopTimeCheckBox.Text = "Use stop time: ";

            //Each field is enabled only when its box is checked
            startTimeField.Enabled = startTimeCheckBox.Checked;
            stopTimeField.Enabled = stopTimeCheckBox.Checked;

            //Set size
            //the startTime and stopTime elements are of the same size as the 
            //corresponding single intervals
            startTimeCheckBox.Size = new System.Drawing.Size(ScaleX(100), ScaleY(16));
            startTimeField.Size = new System.Drawing.Size(ScaleX(60), ScaleY(16));
            stopTimeCheckBox.Size = new System.Drawing.Size(ScaleX(100), ScaleY(16));
            stopTimeField.Size = new System.Drawing.Size(ScaleX(60), ScaleY(16));
            
            //Set location
            startStopPane.Location = new System.Drawing.Point(ScaleX(5), intervalPane.Bottom + _yPad);

            //Add them to the panel linked with the radio button
            startStopPane.Controls.Add(startTimeCheckBox);
            startStopPane.Controls.Add(startTimeField);
            startStopPane.Controls.Add(stopTimeCheckBox);
            startStopPane.Controls.Add(stopTimeField);

            //Set the locations
            startTimeCheckBox.Location = new System.Drawing.Point(_xPad * 4, yOffset);
            startTimeField.Location = new System.Drawing.Point(startTimeCheckBox.Right + (_xPad * 2), yOffset);
            stopTimeCheckBox.Location = new System.Drawing.Point(_xPad * 4, startTimeCheckBox.Bottom + _yPad);
            stopTimeField.Location = new System.Drawing.Point(stopTimeCheckBox.Right + (_xPad * 2), stopTimeCheckBox.Top);

            //Set overall Size
            startStopPane.Size = new System.Drawing.Size(Width - ScaleX(10), stopTimeField.Bottom + _yPad);
            startStopPane.Visible = true;

            //Add eventhandling
            startTimeCheckBox.CheckStateChanged += new EventHandler(startTimeCheckBox_CheckStateChanged);
            stopTimeCheckBox.CheckStateChanged += new EventHandler(stopTimeCheckBox_CheckStateChanged);

            //Lets start with the LOGARITHMIC INTERVAL PANEL
            logarithmicIntervalsPane = new BelveLio.GroupingPanel("Intervals", true);
            // The height depends on the pane's own Bottom at this point. addLogIntervalRow later
            // overwrites it to fit the rows.
            logarithmicIntervalsPane.Size = new System.Drawing.Size(Width - ScaleX(10), Bottom - ScaleY(80));
            logarithmicIntervalsPane.Location = new System.Drawing.Point(ScaleX(5), ScaleY(5));
            logarithmicIntervalsPane.AutoScroll = true;
            rowCounter = 0;

            //The pane for logarithmic intervals starts hidden
            logarithmicIntervalsPane.Visible = false;

            //Add the table structure of logarithmic intervals
            int rowToCopy = 0;

            Label LIntervalIteration = new Label();
            LIntervalIteration.Text = "Length";
            LIntervalIteration.Size = new System.Drawing.Size(ScaleX(40), ScaleY(16));
            LIntervalIteration.Location = new System.Drawing.Point(ScaleX(90), _yPad);
            logarithmicIntervalsPane.Controls.Add(LIntervalIteration);

            Label LIntervalLength = new Label();
            LIntervalLength.Text = "Iterations";
            LIntervalLength.Size = new System.Drawing.Size(ScaleX(55), ScaleY(16));
            LIntervalLength.Location = new System.Drawing.Point(ScaleX(150), _yPad);
            logarithmicIntervalsPane.Controls.Add(LIntervalLength);
            // Counts the header line as row 0, so interval rows start at index 1.
            rowCounter++;

            int length;
            int iteration;

            //Build blank table if no DataLoggerCfg exists
            if (null == _dataLoggerCfg)
            {
                // Six blank rows, numbered 1 to 6, to match the six rows of the default tables.
                // Defaults must be applied after the rows exist, because the initializers fill
                // only fields that are already in the lists.
                for (rowToCopy = 1; rowToCopy < 7; rowToCopy++)
                {
                    addLogIntervalRow(logarithmicIntervalsPane, rowToCopy, 0, 0);
                }

                setDefaultInterval(DataLoggerModel.DataLoggerModels.LC2);
                this.initializeLogarithmicIntervals(DataLoggerModel.DataLoggerModels.LC2);
            }
            //Build filled table with DataLoggerCfg data
            else
            {
                foreach (LogarithmicInterval l in _dataLoggerCfg.LogarithmicIntervals)
                {
                    length = l.Length;
                    iteration = l.Iterations;
                    // rowToCopy is still 0 here, so loaded rows are numbered from "Interval #0",
                    // unlike the blank table which starts at 1.
                    addLogIntervalRow(logarithmicIntervalsPane, rowToCopy++, length, iteration);
                }
            }

            //Controlling the enabled state of the logarithmics interval at initializing
            controlLogarithmicIntervalInput(_dataLoggerCfg != null && !_dataLoggerCfg.IsSingleIntervalEnabled);

            this.Controls.Add(intervalPane);
            this.Controls.Add(logarithmicIntervalsPane);
            this.Controls.Add(startStopPane);
            this.Controls.Add(errorMessageLabel);
            
            // The label's text is set later by setLoggerModel.
            this.Controls.Add(NoLoggerWarningMsg); //<--- this info label is overloaded just before adding on selected LVM Model

            // The warning is placed just below the table pane and given the same size.
            NoLoggerWarningMsg.Location = new System.Drawing.Point(logarithmicIntervalsPane.Left, logarithmicIntervalsPane.Bottom + _yPad / 2);
            NoLoggerWarningMsg.Size = new System.Drawing.Size(logarithmicIntervalsPane.Width, logarithmicIntervalsPane.Height);
            

            #region Buttons
            //Set locations of the arrow buttons
            _nextBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
            _nextBtn.Location = new System.Drawing.Point(this.Right - ScaleX(29), this.Bottom - ScaleY(30));

            _prevBtn.Size = new System.Drawing.Size(ScaleX(24), ScaleY(24));
            _prevBtn.Location = new System.Drawing.Point(_xPad, this.Bottom - ScaleY(30));

            //Visiblity
            _nextBtn.Visible = true;
            _prevBtn.Visible = true;

            //Enable
            _prevBtn.Enabled = false;
            _nextBtn.Enabled = true;

            //especially needed if the pane has already been shown in the past
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");
            #endregion

            #region Error Message
            //Visibility
            errorMessageLabel.Visible = true;

            //ErrorMessage Positioning
            errorMessageLabel.Location = new System.Drawing.Point(startStopPane.Left, startStopPane.Bottom + _yPad);
            errorMessageLabel.Size = new System.Drawing.Size(
                startStopPane.Width,
                ScaleY(14)
            );
            #endregion

            this.Visible = true;
        }//InitControls

        #endregion
        #region Intervals

        private void startTimeCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            startTimeField.Enabled = c.Checked;
        }//startTimeCheckBox_CheckStateChanged

        private void stopTimeCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            stopTimeField.Enabled = c.Checked;
        }//stopTimeCheckBox_CheckStateChanged

        private void singleIntervalRB_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;

            singleIntervalLength.Enabled = rb.Checked;
            // Disabling the whole pane greys out the table even when the config is null, where the
            // fields themselves stay disabled.
            logarithmicIntervalsPane.Enabled = !rb.Checked;

            controlLogarithmicIntervalInput(_dataLoggerCfg != null && !rb.Checked);
        }//singeIntervalRB_CheckedChanged

        public override void NextButtonClickAction()
        {
            _prevBtn.Enabled = true;
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48" : "IMG_Prev_24x24");
            _prevBtn.Invalidate();

            _nextBtn.Enabled = false;
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48_Disab" : "IMG_Next_24x24_Disab");

            //Hide Previous PANE
            intervalPane.Visible = false;
            startStopPane.Visible = false;

            //Show AFTER PANE
            logarithmicIntervalsPane.Visible = true;
        }//nextButton_clickAction

        public override void PreviousButtonClickAction()
        {
            _prevBtn.Enabled = false;
            _prevBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Prev_48x48_Disab" : "IMG_Prev_24x24_Disab");

            _nextBtn.Enabled = true;
            _nextBtn.Image = BelveLio.Resources.MyResources.GetImage(_hiRes ? "IMG_Next_48x48" : "IMG_Next_24x24");
            _nextBtn.Invalidate();

            logarithmicIntervalsPane.Visible = false;
            intervalPane.Visible = true;
            startStopPane.Visible = true;
        }//prevButton_clickAction

        /// <summary>
        /// Sets the single interval default only when there is no config, so stored values are
        /// never overwritten. The table defaults are always applied.
        /// </summary>
        protected void setDefaultInterval(DataLoggerModel.DataLoggerModels model)
        {
            if (null == _dataLoggerCfg)
            {
                //Standard interval setting (generic for all models)
                int intervalCount = 3;

                //Setting specific interval for each logginer model
                switch (model)
                {
                    case DataLoggerModel.DataLoggerModels.LC2:
                    case DataLoggerModel.DataLoggerModels.LC1:
                        intervalCount = 60;
                        break;
                    case DataLoggerModel.DataLoggerModels.LC3:
                        intervalCount = 60;
                        break;
                    case DataLoggerModel.DataLoggerModels.LC2x16:
                        intervalCount = 60;
                        break;
                    case DataLoggerModel.DataLoggerModels.INVALID:
                        intervalCount = 60;
                        break;
                    default:
                        break;
                }

                singleIntervalLength.Text = intervalCount.ToString();
            }

            initializeLogarithmicIntervals(model);

        }//setDefaultInterval

        protected void setDefaultInterval(DataLoggerConfig logger)
        {
            if (!(null == logger))
            {
                setDefaultInterval(logger.Model);
            }
            else
            {
                //NOTE: DataLoggerModel.LOGGER_MODEL_5200D is default obviously,
                //as logger has not been selected by user yet
                setDefaultInterval(DataLoggerModel.DataLoggerModels.INVALID);
            }
        }//setDefaultInterval

        public override void setErrorMessage(string message)
        {
            errorMessageLabel.Text = message;
            errorMessageLabel.Visible = true;
        }//setErrorMessage

        /// <summary>
        /// Controlls the input of the logarithmic interval input fields
        /// </summary>
        /// <param name="enable">Sets whether the fields are enabled</param>
        private void controlLogarithmicIntervalInput(bool enable)
        {
            // Falls back to LOGGER_MODEL_5100C when there is no config.
            var logger = _dataLoggerCfg == null ? 
                DataLoggerModel.DataLoggerModels.LC2 : 
                _dataLoggerCfg.Model;

            // Both cases do the same thing, so the model has no effect on which fields are
            // enabled.
            switch (logger)
            {
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    foreach (TextBox t in logarithmicIntervalLengthFields)
                        t.Enabled = enable;
                    break;
                default:
                    foreach (TextBox t in logarithmicIntervalLengthFields)
                        t.Enabled = enable;
                    break;
            }

            foreach (TextBox t in logarithmicIntervalIterationsFields)
                t.Enabled = enable;
        }//controlLogarithmicIntervalInput

        /// <summary>
        /// Fill the interval fields with default values
        /// </summary>
        private void initializeLogarithmicIntervals(DataLoggerModel.DataLoggerModels loggerModel)
        {
            int i = 0;

            switch (loggerModel)
            {
                case DataLoggerModel.DataLoggerModels.LC2x16:
                    // Indexes the default table by row position. More than six rows would throw
                    // IndexOutOfRangeException.
                    foreach (TextBox t in logarithmicIntervalLengthFields)
                        t.Text = defaultIntervals16Channel[i++, 0];
                    break;
                default:
                    foreach (TextBox t in logarithmicIntervalLengthFields)
                        t.Text = defaultIntervals[i++, 0];
                    break;
            }

            i = 0;
            // Iterations always come from defaultIntervals, whatever the model is.
            foreach (TextBox t in logarithmicIntervalIterationsFields)
                t.Text = defaultIntervals[i++, 1];
        }//initializeLogarithmicIntervals

        /// <summary>
        /// Adds A Row of editable fields for the logarithmic intervals
        /// </summary>
        /// <param name="container">panel that acts as a container</param>
        /// <param name="interval">interval for labeling</param>
        /// <param name="intervalLength">intervalLength of the respective interval</param>
        /// <param name="intervalIterations">intervalIterations of the respective interval</param>
        protected void addLogIntervalRow(Panel container, int interval, int intervalLength, int intervalIterations)
        {
            TextBox length = new TextBox();
            length.Text = intervalLength.ToString();
            length.Enabled = false;
            length.Size = new System.Drawing.Size(ScaleX(30), ScaleY(12));

            logarithmicIntervalLengthFields.Add(length);

            TextBox iterations = new TextBox();
            iterations.Text = intervalIterations.ToString();
            iterations.Enabled = false;
            iterations.Size = new System.Drawing.Size(ScaleX(30), ScaleY(12));

            logarithmicIntervalIterationsFields.Add(iterations);

            //Add events to fields
            length.TextChanged += new EventHandler(NumberField_TextChanged);
            iterations.TextChanged += new EventHandler(NumberField_TextChanged);

            //Add Labels for the inetrval-index
            Label interval_id = new Label();
            interval_id.Text = "Interval #" + interval.ToString();
            interval_id.Size = new System.Drawing.Size(ScaleX(80), ScaleY(12));

            //Calculate the offset for the next row
            int rowOffset = 3 * _yPad + length.Height * interval;
            interval_id.Location = new System.Drawing.Point(2 * _xPad, rowOffset);
            container.Controls.Add(interval_id);

            length.Location = new System.Drawing.Point(_xPad + interval_id.Right, rowOffset);
            container.Controls.Add(length);

            iterations.Location = new System.Drawing.Point(_xPad * 8 + length.Right, rowOffset);
            container.Controls.Add(iterations);

            // The pane grows so that its bottom always fits the last row added.
            logarithmicIntervalsPane.Height = iterations.Bottom + _yPad;

            //Next row index
            rowCounter++;
        }//addLogIntervalRow
        #endregion
        #region Getters
        /// <summary>
        /// Returns the single interval length
        /// Note: Although not mandatory, this method is not expected to be accessed in case of no Single Interval activated
        /// </summary>
        public Int32 GetSingleIntervalLength()
        {
            // An empty field gives 0. Any other non-numeric text throws FormatException.
            return (singleIntervalLength.Text == "") ? 0 : Int32.Parse(singleIntervalLength.Text);

        }//GetSingleIntervalLength

        /// <summary>
        /// Returns whether the single interval is enabled
        /// </summary>
        public bool isSingleIntervalEnabled()
        {
            return singleIntervalRB.Checked;
        }//isSingleIntervalEnabled

        /// <summary>
        /// Returns the logarithmic intervals made up of length and Iterations
        /// Note: Although not mandatory, this method is not expected to be accessed in case of No logarithmic intervals activated
        /// </summary>
        public List<LogarithmicInterval> getLogarithmicIntervals()
        {
            List<LogarithmicInterval> theIntervals = new List<LogarithmicInterval>();
            int i = 0;

            // Always returns exactly one entry per row. A row that does not parse becomes a (0, 0)
            // interval instead of being skipped, so row positions match the table.
            foreach (TextBox length in logarithmicIntervalLengthFields)
            {
                try
                {
                    // The index advances before parsing, so each length stays paired with its
                    // own row's iteration box.
                    TextBox iterationTB = logarithmicIntervalIterationsFields[i++];
                    int l = int.Parse(length.Text.Trim());
                    int iterations = int.Parse(iterationTB.Text.Trim());

                    LogarithmicInterval theInterval = new LogarithmicInterval(l, iterations);

                    theIntervals.Add(theInterval);

                }//try
                catch (Exception ex)
                {
                    Program.Log.Error("Error building LogarithmicInterval list: ", ex);
                    LogarithmicInterval nullInterval = new LogarithmicInterval(0, 0);
                    theIntervals.Add(nullInterval);
                }//catch
            }//foreach

            return theIntervals;
        }//getLogarithmicIntervals

        /// <summary>
        /// Returns whether the start time is enabled
        /// </summary>
        public bool isStartTimeEnabled()
        {
            return startTimeCheckBox.Checked;
        }//isStartTimeEnabled

        /// <summary>
        /// Returns the start DateTime field
        /// </summary>
        public String getStartTime()
        {
            return startTimeField.Text;
        }//getStartTime

        /// <summary>
        /// Returns whether the stop time is enabled
        /// </summary>
        public bool isStopTimeEnabled()
        {
            return stopTimeCheckBox.Checked;
        }//isStopTimeEnabled

        /// <summary>
        /// Returns the stop DateTime field
        /// </summary>
        public String getStopTime()
        {
            return stopTimeField.Text;
        }//getStopTime


        #endregion

        #region event Handling
        public override void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {
            NoLoggerWarningMsg.Visible = false;
            singleIntervalLength.Enabled = true;

            // LOGGER_MODEL_5200D stands for "no model chosen yet", so the single interval field is
            // locked.
            if (model.Equals(DataLoggerModel.DataLoggerModels.INVALID))
            {
                NoLoggerWarningMsg.Visible = true;
                NoLoggerWarningMsg.Text = "Datalogger Model not set yet!";
                singleIntervalLength.Enabled = false;
            }
        }//setLoggerModel

        /// <summary>
        /// Updates the settings
        /// </summary>
        public override void UpdateSettings()
        {
            IsError = false;

            // Only iterations are checked. The first value above 255 stops the method with IsError
            // set and the label left visible. Lengths and negative values are not checked.
            foreach (LogarithmicInterval l in getLogarithmicIntervals())
            {
                if (l.Iterations > 255)
                {
                    errorMessageLabel.Text = "Iterations must not exceed 255!";
                    errorMessageLabel.Visible = true;
                    IsError = true;
                    return;
                }
            }

            // Hidden only once every row passes the check.
            errorMessageLabel.Visible = false;
        }//UpdateSettings

        #endregion


    }//class_IntervalsPane
}
