using System.Drawing;
using System.Windows.Forms;

namespace BelveLio.utils
{
	public static class GraphicUtils
	{
		/// <summary>
		/// Shows the image in the picture box.
		/// </summary>
		public static void SetImage(ref PictureBox pictureBox, Bitmap image)
		{
			pictureBox.Image = image;
		}
	}
}
