/*
 * Splits a model answer into ordered text and fenced-code parts, so prose and code blocks can be
 * handled apart, and IsSql picks out the code parts tagged as SQL or untagged.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using RalteRix.Core;

namespace RalteRix.Core
{
    /// <summary>Un morceau de réponse : du texte ou un bloc code.</summary>
    public sealed class AnswerPart
    {
        public bool IsCode;
        public string Language;   // 'sql', 'sqlite', 'tsql', 'mssql', ...
        public string Text;
    }

    public static class AnswerParser
    {
        /// <summary>Découper une réponse en blocs (texte / code fencé).</summary>
        public static List<AnswerPart> Split(string answer)
        {
            List<AnswerPart> parts = new List<AnswerPart>();
            if (string.IsNullOrEmpty(answer)) return parts;

            // last marks the end of the previous fence, so the text between fences is emitted in
            // order.
            int last = 0;
            foreach (Match m in Fence.Matches(answer))
            {
                if (m.Index > last)
                    AddText(parts, answer.Substring(last, m.Index - last));

                // The language tag is lower-cased so IsSql can compare exactly, and line breaks
                // before the closing fence are dropped.
                parts.Add(new AnswerPart
                {
                    IsCode = true,
                    Language = m.Groups[1].Value.ToLowerInvariant(),
                    Text = m.Groups[2].Value.TrimEnd('\r', '\n')
                });
                last = m.Index + m.Length;
            }
            if (last < answer.Length)
                AddText(parts, answer.Substring(last));
            return parts;
        }

        private static void AddText(List<AnswerPart> parts, string raw)
        {
            // Only outer line breaks are trimmed, which keeps indentation; whitespace-only text is
            // dropped.
            string t = raw.Trim('\r', '\n');
            if (t.Trim().Length > 0)
                parts.Add(new AnswerPart { Text = t });
        }

        /// <summary>Le bloc est-il du SQL exécutable ? (contrairement à du C#, du MCP, etc.)</summary>
        public static bool IsSql(AnswerPart p)
        {
            // An untagged fence counts as SQL.
            return p.IsCode && (p.Language == "" || p.Language == "sql" || p.Language == "sqlite"
                            || p.Language == "mssql" || p.Language == "tsql");
        }

        /// <summary>
        /// Group 1 takes the word after the opening backticks, and the rest of that line is
        /// skipped. Singleline lets the lazy group 2 span lines up to the first closing backticks,
        /// and an unclosed fence never matches, so it stays in the text.
        /// </summary>
        private static readonly Regex Fence = new Regex(
            @"```(\w*)[^\n`]*\n(.*?)```", RegexOptions.Singleline | RegexOptions.Multiline);
    }
}
