/*
 * Turns a model name and token counts into a display string: the total token count and, when the
 * model is in the price table, an approximate dollar cost. Format calls Cost for the money figure
 * and Tok for the compact token count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RalteRix.Core
{
    /// <summary>
    /// Token counts and, where the model's price is known, an approximate cost.
    /// The prices are a table in source so the module has no network dependency and no file to go stale;
    /// an unknown model shows tokens only rather than inventing a figure.
    /// </summary>
    public static class UsageMeter
    {
        /// <summary>Dollars per million tokens, input then output.</summary>
        private static readonly Dictionary<string, double[]> table = new Dictionary<string, double[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["gpt-5.5"]            = new double[] { 4.00, 20.00 },
            ["gpt-5.4"]            = new double[] { 2.00, 10.00 },
            ["gpt-5.4-mini"]       = new double[] { 0.10,  0.50 },
            ["claude-opus-4-7"]    = new double[] { 1.25, 10.00 },
            ["claude-sonnet-4-6"]  = new double[] { 0.25,  2.00 },
            ["claude-haiku-4-5"]   = new double[] { 0.05,  0.40 },
            ["gemini-2.5-pro"]     = new double[] { 2.00,  8.00 },
            ["gemini-2.5-flash"]   = new double[] { 0.40,  1.60 }
        };

        /// <summary>Cost in dollars for a call, or null when the model's price isn't in the table.</summary>
        public static double? Cost(string model, int inputTokens, int outputTokens)
        {
            double[] p;
            // The lookup ignores case. A null or unknown model gives null, so callers show tokens
            // only.
            if (model == null || !table.TryGetValue(model, out p)) return null;
            // Example: prices of 2.00 and 10.00 with 1000 input and 500 output tokens give (2000 +
            // 5000) / 1000000 = 0.007 dollars.
            return (inputTokens * p[0] + outputTokens * p[1]) / 1000000;
        }

        /// <summary>"~$0.04 · 1.2k tokens" or just the token count.</summary>
        public static string Format(string model, int inputTokens, int outputTokens)
        {
            string tokens = Tok(inputTokens + outputTokens) + " tokens";
            double? cost = Cost(model, inputTokens, outputTokens);
            // Costs below 0.1 get three decimals so small calls don't print as 0.00: 0.007 with
            // 1500 tokens becomes "~$0.007 · 1.5k tokens".
            return cost == null ? tokens
                : "~$" + cost.Value.ToString(cost.Value < 0.1 ? "F3" : "F2", CultureInfo.InvariantCulture) + " · " + tokens;
        }

        private static string Tok(int n)
        {
            if (n < 1000) return n.ToString(CultureInfo.InvariantCulture);
            double k = n / 1000.0;
            // Thousands get one optional decimal, so 1234 gives "1.2k"; from 100000 up there is
            // none, so 250000 gives "250k".
            return k.ToString(n >= 100000 ? "0" : "0.#", CultureInfo.InvariantCulture) + "k";
        }
    }
}
