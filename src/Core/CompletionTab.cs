/*
 * Maps each completion entry to a tab by its ItemKind and splits a score-ordered list into per-tab
 * lists. Of is the single mapping, Split calls it for every item, and Title gives English names
 * for the same enum values. Split always returns All first. The non-Other tabs that have entries
 * follow in enum order, but only when there are at least two of them.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>The tabs shown above the completion list. <see cref="All"/> is always present; the
    /// others appear only when they would actually contain something, so a table-only query gets
    /// no "Routines" tab and nobody clicks an empty one.</summary>
    public enum CompletionTab { All, Objects, Columns, Routines, Keywords, Snippets, Other }

    /// <summary>Which tab an entry belongs to. Driven by <see cref="ItemKind"/>, never by names or
    /// colours, so adding a new kind of entry can only land it somewhere sensible.</summary>
    public static class CompletionTabs
    {
        /// <summary>English title of a tab, for tests. The UI uses its own display-language titles
        /// so chrome can follow <see cref="DisplayLanguage"/>.</summary>
        public static string Title(CompletionTab tab)
        {
            // Other is not listed here, so it reaches the default, as would any value added to the
            // enum later.
            switch (tab)
            {
                case CompletionTab.All:      return "All";
                case CompletionTab.Objects:  return "Objects";
                case CompletionTab.Columns:  return "Columns";
                case CompletionTab.Routines: return "Routines";
                case CompletionTab.Keywords: return "Keywords";
                case CompletionTab.Snippets: return "Snippets";
                default:                     return "Other";
            }
        }

        /// <summary>
        /// Join entries sit with Columns. Any kind not named here lands in Other, which Split never
        /// gives a tab of its own, so such an entry is reachable only under All.
        /// </summary>
        public static CompletionTab Of(ItemKind kind)
        {
            switch (kind)
            {
                case ItemKind.Table:
                case ItemKind.View:
                case ItemKind.TableFunction:
                case ItemKind.Synonym:
                case ItemKind.Cte:
                case ItemKind.LocalTable:
                    return CompletionTab.Objects;
                case ItemKind.Column:
                case ItemKind.Join:
                    return CompletionTab.Columns;
                case ItemKind.Procedure:
                case ItemKind.ScalarFunction:
                case ItemKind.Function:
                    return CompletionTab.Routines;
                case ItemKind.Keyword:
                    return CompletionTab.Keywords;
                case ItemKind.Snippet:
                    return CompletionTab.Snippets;
                default:
                    return CompletionTab.Other;
            }
        }

        /// <summary>Split a flat, score-ordered list into per-tab lists for the UI to toggle
        /// between. <see cref="CompletionTab.All"/> always comes first and is the whole list, so the
        /// count shown next to it answers "how many can
        /// I click through with Tab?". Entries keep their order; only membership changes.</summary>
        public static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<CompletionTab,
            System.Collections.Generic.List<CompletionItem>>> Split(IList<CompletionItem> items)
        {
            // All gets its own list built by ToList, so it keeps the full input order, Other
            // entries included, independent of the caller's list.
            var all = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<CompletionTab,
                System.Collections.Generic.List<CompletionItem>>>
            {
                new System.Collections.Generic.KeyValuePair<CompletionTab, System.Collections.Generic.List<CompletionItem>>(
                    CompletionTab.All, items.ToList())
            };

            // GroupBy keeps first-seen order inside each group, so each tab stays score-ordered.
            // OrderBy on the key then sorts tabs by enum value, so Columns always precedes
            // Keywords whichever kind scored best. For example, Columns and Keywords entries give
            // three tabs: All, Columns, Keywords.
            var groups = items.GroupBy(c => Of(c.Kind)).Where(c => c.Key != CompletionTab.Other)
                              .OrderBy(c => c.Key).ToList();
            if (groups.Count < 2) return all;            // one kind or none: no tab row at all

            foreach (var g in groups)
                all.Add(new System.Collections.Generic.KeyValuePair<CompletionTab,
                    System.Collections.Generic.List<CompletionItem>>(g.Key, g.ToList()));
            return all;
        }
    }
}
