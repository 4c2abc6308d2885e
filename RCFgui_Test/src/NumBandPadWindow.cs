/*
 * Builds a dockable pad whose digit and point buttons append to the frequency entry, whose C
 * button clears it, and whose band buttons are created from the Bands table. Enter, from the
 * button or the keyboard, runs SetFrequency, which parses the entry, scales it by the unit in
 * comboBoxFormat and sends whole hertz through the RadioClient given to Init. Band buttons pass
 * their own label to SetBand. Nothing reaches the radio until Init has supplied a client and that
 * client reports IsConnected; until then clicks do nothing and the typed entry stays.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using IXVALIN;

namespace RCFgui_Test
{
    /// <summary>
    /// Dockable number pad and band pad. A frequency typed on the pad (or the keyboard) in the
    /// chosen unit goes to the radio on Enter; a band button selects that band on the radio.
    /// </summary>
    public class NumBandPadWindow : DockContent
    {
        /// <summary>
        /// Each entry becomes one band button, added in this order, whose text is passed unchanged
        /// to SetBand.
        /// </summary>
        private static readonly string[] Bands = { "160", "80", "60", "40", "30", "20", "17", "15", "12", "10", "6" };

        private RadioClient _client = null;

        public NumBandPadWindow()
        {
            InitializeComponent();

            // Index 1 is "kHz" among the items the designer adds, so the pad starts in kHz.
            comboBoxFormat.SelectedIndex = 1;
            foreach (string band in Bands)
            {
                Button b = new Button();
                b.Name = "buttonBand" + band;
                b.Text = band;
                b.Size = new Size(40, 26);
                b.Margin = new Padding(1);
                b.Click += new EventHandler(buttonBand_Click);
                panelBands.Controls.Add(b);
            }
        }

        /// <summary>
        /// Until this runs, _client is null and both Enter and the band buttons do nothing.
        /// </summary>
        public void Init(RadioClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Puts the keyboard focus on the pad's entry so the frequency can be typed.
        /// </summary>
        public void FocusNumPad()
        {
            if (IsHidden) Show();
            Activate();
            textBoxFreq.Focus();
            textBoxFreq.SelectAll();
        }

        /// <summary>
        /// The unit typed on the pad: "Hz", "kHz" or "MHz".
        /// </summary>
        public string NumberPadFreqFormat()
        {
            return comboBoxFormat.Text;
        }

        private void buttonKey_Click(object sender, EventArgs e)
        {
            textBoxFreq.AppendText(((Button)sender).Text);
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            textBoxFreq.Clear();
        }

        private void buttonEnter_Click(object sender, EventArgs e)
        {
            SetFrequency();
        }

        private void textBoxFreq_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Keeps the Enter keystroke from being passed on to the text box once it has been
                // handled here.
                e.SuppressKeyPress = true;
                SetFrequency();
            }
        }

        /// <summary>
        /// Sends the entry in hertz, e.g. 14074 in kHz as 14074000, and clears it. An entry that
        /// is not a positive number is left for the user to correct.
        /// </summary>
        private void SetFrequency()
        {
            double value;
            // A comma is read as the decimal point, so "7,074" parses as 7.074; unparsable text,
            // zero and negatives leave the entry as it is.
            if (!Double.TryParse(textBoxFreq.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value <= 0)
                return;

            // "Hz", or any other unit text, leaves the value unscaled.
            switch (NumberPadFreqFormat())
            {
                case "kHz":
                    value *= 1000;
                    break;
                case "MHz":
                    value *= 1000000;
                    break;
            }
            // While there is no connected client the entry is kept, not cleared, so it can be sent
            // later.
            if (_client != null && _client.IsConnected)
            {
                // Rounded to whole hertz: 7.0745 in MHz becomes 7074500 and is sent as "7074500".
                _client.SetFrequency(Math.Round(value).ToString(CultureInfo.InvariantCulture));
                textBoxFreq.Clear();
            }
        }

        /// <summary>
        /// The sender is one of the band buttons built in the constructor, so its text is a band
        /// such as "20".
        /// </summary>
        private void buttonBand_Click(object sender, EventArgs e)
        {
            if (_client != null && _client.IsConnected)
                _client.SetBand(((Button)sender).Text);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.textBoxFreq = new TextBox();
            this.comboBoxFormat = new ComboBox();
            this.panelKeys = new TableLayoutPanel();
            this.panelBands = new FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // textBoxFreq
            // 
            this.textBoxFreq.Dock = DockStyle.Top;
            this.textBoxFreq.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFreq.Name = "textBoxFreq";
            this.textBoxFreq.TabIndex = 0;
            this.textBoxFreq.TextAlign = HorizontalAlignment.Right;
            this.textBoxFreq.KeyDown += new KeyEventHandler(this.textBoxFreq_KeyDown);
            // 
            // comboBoxFormat
            // 
            this.comboBoxFormat.Dock = DockStyle.Top;
            this.comboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxFormat.Items.AddRange(new object[] { "Hz", "kHz", "MHz" });
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.TabIndex = 1;
            // 
            // panelKeys
            // 
            this.panelKeys.ColumnCount = 3;
            this.panelKeys.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33F));
            this.panelKeys.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33F));
            this.panelKeys.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33F));
            this.panelKeys.RowCount = 5;
            for (int i = 0; i < 5; i++) this.panelKeys.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", ".", "C" };
            for (int i = 0; i < keys.Length; i++)
            {
                Button key = new Button();
                key.Dock = DockStyle.Fill;
                key.Margin = new Padding(1);
                key.Name = keys[i] == "." ? "buttonPoint" : keys[i] == "C" ? "buttonClear" : "button" + keys[i];
                key.Text = keys[i];
                if (keys[i] == "C") key.Click += new EventHandler(this.buttonClear_Click);
                else key.Click += new EventHandler(this.buttonKey_Click);
                this.panelKeys.Controls.Add(key, i % 3, i / 3);
            }
            this.buttonEnter = new Button();
            this.buttonEnter.Dock = DockStyle.Fill;
            this.buttonEnter.Margin = new Padding(1);
            this.buttonEnter.Name = "buttonEnter";
            this.buttonEnter.Text = "Enter";
            this.buttonEnter.Click += new EventHandler(this.buttonEnter_Click);
            this.panelKeys.Controls.Add(this.buttonEnter, 0, 4);
            this.panelKeys.SetColumnSpan(this.buttonEnter, 3);
            this.panelKeys.Dock = DockStyle.Top;
            this.panelKeys.Name = "panelKeys";
            this.panelKeys.Size = new Size(146, 162);
            this.panelKeys.TabIndex = 2;
            // 
            // panelBands
            // 
            this.panelBands.Dock = DockStyle.Fill;
            this.panelBands.Name = "panelBands";
            this.panelBands.TabIndex = 3;
            // 
            // NumBandPadWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(146, 400);
            this.Controls.Add(this.panelBands);
            this.Controls.Add(this.panelKeys);
            this.Controls.Add(this.comboBoxFormat);
            this.Controls.Add(this.textBoxFreq);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "NumBandPadWindow";
            this.Text = "Number Pad";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private IContainer components = null;
        private TextBox textBoxFreq;
        private ComboBox comboBoxFormat;
        private TableLayoutPanel panelKeys;
        private Button buttonEnter;
        private FlowLayoutPanel panelBands;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
