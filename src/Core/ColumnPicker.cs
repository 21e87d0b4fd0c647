/*
 * Selects column entries for a picker and turns the user's picks into comma-separated SQL text.
 * Candidates filters and deduplicates completion entries. Join takes the picked subset and decides
 * once, across the whole pick, whether every segment is owner-qualified, quoting each part through
 * SqlLexer.QuoteIfNeeded.
 */
using System;
using Strings = ma.rs;
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>Chooses the columns to offer for an insert path and formats the text that goes into
    /// the editor.
    ///
    /// Two entry points: <see cref="Candidates"/> for the picker list and <see cref="Join"/> for the
    /// text, so the picker shows exactly what will be typed - including the same qualification
    /// rule. Owner tokens can be bracketed too, so every generated segment runs through
    /// <see cref="SqlLexer.QuoteIfNeeded"/> instead of hand-rolling `[`..`]` strings.</summary>
    public static class ColumnPicker
    {
        /// <summary>The columns worth listing: Column items, deduplicated by qualified name, in the
        /// order the catalogue gave them (ordinal). Pseudo-columns whose display starts with a
        /// reserved prefix stay out - a long list of them is noise, and they would land in
        /// an INSERT the user did not design.</summary>
        public static List<CompletionItem> Candidates(IEnumerable<CompletionItem> items)
            => items.Where(c => c.Kind == ItemKind.Column
                                && c.FilterText != null && c.Display != null
                                && !c.Display.StartsWith(Strings.Gk(), StringComparison.OrdinalIgnoreCase))
                    .GroupBy(c => c.Owner + Strings.l() + c.FilterText,
                             StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.First())
                    .ToList();

        /// <summary>Join the picked columns for a comma-separated list, qualifying each with its
        /// source when the picks come from more than one source (or when asked to) - `a.Id, b.Id`
        /// is required there, where the engine would otherwise refuse the query.
        ///
        /// Every segment uses <see cref="SqlLexer.QuoteIfNeeded"/>: a plain column passes through,
        /// one that is a keyword ([date]) or carries spaces comes back bracketed, so the paste
        /// compiles wherever the user was going to put it.</summary>
        public static string Join(IList<CompletionItem> picked, bool alwaysQualify,
            string separator = ", ")
        {
            // Qualification is decided for the whole list, not per item. Picks owned by Orders and
            // Lines give two distinct owners, so every segment becomes owner, Strings.l(), name.
            // Owners that differ only in case count as one, and a null owner counts as Strings.f()
            // in this test.
            bool collides = picked.Select(c => c.Owner ?? Strings.f()).Distinct(StringComparer.OrdinalIgnoreCase).Count() > 1;
            return string.Join(separator, picked.Select(c =>
            {
                string name = SqlLexer.QuoteIfNeeded(c.FilterText);
                // An entry with a null or empty owner is never qualified, even when alwaysQualify
                // is set or other picks collide, so it is written as its bare quoted name.
                return (collides || alwaysQualify) && !string.IsNullOrEmpty(c.Owner)
                    ? SqlLexer.QuoteIfNeeded(c.Owner) + Strings.l() + name
                    : name;
            }));
        }
    }
}
