using System;
using System.Drawing;
using System.Windows.Forms;

namespace Caltetix
{
	/// <summary>
	/// Summary description for HelpWindow.
	/// </summary>
	public class HelpWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.WebBrowser webBrowser1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Shows a fixed HTML page.
		/// </summary>
		public HelpWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
			// An exception from setting the page is caught and ignored, so the window still opens
			// without its content.
			try {
                webBrowser1.DocumentText = "<HTML><b>Opening LogView for the first time</b><link rel=\"stylesheet\" type=\"text/css\" href=\"logViewStyle.css\" /></HTML>";
			}
			catch (Exception e) {
				string err = e.Message;
			}

		}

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
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// webBrowser1
			// 
			this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(240, 268);
			// 
			// HelpWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.webBrowser1);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "HelpWindow";
			this.Text = "HelpWindow";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
