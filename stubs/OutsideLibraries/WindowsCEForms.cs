// Stand-in for Microsoft.WindowsCE.Forms (the .NET Compact Framework's handheld forms library):
// the handheld's screen orientation and its soft keyboard (input panel), which a desktop lacks.
using System;
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// Rotation of the screen from its upright position.
	/// </summary>
	public enum ScreenOrientation
	{
		Angle0,
		Angle270
	}

	public static class SystemSettings
	{
		/// <summary>
		/// A desktop screen is not rotated the way a handheld's is, so it is always upright.
		/// </summary>
		public static ScreenOrientation ScreenOrientation
		{
			get { return ScreenOrientation.Angle0; }
		}
	}

	/// <summary>
	/// The soft keyboard. A desktop has a real keyboard, so this only keeps the shown/hidden state
	/// and tells the listeners when it changes.
	/// </summary>
	public class InputPanel : Component
	{
		private bool _enabled;

		public event EventHandler EnabledChanged;

		public InputPanel(IContainer container)
		{
			container.Add(this);
		}

		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}
	}
}
