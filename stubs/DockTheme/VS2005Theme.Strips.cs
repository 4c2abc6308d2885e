// Stand-in for the DockPanelSuite.ThemeVS2005 package (not served): plain pane tab strip, pane caption and auto-hide strip.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public partial class VS2005Theme
    {
        private const TextFormatFlags TabTextFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter |
            TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;

        private static void DrawCross(Graphics g, Rectangle r, Color color)
        {
            using (var pen = new Pen(color, 1.6f))
            {
                Rectangle c = Rectangle.Inflate(r, -4, -4);
                g.DrawLine(pen, c.Left, c.Top, c.Right, c.Bottom);
                g.DrawLine(pen, c.Left, c.Bottom, c.Right, c.Top);
            }
        }

        /// <summary>Tabs of a pane: plain rectangles with the contents' TabText; documents get a close glyph at the right.</summary>
        private sealed class PlainPaneStrip : DockPaneStripBase
        {
            public PlainPaneStrip(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            private bool IsDocument => Appearance == DockPane.AppearanceStyle.Document;
            private DockPaneStripSkin StripSkin => SkinOf(DockPane.DockPanel).DockPaneStripSkin;
            private DockPaneStripGradient Colors => IsDocument ? StripSkin.DocumentGradient : StripSkin.ToolWindowGradient;
            private Font TabFont => FontOf(StripSkin.TextFont);
            private Rectangle CloseRect => IsDocument ? new Rectangle(Width - 20, Math.Max(0, (Height - 16) / 2), 16, 16) : Rectangle.Empty;

            private bool CanClose
            {
                get { var c = DockPane.ActiveContent; return c != null && c.DockHandler.CloseButtonVisible && c.DockHandler.CloseButton; }
            }

            protected override int MeasureHeight() => TabFont.Height + (IsDocument ? 10 : 8);

            private Rectangle[] LayoutTabs()
            {
                int n = Tabs.Count, left = 2, right = (IsDocument ? CloseRect.Left : Width) - 2;
                var widths = new int[n];
                int total = 0;
                for (int i = 0; i < n; i++)
                    total += widths[i] = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? "", TabFont).Width + 14;
                int avail = Math.Max(0, right - left);
                // Tabs that don't fit are shrunk in proportion to their measured widths (text plus
                // 14), never below 16: with 150 pixels free and tabs of 200 and 100, they become
                // 100 and 50. For documents, the library's VS2005 strip instead keeps the tab
                // widths, shows only the tabs that fit and adds a window-list button for the rest,
                // which this stub lacks.
                if (total > avail)
                    for (int i = 0; i < n; i++) widths[i] = Math.Max(16, widths[i] * avail / total);

                var rects = new Rectangle[n];
                int x = left, y = IsDocument ? 3 : 0, h = Math.Max(1, Height - 3);
                for (int i = 0; i < n; i++) { rects[i] = new Rectangle(x, y, widths[i], h); x += widths[i] + 1; }
                return rects;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                DockPaneStripGradient colors = Colors;
                Fill(g, ClientRectangle, colors != null ? colors.DockStripGradient : null, SystemColors.Control);
                Rectangle[] rects = LayoutTabs();
                for (int i = 0; i < rects.Length; i++)
                {
                    IDockContent content = Tabs[i].Content;
                    TabGradient gr = colors == null ? null : content == DockPane.ActiveContent ? colors.ActiveTabGradient : colors.InactiveTabGradient;
                    Rectangle r = rects[i];
                    Fill(g, r, gr, SystemColors.Control);
                    g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                    TextRenderer.DrawText(g, content.DockHandler.TabText ?? "", TabFont, Rectangle.Inflate(r, -3, 0), TextOf(gr, SystemColors.ControlText), TabTextFlags);
                }
                if (IsDocument)
                {
                    g.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
                    if (DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButtonVisible)
                        DrawCross(g, CloseRect, CanClose ? SystemColors.ControlText : SystemColors.GrayText);
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left && IsDocument && CanClose && CloseRect.Contains(e.Location))
                {
                    DockPane.CloseActiveContent();
                    return;
                }
                base.OnMouseUp(e);
            }

            protected override void OnRefreshChanges() => Invalidate();

            /// <summary>
            /// This only repaints, since every tab is laid out within the strip; the library's
            /// VS2005 strip scrolls a hidden document tab into view here.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content) => Invalidate();

            protected override int HitTest(Point point)
            {
                Rectangle[] rects = LayoutTabs();
                for (int i = 0; i < rects.Length; i++)
                    if (rects[i].Contains(point)) return i;
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                var path = new GraphicsPath();
                Rectangle[] rects = LayoutTabs();
                if (index >= 0 && index < rects.Length) path.AddRectangle(RectangleToScreen(rects[index]));
                return path;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                int i = Tabs.IndexOf(tab);
                Rectangle[] rects = LayoutTabs();
                return i >= 0 && i < rects.Length ? rects[i] : Rectangle.Empty;
            }
        }

        /// <summary>Caption of a tool-window pane: caption text and a close glyph that closes (or hides) the active content.</summary>
        private sealed class PlainCaption : DockPaneCaptionBase
        {
            private bool _closePressed;

            public PlainCaption(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            private Font CaptionFont => FontOf(SkinOf(DockPane.DockPanel).DockPaneStripSkin.TextFont);
            /// <summary>
            /// Close is this caption's only button; the library's VS2005 caption also has auto-hide
            /// (pin) and options buttons.
            /// </summary>
            private Rectangle CloseRect => new Rectangle(Width - Height, 2, Height - 4, Height - 4);
            private bool CloseVisible => DockPane.ActiveContent != null && DockPane.ActiveContent.DockHandler.CloseButtonVisible;
            private bool CanClose => CloseVisible && DockPane.ActiveContent.DockHandler.CloseButton;

            private TabGradient Gradient
            {
                get
                {
                    var t = SkinOf(DockPane.DockPanel).DockPaneStripSkin.ToolWindowGradient;
                    return t == null ? null : DockPane.IsActivated ? t.ActiveCaptionGradient : t.InactiveCaptionGradient;
                }
            }

            protected override int MeasureHeight() => Math.Max(CaptionFont.Height + 6, 18);

            protected override void OnRefreshChanges() => Invalidate();

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                TabGradient gr = Gradient;
                Color text = TextOf(gr, DockPane.IsActivated ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText);
                Fill(g, ClientRectangle, gr, DockPane.IsActivated ? SystemColors.ActiveCaption : SystemColors.InactiveCaption);
                Rectangle textRect = new Rectangle(3, 0, Math.Max(0, Width - (CloseVisible ? Height + 6 : 6)), Height);
                TextRenderer.DrawText(g, DockPane.CaptionText ?? "", CaptionFont, textRect, text,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                if (CloseVisible)
                    DrawCross(g, CloseRect, CanClose ? text : SystemColors.GrayText);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // Keep the base class from starting a drag when the close glyph is pressed.
                _closePressed = e.Button == MouseButtons.Left && CanClose && CloseRect.Contains(e.Location);
                if (!_closePressed) base.OnMouseDown(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (_closePressed)
                {
                    _closePressed = false;
                    if (CanClose && CloseRect.Contains(e.Location)) DockPane.CloseActiveContent();
                    return;
                }
                base.OnMouseUp(e);
            }
        }

        /// <summary>Tabs of auto-hidden contents along the dock panel's edges (vertical text on the left/right edges).</summary>
        private sealed class PlainAutoHideStrip : AutoHideStripBase
        {
            private static readonly DockState[] States =
                { DockState.DockTopAutoHide, DockState.DockBottomAutoHide, DockState.DockLeftAutoHide, DockState.DockRightAutoHide };

            private struct Item { public Tab Tab; public Rectangle Rect; public bool Vertical; }

            public PlainAutoHideStrip(DockPanel panel) : base(panel)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            // The base class limits this panel-sized control to the edge strips with a Region, which Mono does not
            // honour for child windows: keep it behind the dock windows so it cannot cover them.
            private Control _parent;

            protected override void OnParentChanged(EventArgs e)
            {
                base.OnParentChanged(e);
                if (_parent != null) _parent.ControlAdded -= KeepAtBack;
                _parent = Parent;
                if (_parent != null) { _parent.ControlAdded += KeepAtBack; KeepAtBack(null, null); }
            }

            private void KeepAtBack(object sender, ControlEventArgs e)
            {
                if (_parent != null && _parent.Controls.GetChildIndex(this, false) != _parent.Controls.Count - 1) SendToBack();
            }

            private AutoHideStripSkin StripSkin => SkinOf(DockPanel).AutoHideStripSkin ?? new AutoHideStripSkin();
            private Font TabFont => FontOf(StripSkin.TextFont);

            protected override int MeasureHeight() => TabFont.Height + 8;

            private List<Item> LayoutTabs()
            {
                var items = new List<Item>();
                foreach (DockState state in States)
                {
                    Rectangle strip = GetTabStripRectangle(state);
                    if (strip.Width <= 0 || strip.Height <= 0) continue;
                    bool vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
                    int pos = (vertical ? strip.Y : strip.X) + 4;
                    foreach (Pane pane in GetPanes(state))
                    {
                        foreach (Tab tab in pane.AutoHideTabs)
                        {
                            // Tabs carry text only, without the content's icon that the library's
                            // VS2005 auto-hide strip draws.
                            int len = TextRenderer.MeasureText(tab.Content.DockHandler.TabText ?? "", TabFont).Width + 12;
                            Rectangle r = vertical ? new Rectangle(strip.X + 1, pos, strip.Width - 2, len)
                                                   : new Rectangle(pos, strip.Y + 1, len, strip.Height - 2);
                            items.Add(new Item { Tab = tab, Rect = r, Vertical = vertical });
                            pos += len + 1;
                        }
                        pos += 8;
                    }
                }
                return items;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                AutoHideStripSkin skin = StripSkin;
                foreach (DockState state in States)
                    Fill(g, GetTabStripRectangle(state), skin.DockStripGradient, SystemColors.ControlLight);
                using (var brush = new SolidBrush(TextOf(skin.TabGradient, SystemColors.ControlText)))
                using (var sf = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
                {
                    foreach (Item it in LayoutTabs())
                    {
                        Fill(g, it.Rect, skin.TabGradient, SystemColors.Control);
                        g.DrawRectangle(SystemPens.ControlDark, it.Rect.X, it.Rect.Y, it.Rect.Width - 1, it.Rect.Height - 1);
                        string text = it.Tab.Content.DockHandler.TabText ?? "";
                        if (!it.Vertical) { g.DrawString(text, TabFont, brush, it.Rect, sf); continue; }
                        GraphicsState saved = g.Save(); // vertical tab: draw the text turned 90 degrees clockwise
                        g.TranslateTransform(it.Rect.Right, it.Rect.Top);
                        g.RotateTransform(90);
                        g.DrawString(text, TabFont, brush, new RectangleF(0, 0, it.Rect.Height, it.Rect.Width), sf);
                        g.Restore(saved);
                    }
                }
            }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                Invalidate();
            }

            protected override void OnRefreshChanges() => Invalidate();

            protected override IDockContent HitTest(Point point)
            {
                foreach (Item it in LayoutTabs())
                    if (it.Rect.Contains(point)) return it.Tab.Content;
                return null;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                foreach (Item it in LayoutTabs())
                    if (it.Tab == tab) return it.Rect;
                return Rectangle.Empty;
            }
        }
    }
}
