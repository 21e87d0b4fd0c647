/*
 * Builds and shows a hover card for one database object: a header with kind styling and summary
 * metadata, a syntax-coloured numbered script, a columns or parameters list, and an optional
 * dependencies tab. Build parses the card XAML and fills its named parts, and every entry point
 * calls it. ShowCore wraps the result in a cursor-anchored popup and wires the close, copy and
 * resize controls; BuildCompact and BuildForPreview return the bare tree. Scripts and dependencies
 * are read on pool threads and handed back to the UI thread through the dispatcher. The only
 * shared state is the one open popup and a session-wide, case-insensitive script cache that
 * several threads may write.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Editor;
using RalteRix.Core;

namespace RalteRix.Vs
{
    /// <summary>
    /// The hover card for a database object: script, columns or parameters, and dependencies.
    /// </summary>
    internal static class ObjectDetailsPopup
    {
        /// <summary>
        /// The popup currently shown, if any. Show closes it before opening a new one, so at most
        /// one card built by ShowCore is open at a time.
        /// </summary>
        static Popup _current;

        // Script is fetched lazily per object; cached for the session.
        static readonly ConcurrentDictionary<string, string> Definitions = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        #region Palette

        /// <summary>
        /// Brushes are frozen by B, so every card can share these instances and WPF does not track
        /// changes to them.
        /// </summary>
        static readonly Brush KeywordBrush = B(0xC96442), TypeBrush = B(0x8F4127), NullBrush = B(0xA3A19A),
            NumberBrush = B(0x8E4E7A), StringBrush = B(0x9A6200), CommentBrush = B(0x6E8B5A),
            NameBrush = B(0x1F1E1D), PunctBrush = B(0xA3A19A), CollationBrush = B(0x6E6C66), LineNumberBrush = B(0xCFCBC0),
            NotNullBack = B(0x1F1E1D), NotNullFore = Brushes.White, NullBack = B(0xF0EEE6), NullFore = B(0x57554F);

        /// <summary>
        /// A comma-separated WPF font family list; the second family is used where the first is not
        /// installed.
        /// </summary>
        static readonly FontFamily Mono = new FontFamily("Cascadia Mono, Consolas");

        /// <summary>
        /// Matched case-insensitively against both bare words and quoted identifiers in SetScript,
        /// so "NVARCHAR", "nvarchar" and a quoted sysname all take the type colour.
        /// </summary>
        static readonly HashSet<string> TypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "bigint", "int", "smallint", "tinyint", "bit", "decimal", "numeric", "money", "smallmoney", "float", "real",
            "date", "datetime", "datetime2", "smalldatetime", "time", "datetimeoffset", "char", "varchar", "nchar", "nvarchar",
            "text", "ntext", "binary", "varbinary", "image", "uniqueidentifier", "xml", "sql_variant", "rowversion", "timestamp",
            "hierarchyid", "geography", "geometry", "sysname"
        };

        /// <summary>
        /// Unpacks a 0xRRGGBB value by shifting each channel down and keeping the low byte through
        /// the cast; 0x123456 gives red 0x12, green 0x34 and blue 0x56.
        /// </summary>
        static Brush B(uint rgb)
        {
            // The casts drop higher bits, so anything above the low 24 bits of rgb has no effect.
            var b = new SolidColorBrush(Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
            // Freezing makes the brush immutable, which lets the static palette be shared by every
            // card.
            b.Freeze(); return b;
        }

        #endregion

        /// <summary>
        /// False both when no card has been shown and after the last one closed, because the Closed
        /// handler clears _current.
        /// </summary>
        public static bool IsOpen { get { return _current != null && _current.IsOpen; } }

        /// <summary>
        /// Must be called on the UI thread, because it creates WPF elements and touches the shared
        /// _current popup.
        /// </summary>
        public static void Show(IWpfTextView view, HoverTarget target, SsmsConnection conn, ImageSource icon)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Closing the old popup raises its Closed handler, which clears _current while it
            // still points at that popup and moves focus back to the editor before the new card
            // opens.
            if (_current != null) _current.IsOpen = false;
            ShowCore(view.VisualElement, target, conn);
        }

        /// Builds the card without a popup or a definition fetch.
        internal static Grid BuildForPreview(HoverTarget target)
        {
            // The out parts are discarded, so the returned card has no close, copy, resize or
            // dependency wiring and shows only the script that ScriptBuilder.Describe builds from
            // the object's metadata without a fetched definition.
            StackPanel lines; TabControl tabs; TabItem summaryTab; TextBlock copyText; string scriptText;
            return Build(target, out lines, out tabs, out summaryTab, out copyText, out scriptText);
        }

        /// Builds the card tree. Returns the grid and its named parts.
        static Grid Build(HoverTarget target, out StackPanel lines, out TabControl tabs, out TabItem summaryTab,
            out TextBlock copyText, out string scriptText)
        {
            // The XAML is parsed again on every call, so each card gets its own element tree and
            // named parts; nothing in it is shared between cards except the frozen brushes.
            var root = (Grid)XamlReader.Parse(CardXaml);
            var card = root.FindName("Card") as Grid;
            var t = target.Object.Target;
            // The style supplies the kind's accent colours. The accent bar below casts Accent and
            // AccentEnd to SolidColorBrush, so both must be solid brushes, and a gradient angle of
            // 0 runs the bar left to right.
            var style = KindStyle.For(t.Kind);

            ((Border)root.FindName("Accent")).Background = new LinearGradientBrush(((SolidColorBrush)style.Accent).Color, ((SolidColorBrush)style.AccentEnd).Color, 0);
            style.ApplyIcon((Border)root.FindName("IconTile"), (System.Windows.Shapes.Path)root.FindName("IconPath"));
            style.ApplyBadge((Border)root.FindName("KindBadge"), (TextBlock)root.FindName("Kind"));

            // schema.name, with the schema muted, the name bold in ink.
            ((Run)root.FindName("Schema")).Text = target.Object.Schema + ".";
            ((Run)root.FindName("Name")).Text = target.Object.Name;
            ((TextBlock)root.FindName("Kind")).Text = target.Object.KindLabel.ToUpperInvariant();
            ((TextBlock)root.FindName("Meta")).Text = Meta(target);

            // These lookups cast directly, so renaming an element in CardXaml turns into an
            // InvalidCastException or NullReferenceException here rather than a silently missing
            // part.
            lines = (StackPanel)root.FindName("ScriptLines");
            // Setting Tag lets the selected-tab underline in the TabItem template pick up the
            // accent, because that template binds BorderBrush to the ancestor TabControl's Tag.
            tabs = (TabControl)root.FindName("Tabs");
            // Tab accent follows the kind.
            tabs.Tag = style.Accent;

            // Copy glyph + text take the object's own colour.
            ((System.Windows.Shapes.Path)root.FindName("CopyIcon")).Stroke = style.Accent;
            // Kept as an out value so the copy handler can swap its text to the confirmation label
            // and back.
            copyText = (TextBlock)root.FindName("CopyText");
            copyText.Foreground = style.Accent;

            // First script shown, built with a null definition. For tables LoadDefinition returns
            // early, so this text is also the final one; for other kinds it is replaced once a
            // fetch or cache hit supplies the body.
            scriptText = ScriptBuilder.Describe(target.Object, null);
            SetScript(lines, scriptText);

            // The summary tab shows columns when the object has any, otherwise parameters.
            summaryTab = (TabItem)root.FindName("SummaryTab");
            // Columns win when both lists are non-empty. When both are empty the header keeps
            // "Columns" and the count pill shows 0.
            bool columns = target.Object.Target.Columns.Count > 0;
            ((TextBlock)root.FindName("Count")).Text = (columns ? target.Object.Target.Columns.Count : target.Object.Target.Parameters.Count).ToString();
            // Only the header's first text block is renamed; the count pill beside it already
            // holds the parameter count.
            if (!columns && target.Object.Target.Parameters.Count > 0)
                ((TextBlock)((StackPanel)summaryTab.Header).Children[0]).Text = "Parameters";

            // Rows are materialised with ToList so ItemsSource is a fixed list that
            // HighlightColumn can enumerate. Identity takes precedence over computed for the grey
            // suffix, and the primary-key badge is set by name lookup in PrimaryKeyColumns.
            var summary = (ListView)root.FindName("Summary");
            // Parameter rows are built as nullable non-key rows, then Nullability is overwritten
            // with INPUT or OUTPUT; the pill keeps the nullable colours chosen in the constructor.
            summary.ItemsSource =
                columns ? target.Object.Target.Columns.Select(c => new SummaryRow(
                    c.Name, c.TypeName, c.Identity ? "  identity" : c.Computed ? "  computed" : "", c.Nullable,
                    target.Object.Target.PrimaryKeyColumns.Contains(c.Name))).ToList()
                        : target.Object.Target.Parameters.Select(p => new SummaryRow(
                            p.Name, p.TypeName, "", true, false) { Nullability = p.IsOutput ? "OUTPUT" : "INPUT" }).ToList();
            // Hovering a column opens on the columns tab.
            if (target.Column != null) tabs.SelectedItem = summaryTab;

            // The returned root is the outer grid. Its margin around the card leaves room for the
            // drop shadow inside the popup's transparent area.
            return root;
        }

        /// <summary>
        /// Builds the card, opens it at the mouse position, then starts the background script fetch
        /// and adds the dependencies tab. The card is already visible while both load.
        /// </summary>
        static void ShowCore(System.Windows.FrameworkElement placementTarget, HoverTarget target, SsmsConnection conn)
        {
            StackPanel lines;
            TabControl tabs;
            TabItem summaryTab;
            TextBlock copyText;
            string scriptText;
            // scriptText is a local that the copy handler captures, so the LoadDefinition callback
            // that reassigns it later also changes what Copy puts on the clipboard.
            var root = Build(target, out lines, out tabs, out summaryTab, out copyText, out scriptText);
            var t = target.Object.Target;
            var card = (Grid)root.FindName("Card");

            // Fade, anchored to the cursor.
            var popup = new Popup
            {
                Child = root,
                PlacementTarget = placementTarget,
                Placement = PlacementMode.MousePoint,
                HorizontalOffset = -16,
                VerticalOffset = -4,
                StaysOpen = false,
                AllowsTransparency = true,
                PopupAnimation = PopupAnimation.Fade
            };

            // Chrome: resize grip, close, copy.
            ((Thumb)root.FindName("Grip")).DragDelta += (s, e) =>
            {
                // Each drag step adds its delta to the current size and clamps at the XAML
                // minimum. Starting at 620 wide, a drag of -300 gives 320, which is raised to 360.
                card.Width = Math.Max(card.MinWidth, card.Width + e.HorizontalChange);
                card.Height = Math.Max(card.MinHeight, card.Height + e.VerticalChange);
            };
            ((Button)root.FindName("Close")).Click += (s, e) => popup.IsOpen = false;
            // Handled in the preview phase so Escape closes the card before any inner control,
            // such as the list or a tab, can consume the key.
            root.PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) { popup.IsOpen = false; e.Handled = true; } };
            ((Button)root.FindName("Copy")).Click += (s, e) =>
            {
                // Clipboard access can fail when another process holds the clipboard; the catch
                // logs it and the label stays "Copy".
                try
                {
                    // On the summary tab the copied text is tab-separated, one header line then
                    // one line per row the tab shows, columns or else parameters. A nullable int
                    // column named Id becomes "Id", a tab, "int", a tab, "NULL". Every other tab
                    // copies the script text.
                    Clipboard.SetText((tabs.SelectedItem == summaryTab)
                        ? "Column\tData type\tNullability" + Environment.NewLine +
                          string.Join(Environment.NewLine, ((ListView)root.FindName("Summary")).ItemsSource.Cast<SummaryRow>().Select(r =>
                              r.Name + "\t" + r.Type + "\t" + r.Nullability))
                        : scriptText);
                    // The confirmation label reverts after 1.6 seconds. Each click starts its own
                    // timer, and each timer stops itself after its first tick.
                    copyText.Text = "Copied ✓";
                    var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.6) };
                    timer.Tick += (_, __) => { copyText.Text = "Copy"; timer.Stop(); };
                    timer.Start();
                }
                catch (Exception ex) { Log.Error("Copy", ex); }
            };

            // Runs for Escape, the close button, a click outside (StaysOpen is false) and
            // replacement by Show.
            popup.Closed += (s, e) =>
            {
                // The identity check stops a late Closed event from an older card clearing
                // _current after a newer card has taken its place.
                if (_current == popup) _current = null;
                // Hand the keyboard back to the editor.
                placementTarget.Focus();
            };
            // _current is set before opening so IsOpen reports true as soon as the popup is shown.
            _current = popup;
            popup.IsOpen = true;
            // A Grid is not focusable by default. Without focus inside the card, the Escape
            // PreviewKeyDown handler would never see the key.
            root.Focusable = true;
            root.Focus();

            // The callback runs on the UI thread with the rebuilt script, after the cache hit or
            // once the fetch completes.
            LoadDefinition(target, conn, lines, text => scriptText = text);
            AddDependenciesTab(tabs, target, conn);
        }

        /// The Dependencies tab exists only when there's a connection to ask.
        /// Loaded on first view.
        static void AddDependenciesTab(TabControl tabs, HoverTarget target, SsmsConnection conn)
        {
            // Without a connection or a database there is nothing to query, so the card has only
            // its two built-in tabs.
            if (conn == null || target.Database == null) return;
            var t = target.Object.Target;

            // The placeholder stays until the first time the tab is selected, because the query
            // only starts then.
            var list = new StackPanel { Margin = new Thickness(10, 8, 10, 8) };
            list.Children.Add(new TextBlock { Text = "Loading dependencies…", Foreground = NullBrush, FontSize = 12.5 });
            var tab = new TabItem
            {
                Header = "Dependencies",
                Content = new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }
            };
            tabs.Items.Add(tab);

            // Guards the query so it runs at most once per card, however often the user switches
            // back to the tab.
            bool loaded = false;
            // SelectionChanged is a routed event, so selection changes in the column list inside
            // the card also bubble here. The SelectedItem check ignores those and every tab but
            // this one.
            tabs.SelectionChanged += (s, e) =>
            {
                if (loaded || tabs.SelectedItem != tab) return;
                loaded = true;
                var db = target.Database.Name;
                // The schema and name are quoted by SqlLexer.QuoteParts into a two-part name that
                // OBJECT_ID resolves inside the connected database.
                var name = SqlLexer.QuoteParts(new[] { t.Schema, t.Name });
                // Runs on a pool thread so the database round trip never blocks the editor;
                // results come back through the dispatcher.
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Both directions, from sys.sql_expression_dependencies.
                    var rows = new List<string[]>();
                    string error = null;
                    try
                    {
                        // A fresh connection is opened for this query and disposed with it, so the
                        // card holds no connection while it stays open.
                        using (var c = conn.Connect(db))
                        using (var cmd = c.CreateCommand())
                        {
                            // The first half lists objects that reference this one; the second
                            // lists what this object references, restricted to referenced_class 1,
                            // and marks an unresolved referenced_id as MISSING. UNION removes
                            // duplicate rows, and ORDER BY 1 DESC puts the "Uses" rows ahead of
                            // the "Used by" rows.
                            cmd.CommandText = @"
SELECT 'Used by' AS Direction, OBJECT_SCHEMA_NAME(d.referencing_id) AS SchemaName, OBJECT_NAME(d.referencing_id) AS ObjectName, o.type_desc
FROM sys.sql_expression_dependencies d JOIN sys.objects o ON o.object_id = d.referencing_id
WHERE d.referenced_id = OBJECT_ID(@name)
UNION
SELECT 'Uses', ISNULL(d.referenced_schema_name, OBJECT_SCHEMA_NAME(d.referenced_id)), d.referenced_entity_name, ISNULL(r.type_desc, CASE WHEN d.referenced_id IS NULL THEN 'MISSING' ELSE '' END)
FROM sys.sql_expression_dependencies d LEFT JOIN sys.objects r ON r.object_id = d.referenced_id
WHERE d.referencing_id = OBJECT_ID(@name) AND d.referenced_class = 1
ORDER BY 1 DESC, 2, 3;";
                            // The name is passed as a parameter rather than spliced into the
                            // command text, so quotes in object names cannot change the query.
                            var p = cmd.CreateParameter(); p.ParameterName = "@name"; p.Value = name; cmd.Parameters.Add(p);
                            using (var r = cmd.ExecuteReader())
                                while (r.Read())
                                    rows.Add(new[] { r.GetString(0), r.IsDBNull(1) ? "" : r.GetString(1), r.IsDBNull(2) ? "" : r.GetString(2), r.IsDBNull(3) ? "" : r.GetString(3) });
                        }
                    }
                    catch (Exception ex) { error = ex.GetBaseException().Message; }
                    // The panel belongs to the UI thread, so the rows are handed back through its
                    // dispatcher rather than touched here.
                    list.Dispatcher.BeginInvoke(new Action(() => ShowDependencies(list, rows, error)));
                });
            };
        }

        /// <summary>
        /// Replaces the loading placeholder with an error line, an empty-state line, or grouped
        /// rows. Each row is an array of direction, schema, name and type description.
        /// </summary>
        static void ShowDependencies(StackPanel list, List<string[]> rows, string error)
        {
            list.Children.Clear();
            if (error != null)
            {
                list.Children.Add(new TextBlock { Text = "Couldn't load dependencies: " + error, Foreground = StringBrush, TextWrapping = TextWrapping.Wrap });
                return;
            }
            if (rows.Count == 0)
            {
                list.Children.Add(new TextBlock { Text = "Nothing in this database depends on it, and it references no other objects.", Foreground = NullBrush, TextWrapping = TextWrapping.Wrap });
                return;
            }
            // GroupBy keeps groups in the order their keys first appear, so the SQL ORDER BY
            // decides which heading comes first.
            foreach (var group in rows.GroupBy(r => r[0]))
            {
                list.Children.Add(new TextBlock
                {
                    Text = group.Key == "Used by" ? "USED BY" : "USES",
                    FontSize = 10.5, FontWeight = FontWeights.Bold, Foreground = CollationBrush,
                    Margin = new Thickness(0, 6, 0, 4)
                });
                foreach (var r in group)
                {
                    var line = new TextBlock { FontSize = 12.5, Margin = new Thickness(0, 1, 0, 1) };
                    // An empty schema, as read from a null, drops the dot, so the row shows just
                    // the name. MISSING entries take the warning colour.
                    line.Inlines.Add(new Run((r[1].Length > 0 ? r[1] + "." : "") + r[2])
                    { FontFamily = Mono, Foreground = r[3] == "MISSING" ? StringBrush : NameBrush });
                    // The type description is turned into readable words: SQL_STORED_PROCEDURE
                    // becomes "sql stored procedure".
                    line.Inlines.Add(new Run("   " + (r[3] == "MISSING" ? "missing: this object no longer exists" : r[3].Replace('_', ' ').ToLowerInvariant()))
                    { Foreground = NullBrush, FontSize = 11.5 });
                    list.Children.Add(line);
                }
            }
        }

        /// <summary>
        /// Shared by ShowCore and BuildCompact. Puts the object's script into the lines panel, from
        /// the cache when possible and otherwise from a background fetch, and reports the text it
        /// built through loaded, which may be null.
        /// </summary>
        internal static void LoadDefinition(HoverTarget target, SsmsConnection conn, StackPanel lines, Action<string> loaded)
        {
            var t = target.Object.Target;
            // Tables keep the script built from metadata alone, and nothing is fetched without a
            // connection and database.
            if (t.Kind == ObjectKind.Table || conn == null || target.Database == null) return;

            // The key joins server, database and schema.name with "|" and is compared
            // case-insensitively, so "dbo.Foo" and "DBO.FOO" on the same server and database share
            // one entry.
            var key = conn.ServerKey + "|" + target.Database.Name + "|" + t.Schema + "." + t.Name;
            string cached;
            if (Definitions.TryGetValue(key, out cached))
            {
                // A cache hit builds and shows the script synchronously, so the placeholder below
                // is never shown for objects already fetched this session.
                var built = ScriptBuilder.Describe(t, cached);
                SetScript(lines, built);
                if (loaded != null) loaded(built);
                return;
            }

            // Shown until the fetch finishes; it replaces the metadata-only script that Build put
            // in place.
            SetScript(lines, "-- Fetching script...");
            var database = target.Database.Name;
            System.Threading.Tasks.Task.Run(() =>
            {
                string def = null;
                // Any failure is logged and leaves def null rather than escaping the task.
                try { using (var c = conn.Connect(database)) def = MetadataReader.LoadDefinition(c, database, t.Schema, t.Name, 15); }
                catch (Exception ex) { Log.Error("Loading definition of " + t, ex); }

                // Only successful fetches are cached, so an object whose fetch failed is tried
                // again on its next hover.
                if (def != null) Definitions[key] = def;
                // The lines panel is a UI element, so rebuilding it is posted to its dispatcher.
                // def is null here when the fetch failed, and the script is rebuilt from that.
                lines.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var text = ScriptBuilder.Describe(t, def);
                    SetScript(lines, text);
                    if (loaded != null) loaded(text);
                }));
            });
        }

        #region Rendering

        /// The card at a fixed size, without its chrome (close, copy, grip).
        internal static Grid BuildCompact(HoverTarget target, SsmsConnection conn, double width, double height)
        {
            // Builds the same card as ShowCore but returns it sized to the caller's width and
            // height, without a popup and without close, copy or grip.
            StackPanel lines; TabControl tabs; TabItem summaryTab;
            TextBlock copyText; string scriptText;
            var root = Build(target, out lines, out tabs, out summaryTab, out copyText, out scriptText);
            var card = (Grid)root.FindName("Card");
            card.Width = width;
            card.Height = height;
            // The chrome buttons have no handlers in this path, so they are collapsed rather than
            // left as dead controls. The as cast and null check tolerate a missing name.
            foreach (var name in new[] { "Close", "Copy", "Grip" })
            {
                var el = root.FindName(name) as UIElement;
                if (el != null) el.Visibility = Visibility.Collapsed;
            }

            var t = target.Object.Target;
            // Opens on the summary tab for a hovered column, a table, a view, or any non-procedure
            // object with columns; procedures and column-less objects open on the script.
            bool object_ = target.Column != null || t.Kind == ObjectKind.Table
                || t.Kind == ObjectKind.View || (t.Columns.Count > 0 && t.Kind != ObjectKind.Procedure);
            tabs.SelectedItem = object_ ? summaryTab : root.FindName("ScriptTab") as TabItem;
            // The hovered column is also selected in the list and scrolled into view.
            if (target.Column != null) HighlightColumn(root.FindName("Summary") as ListView, target.Column.Name);

            // A null callback is enough here because this card has no copy button that needs the
            // fetched text.
            LoadDefinition(target, conn, lines, null);
            return root;
        }

        /// <summary>
        /// Selects the first summary row whose name matches the column, ignoring case. Does nothing
        /// when there is no list or no items.
        /// </summary>
        static void HighlightColumn(ListView list, string column)
        {
            if (list == null || list.ItemsSource == null) return;
            foreach (var row in (System.Collections.IEnumerable)list.ItemsSource)
            {
                var sr = row as SummaryRow;
                if (sr != null && string.Equals(sr.Name, column, StringComparison.OrdinalIgnoreCase))
                {
                    list.SelectedItem = row;
                    // Scrolling is posted at Loaded priority because the card has not been laid
                    // out yet when it is built, and ScrollIntoView needs the list's items to
                    // exist.
                    list.Dispatcher.BeginInvoke(new Action(() => list.ScrollIntoView(row)),
                        System.Windows.Threading.DispatcherPriority.Loaded);
                    break;
                }
            }
        }

        /// <summary>
        /// Joins the parts that apply, in a fixed order, with a spaced bullet. For database "Shop",
        /// empty count text and primary key "Id", the result is "Shop   •   PK Id".
        /// </summary>
        static string Meta(HoverTarget target)
        {
            var t = target.Object.Target;
            var parts = new List<string>();
            if (target.Database != null) parts.Add(target.Database.Name);
            var count = HoverChip.CountText(t);
            if (count.Length > 0) parts.Add(count);
            if (t.PrimaryKeyColumns.Count > 0) parts.Add("PK " + string.Join(", ", t.PrimaryKeyColumns));
            if (t.Kind == ObjectKind.Synonym && t.SynonymTarget != null) parts.Add("→ " + t.SynonymTarget);
            if (target.Column != null) parts.Add("column " + target.Column.Name);
            return string.Join("   •   ", parts);
        }

        #endregion

        #region SQL script syntax highlighting

        /// <summary>
        /// Rebuilds the script panel from scratch: the SQL is cut into coloured runs line by line,
        /// and each line is then placed beside a right-aligned line number.
        /// </summary>
        internal static void SetScript(StackPanel host, string sql)
        {
            host.Children.Clear();
            // The first line exists before any text is appended, so an empty script still renders
            // as a single row numbered 1.
            var lines = new List<TextBlock> { NewLine() };

            // Walk the script emitting colored runs.
            int pos = 0;
            // Holds the previous word token in upper case. Only word tokens update it, so the word
            // right after COLLATE takes the collation colour.
            string lastWordUpper = null;
            foreach (var tok in SqlLexer.Tokenize(sql))
            {
                // Text between tokens, such as whitespace and newlines, is appended in the plain
                // colour so the script keeps its exact layout. With "SELECT  1", the two spaces
                // between the tokens are emitted here.
                if (tok.Start > pos)
                    Append(sql.Substring(pos, tok.Start - pos), NameBrush, FontWeights.Normal, FontStyles.Normal, lines);

                Brush b = NameBrush;
                FontWeight w = FontWeights.Normal;
                FontStyle st = FontStyles.Normal;
                switch (tok.Kind)
                {
                    case TokenKind.Comment: b = CommentBrush; st = FontStyles.Italic; break;
                    case TokenKind.String: b = StringBrush; break;
                    case TokenKind.Number: b = NumberBrush; break;
                    // All punctuation shares one muted colour.
                    case TokenKind.Dot: case TokenKind.Comma: case TokenKind.OpenParen: case TokenKind.CloseParen: case TokenKind.Semicolon:
                        b = PunctBrush; break;
                    case TokenKind.QuotedIdentifier:
                        // A type name in a column definition, [sysname] included.
                        if (TypeNames.Contains(tok.Value)) b = TypeBrush;
                        break;
                    // The checks run in order, so the first match wins: a word after COLLATE is
                    // never coloured as a keyword or type, and NULL or NOT is never coloured as a
                    // keyword.
                    case TokenKind.Word:
                        var up = tok.Text.ToUpperInvariant();
                        if (lastWordUpper == "COLLATE") b = CollationBrush;
                        else if (up == "NULL" || up == "NOT") b = NullBrush;
                        else if (up == "MAX") b = NumberBrush;   // nvarchar(MAX)
                        else if (TypeNames.Contains(up)) b = TypeBrush;
                        else if (SqlKeywords.Functions.Contains(up)) b = NumberBrush;
                        else if (SqlKeywords.Reserved.Contains(up) || up == "COLLATE" || up == "RETURNS" || up == "NOCOUNT")
                        { b = KeywordBrush; w = FontWeights.SemiBold; }
                        // Updated after colouring, so the current word's colour depends only on
                        // the word before it.
                        lastWordUpper = up;
                        break;
                }
                // Tokens can span newlines, such as block comments, and Append splits them across
                // lines while keeping their colour.
                Append(tok.Text, b, w, st, lines);
                pos = tok.End;
            }
            // Catches any text after the last token, so nothing in the script is dropped.
            if (pos < sql.Length) Append(sql.Substring(pos), NameBrush, FontWeights.Normal, FontStyles.Normal, lines);

            // Rows: line-number gutter + the line.
            for (int i = 0; i < lines.Count; i++)
            {
                // The number is docked left and the line fills the rest of the row, so long lines
                // scroll horizontally beside a fixed gutter.
                var row = new DockPanel { LastChildFill = true };
                var num = new TextBlock
                {
                    Text = (i + 1).ToString(), Width = 34, TextAlignment = TextAlignment.Right,
                    Margin = new Thickness(0, 0, 14, 0), Foreground = LineNumberBrush,
                    FontFamily = Mono, FontSize = 11.5, VerticalAlignment = VerticalAlignment.Center
                };
                DockPanel.SetDock(num, Dock.Left);
                row.Children.Add(num);
                row.Children.Add(lines[i]);
                host.Children.Add(row);
            }
        }

        /// Append text, starting a new line at each newline.
        static void Append(string text, Brush brush, FontWeight weight, FontStyle style, List<TextBlock> lines)
        {
            // Carriage returns are removed, so "\r\n" and "\n" both end a line. "a\r\nb" splits
            // into "a" and "b", and b goes on a new line.
            var parts = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < parts.Length; i++)
            {
                // Every split after the first starts a new line, even an empty one, so blank lines
                // in the script still get their own numbered rows.
                if (i > 0) lines.Add(NewLine());
                // Empty pieces add no Run, so a text that ends in a newline leaves the new line
                // empty until more text arrives.
                if (parts[i].Length == 0) continue;
                lines[lines.Count - 1].Inlines.Add(new Run(parts[i]) { Foreground = brush, FontWeight = weight, FontStyle = style });
            }
        }

        /// <summary>
        /// Every script line shares the monospace font, size and vertical padding, so the rows and
        /// the gutter numbers line up.
        /// </summary>
        static TextBlock NewLine()
        {
            return new TextBlock { FontFamily = Mono, FontSize = 12.5, Padding = new Thickness(0, 1.5, 0, 1.5) };
        }

        #endregion

        #region Inner columns tab

        /// <summary>
        /// A bound row of the summary list. The XAML cell templates read its properties by name, so
        /// renaming one breaks the binding silently rather than at compile time.
        /// </summary>
        sealed class SummaryRow
        {
            public SummaryRow(string name, string type, string extra, bool nullable, bool pk)
            {
                Name = name; Type = type; Extra = extra;
                // Non-key rows collapse the PK badge, but its fixed-width holder in the template
                // keeps the names aligned.
                PkVisibility = pk ? Visibility.Visible : Visibility.Collapsed;
                // Parameters overwrite Nullability after construction with INPUT or OUTPUT; the
                // pill colours stay the nullable ones.
                Nullability = nullable ? "NULL" : "NOT NULL";
                PillBack = nullable ? NullBack : NotNullBack;
                PillFore = nullable ? NullFore : NotNullFore;
            }
            public string Name { get; set; }
            public string Type { get; set; }
            public string Extra { get; set; }
            public Visibility PkVisibility { get; set; }
            public string Nullability { get; set; }
            public Brush PillBack { get; set; }
            public Brush PillFore { get; set; }
        }

        #endregion

        /// <summary>
        /// Parsed by Build for every card. Code looks up its named elements by x:Name, so any
        /// renamed or removed name breaks the casts in Build and ShowCore. The selected-tab
        /// underline binds to TabControl.Tag, and the drop shadow sits on its own empty border
        /// behind the content layer.
        /// </summary>
        static readonly string CardXaml = @"
<Grid xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" TextOptions.TextFormattingMode=""Display"" TextOptions.TextRenderingMode=""ClearType"" TextOptions.TextHintingMode=""Fixed"" UseLayoutRounding=""True"" SnapsToDevicePixels=""True"" TextElement.FontFamily=""Segoe UI"">
  <Grid.Resources>
    <Style x:Key=""SlimThumb"" TargetType=""Thumb"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""Thumb"">
            <Border x:Name=""t"" CornerRadius=""4"" Background=""#CFCBC0"" Margin=""2""/>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""t"" Property=""Background"" Value=""#A3A19A""/></Trigger>
              <Trigger Property=""IsDragging"" Value=""True""><Setter TargetName=""t"" Property=""Background"" Value=""#6E6C66""/></Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <ControlTemplate x:Key=""VBar"" TargetType=""ScrollBar"">
      <Track x:Name=""PART_Track"" IsDirectionReversed=""True"" Width=""10"">
        <Track.Thumb><Thumb Style=""{StaticResource SlimThumb}""/></Track.Thumb>
      </Track>
    </ControlTemplate>
    <ControlTemplate x:Key=""HBar"" TargetType=""ScrollBar"">
      <Track x:Name=""PART_Track"" Height=""10"">
        <Track.Thumb><Thumb Style=""{StaticResource SlimThumb}""/></Track.Thumb>
      </Track>
    </ControlTemplate>
    <Style TargetType=""ScrollBar"">
      <Setter Property=""Template"" Value=""{StaticResource VBar}""/>
      <Setter Property=""Width"" Value=""10""/>
      <Setter Property=""MinWidth"" Value=""10""/>
      <Style.Triggers>
        <Trigger Property=""Orientation"" Value=""Horizontal"">
          <Setter Property=""Template"" Value=""{StaticResource HBar}""/>
          <Setter Property=""Width"" Value=""Auto""/>
          <Setter Property=""MinWidth"" Value=""0""/>
          <Setter Property=""Height"" Value=""10""/>
          <Setter Property=""MinHeight"" Value=""10""/>
        </Trigger>
      </Style.Triggers>
    </Style>
    <Style x:Key=""Flat"" TargetType=""Button"">
      <Setter Property=""Cursor"" Value=""Hand""/>
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""Button"">
            <Border x:Name=""b"" CornerRadius=""7"" Background=""Transparent"" Padding=""{TemplateBinding Padding}"">
              <ContentPresenter HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
            </Border>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""b"" Property=""Background"" Value=""#F0EEE6""/></Trigger>
              <Trigger Property=""IsPressed"" Value=""True""><Setter TargetName=""b"" Property=""Background"" Value=""#E0DDD3""/></Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""TabControl"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""TabControl"">
            <DockPanel>
              <Border DockPanel.Dock=""Top"" BorderBrush=""#E0DDD3"" BorderThickness=""0,0,0,1"">
                <TabPanel IsItemsHost=""True""/>
              </Border>
              <ContentPresenter ContentSource=""SelectedContent"" Margin=""0,10,0,0""/>
            </DockPanel>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""TabItem"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""TabItem"">
            <Border x:Name=""b"" Padding=""2,7,2,7"" Margin=""0,0,18,-1"" Background=""Transparent"" BorderThickness=""0,0,0,2"" BorderBrush=""Transparent"" Cursor=""Hand"">
              <ContentPresenter x:Name=""cp"" ContentSource=""Header"" TextElement.Foreground=""#6E6C66"" TextElement.FontWeight=""SemiBold"" TextElement.FontSize=""12.5""/>
            </Border>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""cp"" Property=""TextElement.Foreground"" Value=""#3D3C38""/></Trigger>
              <Trigger Property=""IsSelected"" Value=""True"">
                <Setter TargetName=""b"" Property=""BorderBrush"" Value=""{Binding Tag, RelativeSource={RelativeSource AncestorType=TabControl}}""/>
                <Setter TargetName=""cp"" Property=""TextElement.Foreground"" Value=""#1F1E1D""/>
              </Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""GridViewColumnHeader"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""GridViewColumnHeader"">
            <Border Background=""#FAF9F5"" BorderBrush=""#E0DDD3"" BorderThickness=""0,0,0,1"" Padding=""10,7,10,7"">
              <TextBlock Text=""{TemplateBinding Content}"" Foreground=""#6E6C66"" FontSize=""10.5"" FontWeight=""Bold""/>
            </Border>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
    <Style TargetType=""ListViewItem"">
      <Setter Property=""Template"">
        <Setter.Value>
          <ControlTemplate TargetType=""ListViewItem"">
            <Border x:Name=""row"" Background=""Transparent"" Padding=""0,4,0,4"" BorderBrush=""#F0EEE6"" BorderThickness=""0,0,0,1"">
              <GridViewRowPresenter/>
            </Border>
            <ControlTemplate.Triggers>
              <Trigger Property=""IsMouseOver"" Value=""True""><Setter TargetName=""row"" Property=""Background"" Value=""#FAF9F5""/></Trigger>
              <Trigger Property=""IsSelected"" Value=""True""><Setter TargetName=""row"" Property=""Background"" Value=""#F0EEE6""/></Trigger>
            </ControlTemplate.Triggers>
          </ControlTemplate>
        </Setter.Value>
      </Setter>
    </Style>
  </Grid.Resources>

  <Grid x:Name=""Card"" Width=""620"" Height=""400"" MinWidth=""360"" MinHeight=""220"" Margin=""16,10,18,22"">
    <!-- shadow on its own empty layer, so no text is rendered through the effect -->
    <Border CornerRadius=""12"" Background=""White"">
      <Border.Effect><DropShadowEffect BlurRadius=""26"" ShadowDepth=""6"" Direction=""270"" Opacity=""0.16"" Color=""#1F1E1D""/></Border.Effect>
    </Border>
    <Border CornerRadius=""12"" Background=""White"" BorderBrush=""#E0DDD3"" BorderThickness=""1"">
      <DockPanel>
        <Border x:Name=""Accent"" DockPanel.Dock=""Top"" Height=""3"" CornerRadius=""12,12,0,0""/>

        <!-- header -->
        <DockPanel DockPanel.Dock=""Top"" Margin=""16,13,10,4"">
          <Button x:Name=""Close"" DockPanel.Dock=""Right"" Style=""{StaticResource Flat}"" Width=""28"" Height=""28"" Padding=""0"" ToolTip=""Close (Esc)"" VerticalAlignment=""Top"">
            <Path Data=""M0,0 L9,9 M9,0 L0,9"" Stroke=""#6E6C66"" StrokeThickness=""1.6"" StrokeStartLineCap=""Round"" StrokeEndLineCap=""Round""/>
          </Button>
          <Border x:Name=""IconTile"" DockPanel.Dock=""Left"" Width=""40"" Height=""40"" CornerRadius=""10"" Margin=""0,0,12,0"">
            <Path x:Name=""IconPath"" Width=""19"" Height=""19"" Stretch=""Uniform"" StrokeThickness=""1.7"" StrokeLineJoin=""Round"" StrokeStartLineCap=""Round"" StrokeEndLineCap=""Round""/>
          </Border>
          <StackPanel VerticalAlignment=""Center"">
            <StackPanel Orientation=""Horizontal"">
              <TextBlock FontSize=""16"" VerticalAlignment=""Center"">
                <Run x:Name=""Schema"" Foreground=""#A3A19A""/><Run x:Name=""Name"" Foreground=""#1F1E1D"" FontWeight=""SemiBold""/>
              </TextBlock>
              <Border x:Name=""KindBadge"" CornerRadius=""6"" Padding=""7,2,7,2"" Margin=""10,2,0,0"" VerticalAlignment=""Center"">
                <TextBlock x:Name=""Kind"" FontSize=""10"" FontWeight=""Bold""/>
              </Border>
            </StackPanel>
            <TextBlock x:Name=""Meta"" Foreground=""#6E6C66"" FontSize=""12"" Margin=""0,3,0,0""/>
          </StackPanel>
        </DockPanel>

        <!-- footer: resize grip -->
        <Grid DockPanel.Dock=""Bottom"" Height=""16"">
          <Thumb x:Name=""Grip"" Width=""16"" Height=""16"" HorizontalAlignment=""Right"" Cursor=""SizeNWSE"" Margin=""0,0,2,0"">
            <Thumb.Template>
              <ControlTemplate TargetType=""Thumb"">
                <Canvas Background=""Transparent"">
                  <Ellipse Canvas.Left=""10"" Canvas.Top=""9"" Width=""2.5"" Height=""2.5"" Fill=""#CFCBC0""/>
                  <Ellipse Canvas.Left=""6"" Canvas.Top=""9"" Width=""2.5"" Height=""2.5"" Fill=""#CFCBC0""/>
                  <Ellipse Canvas.Left=""10"" Canvas.Top=""5"" Width=""2.5"" Height=""2.5"" Fill=""#CFCBC0""/>
                </Canvas>
              </ControlTemplate>
            </Thumb.Template>
          </Thumb>
        </Grid>

        <!-- tabs + copy -->
        <Grid Margin=""16,2,16,0"">
          <TabControl x:Name=""Tabs"">
            <TabItem x:Name=""ScriptTab"" Header=""Script"">
              <Border CornerRadius=""8"" Background=""#FAF9F5"" BorderBrush=""#EAE7DF"" BorderThickness=""1"" Padding=""0,8,0,4"">
                <ScrollViewer x:Name=""ScriptScroll"" HorizontalScrollBarVisibility=""Auto"" VerticalScrollBarVisibility=""Auto"">
                  <StackPanel x:Name=""ScriptLines"" Margin=""0,0,12,0""/>
                </ScrollViewer>
              </Border>
            </TabItem>
            <TabItem x:Name=""SummaryTab"">
              <TabItem.Header>
                <StackPanel Orientation=""Horizontal"">
                  <TextBlock Text=""Columns""/>
                  <Border x:Name=""CountPill"" CornerRadius=""8"" Background=""#F0EEE6"" Padding=""6,0,6,1"" Margin=""6,0,0,0"" VerticalAlignment=""Center"">
                    <TextBlock x:Name=""Count"" FontSize=""10.5"" Foreground=""#57554F""/>
                  </Border>
                </StackPanel>
              </TabItem.Header>
              <ListView x:Name=""Summary"" BorderThickness=""0"" Background=""White"">
                <ListView.View>
                  <GridView>
                    <GridViewColumn Header=""COLUMN"" Width=""240"">
                      <GridViewColumn.CellTemplate>
                        <DataTemplate>
                          <StackPanel Orientation=""Horizontal"">
                            <Border Width=""28"">
                              <Border CornerRadius=""4"" Background=""#FBF1DE"" Padding=""4,0,4,1"" HorizontalAlignment=""Left"" Visibility=""{Binding PkVisibility}"">
                                <TextBlock Text=""PK"" FontSize=""9"" FontWeight=""Bold"" Foreground=""#9A6200""/>
                              </Border>
                            </Border>
                            <TextBlock Text=""{Binding Name}"" Foreground=""#1F1E1D"" FontSize=""12.5""/>
                          </StackPanel>
                        </DataTemplate>
                      </GridViewColumn.CellTemplate>
                    </GridViewColumn>
                    <GridViewColumn Header=""DATA TYPE"" Width=""170"">
                      <GridViewColumn.CellTemplate>
                        <DataTemplate>
                          <TextBlock Foreground=""#8F4127"" FontFamily=""Cascadia Mono, Consolas"" FontSize=""12"">
                            <Run Text=""{Binding Type, Mode=OneWay}""/><Run Text=""{Binding Extra, Mode=OneWay}"" Foreground=""#A3A19A""/>
                          </TextBlock>
                        </DataTemplate>
                      </GridViewColumn.CellTemplate>
                    </GridViewColumn>
                    <GridViewColumn Header=""NULLABILITY"" Width=""120"">
                      <GridViewColumn.CellTemplate>
                        <DataTemplate>
                          <Border CornerRadius=""9"" Padding=""8,1,8,2"" HorizontalAlignment=""Left"" Background=""{Binding PillBack}"">
                            <TextBlock Text=""{Binding Nullability}"" Foreground=""{Binding PillFore}"" FontSize=""10.5"" FontWeight=""SemiBold""/>
                          </Border>
                        </DataTemplate>
                      </GridViewColumn.CellTemplate>
                    </GridViewColumn>
                  </GridView>
                </ListView.View>
              </ListView>
            </TabItem>
          </TabControl>
          <Button x:Name=""Copy"" Style=""{StaticResource Flat}"" HorizontalAlignment=""Right"" VerticalAlignment=""Top"" Padding=""10,5,10,5"" Margin=""0,1,0,0"" ToolTip=""Copy to clipboard"">
            <StackPanel Orientation=""Horizontal"">
              <Path x:Name=""CopyIcon"" Data=""M4,4 H11 V13 H4 Z M1.5,10 V1.5 H8.5"" StrokeThickness=""1.4"" StrokeLineJoin=""Round"" Width=""12"" Height=""13"" Stretch=""Uniform"" Margin=""0,0,6,0"" VerticalAlignment=""Center""/>
              <TextBlock x:Name=""CopyText"" Text=""Copy"" FontWeight=""SemiBold"" FontSize=""12.5"" VerticalAlignment=""Center""/>
            </StackPanel>
          </Button>
        </Grid>
      </DockPanel>
    </Border>
  </Grid>
</Grid>";
    }
}
