/*
 * Plays a frame animation by drawing onto a Graphics from CreateGraphics each time a Windows Forms
 * timer ticks, so frames never go through OnPaint. A StartAnimation overload loads the frames,
 * either one strip bitmap cut into equal-width columns or an array of separate bitmaps. It then
 * sets the frame count, loop limit, scaling and interval, and enables the timer. Each tick runs
 * _timer_Tick, which decides whether to stop, then DrawFrame, which advances the frame and loop
 * counters, then Draw, which copies the chosen frame.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace BelveLio.CustomControls
{
    public class AnimatedControl : System.Windows.Forms.Control
    {

        /// <summary>
        /// Besides the designer container, releases the timer and the Graphics that the control
        /// created for itself.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null) components.Dispose();
                if (null != _timer) _timer.Dispose();
                if (null != _graphics) _graphics.Dispose();
            }
            base.Dispose( disposing );
        }

		 
		private void InitializeComponent()
        {
			components = new System.ComponentModel.Container();
		}
		#region Private

		private System.ComponentModel.IContainer components = null;

        private bool                _scale              = false;
        
        /// <summary>
        /// Loop limit from StartAnimation: -1 never stops; otherwise the timer stops on the tick
        /// after _loopCounter reaches this value.
        /// </summary>
        private int                 _loopCount          = 0;
        private int                 _loopCounter        = 0;
        private int                 _frameWidth         = -1;
        private int                 _frameCount         = 0;
        private int                 _frameCounter       = 0;
        private Rectangle           _controlBounds;
        private Bitmap              _bitmap             = null;
        private Bitmap[]            _bitmaps            = null;
        private Graphics            _graphics           = null;
        private System.Windows.Forms.Timer          _timer              = null;

        public AnimatedControl()
        {
            InitializeComponent();
            InitControl();
        }

        ~AnimatedControl()
        {
            if (null != _timer)
                _timer.Tick -= new EventHandler(_timer_Tick);
        }

		#endregion

		#region Properties

		/// <summary>
		/// Maps straight onto the timer's Enabled flag, so false pauses and true resumes from the
		/// current frame and loop counters without resetting them.
		/// </summary>
		public bool Running 
        {
            set
            {
                _timer.Enabled = value;
            }

            get
            {
                return _timer.Enabled;
            }
        }




		#endregion

        private void InitControl()
        {
            _graphics       = CreateGraphics();

            _timer          = new Timer();
            _timer.Tick     += new EventHandler(_timer_Tick);
        }


        private void _timer_Tick(object sender, EventArgs e)
        {
            if (_loopCount == -1)
            {
                // loop forever
                DrawFrame();
            }
            else
            {
                // Example with three frames and a limit of 2, starting at frame 0: the ticks draw
                // 1, 2, 0 (loop 1), 1, 2, 0 (loop 2), and the next tick disables the timer. A
                // limit of 0 stops on the first tick.
                if (_loopCount == _loopCounter)
                    _timer.Enabled = false;
                else
                    DrawFrame();
            }
        }

        private void DrawFrame()
        {
            // Past the last frame the counter wraps to 0 and one finished loop is counted, which
            // is what _timer_Tick compares with _loopCount.
            if (_frameCounter < (_frameCount - 1))
            {
                _frameCounter++;
            }
            else
            {
                _loopCounter++;
                _frameCounter = 0;
            }

            Draw(_frameCounter);
        }

        private void Draw(int iframe)
        {
            // Out-of-range indices are ignored, which covers every index while _frameCount is
            // still 0.
            if ((iframe < 0) || (iframe >= _frameCount))
                return;

            if (null == _bitmaps)
            {
                // In strip mode frame iframe starts iframe × _frameWidth pixels in, so frame 2 of
                // 32-pixel frames starts at x = 64. dst is passed to DrawImage as the source
                // rectangle.
                int offset      = iframe * _frameWidth;
                Rectangle dst   = new Rectangle(offset, 0, _frameWidth, _bitmap.Height);
                if (_scale)
                {
                    _graphics.DrawImage(_bitmap, _controlBounds, dst, GraphicsUnit.Pixel);
                }
                else
                {
                    _graphics.DrawImage(_bitmap, 0, 0, dst, GraphicsUnit.Pixel);
                }
            }
            else
            {
                if (_scale)
                {
                    _graphics.DrawImage(_bitmaps[iframe], _controlBounds, new Rectangle(0, 0, _bitmaps[iframe].Width, _bitmaps[iframe].Height), GraphicsUnit.Pixel);
                }
                else
                {
                    _graphics.DrawImage(_bitmaps[iframe], 0, 0);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        public void StartAnimation(Bitmap frames, int frWidth, int delayInterval, int loopCount, bool scale)
        {
            if (null == frames)
                return;

            _bitmaps    = null;
            _bitmap     = frames;
            _scale      = scale;
            _frameWidth = frWidth;
            // Integer division drops leftover pixels: a 100-pixel strip with frWidth 32 gives 3
            // frames, and the last 4 pixels are never drawn. A frWidth of 0 throws
            // DivideByZeroException.
            _frameCount = _bitmap.Width / _frameWidth;
            _loopCount  = loopCount;
            _loopCounter= 0;
            // Unscaled mode shrinks the control to one frame, so _controlBounds below matches the
            // frame. Scaled mode keeps the current size and stretches each frame into it.
            if (!scale)
                Size    = new Size(_frameWidth, _bitmap.Height);
            _controlBounds = new Rectangle(0, 0, Width, Height);
            // Taken at the control's present size: under Mono a Graphics made in the constructor keeps
            // the empty size the control had then and draws nothing.
            _graphics = CreateGraphics();

            _timer.Interval     = delayInterval;
            _timer.Enabled      = true;
        }

        public void StartAnimation(Bitmap[] frames, int delayInterval, int loopCount, bool scale)
        {
            _bitmaps    = frames;
            _scale      = scale;

            // Returns after storing the array and scale flag but before the counters or the timer
            // are touched.
            if ((null == _bitmaps) || (_bitmaps.Length == 0))
                return;

            _frameCount = _bitmaps.Length;
            _loopCount  = loopCount;
            _loopCounter= 0;
            // Only the first bitmap sets the size; later bitmaps are drawn at their own size from
            // the top-left corner.
            if (!scale)
                Size    = new Size(_bitmaps[0].Width, _bitmaps[0].Height);
            _controlBounds = new Rectangle(0, 0, Width, Height);
            _graphics = CreateGraphics();


            _timer.Interval     = delayInterval;
            _timer.Enabled      = true;
        }
    }
}
