using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BelveLio.utils
{
	/// <summary>
	/// The Win32 gradient fill, drawn with System.Drawing so that no Windows DLL is needed.
	/// </summary>
	public static class Win32Helper
	{
		public const uint GRADIENT_FILL_RECT_H = 0;
		public const uint GRADIENT_FILL_RECT_V = 1;

		/// <summary>
		/// A corner of a gradient rectangle and its colour.
		/// </summary>
		public struct TRIVERTEX
		{
			public int x;
			public int y;
			public Color color;

			public TRIVERTEX(int x, int y, Color color)
			{
				this.x = x;
				this.y = y;
				this.color = color;
			}
		}

		/// <summary>
		/// Indexes of the upper left and the lower right TRIVERTEX of a rectangle.
		/// </summary>
		public struct GRADIENT_RECT
		{
			public uint UpperLeft;
			public uint LowerRight;

			public GRADIENT_RECT(uint upperLeft, uint lowerRight)
			{
				this.UpperLeft = upperLeft;
				this.LowerRight = lowerRight;
			}
		}

		/// <summary>
		/// Fills each rectangle from the colour of its upper left corner to that of its lower
		/// right corner, left to right (GRADIENT_FILL_RECT_H) or top to bottom (GRADIENT_FILL_RECT_V).
		/// </summary>
		public static bool GradientFill(IntPtr hdc, TRIVERTEX[] vertices, uint numVertices, GRADIENT_RECT[] meshes, uint numMeshes, uint mode)
		{
			using (Graphics gr = Graphics.FromHdc(hdc))
			{
				for (uint i = 0; i < numMeshes; i++)
				{
					TRIVERTEX ul = vertices[meshes[i].UpperLeft];
					TRIVERTEX lr = vertices[meshes[i].LowerRight];
					Rectangle rc = Rectangle.FromLTRB(ul.x, ul.y, lr.x, lr.y);
					if (rc.Width <= 0 || rc.Height <= 0)
						continue;
					LinearGradientMode lgm = mode == GRADIENT_FILL_RECT_H ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical;
					using (LinearGradientBrush brush = new LinearGradientBrush(rc, ul.color, lr.color, lgm))
					{
						gr.FillRectangle(brush, rc);
					}
				}
			}
			return true;
		}
	}
}
