/*
 * Shows a borderless, topmost splash form with a centred picture and a label that slides in from
 * the left, then closes itself. Both timers start on load: one moves the label every 50 ms for 40
 * steps, and the other closes the form after N one-second ticks.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using BelveLio.utils;

namespace Caltetix
{
	/// <summary>
	/// Summary description for Caltetix_Splash.
	/// </summary>
	public class Splash: System.Windows.Forms.Form
	{
		/// <summary>
		/// Number of one-second ticks before the splash closes itself, so about 120 seconds.
		/// </summary>
		private const int N=120;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer _timer1;
		private System.Windows.Forms.Timer _timer2;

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(14, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(226, 192);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 28F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.label1.Location = new System.Drawing.Point(54, 198);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(146, 48);
            this.label1.Text = "Mobile";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "Splash";
            this.Text = "Splash";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
		#endregion

		private System.ComponentModel.IContainer components = null;
		int _count1=0,_count2=0;
		float _incrX = 0, _accum = 0;
		int _incrY = 0;

		public Splash()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			pictureBox1.Left=(base.Width-pictureBox1.Width)/2;
			label1.Left=(base.Width - label1.Width)/2;

			// Splits the leftover height into three equal gaps. With a height of 320, a 192
			// picture and a 48 label, (320-240)/3 gives 26, so the picture top is 26 and the label
			// top is 244.
			_incrY=(base.Height-(pictureBox1.Height+label1.Height))/3;
			pictureBox1.Top=_incrY;
			label1.Top=pictureBox1.Bottom+_incrY;

			// The label starts just off the left edge and reaches its centred Left in 40 steps. At
			// a width of 240 with a 146 label, the centre is 47, the step is (47+146)/40 = 4.825,
			// and 40 steps from -146 end at 47.
			_incrX=(label1.Left+label1.Width)/40f;
			_accum=-label1.Width;
			label1.Left=(int)_accum;

			_timer1=new System.Windows.Forms.Timer();
			_timer2=new System.Windows.Forms.Timer();
			_timer1.Interval=1000;
			_timer2.Interval=50;

			_timer1.Tick+=new EventHandler(_timer1_Tick);
			_timer2.Tick+=new EventHandler(_timer2_Tick);

			base.Load+=new EventHandler(Splash_Load);
			base.TopMost=true;
		}

		private static Splash _me=null;

		public static void CreateSplash()
		{
			_me=new Splash();
			try {
				_me.ShowDialog();
			} finally {
				// Also when MainForm aborts this thread: under Mono the window outlives its thread.
				_me.Dispose();
			}
		}

		void _timer2_Tick(object sender, EventArgs e)
		{
			_accum+=_incrX;
			label1.Left=(int)_accum;

			if((++_count2)==40)
				_timer2.Enabled=false;
		}

		void _timer1_Tick(object sender, EventArgs e)
		{
			if((++_count1)==N) {
				_timer1.Enabled=false;
				base.Close();
			}
		}

		void Splash_Load(object sender, EventArgs e)
		{
			_timer1.Enabled=true;
			_timer2.Enabled=true;

			base.Visible=true;
		}
	}
}
