/*
 * Fills a rectangle with a two-color linear gradient through the native GDI GradientFill call,
 * working on the device context borrowed from the Graphics object.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace BelveLio.utils
{
	public sealed class GrafientFill
	{
		public enum FillDirection { LeftToRight, TopToBottom };

		public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir)
		{
			Win32Helper.TRIVERTEX[] tvert = new Win32Helper.TRIVERTEX[2];
			
			// Vertex 0 carries the start color at the top-left corner and vertex 1 the end color
			// at the bottom-right. GRADIENT_RECT(0, 1) names them by index.
			tvert[0] = new Win32Helper.TRIVERTEX(rc.Left, rc.Top, startColor);
			tvert[1] = new Win32Helper.TRIVERTEX(rc.Right, rc.Bottom, endColor);
			Win32Helper.GRADIENT_RECT[] gr_rect = new Win32Helper.GRADIENT_RECT[] { new Win32Helper.GRADIENT_RECT(0, 1) };
			IntPtr hdc = gr.GetHdc();
			// LeftToRight casts to 0 and TopToBottom to 1, the horizontal and vertical rectangle
			// modes of GradientFill.
			bool result = Win32Helper.GradientFill(hdc, tvert, (uint)tvert.Length, gr_rect, (uint)gr_rect.Length, (uint)fillDir);
			System.Diagnostics.Debug.Assert(result, String.Format("GradientFill failed: {0}", System.Runtime.InteropServices.Marshal.GetLastWin32Error()));
			// The handle is released before returning so the Graphics object can be drawn on
			// again.
			gr.ReleaseHdc(hdc);
			return result;
		}
	}
}
