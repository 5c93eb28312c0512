// ImageButton.cs
// A flicker-free image button

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace BelveLio
{
  /// <summary>
  /// Displays a graphic and responds like a button.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This class implements a bare-bones image button.  It doesn't
  /// support ToolTips or Flat style or any of the other things that
  /// the standard Button does, but it doesn't flicker, either.  Additional
  /// functionality has been added to support a background color,
  /// and a border.
  /// </para>
  /// </remarks>
  public class ImageButton : System.Windows.Forms.Control
  {
    #region Private Members
    /// <summary>
    /// Built at the client size on the first paint and never rebuilt, so resizing the control
    /// afterwards keeps the first size.
    /// </summary>
    private System.Drawing.Bitmap m_bmpOffscreen;
    /// <summary>
    /// Used only after the scaling constructor has set _scaling; otherwise it stays empty.
    /// </summary>
    private Rectangle _imageRect;
    private SizeF _txtSz;
    private SizeF _lgTxtSz;
    private Image _image = null;    // The button image
    private bool _transparent = true;
    private bool _border = false;
    private bool _hasFocus = false;
    private bool _pushed = false;
    private bool _scaling = false;
    private string _myText = "";
    /// <summary>
    /// Text under an image is measured and drawn with this font, so _txtSz must come from it.
    /// </summary>
    private Font _smallFont = new Font("Tahoma", 7);
    private Color _backColor = Color.Transparent;
    #endregion

    #region Constructors and Destructors
    /// <summary>
    /// Constructor for a new <code>ImageButton</code>.
    /// </summary>
    /// <returns>A new <code>ImageButton</code>.</returns>
    public ImageButton()
    {
      _pushed = false;
      // Default size for a button that has neither an image nor text.
      Size = new Size(21, 18);
    }

    /// <summary>
    /// Constructor for new <code>ImageButton</code>.
    /// </summary>
    /// <param name="transparent">Will the background images be transparent.</param>
    public ImageButton(bool transparent)
      : this()
    {
      // Focus tracking is wired only here; the parameterless constructor gets no focus border.
      _transparent = transparent;
      this.GotFocus += new EventHandler(ImageButton_GotFocus);
      this.LostFocus += new EventHandler(ImageButton_LostFocus);
    }

    /// <summary>
    /// Constructor for new <code>ImageButton</code>.
    /// </summary>
    /// <param name="transparent">Will the background images be transparent.</param>
    /// <param name="text">The text of the button.</param>
    public ImageButton(bool transparent, string text)
      : this(transparent)
    {
      _myText = text;
      Font = _smallFont;
      // Spaces become underscores for measuring only, so the measured width still counts them;
      // _myText keeps the original text.
      text = text.Replace(' ', '_');
      _txtSz = Graphics.FromHwnd(IntPtr.Zero).MeasureString(text, this._smallFont);
      // The Font was just set to _smallFont, so both sizes are currently the same.
      _lgTxtSz = Graphics.FromHwnd(IntPtr.Zero).MeasureString(text, this.Font);
    }

    /// <summary>
    /// Constructor for new <code>ImageButton</code>.
    /// </summary>
    /// <param name="transparent">Will the background images be transparent.</param>
    /// <param name="text">The text of the button.</param>
    /// <param name="img">The image of the button.</param>
    public ImageButton(bool transparent, string text, Image img)
      : this(transparent, text)
    {
      _image = img;
      int width = (_image == null ? 0 : _image.Width);
      int height = (_image == null ? 0 : _image.Height);
      if (_myText != "")
      {
        // Text sits under the image: the height adds the text line, and the width is whichever of
        // the two is wider.
        height += (int)_txtSz.Height;
        width = Math.Max(width, (int)_txtSz.Width);
      }
      Height = height;
      Width = width;
    }

    /// <summary>
    /// Constructor for new <code>ImageButton</code>.
    /// </summary>
    /// <param name="transparent">Will the background images be transparent.</param>
    /// <param name="text">The text of the button.</param>
    /// <param name="img">The image of the button.</param>
    /// <param name="scaleX">Horizontal scale of the image.</param>
    /// <param name="scaleY">Vertical scale of the image.</param>
    public ImageButton(bool transparent, string text, Image img, float scaleX, float scaleY)
      : this(transparent, text, img)
    {
      int width = (_image == null ? 0 : (int)(_image.Width * scaleX));
      int height = (_image == null ? 0 : (int)(_image.Height * scaleY));
      Height = Math.Max((height + (int)this._txtSz.Height), Height);
      Width = Math.Max(width, Width);
      // Centres the scaled image plus text block; for example, a 100-wide control with a 48-wide
      // image gives a left edge of (100-48)/2 = 26.
      _imageRect = new Rectangle((Width - width) / 2, (Height - (height + (int)this._txtSz.Height)) / 2, width, height);
      _scaling = true;
    }

    /// <summary>
    /// Constructor for new <code>ImageButton</code>.
    /// </summary>
    /// <param name="transparent">Will the background images be transparent.</param>
    /// <param name="img">The image of the button.</param>
    public ImageButton(bool transparent, Image img)
      : this(transparent)
    {
      _image = img;
      _myText = "";
      int width = (_image == null ? 0 : _image.Width);
      int height = (_image == null ? 0 : _image.Height);
      Height = height;
      Width = width;
    }

    /// <summary>
    /// Constructor for new <code>ImageButton</code>.
    /// </summary>
    /// <param name="transparent">Will the background images be transparent.</param>
    /// <param name="text">The text of the button.</param>
    /// <param name="img">The image of the button.</param>
    /// <param name="backGround">The background color of the image.</param>
    public ImageButton(bool transparent, string text, Image img, Color backGround)
      : this(transparent, text, img)
    {
      _backColor = backGround;
    }

    /// <summary>
    /// Destructor for the <code>ImageButton</code>; disposes the image
    /// graphic object.
    /// </summary>
    ~ImageButton()
    {
      // Disposes the image even though it may be a shared resource bitmap.
      if (Image != null) Image.Dispose();
      // Use dispose on the offscreen graphic instead of
      // setting it to null.
      if (m_bmpOffscreen != null)
        m_bmpOffscreen.Dispose();
      // Clean up the event handler
      this.GotFocus -= new EventHandler(ImageButton_GotFocus);
      this.LostFocus -= new EventHandler(ImageButton_LostFocus);
    }

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the background color of the image.
    /// </summary>
    public Color Background
    {
      get { return _backColor; }
      set { _backColor = value; }
    }

    /// <summary>
    /// Gets or sets the image to be displayed.
    /// </summary>
    /// <value>The <code>Image</code> to be displayed.</value>
    public Image Image
    {
      get { return _image; }
      set
      {
        // The previous image is disposed on replacement, so an image must not be assigned to two
        // buttons.
        if (_image != null) _image.Dispose();
        _image = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Gets or sets a value to render a border on the <code>ImageButton</code>.
    /// </summary>
    public bool HasBorder
    {
      get { return _border; }
      set { _border = value; }
    }

    #endregion

    #region Event Handlers

    private void ImageButton_LostFocus(object sender, EventArgs e)
    {
      _hasFocus = false;
    }

    private void ImageButton_GotFocus(object sender, EventArgs e)
    {
      _hasFocus = true;
    }

    /// <summary>
    /// Overrides OnKeyDown in the base class.
    /// </summary>
    /// <param name="e"><code>KeyEventArgs</code></param>
    protected override void
      OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      // Key values 40 and 38 are the down and up arrows; both move forward to the next control.
      if (e.KeyValue == 40 || e.KeyValue == 38) // Down arrow or Up arrow
      {
        Parent.SelectNextControl(this, true, true, true, true);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Overrides OnMouseDown in the base class.
    /// </summary>
    /// <param name="e"><code>MouseEventArgs</code></param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      _pushed = true;
      Invalidate();
    }

    /// <summary>
    /// Overrides OnMouseUp in the base class.
    /// </summary>
    /// <param name="e"><code>MouseEventArgs</code></param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      _pushed = false;
      Invalidate();
    }

    /// <summary>
    /// Overrides OnPaint in the base class.
    /// </summary>
    /// <param name="e"><code>PaintEventArgs</code></param>
    protected override void OnPaint(PaintEventArgs e)
    {
      Graphics g;
      Rectangle r = _imageRect;

      if (m_bmpOffscreen == null)
      {
        m_bmpOffscreen = new Bitmap(ClientSize.Width,
                                    ClientSize.Height);
      }
      //  Create a graphics object based on the buffer.
      g = Graphics.FromImage(m_bmpOffscreen);
      // The buffer is reused between paints, so it is cleared before every redraw.
      g.Clear(this.BackColor);

      // Take care of background color
      Brush br;
      // Fill with a background image if there is one.  Use the
      // color of the parent if the image is transparent.  Otherwise
      // use the user-defined color.
      if (_pushed == false)
      {
        // A transparent image shows the parent's colour through its keyed pixels; while pushed,
        // the button is always light grey.
        if (Image != null && _transparent == true)
          br = new SolidBrush(this.Parent.BackColor);
        else
          br = new SolidBrush(BackColor);
      }
      else
        br = new SolidBrush(Color.LightGray);

      // Fill back using brush
      g.FillRectangle(br, this.ClientRectangle);
      br.Dispose();

      // Draw a border
      if (_border == true)
      {
        Rectangle r2 = this.ClientRectangle;
        r2.Width -= 1;
        r2.Height -= 1;
        Pen p = new Pen(Color.Black);
        if (_hasFocus == true)
          p.Width = p.Width + 2;
        g.DrawRectangle(p, r2);
        p.Dispose();
      }

      // If there's an Image, then draw it
      if (_image != null)
      {
        int imgX = (Width - _image.Width) / 2;
        int imgY = (Height - _image.Height) / 2;

        if (_scaling == true)
        {
          imgX = r.Left;
          imgY = r.Top;
        }

        // Place the image at the top when there is text.
        if (_myText != "")
          imgY = 0;

        if (_pushed == false)
        {
          if (_scaling == false)
            r = new Rectangle(imgX, imgY, _image.Width, _image.Height);
        }
        else
        {
          // The pressed state moves the image one pixel right and down.
          if (_scaling == true)
            r = new Rectangle(imgX + 1, imgY + 1, r.Width, r.Height);
          else
            r = new Rectangle(imgX + 1, imgY + 1, _image.Width, _image.Height);
        }

        if (_transparent == true)
        {
          ImageAttributes imgAttribs = new ImageAttributes();
          // Pixels matching the key colour are skipped, which is what makes the image appear
          // transparent.
          imgAttribs.SetColorKey(BackgroundImageColor(_image), BackgroundImageColor(_image));

          g.DrawImage(_image, r, 0, 0,
                      _image.Width, _image.Height,
                      GraphicsUnit.Pixel, imgAttribs);
        }
        else
        {
          g.DrawImage(_image, r, new Rectangle(0, 0,
                            _image.Width, _image.Height), GraphicsUnit.Pixel);
          // In opaque mode the control's BackColor takes the image's key colour, and that colour
          // is used on the next paint.
          BackColor = BackgroundImageColor(_image);
        }

        if (_myText != "")
        {
          Brush myBrush = new SolidBrush(Color.Black);
          int txtXpos = (Width - (int)_txtSz.Width) / 2;
          // The text is drawn just below the image, using the image rectangle's height as its y
          // position.
          g.DrawString(_myText, this._smallFont, myBrush, txtXpos, r.Height);
        }
      }
      // No image, simple button
      else
      {
        if (_myText != "")
        {
          Brush myBrush = null;
          if (this.Enabled == true)
            myBrush = new SolidBrush(Color.Black);
          else
            myBrush = new SolidBrush(System.Drawing.SystemColors.GrayText);

          // Without an image the text is centred on both axes.
          int txtXpos = (Width - (int)this._lgTxtSz.Width) / 2;
          int txtYpos = (Height - (int)this._lgTxtSz.Height) / 2;
          g.DrawString(_myText, this.Font, myBrush, txtXpos, txtYpos);
          myBrush.Dispose();
        }
      }

      // Check to see if the button is down.  If so, draw a 
      // border.
      if (_pushed == true)
      {
        Rectangle r2 = ClientRectangle;
        r2.Width -= 1;
        r2.Height -= 1;
        Pen p = new Pen(Color.Black);
        g.DrawRectangle(p, r2);
        p.Dispose();
      }

      // Draw the buffer to screen
      e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);

      // Call the base class OnPaint
      base.OnPaint(e);

      // Dispose the temporary graphics object
      g.Dispose();
    }

    /// <summary>
    /// Overrides OnPaintBackground; leaves OnPaintBackground empty.
    /// </summary>
    /// <param name="e"><code>PaintEventArgs</code></param>
    protected override void
      OnPaintBackground(PaintEventArgs e)
    {
    }
    #endregion

    #region Public Member Functions

    /// <summary>
    /// Update's the text on an imagebutton.
    /// </summary>
    /// <param name="text">A <code>string</code> representing the new text.</param>
    public void UpdateText(string text)
    {
      _myText = text;
      _txtSz = CreateGraphics().MeasureString(text, this._smallFont);
      Invalidate();
    }

    #endregion

    #region Private Member Functions
    private Color BackgroundImageColor(System.Drawing.Image image)
    {
      // An explicit background colour wins over the image's corner pixel.
      if (Color.Transparent != _backColor) return _backColor;

      // The top-left pixel is taken as the image's background colour. A new bitmap copy is made on
      // each call, which happens twice per transparent paint.
      using (Bitmap bmp = new Bitmap(image))
        return bmp.GetPixel(0, 0);
    }
    #endregion

  }
}
