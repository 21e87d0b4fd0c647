/*
 * Builds the add-in's WPF screens in code, with each helper returning a finished element so calls
 * nest into one expression. Fonts and colours are bound by resource key with SetResourceReference,
 * using keys such as "Text", "Muted", "Surface", "Border" and a kind name plus "Soft", so elements
 * follow the resources when they change. Composite helpers reuse the smaller ones: Kpi builds on
 * Tint, Icon, Txt, V and Card, and Notice builds on Icon, Txt and Tint. FadeIn animates an element
 * that already exists, and Dur turns a number of seconds into display text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace RalteRix.Ui
{
    /// <summary>
    /// Every method creates new elements and nothing is kept between calls.
    /// </summary>
    public static class U
    {
        // Sets a resource reference from code and returns the element for
        // inline use.
        public static T Res<T>(T fe, System.Windows.DependencyProperty p, string key) where T : System.Windows.FrameworkElement
        { fe.SetResourceReference(p, key); return fe; }

        // ── Typography ───────────────────────────────────────────────────
        public static TextBlock Txt(string text, double size = 13, string brush = "Text", FontWeight? weight = null)
        {
            // Wrapping is on for every text block, so long text breaks within the width its parent
            // gives it.
            var t = new TextBlock { Text = text, FontSize = size, TextWrapping = TextWrapping.Wrap };
            t.SetResourceReference(TextBlock.FontFamilyProperty, "UiFont");
            // brush is a resource key, not a colour, so the foreground is looked up by name and
            // follows that resource when it changes.
            t.SetResourceReference(TextBlock.ForegroundProperty, brush);
            // A null weight leaves the text block's default weight in place.
            if (weight != null) t.FontWeight = weight.Value;
            return t;
        }
        /// <summary>
        /// The headings differ only in size (24, 17, 14). Muted differs from body text only in the
        /// "Muted" brush and a slightly smaller default size.
        /// </summary>
        public static TextBlock H1(string text) => Txt(text, 24, "Text", FontWeights.SemiBold);
        public static TextBlock H2(string text) => Txt(text, 17, "Text", FontWeights.SemiBold);
        public static TextBlock H3(string text) => Txt(text, 14, "Text", FontWeights.SemiBold);
        public static TextBlock Muted(string text, double size = 12.5) => Txt(text, size, "Muted");

        // ── Icon glyphs ─────────────────────────────────────────────────
        public static TextBlock Icon(string glyph, double size = 16, string brush = "Text")
        {
            // Centring the glyph in both directions keeps it in the middle of fixed-size boxes,
            // such as the 40 by 40 tile in Kpi.
            var t = new TextBlock { Text = glyph, FontSize = size, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center };
            t.SetResourceReference(TextBlock.FontFamilyProperty, "IconFont");
            t.SetResourceReference(TextBlock.ForegroundProperty, brush);
            return t;
        }

        // ── Surfaces ─────────────────────────────────────────────────────
        // Card: rounded surface with a single-pixel border edge.
        public static Border Card(UIElement child, double pad = 20)
        {
            var b = new Border { CornerRadius = new CornerRadius(12), BorderThickness = new Thickness(1),
                                  Padding = new Thickness(pad), Child = child };
            b.SetResourceReference(Border.BackgroundProperty, "Surface");
            b.SetResourceReference(Border.BorderBrushProperty, "Border");
            return b;
        }

        // Tint: a rounded, softly coloured ground without a border.
        public static Border Tint(UIElement child, string bg, double pad = 14, double radius = 10)
        {
            var b = new Border { CornerRadius = new CornerRadius(radius), Padding = new Thickness(pad), Child = child };
            b.SetResourceReference(Border.BackgroundProperty, bg);
            return b;
        }

        // ── Buttons ──────────────────────────────────────────────────────
        public static Button Btn(string text, string style, Action onClick, string glyph = null)
        {
            var b = new Button();
            // style is a resource key, and the button takes its whole look from that style.
            b.SetResourceReference(FrameworkElement.StyleProperty, style);
            if (glyph != null)
            {
                var p = new StackPanel { Orientation = Orientation.Horizontal };
                var g = new TextBlock { Text = glyph, FontSize = 13, VerticalAlignment = VerticalAlignment.Center,
                                        Margin = new Thickness(0, 0, text.Length > 0 ? 8 : 0, 0) };
                g.SetResourceReference(TextBlock.FontFamilyProperty, "IconFont");
                p.Children.Add(g);
                if (text.Length > 0) p.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
                b.Content = p;
            }
            else b.Content = text;
            // With a null onClick no handler is attached. The handler ignores sender and event
            // arguments.
            if (onClick != null) b.Click += (s, e) => onClick();
            return b;
        }

        // ── Layout ───────────────────────────────────────────────────────
        public static StackPanel H(double gap, params UIElement[] items)
        {
            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < items.Length; i++)
            {
                // Only the left margin of the second and later items is replaced by gap, and the
                // other sides are kept. H(8, a, b, c) puts 8 pixels before b and before c, but not
                // before a. Items that are not FrameworkElements get no gap.
                if (items[i] is FrameworkElement fe && i > 0) fe.Margin = new Thickness(gap, fe.Margin.Top, fe.Margin.Right, fe.Margin.Bottom);
                sp.Children.Add(items[i]);
            }
            return sp;
        }
        public static StackPanel V(double gap, params UIElement[] items)
        {
            var sp = new StackPanel();
            for (int i = 0; i < items.Length; i++)
            {
                // The same rule applies vertically: the top margin of every item after the first
                // becomes gap and overwrites any top margin set earlier, for example with M.
                if (items[i] is FrameworkElement fe && i > 0) fe.Margin = new Thickness(fe.Margin.Left, gap, fe.Margin.Right, fe.Margin.Bottom);
                sp.Children.Add(items[i]);
            }
            return sp;
        }
        /// <summary>
        /// All four sides are replaced at once, and the element is returned so the call wraps
        /// inline, as in Field.
        /// </summary>
        public static T M<T>(T fe, double l, double t, double r, double b) where T : FrameworkElement { fe.Margin = new Thickness(l, t, r, b); return fe; }

        // A label over a control with optional hint — the settings field idiom.
        public static StackPanel Field(string label, UIElement control, string hint = null)
        {
            var sp = new StackPanel { Margin = new Thickness(0, 0, 0, 14) };
            sp.Children.Add(M(Txt(label, 12.5, "Muted", FontWeights.SemiBold), 0, 0, 0, 6));
            sp.Children.Add(control);
            // The optional hint sits 5 pixels below the control in the fainter, smaller style.
            if (hint != null) sp.Children.Add(M(Txt(hint, 11.5, "Faint"), 0, 5, 0, 0));
            return sp;
        }

        // Pill badge: soft tinted ground, strong text.
        public static Border Badge(string text, string kind, string glyph = null)
        {
            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            // The "Accent" kind draws its icon and text with "AccentText", while any other kind
            // uses its own name as the brush key. The ground always comes from kind + "Soft", so
            // "Accent" gives AccentText on AccentSoft.
            if (glyph != null) sp.Children.Add(M(Icon(glyph, 11, kind == "Accent" ? "AccentText" : kind), 0, 0, 6, 0));
            sp.Children.Add(Txt(text, 12, kind == "Accent" ? "AccentText" : kind, FontWeights.SemiBold));
            // A radius of 20 is more than half the badge's height from 12-point text and 4-pixel
            // vertical padding, so the ends render fully round.
            var b = new Border { CornerRadius = new CornerRadius(20), Padding = new Thickness(10, 4, 10, 4),
                                 Child = sp, VerticalAlignment = VerticalAlignment.Center };
            b.SetResourceReference(Border.BackgroundProperty, kind + "Soft");
            return b;
        }

        // KPI: tinted icon tile, big number, muted label.
        public static Border Kpi(string glyph, string value, string label, string kind, out TextBlock valueText)
        {
            // Column 0 sizes to the 40-pixel tile, and column 1 takes the remaining width for the
            // value and label.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Unlike Badge and Notice, the accent kind here uses "Accent" itself for the glyph.
            // Padding is 0 so the centred glyph fills the fixed tile.
            var tile = Tint(Icon(glyph, 16, kind == "Accent" ? "Accent" : kind), kind + "Soft", 0, 10);
            tile.Width = 40; tile.Height = 40; tile.VerticalAlignment = VerticalAlignment.Center;
            grid.Children.Add(tile);
            // The value block is handed back through the out parameter, so the caller can change
            // the number later without searching the tree.
            valueText = Txt(value, 20, "Text", FontWeights.SemiBold);
            var body = V(1, valueText, Muted(label, 12));
            body.Margin = new Thickness(12, 0, 0, 0);
            body.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(body, 1);
            grid.Children.Add(body);
            return Card(grid, 16);
        }

        // Uniform wrap grid, for KPI rows and card grids.
        public static UniformGrid Tiles(int columns, params UIElement[] items)
        {
            var g = new UniformGrid { Columns = columns };
            // Each item's whole margin becomes 12 on the right and bottom, which makes even
            // gutters. The last column and the last row keep that trailing space too.
            foreach (var u in items) { if (u is FrameworkElement fe) fe.Margin = new Thickness(0, 0, 12, 12); g.Children.Add(u); }
            return g;
        }

        public static Border Divider()
        {
            var b = new Border { Height = 1, Margin = new Thickness(0, 12, 0, 12) };
            b.SetResourceReference(Border.BackgroundProperty, "Border");
            return b;
        }

        /// <summary>
        /// Horizontal scrolling is disabled, so content is measured against the viewport width and
        /// wrapping text breaks instead of widening the panel.
        /// </summary>
        public static ScrollViewer Scroll(UIElement content) =>
            new ScrollViewer { Content = content, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                               HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled };

        // Plain single-line input with the system chrome.
        public static TextBox Input(string text = "") => new TextBox { Text = text };

        // Combo from string items; selection defaults to first item.
        public static ComboBox Combo(params string[] items)
        {
            var c = new ComboBox();
            foreach (var it in items) c.Items.Add(it);
            // An empty item list leaves nothing selected.
            if (items.Length > 0) c.SelectedIndex = 0;
            return c;
        }

        // Segmented control over radio buttons sharing one group name.
        public static Border Segmented(string group, Action<int> onChange, int selected, params string[] options)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            for (int i = 0; i < options.Length; i++)
            {
                // idx copies the loop variable so that each handler reports its own option's
                // index.
                int idx = i;
                // A selected value outside 0 to options.Length - 1 leaves every segment unchecked.
                // The shared group name makes checking one segment uncheck the others.
                var rb = new RadioButton { Content = options[i], GroupName = group, IsChecked = i == selected };
                rb.SetResourceReference(FrameworkElement.StyleProperty, "Segment");
                // The handler is attached after IsChecked is set, so the initial selection does
                // not call onChange. It fires only for later checks.
                rb.Checked += (s, e) => { if (onChange != null) onChange(idx); };
                panel.Children.Add(rb);
            }
            var b = new Border { CornerRadius = new CornerRadius(9), Padding = new Thickness(2),
                                 Child = panel, HorizontalAlignment = HorizontalAlignment.Left };
            // The "Hover" brush forms the track behind the segments, and the 2-pixel padding shows
            // it around the selected one.
            b.SetResourceReference(Border.BackgroundProperty, "Hover");
            return b;
        }

        // Notice block: tinted ground with a leading icon (no border).
        public static Border Notice(string glyph, string text, string kind, double size = 12.5)
        {
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition() } };
            // The icon is aligned to the top and nudged down 1 pixel so it lines up with the first
            // line of wrapped text rather than the middle of the block.
            var ic = Icon(glyph, 15, kind == "Accent" ? "AccentText" : kind); ic.VerticalAlignment = VerticalAlignment.Top; ic.Margin = new Thickness(0, 1, 10, 0);
            grid.Children.Add(ic);
            var t = Txt(text, size, kind == "Accent" ? "AccentText" : kind);
            Grid.SetColumn(t, 1); grid.Children.Add(t);
            // The default Tint padding of 14 and radius of 10 apply.
            return Tint(grid, kind + "Soft");
        }

        // ── Motion ───────────────────────────────────────────────────────
        // Fade and rise on show.
        public static void FadeIn(UIElement e, double ms = 180)
        {
            // The starting values are set directly, so the element is transparent and 8 pixels
            // lower before the animations move it.
            e.Opacity = 0;
            var tr = new TranslateTransform(0, 8);
            // Any RenderTransform the element already had is replaced.
            e.RenderTransform = tr;
            var ease = new CubicEase { EasingMode = EasingMode.EaseOut };
            // Both animations share one ease and duration, so the fade and the rise finish
            // together. With WPF's default HoldEnd fill, opacity stays at 1 and the offset at 0
            // afterwards.
            e.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(ms)) { EasingFunction = ease });
            tr.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(8, 0, TimeSpan.FromMilliseconds(ms)) { EasingFunction = ease });
        }

        // ── Effects ──────────────────────────────────────────────────────
        // One shadow family; callers that want a tighter lift pass a smaller
        // blur.
        public static DropShadowEffect Shadow(double blur = 24, double opacity = 0.10, double depth = 4) =>
            new DropShadowEffect { BlurRadius = blur, ShadowDepth = depth, Direction = 270, Opacity = opacity,
                                    Color = Colors.Black };

        public static string Dur(double seconds)
        {
            // NaN, infinite and negative input all return the placeholder instead of a time.
            if (double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0) return "--:--";
            // The value is rounded to whole seconds first, so 59.6 becomes 60 and prints "1m 00s",
            // not "59s".
            var t = TimeSpan.FromSeconds(Math.Round(seconds));
            // Total hours are used, so days fold into hours and seconds are dropped. For example,
            // 90061 seconds prints "25h 01m".
            if (t.TotalHours >= 1) return string.Format("{0}h {1:00}m", (int)t.TotalHours, t.Minutes);
            // Below one hour, Minutes equals the total minutes, so 125 seconds prints "2m 05s".
            if (t.TotalMinutes >= 1) return string.Format("{0}m {1:00}s", t.Minutes, t.Seconds);
            return string.Format("{0}s", t.Seconds);
        }
    }
}
