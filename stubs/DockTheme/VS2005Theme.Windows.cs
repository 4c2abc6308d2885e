// Stand-in for the DockPanelSuite.ThemeVS2005 package (not served): dock windows, splitters, auto-hide window, drag outline and drop indicators.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public partial class VS2005Theme
    {
        /// <summary>
        /// Supplies the plain controls that the theme's factories hand to the dock panel. Document
        /// dock windows and the auto-hide window draw a one-pixel dark frame. The auto-hide window
        /// puts its splitter on the side facing the content and parks every pane but the active one
        /// off to the left. The splitter takes its width from the theme's measures and starts a
        /// drag through the panel. The outline moves a half-opaque form to the rectangle a drop
        /// would fill, and the indicators draw flat squares through DrawCell and map a screen point
        /// to a DockStyle.
        /// </summary>
        private sealed class PlainDockWindow : DockWindow
        {
            public PlainDockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState) { }

            protected override void OnPaint(PaintEventArgs e)
            {
                if (DockState == DockState.Document)
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                base.OnPaint(e);
            }
        }

        /// <summary>Splitter of a dock window or an auto-hide window; dragging it resizes its host.</summary>
        private sealed class WindowSplitter : SplitterBase
        {
            private readonly ISplitterHost _host;

            public WindowSplitter(ISplitterHost host) { _host = host; }

            protected override int SplitterSize
            {
                get
                {
                    var theme = _host.DockPanel != null ? _host.DockPanel.Theme : null;
                    if (theme == null) return 4;
                    return _host is DockPanel.AutoHideWindowControl ? theme.Measures.AutoHideSplitterSize : theme.Measures.SplitterSize;
                }
            }

            protected override void StartDrag()
            {
                _host.DockPanel.BeginDrag(_host, ((Control)_host).RectangleToScreen(Bounds));
            }
        }

        private sealed class PlainAutoHideWindow : DockPanel.AutoHideWindowControl
        {
            public PlainAutoHideWindow(DockPanel dockPanel) : base(dockPanel) { }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                switch (DockState)
                {
                    case DockState.DockLeftAutoHide: m_splitter.Dock = DockStyle.Right; break;
                    case DockState.DockRightAutoHide: m_splitter.Dock = DockStyle.Left; break;
                    case DockState.DockTopAutoHide: m_splitter.Dock = DockStyle.Bottom; break;
                    case DockState.DockBottomAutoHide: m_splitter.Dock = DockStyle.Top; break;
                }

                Rectangle shown = DisplayingRectangle;
                Rectangle hidden = new Rectangle(-shown.Width, shown.Y, shown.Width, shown.Height);
                foreach (Control c in Controls)
                {
                    var pane = c as DockPane;
                    if (pane != null)
                        pane.Bounds = pane == ActivePane ? shown : hidden;
                }
                base.OnLayout(levent);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                base.OnPaint(e);
            }
        }

        private const int WM_CLOSE = 0x0010;

        // DragForm disables itself, and Mono refuses to close a disabled form: re-enable it when asked to close.
        private sealed class PlainDockIndicator : DockPanel.DockDragHandler.DockIndicator
        {
            public PlainDockIndicator(DockPanel.DockDragHandler handler) : base(handler) { }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_CLOSE) Enabled = true;
                base.WndProc(ref m);
            }
        }

        private sealed class OutlineForm : DragForm
        {
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_CLOSE) Enabled = true;
                base.WndProc(ref m);
            }
        }

        /// <summary>Half-transparent form showing where a dragged window would land.</summary>
        private sealed class PlainOutline : DockOutlineBase
        {
            private readonly DragForm _form = new OutlineForm();

            public PlainOutline()
            {
                _form.BackColor = SystemColors.ActiveCaption;
                _form.Opacity = 0.5;
            }

            protected override void OnShow()
            {
                Rectangle r = Rectangle.Empty;
                var panel = DockTo as DockPanel;
                var pane = DockTo as DockPane;
                if (!FloatWindowBounds.IsEmpty)
                    r = FloatWindowBounds;
                else if (panel != null)
                {
                    r = panel.RectangleToScreen(Dock == DockStyle.Fill || !FlagFullEdge ? panel.DocumentWindowBounds : panel.DockArea);
                    if (Dock == DockStyle.Left) r.Width = panel.GetDockWindowSize(DockState.DockLeft);
                    else if (Dock == DockStyle.Right) { int w = panel.GetDockWindowSize(DockState.DockRight); r.X = r.Right - w; r.Width = w; }
                    else if (Dock == DockStyle.Top) r.Height = panel.GetDockWindowSize(DockState.DockTop);
                    else if (Dock == DockStyle.Bottom) { int h = panel.GetDockWindowSize(DockState.DockBottom); r.Y = r.Bottom - h; r.Height = h; }
                }
                else if (pane != null)
                {
                    r = pane.RectangleToScreen(pane.DisplayingRectangle);
                    if (Dock == DockStyle.Left || Dock == DockStyle.Right) r.Width /= 2;
                    if (Dock == DockStyle.Top || Dock == DockStyle.Bottom) r.Height /= 2;
                    if (Dock == DockStyle.Right) r.X += r.Width;
                    if (Dock == DockStyle.Bottom) r.Y += r.Height;
                }
                if (r.IsEmpty) { _form.Visible = false; return; }
                _form.Bounds = r;
                if (!_form.Visible) _form.Show(false);
            }

            protected override void OnClose()
            {
                _form.Close();
            }
        }

        /// <summary>Drop target in the middle of a pane: five squares (top, left, fill, right, bottom).</summary>
        private sealed class PaneIndicator : Control, DockPanel.IPaneIndicator
        {
            private const int Cell = 24;
            private static readonly DockStyle[] Styles = { DockStyle.Top, DockStyle.Left, DockStyle.Fill, DockStyle.Right, DockStyle.Bottom };
            private DockStyle _status = DockStyle.None;

            public PaneIndicator()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                Size = new Size(3 * Cell, 3 * Cell);
            }

            private static Rectangle CellOf(DockStyle s)
            {
                switch (s)
                {
                    case DockStyle.Top: return new Rectangle(Cell, 0, Cell, Cell);
                    case DockStyle.Left: return new Rectangle(0, Cell, Cell, Cell);
                    case DockStyle.Right: return new Rectangle(2 * Cell, Cell, Cell, Cell);
                    case DockStyle.Bottom: return new Rectangle(Cell, 2 * Cell, Cell, Cell);
                    default: return new Rectangle(Cell, Cell, Cell, Cell);
                }
            }

            public GraphicsPath DisplayingGraphicsPath
            {
                get
                {
                    var path = new GraphicsPath();
                    foreach (var s in Styles) path.AddRectangle(CellOf(s));
                    return path;
                }
            }

            public DockStyle Status
            {
                get { return _status; }
                set { if (_status != value) { _status = value; Invalidate(); } }
            }

            public DockStyle HitTest(Point pt)
            {
                if (!Visible) return DockStyle.None;
                Point p = PointToClient(pt);
                foreach (var s in Styles)
                    if (CellOf(s).Contains(p)) return s;
                return DockStyle.None;
            }

            /// <summary>
            /// The ThemeVS2005 package paints a diamond bitmap here and finds the hit through a
            /// hot-spot image; this stub draws five flat squares and tests plain rectangles
            /// instead.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                foreach (var s in Styles)
                    DrawCell(e.Graphics, CellOf(s), s, s == _status);
            }
        }

        /// <summary>Drop target at an edge (or the centre) of the dock panel.</summary>
        private sealed class PanelIndicator : Control, DockPanel.IPanelIndicator
        {
            private readonly DockStyle _style;
            private DockStyle _status = DockStyle.None;

            public PanelIndicator(DockStyle style)
            {
                _style = style;
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                Size = new Size(24, 24);
            }

            public DockStyle Status
            {
                get { return _status; }
                set { if (_status != value) { _status = value; Invalidate(); } }
            }

            public DockStyle HitTest(Point pt)
            {
                return Visible && ClientRectangle.Contains(PointToClient(pt)) ? _style : DockStyle.None;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // The ThemeVS2005 package shows an arrow bitmap here and swaps to an active bitmap
                // while hot; this stub draws one flat square, highlighted whenever the status is
                // anything but None.
                DrawCell(e.Graphics, ClientRectangle, _style, _status != DockStyle.None);
            }
        }

        /// <summary>One indicator square: a frame with the docked side (or all of it, for fill) shaded.</summary>
        private static void DrawCell(Graphics g, Rectangle r, DockStyle s, bool hot)
        {
            g.FillRectangle(hot ? SystemBrushes.Highlight : SystemBrushes.Window, r);
            Rectangle inner = Rectangle.Inflate(r, -5, -5);
            Rectangle mark = inner;
            if (s == DockStyle.Left || s == DockStyle.Right) mark.Width = inner.Width / 3;
            if (s == DockStyle.Top || s == DockStyle.Bottom) mark.Height = inner.Height / 3;
            if (s == DockStyle.Right) mark.X = inner.Right - mark.Width;
            if (s == DockStyle.Bottom) mark.Y = inner.Bottom - mark.Height;
            g.FillRectangle(SystemBrushes.ActiveCaption, mark);
            g.DrawRectangle(SystemPens.ControlDarkDark, inner);
            g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
        }
    }
}
