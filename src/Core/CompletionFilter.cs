/*
 * Ranks completion entries against the typed text and drops those that do not match. Score assigns
 * each candidate a tier and uses IsSubsequence as its last test. Apply sorts by that tier, then by
 * the item's Priority, then by Display, and keeps at most max results.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    public static class CompletionFilter
    {
        /// <summary>A4: smaller score is a better match. The scale, so a candidate cannot jump
        /// tiers by being prefixed or by gaining an impossible subsequence:
        ///   0 exact      "Name"   -> "Name"
        ///   1 prefix     "Na"     -> "Name", "Nameplate"
        ///   2 word start "pl"     -> "UnitPlan", "Lab_Plan"
        ///   3 substring  "it"     -> "UnitPlan" (2+ chars: one letter matches everything)
        ///   4 subsequence"up"     -> "UnitPlan"
        ///  -1 no match
        /// </summary>
        public static int Score(string candidate, string typed)
        {
            // Empty typed text scores 5 for every candidate, even a null one, so Apply keeps all
            // items and only the tie-breakers order them.
            if (string.IsNullOrEmpty(typed)) return 5;           // freshly summoned: everything, ranked
            if (string.IsNullOrEmpty(candidate)) return -1;

            if (candidate.Equals(typed, System.StringComparison.OrdinalIgnoreCase)) return 0;
            if (candidate.StartsWith(typed, System.StringComparison.OrdinalIgnoreCase)) return 1;

            // Does typed align with the start of a word inside candidate? Word starts are letters
            // and digits after a separator, and the upper-case edge of a capitalised identifier.
            for (int i = 1; i < candidate.Length; i++)
            {
                // The scan starts at 1 because position 0 is already covered by the prefix test.
                // In Lab_Plan the P after the underscore is a boundary, and in UnitPlan the P
                // after the lower-case t is one too.
                bool boundary = !char.IsLetterOrDigit(candidate[i - 1])
                                || (char.IsUpper(candidate[i]) && char.IsLower(candidate[i - 1]));
                // Compares typed against candidate starting at i. For "pl" against UnitPlan, i = 4
                // gives 0 and so tier 2.
                if (boundary && string.Compare(candidate, i, typed, 0, typed.Length,
                        System.StringComparison.OrdinalIgnoreCase) == 0)
                    return 2;
            }

            // The two-character minimum keeps single letters out of tiers 3 and 4, so a one-letter
            // query scores at most 2 or else -1.
            if (typed.Length >= 2 && candidate.IndexOf(typed, System.StringComparison.OrdinalIgnoreCase) >= 0)
                return 3;

            if (typed.Length >= 2 && IsSubsequence(candidate, typed)) return 4;

            return -1;
        }

        /// <summary>Every typed character found in candidate, in order, on a word boundary.</summary>
        static bool IsSubsequence(string candidate, string typed)
        {
            // t counts typed characters found so far and advances only on a boundary character.
            // "up" against UnitPlan takes U at 0 and P at 4, ending with t = 2. "np" fails because
            // neither n in UnitPlan follows a boundary.
            int t = 0;
            for (int i = 0; i < candidate.Length && t < typed.Length; i++)
            {
                char c = candidate[i];
                bool boundary = i == 0 || !char.IsLetterOrDigit(candidate[i - 1])
                                || (char.IsUpper(c) && char.IsLower(candidate[i - 1]));
                if (boundary && char.ToLowerInvariant(c) == char.ToLowerInvariant(typed[t])) t++;
            }
            return t == typed.Length;
        }

        /// <summary>A4: filter and rank. Matching is on the catalogue name, and a match anywhere
        /// counts - a typed `gr` finds `RevokeGrant`. Ties fall back to the catalogue's own priority
        /// and then to name, for a list that does not jitter.</summary>
        ///
        /// <remarks>The match target is <see cref="CompletionItem.FilterText"/> - the catalogue name
        /// without the bracket characters a typed identifier carries - and not just
        /// <see cref="CompletionItem.Display"/>. Bracketing is what a name needs to be legal SQL,
        /// not something `[` belongs in matching: scoring `[OrderStatusID]` letter by letter is what
        /// decided the order here, so a name made of symbol segments won its preselection from a
        /// bracket the user never typed.</remarks>
        public static List<CompletionItem> Apply(IEnumerable<CompletionItem> items, string typed,
            int max = int.MaxValue)
            => items.Select(c => new { Item = c, Score = Score(c.FilterText ?? c.Display, typed) })
                    .Where(c => c.Score >= 0)
                    .OrderBy(c => c.Score).ThenBy(c => c.Item.Priority)
                    .ThenBy(c => c.Item.Display, System.StringComparer.OrdinalIgnoreCase)
                    .Take(max).Select(c => c.Item).ToList();
    }
}
