/*
 * Supplies SQL completion sets to the editor's completion broker. The provider keeps one source
 * per SQL buffer. For each marked session, the source analyzes the whole buffer text at the
 * trigger point and asks a completion engine for items, using metadata for the active window's
 * connection and the current settings. It re-indents multi-line inserts, wraps each item with a
 * cached glyph and groups the results into one set per tab. Each set then refilters its own list
 * from the typed text whenever Filter is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using RalteRix.Core;

namespace RalteRix.Vs
{
    [Export(typeof(ICompletionSourceProvider))]
    [ContentType("text")]
    [Name("RalteRix.CompletionSource")]
    internal sealed class SqlCompletionSourceProvider : ICompletionSourceProvider
    {
        [Import] internal IGlyphService GlyphService = null;

        public ICompletionSource TryCreateCompletionSource(ITextBuffer textBuffer)
        {
            if (!SqlBuffers.IsSql(textBuffer)) return null;
            // Later calls for the same buffer reuse the instance kept in its property bag, so the
            // icon cache lives as long as the buffer.
            return textBuffer.Properties.GetOrCreateSingletonProperty(() => new SqlCompletionSource(this, textBuffer));
        }
    }

    internal sealed class SqlCompletionSource : ICompletionSource
    {
        private readonly SqlCompletionSourceProvider _provider;
        private readonly ITextBuffer _buffer;
        /// <summary>
        /// One glyph per item kind, so the glyph service is asked at most once per kind for this
        /// buffer.
        /// </summary>
        private readonly Dictionary<ItemKind, System.Windows.Media.ImageSource> _icons =
            new Dictionary<ItemKind, System.Windows.Media.ImageSource>();

        public SqlCompletionSource(SqlCompletionSourceProvider provider, ITextBuffer buffer)
        {
            _provider = provider;
            _buffer = buffer;
        }

        /// <summary>True when the engine was still loading metadata during the last session.</summary>
        public bool LastWasLoading { get; private set; }

        public void AugmentCompletionSession(ICompletionSession session, IList<CompletionSet> completionSets)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            // Only sessions carrying this extension's marker are augmented.
            if (!session.Properties.ContainsProperty(typeof(RalteRixSessionMarker))) return;
            // Forced is passed to every set and decides whether the first item is preselected when
            // nothing has been typed yet.
            var marker = session.Properties.GetProperty<RalteRixSessionMarker>(typeof(RalteRixSessionMarker));

            var snapshot = _buffer.CurrentSnapshot;
            var trigger = session.GetTriggerPoint(_buffer);
            if (trigger == null) return;
            // The trigger point is mapped onto the same snapshot whose text is analyzed, so caret
            // and text agree.
            int caret = trigger.GetPosition(snapshot);

            List<CompletionItem> items;
            SqlContext ctx;
            try
            {
                ctx = SqlContextAnalyzer.Analyze(snapshot.GetText(), caret);
                var mds = MetadataService.For(SsmsConnection.ForActiveWindow());
                var engine = new CompletionEngine(mds, RalteRixSettings.Current);
                items = engine.GetItems(ctx);
                LastWasLoading = engine.IsLoading;
            }
            catch (Exception ex)
            {
                // Any failure in analysis, metadata or the engine adds no sets, so the session
                // gets nothing from this source.
                Log.Error("Completion failed", ex);
                return;
            }
            if (items.Count == 0) return;

            // Clamps the replace range to the snapshot: with length 100, a start of 105 and length
            // 4 become 100 and 0. EdgeInclusive lets the span grow as the user keeps typing at its
            // edges.
            int replaceStart = Math.Min(ctx.ReplaceStart, snapshot.Length);
            int replaceLength = Math.Min(ctx.ReplaceLength, snapshot.Length - replaceStart);
            var span = snapshot.CreateTrackingSpan(replaceStart, replaceLength, SpanTrackingMode.EdgeInclusive);

            // Re-indent multi-line insertions to the indentation of the line they start on.
            var firstLine = snapshot.GetLineFromPosition(replaceStart);
            string lineText = firstLine.GetText();
            // Leading whitespace of the start line; for "    SELECT" it is four spaces.
            string baseIndent = lineText.Substring(0, lineText.Length - lineText.TrimStart().Length);
            string breakText = firstLine.GetLineBreakText();
            // A last line without a break yields an empty string, so CRLF is used then.
            if (string.IsNullOrEmpty(breakText)) breakText = "\r\n";
            foreach (var item in items)
            {
                if (item.Insert == null || item.Insert.IndexOf('\n') < 0) continue;
                // The text before the caret is taken from the unchanged insert so the offset can
                // be recomputed once newlines widen.
                string before = item.CaretOffset >= 0 ? item.Insert.Substring(0, item.CaretOffset) : null;
                item.Insert = item.Insert.Replace("\r\n", "\n").Replace("\n", breakText + baseIndent);
                if (before != null)
                    item.CaretOffset = before.Replace("\r\n", "\n").Replace("\n", breakText + baseIndent).Length;
            }

            // Tooltips are left out when the definition box is shown.
            var settings = RalteRixSettings.Current;
            bool tooltip = !settings.ShowDefinitionBox;

            // Keyed by item, so every tab's set reuses the same completion objects.
            var completions = items.ToDictionary(i => i, i => new SqlCompletion(i, IconFor(i.Kind), tooltip));

            // One completion set per tab, unless the user turned tabs off.
            List<KeyValuePair<CompletionTab, List<CompletionItem>>> groups;
            if (!settings.SuggestionTabs)
            {
                groups = new List<KeyValuePair<CompletionTab, List<CompletionItem>>>
                {
                    new KeyValuePair<CompletionTab, List<CompletionItem>>(CompletionTab.All, items)
                };
            }
            else groups = CompletionTabs.Split(items);
            // Every set shares the one tracking span, the item cap and the forced flag; only its
            // items and tab differ.
            foreach (var g in groups)
                completionSets.Add(new SqlCompletionSet(span,
                    g.Value.Select(i => completions[i]).ToList(),
                    settings.MaxItems, marker.Forced, g.Key));
        }

        /// <summary>
        /// Unlisted kinds fall back to the keyword glyph; the result is cached per kind.
        /// </summary>
        private System.Windows.Media.ImageSource IconFor(ItemKind kind)
        {
            System.Windows.Media.ImageSource icon;
            if (_icons.TryGetValue(kind, out icon)) return icon;

            StandardGlyphGroup group;
            switch (kind)
            {
                case ItemKind.Table: group = StandardGlyphGroup.GlyphGroupClass; break;
                case ItemKind.View: group = StandardGlyphGroup.GlyphGroupInterface; break;
                case ItemKind.TableFunction:
                case ItemKind.ScalarFunction: group = StandardGlyphGroup.GlyphGroupMethod; break;
                case ItemKind.Procedure: group = StandardGlyphGroup.GlyphGroupDelegate; break;
                case ItemKind.Synonym: group = StandardGlyphGroup.GlyphReference; break;
                case ItemKind.Column: group = StandardGlyphGroup.GlyphGroupField; break;
                case ItemKind.Alias: group = StandardGlyphGroup.GlyphGroupTypedef; break;
                case ItemKind.Cte:
                case ItemKind.LocalTable: group = StandardGlyphGroup.GlyphGroupStruct; break;
                case ItemKind.Variable: group = StandardGlyphGroup.GlyphGroupVariable; break;
                case ItemKind.Schema: group = StandardGlyphGroup.GlyphGroupNamespace; break;
                case ItemKind.Database: group = StandardGlyphGroup.GlyphLibrary; break;
                case ItemKind.Join: group = StandardGlyphGroup.GlyphGroupUnion; break;
                case ItemKind.Snippet: group = StandardGlyphGroup.GlyphCSharpExpansion; break;
                case ItemKind.Function: group = StandardGlyphGroup.GlyphExtensionMethod; break;
                default: group = StandardGlyphGroup.GlyphKeyword; break;
            }
            icon = _provider.GlyphService.GetGlyph(group, StandardGlyphItem.GlyphItemPublic);
            _icons[kind] = icon;
            return icon;
        }

        public void Dispose() { }
    }

    internal sealed class SqlCompletion : Completion
    {
        public readonly CompletionItem Item;

        /// <summary>
        /// Display text appends Detail after four spaces when present, so "Orders" with detail
        /// "dbo" shows "Orders    dbo"; the kind name serves as the icon's automation text.
        /// </summary>
        public SqlCompletion(CompletionItem item, System.Windows.Media.ImageSource icon, bool tooltip = true)
            : base(string.IsNullOrEmpty(item.Detail) ? item.Display : item.Display + "    " + item.Detail,
                   item.Insert, tooltip ? item.Description : null, icon, item.Kind.ToString())
        {
            Item = item;
        }
    }

    internal sealed class SqlCompletionSet : CompletionSet
    {
        private readonly List<SqlCompletion> _all;
        private readonly Dictionary<CompletionItem, SqlCompletion> _byItem;
        private readonly int _max;
        private readonly bool _forced;
        public readonly CompletionTab Tab;
        private readonly Microsoft.VisualStudio.Language.Intellisense.BulkObservableCollection<Completion> _visible =
            new Microsoft.VisualStudio.Language.Intellisense.BulkObservableCollection<Completion>();

        public SqlCompletionSet(ITrackingSpan applicableTo, List<SqlCompletion> completions, int max,
            bool forced, CompletionTab tab = CompletionTab.All)
            : base("RalteRix." + tab, CompletionTabs.Title(tab), applicableTo,
                   Enumerable.Empty<Completion>(), Enumerable.Empty<Completion>())
        {
            Tab = tab;
            _all = completions;
            _byItem = completions.ToDictionary(c => c.Item);
            // A cap of zero or less means no cap.
            _max = max > 0 ? max : int.MaxValue;
            _forced = forced;
            Refresh();
        }

        public override IList<Completion> Completions { get { return _visible; } }

        public IEnumerable<CompletionItem> AllItems { get { return _all.Select(c => c.Item); } }

        public string TypedText
        {
            // Leading brackets and quotes are dropped, so "[Ord" filters by "Ord".
            get { return ApplicableTo.GetText(ApplicableTo.TextBuffer.CurrentSnapshot).TrimStart('[', '"'); }
        }

        public override void Filter()
        {
            Refresh();
        }

        /// <summary>
        /// Runs from the constructor and on every Filter; the bulk operation makes the rebuilt list
        /// raise one change notification instead of one per item.
        /// </summary>
        private void Refresh()
        {
            var filtered = CompletionFilter.Apply(_all.Select(c => c.Item), TypedText, _max);
            _visible.BeginBulkOperation();
            try
            {
                _visible.Clear();
                _visible.AddRange(filtered.Select(i => _byItem[i]));
            }
            finally
            {
                _visible.EndBulkOperation();
            }
        }

        public override void SelectBestMatch()
        {
            if (_visible.Count == 0)
            {
                SelectionStatus = new CompletionSelectionStatus(null, false, false);
                return;
            }
            // Select the first item only when a prefix was typed or the session was forced.
            bool hasTypedPrefix = TypedText.Length > 0;
            SelectionStatus = new CompletionSelectionStatus(_visible[0],
                isSelected: hasTypedPrefix || _forced,
                isUnique: _visible.Count == 1);
        }
    }
}
