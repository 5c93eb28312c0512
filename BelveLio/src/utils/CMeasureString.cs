using System;
using System.Drawing;
using System.Windows.Forms;

namespace JallaNix.Workspace.Utils
{
	/// <summary>
	/// Measures text that wraps over several lines, as a multi-line edit box shows it.
	/// </summary>
	public static class CMeasureString
	{
		/// <summary>
		/// Size of the text in the control's font when it is wrapped at the width of rect.
		/// </summary>
		public static Size MeasureString(Control control, string text, Rectangle rect)
		{
			using (Graphics gr = control.CreateGraphics())
			{
				SizeF sizef = gr.MeasureString(text, control.Font, rect.Width);
				return new Size((int)Math.Ceiling(sizef.Width), (int)Math.Ceiling(sizef.Height));
			}
		}
	}
}
