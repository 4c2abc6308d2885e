/*
 * A text-only menu item that pairs its visible name with a file name kept apart from the displayed
 * text.
 */
using System.Windows.Forms;

namespace RCFgui_Test
{
    public class LayoutDropdownItem : ToolStripMenuItem
    {
        private string _name;
        private string _file;

        public LayoutDropdownItem(string name, string file)
        {
            _name = name;
            _file = file;

            Text = name;
            DisplayStyle = ToolStripItemDisplayStyle.Text;
        }

        public string DisplayName
        {
            get { return _name; }
        }

        public string FileName
        {
            get { return _file; }
        }

        /// <summary>
        /// Converting the item to a string yields the file name rather than the displayed name.
        /// </summary>
        public override string ToString()
        {
            return _file;
        }
    }
}
