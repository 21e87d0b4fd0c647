/*
 * Maps each database object kind to a shared palette and icon, and builds the hover card for an
 * object in the SQL editor. KindStyle.For picks one of five static styles, and Create parses the
 * card from XAML, finds its named parts, and paints the icon tile and kind badge with that style.
 * It then fills in schema, name and kind, plus either a column description or a column/parameter
 * count, and wires a click that runs the caller's action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using RalteRix.Core;

namespace RalteRix.Vs
{
    /// <summary>
    /// Colours and icon for each kind of database object: a tinted icon tile and a kind badge.
    /// </summary>
    internal sealed class KindStyle
    {
        /// <summary>
        /// Splits a 0xRRGGBB value into bytes by shifting and truncating: 0xC96442 gives red 0xC9,
        /// green 0x64 and blue 0x42. The brush is frozen so the one static instance can be shared
        /// by every card and used from any thread.
        /// </summary>
        static SolidColorBrush B(uint rgb) { SolidColorBrush b = new SolidColorBrush(Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb)); b.Freeze(); return b; }
        /// <summary>
        /// Parses WPF path markup once and freezes it, for the same sharing reason as the brushes.
        /// </summary>
        static Geometry G(string data) { Geometry g = Geometry.Parse(data); g.Freeze(); return g; }

        /// <summary>
        /// Also the fallback style for any kind that For does not list.
        /// </summary>
        static readonly KindStyle Table = new KindStyle
        {
            Accent = B(0xC96442),
            AccentEnd = B(0xE5896A),
            Tint = B(0xF7E9E3),
            Icon = G("M2,3 L14,3 L14,13 L2,13 Z M2,6 L14,6 M6,3 L6,13 M10,3 L10,13"),
        };
        static readonly KindStyle View = new KindStyle
        {
            Accent = B(0x3F7D5C),
            AccentEnd = B(0x7BA05B),
            Tint = B(0xE9F2EC),
            Icon = G("M1,8 C3.5,3.6 12.5,3.6 15,8 C12.5,12.4 3.5,12.4 1,8 Z M6.5,8 a1.5,1.5 0 1 0 3,0 a1.5,1.5 0 1 0 -3,0"),
        };
        static readonly KindStyle Procedure = new KindStyle
        {
            Accent = B(0xA86A12),
            AccentEnd = B(0xD97757),
            Tint = B(0xFBF1DE),
            Icon = G("M6.5,2 L2,8.5 L5,8.5 L4.5,14 L9.5,7.4 L6.5,7.4 Z"),
        };
        static readonly KindStyle Function = new KindStyle
        {
            Accent = B(0x8E4E7A),
            AccentEnd = B(0xC96442),
            Tint = B(0xF5EAF1),
            Icon = G("M12.5,3 C9.5,3 9.5,8 6.5,8 C3.5,8 3.5,13 3.5,13 M8.6,5.8 L11.4,5.8"),
        };
        static readonly KindStyle Synonym = new KindStyle
        {
            Accent = B(0x2F6690),
            AccentEnd = B(0x5B8DB8),
            Tint = B(0xE8F0F6),
            Icon = G("M9,2.5 L14,2.5 L14,7.5 M14,2.5 L7.5,9 M12,8.5 L12,13.5 L2.5,13.5 L2.5,4 L7.5,4"),
        };

        /// <summary>
        /// These fields belong to static instances shared by every card, so changing one restyles
        /// all cards of that kind.
        /// </summary>
        public Brush Accent;
        public Brush Tint;
        public Brush AccentEnd;
        public Geometry Icon;

        /// <summary>
        /// Both function kinds share one style; anything unlisted, tables included, gets the Table
        /// style.
        /// </summary>
        public static KindStyle For(ObjectKind kind)
        {
            switch (kind)
            {
                case ObjectKind.View: return View;
                case ObjectKind.Procedure: return Procedure;
                case ObjectKind.ScalarFunction:
                case ObjectKind.TableFunction: return Function;
                case ObjectKind.Synonym: return Synonym;
                default: return Table;
            }
        }

        /// <summary>
        /// The card's Path has no Fill, so the icon is drawn by its stroke alone in the accent
        /// colour on the tinted tile.
        /// </summary>
        public void ApplyIcon(Border tile, Path path)
        {
            tile.Background = Tint;
            path.Data = Icon;
            path.Stroke = Accent;
        }

        public void ApplyBadge(Border badge, TextBlock text)
        {
            badge.Background = Tint;
            text.Foreground = Accent;
        }
    }

    /// <summary>The popover shown when you hover an object in SQL editor: icon tile, schema.name, kind badge,
    /// column count or data type/length. Clicking it opens a detail window with the script.</summary>
    internal static class HoverChip
    {
        /// <summary>
        /// The returned card is a plain element; the caller decides where it is shown, and onClick
        /// runs when the card is clicked.
        /// </summary>
        public static FrameworkElement Create(HoverTarget target, ImageSource icon, System.Action onClick)
        {
            DbObject obj = target.Object;
            KindStyle style = KindStyle.For(obj.Target.Kind);

            // The xmlns declarations are needed for XamlReader to parse a standalone string. The
            // first Border carries the drop shadow under Face, which sits on top in the same cell,
            // so the Effect, which WPF renders through a bitmap, does not apply to Face's text.
            Grid card = (Grid)XamlReader.Parse(
                "<Grid xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" TextOptions.TextFormattingMode=\"Display\" TextOptions.TextRenderingMode=\"ClearType\" TextOptions.TextHintingMode=\"Fixed\" UseLayoutRounding=\"True\" SnapsToDevicePixels=\"True\" Margin=\"6,2,10,10\" Cursor=\"Hand\">" +
                    // soft drop shadow under the card
                    "<Border CornerRadius=\"9\" Background=\"White\">" +
                        "<Border.Effect><DropShadowEffect BlurRadius=\"10\" ShadowDepth=\"2\" Direction=\"270\" Opacity=\"0.14\" Color=\"#1F1E1D\"/></Border.Effect>" +
                    "</Border>" +
                    "<Border x:Name=\"Face\" CornerRadius=\"9\" BorderBrush=\"#E0DDD3\" BorderThickness=\"1\" Padding=\"5,4,9,4\">" +
                        "<Border.Style>" +
                            "<Style TargetType=\"Border\">" +
                                "<Setter Property=\"Background\" Value=\"White\"/>" +
                                "<Style.Triggers><Trigger Property=\"IsMouseOver\" Value=\"True\"><Setter Property=\"Background\" Value=\"#FAF9F5\"/></Trigger></Style.Triggers>" +
                            "</Style>" +
                        "</Border.Style>" +
                        "<StackPanel Orientation=\"Horizontal\">" +
                            "<Border x:Name=\"IconTile\" Width=\"22\" Height=\"22\" CornerRadius=\"6\" Margin=\"0,0,7,0\">" +
                                "<Path x:Name=\"IconPath\" Width=\"13\" Height=\"13\" Stretch=\"Uniform\" StrokeThickness=\"1.6\" StrokeLineJoin=\"Round\" StrokeStartLineCap=\"Round\" StrokeEndLineCap=\"Round\"/>" +
                            "</Border>" +
                            "<TextBlock VerticalAlignment=\"Center\" FontFamily=\"Segoe UI\" FontSize=\"12.5\">" +
                                "<Run x:Name=\"Schema\" Foreground=\"#A3A19A\"/><Run x:Name=\"Name\" Foreground=\"#1F1E1D\" FontWeight=\"SemiBold\"/>" +
                            "</TextBlock>" +
                            "<Border x:Name=\"KindBadge\" CornerRadius=\"5\" Padding=\"6,1,6,2\" Margin=\"8,0,0,0\" VerticalAlignment=\"Center\">" +
                                "<TextBlock x:Name=\"Kind\" FontFamily=\"Segoe UI\" FontSize=\"9.5\" FontWeight=\"Bold\"/>" +
                            "</Border>" +
                            "<TextBlock x:Name=\"Extra\" FontFamily=\"Segoe UI\" Foreground=\"#6E6C66\" FontSize=\"11.5\" Margin=\"8,0,0,0\" VerticalAlignment=\"Center\"/>" +
                            "<Path Data=\"M0,0 L4,4 L0,8\" Stroke=\"#A3A19A\" StrokeThickness=\"1.5\" Margin=\"9,1,0,0\" VerticalAlignment=\"Center\" StrokeStartLineCap=\"Round\" StrokeEndLineCap=\"Round\"/>" +
                        "</StackPanel>" +
                    "</Border>" +
                "</Grid>");

            // FindName resolves the x:Name values registered when the XAML was parsed, so these
            // names and casts must match the markup. When a column is hovered, Extra shows its
            // name and Describe text instead of the object's count.
            style.ApplyIcon((Border)card.FindName("IconTile"), (Path)card.FindName("IconPath"));
            style.ApplyBadge((Border)card.FindName("KindBadge"), (TextBlock)card.FindName("Kind"));
            ((Run)card.FindName("Schema")).Text = obj.Schema + ".";
            ((Run)card.FindName("Name")).Text = obj.Name;
            ((TextBlock)card.FindName("Kind")).Text = obj.KindLabel.ToUpperInvariant();
            ((TextBlock)card.FindName("Extra")).Text = target.Column != null
                ? target.Column.Name + "  " + target.Column.Describe()
                : CountText(obj.Target);
            card.ToolTip = "Click to see the script and columns";

            card.MouseLeftButtonUp += (s, e) =>
            {
                // Marking the event handled also keeps an exception in onClick from reaching the
                // editor; Log.Error records the base message and writes the full exception to the
                // log file.
                e.Handled = true;   // don't move the caret under the popover
                try { onClick(); }
                catch (System.Exception ex) { Log.Error("Opening object details", ex); }
            };
            return card;
        }

        /// <summary>
        /// Columns win over parameters: 1 column gives "1 column", no columns and 3 parameters give
        /// "3 parameters", and neither gives an empty string, leaving Extra blank.
        /// </summary>
        internal static string CountText(DbObject t)
        {
            if (t.Columns.Count > 0) return t.Columns.Count + (t.Columns.Count == 1 ? " column" : " columns");
            if (t.Parameters.Count > 0) return t.Parameters.Count + (t.Parameters.Count == 1 ? " parameter" : " parameters");
            return "";
        }
    }
}
