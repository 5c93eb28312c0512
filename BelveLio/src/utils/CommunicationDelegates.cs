/*
 * Declares delegate signatures for setting or reading a control's text, toggling its visibility,
 * and passing a combo item value with a clear flag.
 */
namespace BelveLio.utils
{
    using System.Windows.Forms;
    using Settings.Probe;

    public delegate void SetTextCallback(Control ctrl, string text);
    public delegate string GetTextCallback(Control ctrl);
    public delegate void SetControlVisibleCallback(Control ctrl, bool visibility);
    public delegate void SetComboItemCallback(Control ctrl, object val, bool clear);
}
