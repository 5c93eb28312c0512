/*
 * HeaderControl is a custom-drawn row of column headers. SetColumnsTextAndWidth lays out Header
 * objects from left to right with a separator gap after each, sets the control width to the total
 * and allocates an offscreen bitmap. AddScrollMargin appends a blank column. OnPaint draws
 * everything into that bitmap and copies it to the screen in one call. The mouse handlers set a
 * header's Pushed flag, which moves its text by one pixel. SetColumnsTextAndWidth has to run
 * before the first paint, because OnPaint draws through gxOff.
 */
namespace BelveLio.utils
{
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

internal class HeaderControl : Control
{
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            if (components != null) 
            {
                components.Dispose();
            }
        }
        base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
    }
    #endregion
    private System.ComponentModel.IContainer components = null;
    private int _sepWid = 1;                // default line width is 1 pixel
    private int _scrollMargin = 15;         // default scroll margin width is 15 pixels (for a data logger app the scrolling margin exist at the left side of the page)
    private Brush textBrush;
    private Pen borderPen;
    private System.Drawing.Color backColor;
    private System.Drawing.Color foreColor;
    private System.Drawing.Color borderColor;
    private ArrayList _headerList;
    /// <summary>
    /// Three triangle vertices filled by PrepareArrowpoints.
    /// </summary>
    internal Point[] m_arrowPoints = new Point[3];
    private Size DropArrowSize = new Size(7,4);
    /// <summary>
    /// Offscreen Graphics over bitmapOff; both are created again whenever the width changes.
    /// </summary>
    private Graphics gxOff;
    private Bitmap bitmapOff;

    public HeaderControl()
    {
        backColor=SystemColors.Control;
        foreColor=SystemColors.ControlText;
        borderPen=new Pen(Color.Black);
        textBrush=new SolidBrush(foreColor);
        _headerList=new ArrayList();
        Height=30;
    }

    /// <summary>
    /// Releases the GDI objects when the object is finalized.
    /// </summary>
    ~HeaderControl()
    {
      borderPen.Dispose();
      textBrush.Dispose();
      if (gxOff != null)
          gxOff.Dispose();
      if (bitmapOff != null)
          bitmapOff.Dispose();
    }

    public void SetColumnsTextAndWidth(string[] hdrTxt, int[] hdrWid, bool hiRes)
    {
        // Extra texts or widths are ignored. For example, three texts with two widths give two
        // columns.
        int hdrCount = hdrTxt.Length;       // total number of columns -> by default we set as many columns as there are headers
        int fullWidth = 0;

        // High-resolution layout doubles both the separator and the scroll margin.
        if (hiRes)
        {
            _sepWid = 2;
            _scrollMargin = 30;
        }
        
        if (hdrCount > hdrWid.Length)       // if number of headers is greater then the number of defined widths
        { 
            hdrCount = hdrWid.Length;       // we set total number of columns to match lesser value (which is the number of widths)
        }

        _headerList.Clear();

        // Worked layout with widths 40 and 60 and a separator of 1: the Left values are 0 and 41,
        // and fullWidth ends at 102.
        for (int index = 0; index < hdrCount; index++)
        {
            AddColumnHeader(hdrTxt[index], hdrWid[index], ref fullWidth);
        }

        base.Width = fullWidth;

        // The bitmap takes the control's size at this moment; the height is 30 unless it was
        // changed.
        bitmapOff = new Bitmap(base.Width, base.Height);
        gxOff = Graphics.FromImage(bitmapOff);
    }
        
    private void AddColumnHeader(string txt, int wid, ref int leftPos)
    {
        Header colHdr = new Header(txt);

        colHdr.Width = wid;
        colHdr.Left = leftPos;
        colHdr.TextAlign = HorizontalAlignment.Center;
        
        leftPos = leftPos + wid + _sepWid;
        
        _headerList.Add(colHdr);
    }
        
    /// <summary>
    /// Appends an empty column at the current right edge. With the 102 px example and a margin of
    /// 15, the width becomes 118. The bitmap is rebuilt because the width grew.
    /// </summary>
    public void AddScrollMargin()
    {
        int fullWidth =  base.Width;
        AddColumnHeader("", _scrollMargin, ref fullWidth);

        base.Width = fullWidth;
        
        bitmapOff = new Bitmap(base.Width, base.Height);
        gxOff = Graphics.FromImage(bitmapOff);
        
        base.Invalidate();                  // fore clean redraw of line
    }
    
    public System.Drawing.Color BackColor
    {
        get{return backColor;}
        set{backColor=value;}
    }
    
    public System.Drawing.Color ForeColor
    {
        get{return foreColor;}
        set{
            // The brush is replaced only when the colour really changes, and the old brush is
            // disposed first.
            if(foreColor!=value)
            {
                foreColor=value;
                textBrush.Dispose();
                textBrush=new SolidBrush(foreColor);
            }
        }
    }
    
    public System.Drawing.Color BorderColor
    {
        get{return borderColor;}
        set{
            if(borderColor!=value)
            {
                borderColor=value;
                borderPen.Dispose();
                borderPen=new Pen(borderColor);
            }
        }
    }

    /// <summary>
    /// Everything is drawn into the offscreen bitmap. The gradient drawn from white at the top to
    /// light gray at the bottom covers the cleared background.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics gr =  gxOff;

        gr.Clear(backColor);
        GrafientFill.Fill(gr, base.ClientRectangle, System.Drawing.Color.White, System.Drawing.Color.LightGray, GrafientFill.FillDirection.TopToBottom);

        Rectangle textRectangle = Rectangle.Empty;
        // previousOffset follows the same sequence as each Header.Left, so the text and lines line
        // up with the hit-test areas.
        int previousOffset = 0;

        // draw all header controls
        for (int index = 0; index < _headerList.Count; index++)
        {
            Header hdr = (Header)_headerList[index];
            SizeF size = gr.MeasureString(hdr.Text, Font);

            switch(hdr.TextAlign)
            {
                case HorizontalAlignment.Center:
                    // Centres the text in its column. For example, a 40 px column with 20 px of
                    // text at offset 41 draws at x = 51. The vertical position is centred in the
                    // same way.
                    textRectangle = new Rectangle((int)(hdr.Width-size.Width)/2 + previousOffset, 
                                                    (int)(base.Height - size.Height)/2, 
                                                    (int)size.Width, 
                                                    (int)size.Height);
                    break;
                case HorizontalAlignment.Left:
                    // Left-aligned text gets 5 px of padding from the column edge.
                    textRectangle = new Rectangle(previousOffset + 5, 
                                                    (int)(base.Height - size.Height)/2, 
                                                    (int)size.Width, 
                                                    (int)size.Height);
                    break;
                case HorizontalAlignment.Right:
                    textRectangle = new Rectangle((int)(hdr.Width - (hdr.Width-size.Width)) + previousOffset, 
                                                    (int)(base.Height - size.Height)/2, 
                                                    (int)size.Width, 
                                                    (int)size.Height);
                    break;
            }

            // A pushed header's text moves down and to the right by one pixel to look pressed.
            if(hdr.Pushed)
            {
                textRectangle.X += 1;
                textRectangle.Y += 1;
            }

            gr.DrawString(hdr.Text, Font, textBrush, textRectangle);

            // draw right border
            gr.DrawLine(borderPen, previousOffset, 0, previousOffset, base.Height);
            gr.DrawLine(new Pen(System.Drawing.Color.White), previousOffset+1, 0, previousOffset+1, base.Height);

            // Moves past this column and its separator.
            previousOffset = previousOffset + hdr.Width + _sepWid;
        }

        DrawBorder(gr);

        e.Graphics.DrawImage(bitmapOff,0,0);
    }

    /// <summary>
    /// Marks the first header whose area contains the click and repaints. Headers before it are
    /// cleared; the loop stops at the hit, so headers after it keep their previous state.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);

        for(int index=0;index<this._headerList.Count;index++)
        {
            Header header=(Header)this._headerList[index];
            Rectangle rectangle=new Rectangle(header.Left, base.Top, header.Width, base.Height);

            if(rectangle.Contains(e.X, e.Y))
            {
                header.Pushed = true;
                base.Invalidate();
                return;
            }
            else
                header.Pushed = false;
        }

    }

    /// <summary>
    /// Releases the first pushed header found and repaints; a release with no pushed header does
    /// nothing.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);

        for(int index=0;index<this._headerList.Count;index++)
        {
            Header header=(Header)this._headerList[index];
            if(header.Pushed)
            {
                header.Pushed = false;
                base.Invalidate();
                return;
            }
        }
    }

    /// <summary>
    /// Left empty because OnPaint fills the whole surface from the bitmap, so erasing the
    /// background first would only cause flicker.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    private void DrawBorder(Graphics gr)
    {

        Rectangle rect=base.ClientRectangle;
            
        // DrawRectangle draws one pixel past its width and height, so shrinking by one keeps the
        // right and bottom edges inside the client area.
        rect.Height -= 1;
        rect.Width -= 1;
            
        gr.DrawRectangle(borderPen, rect);
    }

    /// <summary>
    /// Computes a 7×4 arrow just left of xPos. For xPos 100 the x-values are 89, 96 and 92. The
    /// down arrow's tip lies below the base line; the up arrow's base is 2 px wider and its tip
    /// lies 5 px above.
    /// </summary>
    private void PrepareArrowpoints(int xPos, bool arrowDown)
    {
        if(arrowDown)
        {
            m_arrowPoints[0].X = xPos - DropArrowSize.Width - 4;
            m_arrowPoints[0].Y = ((this.Height - DropArrowSize.Height + 1) / 2) + ((int)(Font.Size/2)) - 2;
            m_arrowPoints[1].X = m_arrowPoints[0].X + DropArrowSize.Width;
            m_arrowPoints[1].Y = m_arrowPoints[0].Y;
            m_arrowPoints[2].X = m_arrowPoints[0].X + DropArrowSize.Width / 2;
            m_arrowPoints[2].Y = m_arrowPoints[0].Y + DropArrowSize.Height;
        }
        else
        {
            m_arrowPoints[0].X = xPos - DropArrowSize.Width - 4;
            m_arrowPoints[0].Y = ((this.Height - DropArrowSize.Height + 1) / 2) + ((int)(Font.Size/2)) - 2;
            m_arrowPoints[1].X = m_arrowPoints[0].X + DropArrowSize.Width + 2;
            m_arrowPoints[1].Y = m_arrowPoints[0].Y;
            m_arrowPoints[2].X = m_arrowPoints[0].X + DropArrowSize.Width / 2 + 1;
            m_arrowPoints[2].Y = m_arrowPoints[0].Y - DropArrowSize.Height - 1;
        }
    }
}
}
