/*
 * Shows a message-box-style dialog with a message label, an optional icon chosen by a numeric
 * code, and a column of buttons built from a caption array. Each button's Tag holds a DialogResult
 * taken by position. A click sets the dialog's result from that tag and records the button's
 * position in ButtonIndex. It then disposes the buttons and the icon image and closes the dialog,
 * so the caller reads either the ShowDialog result or ButtonIndex.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using BelveLio.utils;



namespace BelveLio.Dialogs
{
    public class ShowOptionsDialog : DialogBase
    {
        private System.Windows.Forms.Label labelText;
        private System.Windows.Forms.PictureBox pictureBox1;

       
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
			this.labelText = new System.Windows.Forms.Label();
			this.pictureBox1 = new PictureBox();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.Location = new System.Drawing.Point(52, 14);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(184, 146);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(3, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(43, 49);
            // 
            // ShowOptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(239, 297);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.labelText);
            this.MinimizeBox = false;
            this.Name = "ShowOptionsDialog";
            this.Text = "ShowOptionsDialog";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Constructor for ShowOptionsDialog
        /// </summary>
        /// <param name="text">Text for the main label</param>
        /// <param name="caption">Text for the Dlg. Title Bar</param>
        /// <param name="buttonText">Array of Strings containing Text for each button</param>
        /// <param name="defButton">Index of the button that gets the focus</param>
        public ShowOptionsDialog(string text, string caption, string[] buttonText, int defButton)
            : this(text, caption, buttonText, defButton, 0)
        {

        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Buttons in caption order; position i matches both ButtonIndex and entry i of the
        /// DialogResult table.
        /// </summary>
        private Button[] _myButtons = null;

        /// <summary>
        /// Stays 0 until a click; a click from a control not in _myButtons leaves it at -1.
        /// </summary>
        private int _buttonIdx = 0;
        private int _pad = 0;






        public ShowOptionsDialog(string text, string caption, string[] buttonText, int defButton, int iconIdx)
        {
            this.InitializeComponent();

            Text = caption;

            // Used only to place the label half a pad from the top when no icon is shown.
            _pad = ScaleY(10);


            InitControls(text, buttonText, iconIdx);

            // Only an index below the button count gets focus; larger values leave the focus where
            // it is.
            if (defButton < _myButtons.Length)
                _myButtons[defButton].Focus();
        }

        private void InitControls(string mainLabel, string[] buttonsText, int iconIdx)
        {
            int nButtons = buttonsText.Length;
            int bWidth = 0;

            labelText.Text = mainLabel;
            if (null != Menu)
                Menu = null;

            pictureBox1.Visible = false;

            labelText.Width = Width - ScaleX(10);
            labelText.Location = new Point(ScaleX(5), _pad/2);

            // The non-zero codes are the values of MessageBoxIcon members. Any other non-zero code
            // shows an empty picture box but still moves the label beside it.
            if (iconIdx != 0)
            {
                pictureBox1.Visible = true;
                labelText.Width = Width - (pictureBox1.Width + ScaleX(10));
                labelText.Location = new Point(pictureBox1.Right, ScaleY(20));

                switch (iconIdx)
                {
                    case 64: // Information
                        GraphicUtils.SetImage(ref pictureBox1,
                            _hiRes ? BelveLio.Properties.Resources.IMG_Info_32x32
                                    : BelveLio.Properties.Resources.IMG_Info_16x16);
                        break;
                    case 48: // Warning
                        GraphicUtils.SetImage(ref pictureBox1,
                            _hiRes ? BelveLio.Properties.Resources.IMG_Exclamation_32x32
                                    : BelveLio.Properties.Resources.IMG_Exclamation_16x16);
                        break;
                    case 16: // Error
                        GraphicUtils.SetImage(ref pictureBox1,
                            _hiRes ? BelveLio.Properties.Resources.IMG_Hand_32x32
                                    : BelveLio.Properties.Resources.IMG_Hand_16x16);
                        break;
                    case 32: // Question
                        GraphicUtils.SetImage(ref pictureBox1,
                            _hiRes ? BelveLio.Properties.Resources.IMG_Help_32x32
                                    : BelveLio.Properties.Resources.IMG_Help_16x16);
                        break;

                }
            }

            _myButtons = new Button[nButtons];
            Control prev = labelText;
            // Results go by position: first button OK, second Yes, third No, fourth Cancel. A
            // fifth caption would index past this four-entry array and throw.
            DialogResult[] dr = new DialogResult[4];
            dr[0] = DialogResult.OK;
            dr[1] = DialogResult.Yes;
            dr[2] = DialogResult.No;
            dr[3] = DialogResult.Cancel;
            
			for (int i = 0; i < nButtons; i++)
            {
                _myButtons[i] = new Button();
                _myButtons[i].Text = buttonsText[i];
				// bWidth keeps the widest measured caption so the loop below can give every button
				// the same width. For example, captions measuring 40 and 62 pixels both get 62 +
				// ScaleX(20).
				bWidth = Math.Max(bWidth, (int)CreateGraphics().MeasureString(buttonsText[i], Font).Width);
				_myButtons[i].Tag = dr[i];

                Controls.Add(_myButtons[i]);
                // Tall enough for the caption where the font is taller than the handheld's (Mono draws none that does not fit).
                _myButtons[i].Height = Math.Max(ScaleY(18), Font.Height + ScaleY(11));
                // Each button sits a small gap below the control before it, the first below the
                // label, forming one column.
                _myButtons[i].Location = new Point(ScaleX(10), prev.Bottom + ScaleY(6));
                _myButtons[i].Click += new EventHandler(this.ShowOptionsDialog_Click);
                prev = _myButtons[i];
            }

            for (int i = 0; i < nButtons; i++)
                _myButtons[i].Width = bWidth + ScaleX(20);
        }

        public int ButtonIndex
        {
            get { return _buttonIdx; }
            set { _buttonIdx = value; }
        }

        private void DisposeAll()
        {
            for (int i = 0; i < _myButtons.Length; i++)
            {
                _myButtons[i].Click -= new EventHandler(this.ShowOptionsDialog_Click);
                _myButtons[i].Dispose();
            }

            if (null != pictureBox1.Image)
                pictureBox1.Image.Dispose();
        }

        private void ShowOptionsDialog_Click(object sender, EventArgs e)
        {
            _buttonIdx = -1;


            for (int i = 0; i < _myButtons.Length; i++)
            {
                // Matching by reference finds the clicked button's own tag; a sender not in the
                // array falls through to Abort.
                if (((Button)sender).Equals(_myButtons[i]))
                {
                    DialogResult = (DialogResult)_myButtons[i].Tag;
                    _buttonIdx = i;

                    // The buttons are unhooked and disposed and the icon image released before
                    // Close, so only ButtonIndex and DialogResult are left to read afterwards.
                    DisposeAll();
                    Close();

                    return;
                }
            }
            DialogResult = DialogResult.Abort;
            DisposeAll();
            Close();
        }
    }
}
