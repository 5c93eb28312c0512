/*
 * One caption/value row for BorderedPanel: a right-aligned caption Label paired with a value
 * control whose kind the constructor picks, either a read-only Label, a TextBox, or a ComboBox
 * filled from a list. Both controls start at the given height, which BorderedPanel passes as its
 * title height and later changes when measuring. The class only creates and exposes the controls;
 * adding them to a parent and positioning them happen elsewhere.
 */
using System.Drawing;
using System.Windows.Forms;

using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Utils;
using System.ComponentModel.Design.Serialization;

using BelveLio.utils;

namespace BelveLio
{
    public class StatusField
    {
        private Label _label;

        // This is bad .. it is not accurate .. I need to separte out combosettings from allow Textinput
        private Control _controlRight;
        private bool _allowMultiLine;
        private bool _areLinks;

        public bool AreLinks
        {
            get
            {
                return _areLinks;
            }
            set
            {
                _areLinks = value;
            }
        }

        public Control ControlRight
        {
            get
            {
                return _controlRight;
            }
            set
            {
                _controlRight = value;
            }
        }

        public Label Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
            }
        }

        public bool MultiLine
        {
            get
            {
                return _allowMultiLine;
            }
            set
            {
                _allowMultiLine = value;
            }
        }

        /// <summary>
        /// LabWid and ValWid read and write the controls' Width directly, so a change shows at
        /// once.
        /// </summary>
        public int LabWid
        {
            get
            {
                return _label.Width;
            }
            set
            {
                _label.Width = value;
            }
        }

        // Right Control
        public int ValWid
        {
            get
            {
                return _controlRight.Width;
            }
            set
            {
                _controlRight.Width = value;
            }
        }

        /// <summary>
        /// Read-only row: the value is a left-aligned Label, and AreLinks starts false.
        /// </summary>
        public StatusField(string labTxt, string valTxt, int hite, bool multiLn)
        {
            _label = new System.Windows.Forms.Label();
            _controlRight = new System.Windows.Forms.Label();
            _label.TextAlign = ContentAlignment.MiddleRight;

            ((System.Windows.Forms.Label)_controlRight).TextAlign = ContentAlignment.MiddleLeft;
            _label.Height = hite;
            _controlRight.Height = hite;
            _label.Text = labTxt;
            _controlRight.Text = valTxt;
            _allowMultiLine = multiLn;
            _areLinks = false;
        }

        /// <summary>
        /// isEdit picks a TextBox value; otherwise it builds the same Label as the four-argument
        /// text constructor.
        /// </summary>
        public StatusField(string labTxt, string valTxt, int hite, bool multiLn, bool isEdit)
        {
            _label = new System.Windows.Forms.Label();
            if (isEdit)
            {
                _controlRight = new System.Windows.Forms.TextBox();
                ((System.Windows.Forms.TextBox)_controlRight).TextAlign = HorizontalAlignment.Left;

            }
            else
            {
                _controlRight = new System.Windows.Forms.Label();
                ((System.Windows.Forms.Label)_controlRight).TextAlign = ContentAlignment.MiddleLeft;
            }

            _label.TextAlign = ContentAlignment.MiddleRight;
            _label.Height = hite;
            _controlRight.Height = hite;
            _label.Text = labTxt;
            _controlRight.Text = valTxt;
            _allowMultiLine = multiLn;
            _areLinks = false;
        }

        /// <summary>
        /// Each entry is added in order, and the first becomes the shown text; an empty array
        /// leaves the text empty. The bool sets AreLinks; MultiLine is always false here.
        /// </summary>
        public StatusField(string labTxt, string[] vals, int hite, bool links)
        {
            _label = new System.Windows.Forms.Label();
            _controlRight = new ComboBox();
            foreach (string str in vals) ((ComboBox)_controlRight).Items.Add(str);
            _label.TextAlign = ContentAlignment.MiddleRight;
            _label.Height = hite;
            _controlRight.Height = hite;
            _label.Text = labTxt;
            if (vals.Length > 0) _controlRight.Text = vals[0];

            // Not Selection lists ...
            _allowMultiLine = false;
            _areLinks = links;
        }



    }
}
