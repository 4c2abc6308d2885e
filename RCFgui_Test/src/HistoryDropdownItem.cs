/*
 * A text-only menu item that shows a name and keeps a separate details string alongside it.
 */
using System.Windows.Forms;

namespace RCFgui_Test
{
	public class HistoryDropdownItem : ToolStripMenuItem
	{
		private string _name;
		private string _details;

		public HistoryDropdownItem(string name, string details)
		{
			_name = name;
			_details = details;

			Text = name;
			DisplayStyle = ToolStripItemDisplayStyle.Text;
		}

		public string DisplayName
		{
			get { return _name; }
		}

		public string RawDetails
		{
			get { return _details; }
		}

		/// <summary>
		/// String conversion yields the stored details, not the visible name.
		/// </summary>
		public override string ToString()
		{
			return RawDetails;
		}
	}
}
