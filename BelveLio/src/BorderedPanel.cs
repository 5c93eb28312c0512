/*
 * A user control that shows a title strip above a vertical list of caption/value rows (StatusField
 * objects), lays the rows out itself, and passes user actions on as events. Each AddStatusField
 * overload creates a row and adds its two controls to Controls and to statusFields. It then calls
 * SizeFields to record widths and total height, and AlignFields to position the rows from those
 * figures, so the two must run in that order. One shared image button can sit beside a ComboBox
 * row, and an optional context button sits at the top-left. The title text and the row colours are
 * applied on each paint, not when they are set.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Utils;
using BelveLio.utils;

namespace BelveLio
{
    public class BorderedPanel : System.Windows.Forms.UserControl
    {
        #region private members 

        private System.ComponentModel.IContainer components = null;
        private string _title = "title";
        /// <summary>
        /// Rows in display order. For label and text rows, the ArrayList index is stored in the
        /// value control's Tag, so ControlRight_Click can map a clicked control back to its row.
        /// </summary>
        private System.Collections.ArrayList statusFields = null;
        /// <summary>
        /// Half of PadX is the horizontal margin and gap; PadY is the starting vertical gap, which
        /// AlignFields may shrink.
        /// </summary>
        private int _padX = 10;
        private int _padY = 10;
        private int _padding = 10;
        /// <summary>
        /// Written by SizeFields and read by AlignFields: the widest caption-plus-value pair, the
        /// widest caption label, and the sum of all value-control heights.
        /// </summary>
        private int _maxPairWid = 0;
        private int _maxLabelWid = 0;
        private int _HeightAllStatFlds = 0;
        private System.Windows.Forms.Label titleLabel;
        /// <summary>
        /// Passed to the ImageButton constructor; only the five-argument constructor sets them,
        /// otherwise they stay 1.0.
        /// </summary>
        private float _scaleX = 1.0F;
        private float _scaleY = 1.0F;

        /// <summary>
        /// The single shared button, created hidden in Initialize; AlignFields shows it and stores
        /// the ComboBox it sits beside in its Tag.
        /// </summary>
        private ImageButton _imageButton1 = null;
        /// <summary>
        /// Stays null when the panel is built with hasContext false, which is why InitControls
        /// checks it.
        /// </summary>
        private ImageButton _contextMenu = null;


        private Bitmap _buttonBmp = null;
        /// <summary>
        /// Sent as Type in SettingsTypeChangedEvent.
        /// </summary>
        private string _statusType = "";

        #endregion


        #region constructors 

        /// <summary>
        /// Uses no bitmap and shows the context button.
        /// </summary>
        public BorderedPanel()
            : base()
        {
            InitializeComponent();
            Initialize(true);
        }

        public BorderedPanel(bool hasContext)
            : base()
        {
            InitializeComponent();
            Initialize(hasContext);
        }


        public BorderedPanel(Bitmap bmp, string type)
            : base()
        {
            // The bitmap must be stored before Initialize, which hands _buttonBmp to the new image
            // button.
            _buttonBmp = bmp;
            _statusType = type;
            InitializeComponent();
            Initialize(true);
        }

        public BorderedPanel(Bitmap bmp, string type, bool hasContext)
            : base()
        {
            _buttonBmp = bmp;
            _statusType = type;
            InitializeComponent();
            Initialize(hasContext);
        }

        // All do it ..
        public BorderedPanel(Bitmap bmp, string type, bool hasContext, float scaleX, float scaleY)
            : base()
        {
            _buttonBmp = bmp;
            _statusType = type;
            InitializeComponent();

            // The scale is stored before Initialize so the image button is created with it.
            _scaleX = scaleX;
            _scaleY = scaleY;

            Initialize(hasContext);
        }

        /// <summary>
        /// Releases the button images and the stored bitmap when the panel is collected; each one
        /// is checked for null because the context button and the images are optional.
        /// </summary>
        ~BorderedPanel()
        {
            if (null != _imageButton1)
            {
                if (null != _imageButton1.Image) _imageButton1.Image.Dispose();
                _imageButton1.Dispose();
            }

            if (null != _contextMenu)
            {
                if (null != _contextMenu.Image) _contextMenu.Image.Dispose();
                _contextMenu.Dispose();
            }

            if (null != _buttonBmp) _buttonBmp.Dispose();
        }
        #endregion

        #region designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes here are at 96 DPI, and AutoScaleMode.Dpi rescales them on other displays. The
        /// title label's height of 15 becomes TitleHeight and the starting height of each row.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.titleLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.titleLabel.Location = new System.Drawing.Point(0, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(316, 15);
            // 
            // BorderedPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.titleLabel);
            this.Name = "BorderedPanel";
            this.Size = new System.Drawing.Size(316, 249);
            this.ResumeLayout(false);
        }

        #endregion

        #region public access 

        public Bitmap ButtonBmp
        {
            get
            {
                return _buttonBmp;
            }
            set
            {
                _buttonBmp = value;
                // _imageButton1 exists from construction on, so the new bitmap shows on the button
                // at once.
                _imageButton1.Image = _buttonBmp;
            }
        }

        public int Padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        public int PadX
        {
            get { return _padX; }
            set { _padX = value; }
        }

        public int PadY
        {
            get { return _padY; }
            set { _padY = value; }
        }

        public string StatusType
        {
            get
            {
                return _statusType;
            }
            set
            {
                _statusType = value;
            }
        }

        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                // The value is only stored here; the label shows it when InitControls runs on the
                // next paint.
                _title = value;
            }
        }

        /// <summary>
        /// Also used as the initial height of each new row's controls.
        /// </summary>
        public int TitleHeight
        {
            get
            {
                return titleLabel.Height;
            }
        }

        #endregion


        #region private member functions 

        protected override void OnPaint(PaintEventArgs e)
        {
            // Runs before the base painting on every paint, so the title text, title position and
            // row colours follow the current Title and ForeColor.
            InitControls();
            base.OnPaint(e);
        }

        private void InitControls()
        {
            this.titleLabel.Text = _title;
            // Moves the title right by the context button's width so the button doesn't cover it;
            // without the button the title starts at 0.
            this.titleLabel.Left = _contextMenu != null ? _contextMenu.Width : 0;

            if (null != statusFields)
            {
                foreach (StatusField stat in statusFields)
                {
                    stat.Label.ForeColor = this.ForeColor;
                    stat.ControlRight.ForeColor = this.ForeColor;
                }
            }



        }

        /// <summary>
        /// Creates the row list and the shared button. The button stays hidden until AlignFields
        /// finds a ComboBox row whose Tag is null.
        /// </summary>
        private void Initialize(bool displayContextButton)
        {
            statusFields = new ArrayList(8);

            _imageButton1 = new ImageButton(true, "", _buttonBmp, _scaleX, _scaleY);

            _imageButton1.Click += new EventHandler(imageButton1_Click);
            this.Controls.Add(_imageButton1);
            _imageButton1.Visible = false;

            if (displayContextButton)
            {
                _contextMenu = new ImageButton(false);
                _contextMenu.Image = BelveLio.Properties.Resources.IMG_DownBtn2;
                this.Controls.Add(_contextMenu);
                _contextMenu.Top = 0;
                _contextMenu.Left = 0;
                _contextMenu.Click += new EventHandler(_contextMenu_Click);
            }

        }

        private void _contextMenu_Click(object sender, EventArgs e)
        {
            int colonIdx = _title.IndexOf(':');
            // The caption uses the title up to the first colon: "Pump: on" gives "Edit Pump". A
            // title with no colon is used whole.
            string temp = colonIdx >= 0 ? _title.Substring(0, colonIdx) : _title;

            MessageBox.Show("ID = 1234567890", "Edit " + temp);

        }

        // This is first level - add info to event and send to parent control..
        private void imageButton1_Click(object sender, EventArgs e)
        {
            // AlignFields set this button's Tag to the ComboBox beside it, so the event carries
            // that combo's current text as Name.
            string selectedTxt = ((ComboBox)((ImageButton)sender).Tag).Text;

            StatusEventArgs se = new StatusEventArgs(selectedTxt);

            if (ConfigObjectSelectEvent != null) ConfigObjectSelectEvent(this, se);

        }


        /// <summary>
        /// Positions every row from SizeFields' figures and returns tmpY, which each AddStatusField
        /// overload passes on. activeFormWid holds the control's Height minus the title height,
        /// i.e. the vertical room for rows, while activeFormHite holds the Width.
        /// </summary>
        private int AlignFields()
        {
            int activeFormHite = this.Width;
            int activeFormWid = this.Height;
            int totFields = statusFields.Count;
            int top = titleLabel.Height;
            int tmpY = 0;
            int labTop = 0;


            activeFormWid -= top;


            // requires the height ...!!
            int pad, tmpY1, tmpX1;
            pad = PadY;
            tmpY1 = PadY / 2;
            tmpX1 = PadX / 2;
            AutoScroll = false;

            tmpY = _HeightAllStatFlds + (pad * (totFields - 1 + 4));
            // Shrinks the gap one step at a time until rows plus gaps, counted as rows−1+4, fit,
            // stopping at 0. For example, height 249 minus title 15 gives 234; three rows of 15
            // give 45; with PadY 10, 45+10×6=105 fits, so pad stays 10.
            while ((_HeightAllStatFlds + (pad * (totFields - 1 + 4))) > (activeFormWid) && pad > 0)
            {
                pad--;
            }
            // No gap fits, so scrolling is turned on, the gap returns to PadY/2 and the rows start
            // PadY below the title.
            if (pad == 0)
            {
                AutoScroll = true;
                pad = tmpY1;
                labTop = PadY;
                tmpY = _HeightAllStatFlds + (pad * (totFields - 1 + (tmpY1 - 1)));
            }
            else if (pad == 10)
                labTop = (activeFormWid - ((_HeightAllStatFlds + (pad * (totFields - 1))))) / 2;
            else
            {
                // Reached when the gap shrank to between 1 and 9, or when PadY isn't 10, since the
                // centring branch tests the literal 10. Rows then start 1.75×pad below the title,
                // truncated: pad 4 gives 7.
                tmpY = _HeightAllStatFlds + (pad * (totFields - 1 + (tmpY1 - 1)));
                labTop = (int)(pad * 1.75);
            }

            // In the centred case (pad exactly 10), labTop is half the space left after the rows
            // and inner gaps: (234−(45+10×2))/2 = 84 in the example above.
            top = top + labTop;

            Label lab;
            Control cnt;

            foreach (StatusField stat in statusFields)
            {
                lab = stat.Label;
                cnt = stat.ControlRight;

                lab.Top = top;
                cnt.Top = top;

                // Right-aligns captions on the widest one. With PadX 10, widest label 80 and this
                // label 50, Left is 5+30 = 35 and the value control starts at 85+5 = 90.
                lab.Left = tmpX1 + (_maxLabelWid - lab.Width);
                cnt.Left = lab.Right + tmpX1;

                top = top + cnt.Height + pad;

                if (cnt is ComboBox)
                {
                    // A null Tag marks a combo that wants the shared button, so the combo is
                    // narrowed to leave room for it. There is only one button, so the last such
                    // combo in the list ends up with it.
                    if (null == cnt.Tag)
                    {
                        cnt.Width = this.Width - (lab.Right + (tmpX1 * 3) + (_imageButton1.Width));
                        _imageButton1.Left = cnt.Right + tmpX1;
                        _imageButton1.Top = cnt.Top;
                        _imageButton1.Tag = cnt;
                        _imageButton1.Visible = true;

                    }
                    else
                    {
                        // Not Taken - just picker .. have to stretch
                        cnt.Width = this.Width - (lab.Right + (tmpX1 * 2));

                    }
                }
            }

            // Rows wider than the panel also turn scrolling on, even when they fit vertically.
            if (_maxPairWid > activeFormHite)
                AutoScroll = true;

            return tmpY;
        }

        /// <summary>
        /// Case-insensitive whole-text match on the caption, including any punctuation; returns the
        /// first match or null.
        /// </summary>
        private StatusField FindStatusFieldWithLabelText(string text)
        {
            foreach (StatusField stat in statusFields)
               if (stat.Label.Text.ToLower() == text.ToLower()) return stat;
            return null;
        }

        /// <summary>
        /// Returns null when no caption matches; otherwise the value control's current text.
        /// </summary>
        public string GetStatusFieldValue(string name)
        {
            StatusField fld = FindStatusFieldWithLabelText(name);
            if (null == fld) return null;
            return fld.ControlRight.Text;
        }

        // Re-Size Fields .. Record widths ....
        private void SizeFields()
        {

            int	xPad = PadX / 2;
            int intTmp = 0;
            SizeF sizef;
            Size size;
            int wid = 0;

            Label lab;
            // Totals are rebuilt from scratch over all rows on each call.
            _maxPairWid = 0;
            _maxLabelWid = 0;
            _HeightAllStatFlds = 0;
            foreach (StatusField stat in statusFields)
            {
                lab = stat.Label;
                Control cnt = stat.ControlRight;

                // Caption width is measured with the panel's Font, not the label's own, plus half
                // of PadX.
                sizef = CreateGraphics().MeasureString(lab.Text, Font);
                lab.Width = (int)sizef.Width + xPad;
                _maxLabelWid = Math.Max(_maxLabelWid, lab.Width);

                // Catch control
                if (cnt.Text != "")
                {
                    // Multiline Edit Boxes Control Height
                    System.Drawing.Rectangle rect = new Rectangle(cnt.Left, cnt.Top, cnt.Width, cnt.Height);
                    // Only non-empty values are measured; an empty value gets its caption's
                    // height. Multiline values take the size that CMeasureString.MeasureString
                    // returns for their current bounds.
                    if (stat.MultiLine)
                    {
                        size = CMeasureString.MeasureString(cnt, cnt.Text, rect);
                        wid = Math.Max(wid, size.Width);
                        cnt.Height = size.Height;
                    }
                    else
                    {
                        sizef = CreateGraphics().MeasureString(cnt.Text, Font);
                        // wid keeps the widest value text across all rows.
                        wid = Math.Max(wid, (int)sizef.Width);
                        cnt.Height = (int)sizef.Height;
                    }

                }
                else
                    cnt.Height = lab.Height;
            }

            foreach (StatusField stat in statusFields)
            {

                // Every Label value gets the same width, the widest value text plus margin, so the
                // value column lines up.
                if (stat.ControlRight is Label)
                {
                    stat.ControlRight.Width = wid + xPad;
                    intTmp = stat.Label.Width + xPad + stat.ControlRight.Width;
                }
                else
                {
                    // Example there is a label followed by a combobox
                    this._imageButton1.Height = stat.ControlRight.Height;
                    // Makes the shared button square at the row height; each non-Label row
                    // overwrites this, so the last such row sets its size.
                    this._imageButton1.Width = stat.ControlRight.Height;
                    intTmp = stat.Label.Width + xPad + stat.ControlRight.Width + xPad + _imageButton1.Width;
                }

                _maxPairWid = Math.Max(_maxPairWid, intTmp);
                // AlignFields compares this sum with the room below the title.
                _HeightAllStatFlds += stat.ControlRight.Height;
            }

        }

        #endregion

        #region Public Functions .....

        /// <summary>
        /// Adds a read-only Label row. ArrayList.Add returns the index that goes into the value's
        /// Tag; ControlRight_Click casts it back to int to find the caption. SizeFields must run
        /// first because AlignFields reads the sizes it records.
        /// </summary>
        public int AddStatusField(string label, string value, bool multiLine)
        {
            int top = 0;
            int indx = 0;

            StatusField fld = new StatusField(label, value, titleLabel.Height, multiLine);

            this.Controls.Add(fld.Label);
            this.Controls.Add(fld.ControlRight);


            // MouseUp for tabpage selection ... should not matter for multiLine and selection boxes ...
            fld.ControlRight.MouseUp += new MouseEventHandler(ControlRight_Click);

            indx = statusFields.Add(fld);
            fld.ControlRight.Tag = indx;

            SizeFields();
            top = AlignFields();

            return top;
        }

        // This version adds a selection button .. using image1 button .. 
        // this button will have requested event handler ...
        public int AddStatusField(string label, string[] vals, bool hasButton)
        {
            int top = 0;

            // hasButton leaves Tag null so AlignFields attaches the shared button; "Taken" makes
            // the combo stretch to full width instead. No MouseUp handler is added, so
            // ControlRight_Click never sees this Tag.
            StatusField fld = new StatusField(label, vals, titleLabel.Height, false);

            this.Controls.Add(fld.Label);
            this.Controls.Add(fld.ControlRight);

            statusFields.Add(fld);
            if (hasButton)
                fld.ControlRight.Tag = null;
            else
                fld.ControlRight.Tag = "Taken";

            SizeFields();
            top = AlignFields();

            return top;
        }


        /// <summary>
        /// Same as the first overload, except that editControl true gives a TextBox value instead
        /// of a Label.
        /// </summary>
        public int AddStatusField(string label, string value, bool multiLine, bool editControl)
        {
            int top = 0;
            int indx = 0;

            StatusField fld = new StatusField(label, value, titleLabel.Height, multiLine, editControl);

            this.Controls.Add(fld.Label);
            this.Controls.Add(fld.ControlRight);


            // MouseUp for tabpage selection ... should not matter for multiLine and selection boxes ...
            fld.ControlRight.MouseUp += new MouseEventHandler(ControlRight_Click);

            indx = statusFields.Add(fld);
            fld.ControlRight.Tag = indx;

            SizeFields();
            top = AlignFields();

            return top;
        }

        public int AddStatusField(string label, string[] vals, string initialText)
        {
            int top = 0;

            StatusField fld = new StatusField(label, vals, titleLabel.Height, false);
            // The initial text is set before TextChanged is subscribed, so it raises no
            // SettingsTypeChangedEvent; Tag "Taken" keeps the shared button off this row.
            fld.ControlRight.Text = initialText;

            this.Controls.Add(fld.Label);
            this.Controls.Add(fld.ControlRight);

            statusFields.Add(fld);

            fld.ControlRight.TextChanged += new EventHandler(controlRight_TextChanged);

            fld.ControlRight.Tag = "Taken";

            SizeFields();
            top = AlignFields();

            return top;
        }


        /// <summary>
        /// Re-runs positioning only, using the last measurements (for example after a resize);
        /// changed text isn't re-measured.
        /// </summary>
        public void Realign()
        {
            AlignFields();
        }

        #endregion

        #region Event Handler & Delegate

        private void controlRight_TextChanged(object sender, EventArgs e)
        {
            string str = ((ComboBox)sender).Text;

            // Sends the combo text as Name and the panel's StatusType as Type.
            StatusEventArgs se = new StatusEventArgs(str, _statusType);

            if (SettingsTypeChangedEvent != null) SettingsTypeChangedEvent(this, se);


        }


        /// <summary>
        /// Raised from controlRight_TextChanged.
        /// </summary>
        public event ComboSelectionChangedEvent SettingsTypeChangedEvent;

        /// <summary>
        /// Raised when the shared image button is clicked.
        /// </summary>
        public event ObjectSelectEvent ConfigObjectSelectEvent;


        // Ends UP in Status Page Control
        public event ParameterSelectEvent ConfigParameterSelectEvent;

        // This event is fired when a control is clicked ... mouse up .. mouseDown ..
        // We want to signal the tabbed app that we have, What is here is for the one that
        // delivered the request for selection (and the names it will have ...)
        private void ControlRight_Click(object sender, EventArgs e)
        {
            string selectedTxt = ((Control)sender).Text;
            // Tag holds the row index set in AddStatusField; the event carries the caption as Name
            // and the clicked value's text as Type.
            int temp = (int)((Control)sender).Tag;
            string labelTxt = ((StatusField)statusFields[temp]).Label.Text;
            StatusEventArgs se = new StatusEventArgs(labelTxt, selectedTxt);
            if (ConfigParameterSelectEvent != null) ConfigParameterSelectEvent(this, se);
        }
        #endregion


    }
}
