// Stand-in for CustomDataGridColumns (a .NET Compact Framework library of custom DataGrid columns):
// the read-only text column that DataGridEx shows its cells in.
using System.Windows.Forms;

namespace CustomDataGridColumns
{
	public class DataGridCustomTextBoxColumn : DataGridTextBoxColumn
	{
		private DataGrid _owner;

		/// <summary>
		/// The grid the column is shown in.
		/// </summary>
		public DataGrid Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}
	}
}
