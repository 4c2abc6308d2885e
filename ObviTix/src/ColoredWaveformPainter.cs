using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NAudio.Gui
{
    /// <summary>
    /// A ring of peaks drawn as vertical lines from the bottom, newest on the right, each in the
    /// colour it was added with. AddMax may be called from any thread.
    /// </summary>
    public class ColoredWaveformPainter : Control
    {
        private readonly List<KeyValuePair<float, Color>> _peaks = new List<KeyValuePair<float, Color>>();

        public ColoredWaveformPainter()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public void AddMax(float maxSample)
        {
            AddMax(maxSample, ForeColor);
        }

        public void AddMax(float maxSample, Color color)
        {
            lock (_peaks)
            {
                _peaks.Add(new KeyValuePair<float, Color>(maxSample, color));
                if (_peaks.Count > Math.Max(Width, 1))
                    _peaks.RemoveRange(0, _peaks.Count - Math.Max(Width, 1));
            }
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Invalidate));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            lock (_peaks)
            {
                int x = Width - _peaks.Count;
                foreach (var peak in _peaks)
                {
                    int height = (int)(Math.Min(Math.Abs(peak.Key), 1f) * Height);
                    using (var pen = new Pen(peak.Value))
                        e.Graphics.DrawLine(pen, x, Height, x, Height - height);
                    x++;
                }
            }
        }
    }
}
