/*
 * Renders chat entries as a Markdown, plain-text or standalone HTML transcript. Each format writes
 * a header per entry with the role, an optional note and an invariant timestamp, then the entry
 * text. The role strings steer formatting: text from You is treated as SQL. Other text keeps its
 * own Markdown, or in HTML is split by AnswerParser into code blocks and single lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;

using RalteRix;

namespace RalteRix.Core
{
    public sealed class ChatEntry
    {
        public string Role;        // "You" / "ralterix"
        public string Text;
        public string Note;        // e.g. the data-sharing note
        /// <summary>
        /// Stamped with local time when the entry is created, and every export prints it as
        /// yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public DateTime Time = DateTime.Now;
    }

    /// <summary>
    /// Exports a conversation as Markdown, HTML or plain text. Code/SQL is preserved verbatim.
    /// </summary>
    public static class ChatExport
    {
        public static string ToMarkdown(IEnumerable<ChatEntry> entries, string title)
        {
            var sb = new StringBuilder("# ").Append(title).Append("\n\n");
            foreach (var e in entries)
            {
                // Title, role and note go in unescaped, so any Markdown characters in them take
                // effect.
                sb.Append("**").Append(e.Role).Append("**")
                    .Append(e.Note != null ? " _(" + e.Note + ")_" : "")
                    .Append(" &middot; ")
                    .Append(e.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append("\n\n");
                // user text is shown as-is (it IS literally code/SQL); assistant text keeps its own markdown
                sb.Append(e.Role == "You" ? "```sql\n" + e.Text.TrimEnd() + "\n```" : e.Text.TrimEnd())
                 .Append("\n\n---\n\n");
            }
            return sb.ToString();
        }

        /// <summary>Timestamped, role-labelled transcript for the PLAIN (no HTML) export.</summary>
        public static string ToText(IEnumerable<ChatEntry> entries, string title)
        {
            // The underline follows the title length up to 60 characters, so a 10-character title
            // gets ten equals signs.
            var sb = new StringBuilder(title).Append("\n").Append(new string('=', Math.Min(60, title.Length))).Append("\n\n");
            // Backticks are stripped from each text, so code fences and inline-code marks
            // disappear but their contents stay.
            foreach (var e in entries)
                sb.Append('[').Append(e.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append("] ")
                  .Append(e.Role).Append(e.Note != null ? " (" + e.Note + ")" : "").Append(": ")
                  .Append(e.Text.Replace("```", "").Replace("`", "").Trim()).Append("\n\n");
            return sb.ToString();
        }

        public static string ToHtml(IEnumerable<ChatEntry> entries, string title)
        {
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(title)).Append("</title>")
              .Append("<style>body{font-family:Segoe UI,Arial;max-width:860px;margin:28px auto;color:#1e293b;line-height:1.55}")
              .Append("h1{color:#4167c6;border-bottom:2px solid #dbe4f4;padding-bottom:6px}")
              .Append("h2{font-size:14px;margin:18px 0 4px;color:#4167c6;border-top:1px solid #eef2f9;padding-top:10px}")
              .Append(".note{color:#64748b;font-weight:400;font-size:12px}")
              .Append(".q{color:#475569;font-size:13px;background:#f1f5ff;border-left:3px solid #4167c6;padding:6px 10px;white-space:pre-wrap}")
              .Append("pre{background:#0d1117;color:#c9d1d9;padding:10px;border-radius:6px;overflow-x:auto;font-family:Consolas;font-size:12.5px}")
              .Append(".a{background:#fbfcfe;border:1px solid #e3e9f5;padding:10px 12px;border-radius:6px}</style></head><body>")
              .Append("<h1>").Append(WebUtility.HtmlEncode(title)).Append("</h1>");
            foreach (var e in entries)
            {
                // Only ralterix entries get the boxed a style; You and any other role get an empty
                // class.
                sb.Append("<div class=\"").Append(e.Role == "ralterix" ? "a" : "").Append("\"><div class=\"note\">")
                    .Append(WebUtility.HtmlEncode(e.Role))
                    .Append(e.Note != null ? " &middot; " + WebUtility.HtmlEncode(e.Note) : "")
                    .Append(" &middot; ").Append(e.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append("</div>");
                // User text goes into a single pre block after HTML encoding, so its line breaks
                // and spacing are kept.
                if (e.Role == "You") sb.Append("<pre>").Append(WebUtility.HtmlEncode(e.Text)).Append("</pre>");
                else
                {
                    foreach (var part in AnswerParser.Split(e.Text))
                    {
                        // Code parts are encoded inside pre; other parts are split into lines
                        // after CRLF is normalised, and each line becomes its own div.
                        if (part.IsCode) sb.Append("<pre>").Append(WebUtility.HtmlEncode(part.Text)).Append("</pre>");
                        else
                            foreach (var ln in part.Text.Replace("\r\n", "\n").Split('\n'))
                                sb.Append("<div>").Append(Paragraph(ln)).Append("</div>");
                    }
                }
                sb.Append("</div>");
            }
            return sb.Append("</body></html>").ToString();
        }

        static string Paragraph(string line)
        {
            // Encodes first, then turns backtick spans into code and double-asterisk spans into
            // strong; encoding leaves backticks and asterisks alone, so the patterns still match
            // while any tag typed in the text stays escaped.
            string t = WebUtility.HtmlEncode(line);
            t = Regex.Replace(t, @"`([^`]+)`", "<code>$1</code>");
            t = Regex.Replace(t, @"\*\*([^*]+)\*\*", "<strong>$1</strong>");
            // An empty line becomes a non-breaking space so its div keeps a line's height.
            return t.Length == 0 ? "&nbsp;" : t;
        }
    }
}
