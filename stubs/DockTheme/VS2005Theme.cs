// Stand-in for the DockPanelSuite.ThemeVS2005 package (not served): a plain theme that sets every factory DockPanelSuite 3.1.1 needs.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    /// <summary>
    /// Plain replacement for DockPanelSuite's VS2005 theme. Set it before any content is shown:
    /// <c>dockPanel.Theme = new VS2005Theme(skin);</c>. The helper controls live in the other
    /// files of this folder as private nested classes of this (partial) class.
    /// </summary>
    public partial class VS2005Theme : ThemeBase
    {
        /// <summary>
        /// Builds a theme on the given skin, or on a new default skin when it is null, and sets
        /// both splitter sizes to 4. It points all eleven extender factories at one Factories
        /// object, which creates the plain controls of this class. The static helpers fall back to
        /// a new skin, the menu font or a solid colour when a value is null, and Fill draws nothing
        /// for an empty rectangle.
        /// </summary>
        public VS2005Theme() : this(null) { }

        public VS2005Theme(DockPanelSkin skin)
        {
            Skin = skin ?? new DockPanelSkin();
            Measures.SplitterSize = 4;
            Measures.AutoHideSplitterSize = 4;

            var f = new Factories();
            Extender.DockPaneSplitterControlFactory = f;
            Extender.WindowSplitterControlFactory = f;
            Extender.DockWindowFactory = f;
            Extender.DockPaneCaptionFactory = f;
            Extender.DockPaneStripFactory = f;
            Extender.AutoHideStripFactory = f;
            Extender.AutoHideWindowFactory = f;
            Extender.PaneIndicatorFactory = f;
            Extender.PanelIndicatorFactory = f;
            Extender.DockOutlineFactory = f;
            Extender.DockIndicatorFactory = f;
        }

        private sealed class Factories :
            DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IWindowSplitterControlFactory,
            DockPanelExtender.IDockWindowFactory, DockPanelExtender.IDockPaneCaptionFactory,
            DockPanelExtender.IDockPaneStripFactory, DockPanelExtender.IAutoHideStripFactory,
            DockPanelExtender.IAutoHideWindowFactory, DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory, DockPanelExtender.IDockOutlineFactory,
            DockPanelExtender.IDockIndicatorFactory
        {
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) => new DockPane.SplitterControlBase(pane);
            public SplitterBase CreateSplitterControl(ISplitterHost host) => new WindowSplitter(host);
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) => new PlainDockWindow(dockPanel, dockState);
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) => new PlainCaption(pane);
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) => new PlainPaneStrip(pane);
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) => new PlainAutoHideStrip(panel);
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) => new PlainAutoHideWindow(panel);
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) => new PaneIndicator();
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) => new PanelIndicator(style);
            public DockOutlineBase CreateDockOutline() => new PlainOutline();
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler handler) => new PlainDockIndicator(handler);
        }

        // ---- small drawing helpers shared by the strips and the caption ----

        internal static DockPanelSkin SkinOf(DockPanel panel)
        {
            return (panel != null && panel.Theme != null ? panel.Theme.Skin : null) ?? new DockPanelSkin();
        }

        internal static Font FontOf(Font f) => f ?? SystemFonts.MenuFont;

        internal static void Fill(Graphics g, Rectangle r, DockPanelGradient gr, Color fallback)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            if (gr == null) { using (var b = new SolidBrush(fallback)) g.FillRectangle(b, r); return; }
            using (var b = new LinearGradientBrush(r, gr.StartColor, gr.EndColor, gr.LinearGradientMode))
                g.FillRectangle(b, r);
        }

        internal static Color TextOf(TabGradient gr, Color fallback) => gr != null ? gr.TextColor : fallback;
    }
}
