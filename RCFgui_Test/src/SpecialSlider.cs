/*
 * A TrackBar whose Value setter also copies the new number into an optionally attached label and
 * text box.
 */
using System.Windows.Forms;

namespace RCFgui_Test
{
    public class SpecialSlider: TrackBar
    {
        private Label _label;
        private TextBox _textBox;

        public void AttachLabel(Label label)
        {
            _label = label;
        }

        public void AttachTextBox(TextBox textBox)
        {
            _textBox = textBox;
        }

        /// <summary>
        /// Because this hides rather than overrides Value, the copying runs only when set through a
        /// SpecialSlider reference, not through TrackBar.Value.
        /// </summary>
        public new int Value
        {
            get { return base.Value; }
            set
            {
                if (_label != null) _label.Text = value.ToString();
                if (_textBox != null) _textBox.Text = value.ToString();
                base.Value = value;
            }
        }
    }
}
