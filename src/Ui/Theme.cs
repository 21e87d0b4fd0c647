/*
 * Supplies the visual resources for the add-in's WPF dialogs. Load merges an embedded XAML
 * dictionary into the target and then stores frozen colour brushes under fixed keys directly in
 * the target. Because local entries are looked up before merged ones, those coded brushes win over
 * any same-named keys in the XAML. BandBrush builds a new gradient on each call, and Logo builds a
 * vector mark drawn in a brush the caller chooses, scaled to any size.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RalteRix.Ui
{
    /// <summary>
    /// Warm parchment and rust palette with a near-black side navigation, loaded into a resource dictionary.
    /// </summary>
    public static class Theme
    {
        public static void Load(ResourceDictionary target)
        {
            var asm   = Assembly.GetExecutingAssembly();
            // First throws when no manifest resource name ends with Theme.xaml, so Load fails
            // before anything is merged or set.
            string res = asm.GetManifestResourceNames().First(n => n.EndsWith("Theme.xaml", StringComparison.OrdinalIgnoreCase));
            // The dictionary is fully parsed from the stream before the stream is disposed.
            using (var s = asm.GetManifestResourceStream(res))
                target.MergedDictionaries.Add((ResourceDictionary)XamlReader.Load(s));
            // This must run after the merge so the coded brushes take precedence over the XAML's
            // entries.
            Apply(target);
        }

        private static void Set(ResourceDictionary d, string key, string hex)
        {
            // ColorConverter throws on a string it cannot read as a colour, so every hex value
            // here must stay well formed.
            var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
            // Frozen brushes are read-only, so they can be shared across dialogs and threads.
            b.Freeze();
            d[key] = b;
        }

        private static void Apply(ResourceDictionary d)
        {
            // The keys fall into groups: surfaces, text, accent, status pairs that each have a
            // soft background, and the side navigation.
            Set(d, "Bg",          "#F5F4EE");
            Set(d, "Surface",     "#FFFFFF");
            Set(d, "Surface2",    "#FAF9F5");
            Set(d, "Input",       "#FFFFFF");
            Set(d, "Border",      "#E0DDD3");
            Set(d, "BorderStrong","#CFCBC0");
            Set(d, "Hover",       "#F0EEE6");
            Set(d, "Track",       "#E9E6DD");

            Set(d, "Text",        "#1F1E1D");
            Set(d, "Muted",       "#6E6C66");
            Set(d, "Faint",       "#A3A19A");

            Set(d, "Accent",      "#C96442");
            Set(d, "AccentHover", "#B05536");
            Set(d, "AccentSoft",  "#F7E9E3");
            Set(d, "AccentText",  "#8F4127");

            Set(d, "Success",     "#2F7D3A");
            Set(d, "SuccessSoft", "#E8F3E9");
            Set(d, "Warning",     "#9A6200");
            Set(d, "WarningSoft", "#FBF1DE");
            Set(d, "Danger",      "#C0392B");
            Set(d, "DangerSoft",  "#FBEAE7");
            Set(d, "Info",        "#2F6690");
            Set(d, "InfoSoft",    "#E8F0F6");

            Set(d, "Side",        "#1F1E1D");
            Set(d, "SideHover",   "#2E2D2A");
            Set(d, "SideActive",  "#383733");
            Set(d, "SideText",    "#C9C6BD");
            Set(d, "SideTextActive","#F5F4EF");
            Set(d, "SideAccent",  "#D97757");
            Set(d, "SideMuted",   "#8A8880");
        }

        /// <summary>
        /// A three-stop gradient from near-black through rust to a light rust.
        /// </summary>
        public static LinearGradientBrush BandBrush(double angle = 90)
        {
            // The angle is in degrees, and the default of 90 runs the stops from top to bottom.
            // Each call returns a new unfrozen brush.
            return new LinearGradientBrush(
                new GradientStopCollection
                {
                    new GradientStop((Color)ColorConverter.ConvertFromString("#262624"), 0.00),
                    new GradientStop((Color)ColorConverter.ConvertFromString("#A9502F"), 0.62),
                    new GradientStop((Color)ColorConverter.ConvertFromString("#D97757"), 1.00)
                }, angle);
        }

        /// <summary>
        /// The product mark: a database cylinder with a sparkle, drawn as vector paths.
        /// </summary>
        public static FrameworkElement Logo(double size, Brush stroke)
        {
            // The canvas is a fixed 380 by 380 drawing area that the Viewbox scales, so the path
            // coordinates never depend on the requested size.
            var c = new Canvas { Width = 380, Height = 380 };

            void Put(Shape s)
            {
                // Every shape gets the same offset, so both paths keep their position relative to
                // each other.
                Canvas.SetLeft(s, -66); Canvas.SetTop(s, -74);
                c.Children.Add(s);
            }

            // Round joins and caps keep the 26-unit stroke smooth at corners and line ends.
            Put(new Path
            {
                Data = Geometry.Parse("M82,134 A100,34 0 1 0 282,134 A100,34 0 1 0 82,134 Z "
                                    + "M82,134 V334 A100,34 0 0 0 282,334 V134 "
                                    + "M82,234 A100,34 0 0 0 282,234"),
                Stroke = stroke, StrokeThickness = 26, StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round
            });
            // This second path is filled with the same brush instead of being stroked.
            Put(new Path
            {
                Data = Geometry.Parse("M362,280 Q372,350 442,360 Q372,370 362,440 Q352,370 282,360 Q352,350 362,280 Z"),
                Fill = stroke
            });

            // Uniform stretch keeps the aspect ratio, so the mark fills a size-by-size square and
            // is centred in its slot.
            return new Viewbox
            {
                Child = c, Stretch = Stretch.Uniform, Width = size, Height = size,
                HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
