/*
 * Splits a script into tokens with comments removed, then finds scopes from GO tokens and from the
 * statement numbers returned by SqlContextAnalyzer.AssignStatements. Renaming takes two calls:
 * FindRenameTarget collects every span of one variable in its batch or one alias in its statement,
 * and Rename turns those spans into edits ordered from the end of the text backwards.
 * FindUnusedVariables, StatementAt and Outline each walk the same token list on their own and
 * report character offsets with 1-based line numbers. The two SQL constants are catalog queries
 * and share no state with the methods.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>What Rename Symbol acts on: a variable (whole batch), an alias (its scope), or nothing.</summary>
    public sealed class RenameTarget
    {
        public RenameKind Kind;
        public string Name;
        /// <summary>
        /// Character spans of each occurrence; Rename reads them to build edits and does not change
        /// this list.
        /// </summary>
        public List<TextChange> Spans = new List<TextChange>();
        /// <summary>
        /// Only a label: variables are collected across the whole span between GO tokens, aliases
        /// within one statement number.
        /// </summary>
        public string Scope { get { return Kind == RenameKind.Variable ? "batch" : "statement"; } }
    }

    /// <summary>An informational result row: unused variables, statement outline, missing objects.</summary>
    public sealed class Finding
    {
        /// <summary>
        /// Line is 1-based, while Start and Length are character offsets into the text that was
        /// scanned.
        /// </summary>
        public int Line { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
        public string Item { get; set; }
        public string Detail { get; set; }
        public FindingKind Kind { get; set; }
        public override string ToString() { return "L" + Line + "  " + Item + "  " + Detail; }
    }

    /// <summary>Understanding-the-whole-script features: rename, unused variables, outline, dependencies.</summary>
    public static class Refactor
    {
        /// <summary>
        /// Lists references that resolve to no object: it drops temp tables and variables, names
        /// found in the referencing object's schema or in dbo, type names, names matching any
        /// synonym, cross-server or cross-database names, and system-shipped referencing objects.
        /// </summary>
        public const string InvalidObjectsSql =
@"
SELECT DISTINCT OBJECT_SCHEMA_NAME(d.referencing_id) AS SchemaName, OBJECT_NAME(d.referencing_id) AS ObjectName, o.type_desc,
       ISNULL(d.referenced_schema_name, '') AS MissingSchema, d.referenced_entity_name AS MissingName
FROM sys.sql_expression_dependencies d
JOIN sys.objects o ON o.object_id = d.referencing_id
WHERE d.referenced_id IS NULL AND d.is_ambiguous = 0 AND d.referenced_class = 1
  AND d.referenced_server_name IS NULL AND d.referenced_database_name IS NULL
  AND d.referenced_entity_name NOT LIKE '#%' AND d.referenced_entity_name NOT LIKE '@%'
  AND OBJECT_ID(QUOTENAME(ISNULL(d.referenced_schema_name, OBJECT_SCHEMA_NAME(d.referencing_id))) + '.' + QUOTENAME(d.referenced_entity_name)) IS NULL
  AND OBJECT_ID(QUOTENAME('dbo') + '.' + QUOTENAME(d.referenced_entity_name)) IS NULL
  AND TYPE_ID(d.referenced_entity_name) IS NULL
  AND NOT EXISTS (SELECT 1 FROM sys.synonyms s WHERE s.name = d.referenced_entity_name)
  AND o.is_ms_shipped = 0
ORDER BY 1, 2;";

        public const string DependenciesSql =
@"
SELECT 'Used by' AS Direction, OBJECT_SCHEMA_NAME(d.referencing_id) AS SchemaName, OBJECT_NAME(d.referencing_id) AS ObjectName, o.type_desc
FROM sys.sql_expression_dependencies d JOIN sys.objects o ON o.object_id = d.referencing_id
WHERE d.referenced_id = OBJECT_ID(@name)
UNION
SELECT 'Uses', ISNULL(d.referenced_schema_name, OBJECT_SCHEMA_NAME(d.referenced_id)), d.referenced_entity_name, ISNULL(r.type_desc, CASE WHEN d.referenced_id IS NULL THEN 'MISSING' ELSE '' END)
FROM sys.sql_expression_dependencies d LEFT JOIN sys.objects r ON r.object_id = d.referenced_id
WHERE d.referencing_id = OBJECT_ID(@name) AND d.referenced_class = 1
ORDER BY 1 DESC, 2, 3;";

        private static List<SqlToken> SignificantTokens(string text)
        {
            return SqlLexer.Tokenize(text ?? "").Where(t => t.Kind != TokenKind.Comment).ToList();
        }

        private static int LineOf(string text, int charIndex)
        {
            int line = 1;
            for (int i = 0; i < charIndex && i < text.Length; i++) if (text[i] == '\n') line++;
            return line;
        }

        /// <summary>Statement scope: from the previous GO (exclusive) to the next GO (exclusive).</summary>
        private static void StatementBounds(List<SqlToken> toks, int i, out int from, out int to)
        {
            // Despite the name this finds a batch: in [X, GO, Y, Z, GO] with i = 3, from moves
            // back to 2 and to stops at the GO at 4, which is excluded.
            from = i; while (from > 0 && !toks[from - 1].IsGo) from--;
            to = i; while (to < toks.Count && !toks[to].IsGo) to++;
        }

        private static int TokenContaining(List<SqlToken> toks, int caret)
        {
            for (int i = 0; i < toks.Count; i++)
                if (toks[i].Start <= caret && caret <= toks[i].End && (toks[i].IsIdentifier || toks[i].Kind == TokenKind.Variable)) return i;
            return -1;
        }

        public static RenameTarget FindRenameTarget(string text, int caret)
        {
            var toks = SignificantTokens(text);
            int i = TokenContaining(toks, caret);
            if (i < 0) return null;
            var t = toks[i];

            if (t.Kind == TokenKind.Variable)
            {
                // Returns null so that @@ names can never be renamed.
                if (t.Text.StartsWith("@@", System.StringComparison.Ordinal)) return null; // system variable
                int from, to; StatementBounds(toks, i, out from, out to);
                var target = new RenameTarget { Kind = RenameKind.Variable, Name = t.Text };
                // Matches ignore case, so @Total and @total are renamed together anywhere in the
                // batch.
                for (int k = from; k < to; k++)
                    if (toks[k].Kind == TokenKind.Variable && string.Equals(toks[k].Text, t.Text, System.StringComparison.OrdinalIgnoreCase))
                        target.Spans.Add(new TextChange { Start = toks[k].Start, Length = toks[k].Length });
                return target;
            }

            var ctx = SqlContextAnalyzer.Analyze(text, caret);
            string name = t.Value;
            // Renames only names that the context analyser reports as an alias of a table at the
            // caret.
            if (!ctx.Tables.Any(tb => tb.Alias != null && string.Equals(tb.Alias, name, System.StringComparison.OrdinalIgnoreCase))) return null;
            int[] stmt = SqlContextAnalyzer.AssignStatements(toks);
            int statement = stmt[i];
            var tgt = new RenameTarget { Kind = RenameKind.Alias, Name = name };
            for (int k = 0; k < toks.Count; k++)
            {
                // Only identifiers with the same statement number as the caret token are
                // considered; GO tokens and other kinds are skipped.
                if (stmt[k] != statement || toks[k].IsGo || !toks[k].IsIdentifier || !string.Equals(toks[k].Value, name, System.StringComparison.OrdinalIgnoreCase)) continue;
                // True for the qualifier in alias.column: the name is followed by a dot and is not
                // itself the middle of a dotted chain such as a.b.c.
                bool declaration = k + 1 < toks.Count && toks[k + 1].Kind == TokenKind.Dot && (k == 0 || toks[k - 1].Kind != TokenKind.Dot);
                var prev = k > 0 ? toks[k - 1] : null;
                // Catches the spot where the alias is introduced: not followed by a dot, and
                // placed after AS, after a closing parenthesis of a derived table, or after a
                // non-reserved identifier such as the table name in "FROM Orders o".
                bool usage = prev != null && !(k + 1 < toks.Count && toks[k + 1].Kind == TokenKind.Dot)
                             && (prev.IsWord("AS") || prev.Kind == TokenKind.CloseParen
                                 || (prev.IsIdentifier && !System.Linq.Enumerable.Contains(SqlKeywords.Reserved, prev.Text.ToUpperInvariant())));
                if (declaration || usage) tgt.Spans.Add(new TextChange { Start = toks[k].Start, Length = toks[k].Length });
            }
            // Returns null when no occurrence fits either pattern, so callers never get an empty
            // target.
            return tgt.Spans.Count > 0 ? tgt : null;
        }

        /// <summary>Computes the renames to apply within the target's scope; caller applies them end-to-start.</summary>
        public static List<TextChange> Rename(RenameTarget target, string newName)
        {
            // A null name becomes empty, which then fails the variable check below ("@" is too
            // short) or throws "Empty name." for aliases.
            newName = (newName ?? "").Trim();
            if (target.Kind == RenameKind.Variable)
            {
                // Adds the sigil when the user leaves it out, so "total" becomes "@total" before
                // it is checked.
                if (!newName.StartsWith("@", System.StringComparison.Ordinal)) newName = "@" + newName;
                // Rejects "@" on its own, @@ names, any character that SqlLexer.IsIdentChar
                // refuses, and a digit straight after the @.
                if (newName.Length < 2 || newName.StartsWith("@@", System.StringComparison.Ordinal) || newName.Skip(1).Any(c => !SqlLexer.IsIdentChar(c)) || char.IsDigit(newName[1])) throw new System.ArgumentException("Not a valid variable name.");
            }
            else
            {
                if (newName.Length == 0) throw new System.ArgumentException("Empty name.");
                // Strips surrounding brackets first so that "[x]" and "x" are treated the same
                // before quoting is applied again when needed.
                newName = SqlLexer.QuoteIfNeeded(newName.Trim('[', ']'));
            }
            // Sorting from the highest Start down means applying an edit never moves the offsets
            // of edits still to come; every edit gets the same new text.
            return target.Spans.OrderByDescending(s => s.Start).Select(s => new TextChange { Start = s.Start, Length = s.Length, Text = newName }).ToList();
        }

        /// <summary>Declared variables that are never referenced — dead code worth deleting.</summary>
        public static List<Finding> FindUnusedVariables(string text)
        {
            var toks = SignificantTokens(text);
            var found = new List<Finding>();
            // Statement number of each token, used to find the first token of the statement that
            // holds a given variable.
            var paramOf = SqlContextAnalyzer.AssignStatements(toks);
            int from = 0;
            while (from < toks.Count)
            {
                int to;
                StatementBounds(toks, from, out from, out to);
                var declared = new Dictionary<string, SqlToken>(System.StringComparer.OrdinalIgnoreCase);
                var used = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                var assignedInDeclare = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                // Figure out where a procedure or view definition in this batch begins: after the first CREATE or ALTER
                // of a PROCEDURE or VIEW, at its top-level AS or BEGIN. All variables before it are the definition's parameters.
                var firstTokenOfStatement = new Dictionary<int, int>();
                // Maps each statement number to its first token index within this batch.
                for (int i = from; i < to; i++) if (!firstTokenOfStatement.ContainsKey(paramOf[i])) firstTokenOfStatement[paramOf[i]] = i;
                int definitionStart = -1;
                for (int i = from; i + 1 < to; i++)
                {
                    if (!toks[i].IsWord("CREATE") && !toks[i].IsWord("ALTER")) continue;
                    // The range is capped so it never runs past the batch: at most the three
                    // tokens after CREATE or ALTER are checked for PROCEDURE, PROC or VIEW.
                    if (!Enumerable.Range(i + 1, System.Math.Min(3, to - i - 1)).Any(x => toks[x].IsWord("PROCEDURE") || toks[x].IsWord("VIEW") || toks[x].IsWord("PROC"))) continue;
                    int depth = 0;
                    for (int x = i + 1; x < to; x++)
                    {
                        if (toks[x].Kind == TokenKind.OpenParen) depth++;
                        else if (toks[x].Kind == TokenKind.CloseParen) depth--;
                        else if (depth == 0 && (toks[x].IsWord("AS") || toks[x].IsWord("BEGIN"))) { definitionStart = x; break; }
                    }
                    // Only the first CREATE or ALTER followed by PROCEDURE, PROC or VIEW is
                    // examined; definitionStart stays -1 when no top-level AS or BEGIN follows it.
                    break;
                }
                for (int i = from; i < to; i++)
                {
                    var t = toks[i];
                    if (t.Kind != TokenKind.Variable || t.Text.StartsWith("@@", System.StringComparison.Ordinal)) continue;
                    var prev = i > from ? toks[i - 1] : null;
                    var next = i + 1 < to ? toks[i + 1] : null;
                    // Counts as a declaration when its statement starts with FOR, the variable
                    // comes right after FOR or a comma, and parentheses between the statement
                    // start and the variable are balanced.
                    bool forLoopDeclaration = toks[firstTokenOfStatement[paramOf[i]]].IsWord("FOR") && prev != null && (prev.IsWord("FOR") || prev.Kind == TokenKind.Comma)
                                               && DepthAt(toks, firstTokenOfStatement[paramOf[i]], i) == 0;
                    // Any variable before the definition's AS or BEGIN that follows a comma, an
                    // opening parenthesis or an identifier (such as the procedure name) is treated
                    // as a parameter.
                    bool procParam = definitionStart > i && prev != null && (prev.Kind == TokenKind.Comma || prev.Kind == TokenKind.OpenParen || prev.IsIdentifier)
                                     && !(prev.Kind == TokenKind.Operator);
                    // Only tokens that reach this line or the DECLARE line below become candidates;
                    // the first occurrence is kept as the position reported.
                    if (forLoopDeclaration || procParam) { if (!declared.ContainsKey(t.Text)) declared[t.Text] = t; continue; }
                    // Assignment targets are =, +=, -=, *= and /= after SET, SELECT or a comma, as
                    // in "SET @n = 1".
                    bool simpleAssign = next != null && next.Kind == TokenKind.Operator && (next.Text == "=" || (next.Text.Length == 2 && next.Text[1] == '=' && "+-*/".IndexOf(next.Text[0]) >= 0))
                                        && prev != null && (prev.IsWord("SET") || prev.IsWord("SELECT") || prev.Kind == TokenKind.Comma);
                    bool insideDeclare = prev != null && (prev.IsWord("DECLARE") || prev.Kind == TokenKind.Comma) && Enumerable.Range(firstTokenOfStatement[paramOf[i]], i - firstTokenOfStatement[paramOf[i]]).Any(x => toks[x].IsWord("DECLARE"));
                    // A variable named in a DECLARE becomes a candidate like the ones above. When
                    // the next token is two characters long, as with "SET @n += 1", the variable
                    // is also counted as read because the old value is used.
                    if (insideDeclare) { if (!declared.ContainsKey(t.Text)) declared[t.Text] = t; }
                    else if (simpleAssign) { assignedInDeclare.Add(t.Text); if (next != null && next.Text.Length == 2) used.Add(t.Text); }
                    else used.Add(t.Text);
                }
                // Unused items assigned somewhere are reported as AssignedNotRead, others as
                // Unused; the Detail says parameter when the item sits before the definition start.
                foreach (var d in declared.Values)
                {
                    if (used.Contains(d.Text)) continue;
                    found.Add(new Finding
                    {
                        Line = LineOf(text, d.Start), Start = d.Start, Length = d.Length, Item = d.Text,
                        Kind = assignedInDeclare.Contains(d.Text) ? FindingKind.AssignedNotRead : FindingKind.Unused,
                        Detail = (definitionStart > 0 && d.Start < toks[definitionStart].Start ? "Unused parameter" : "Unused variable")
                                 + (assignedInDeclare.Contains(d.Text) ? " (assigned but never read)" : "")
                    });
                }
                // Skips the GO token at index to; when to equals the token count the loop ends.
                from = to + 1;
            }
            // Results from all batches are merged and sorted by position in the text.
            return found.OrderBy(f => f.Start).ToList();
        }

        /// <summary>Paren depth at statement index <c>upTo</c>, relative to the first token of the statement (index <c>from</c>).</summary>
        private static int DepthAt(List<SqlToken> toks, int from, int upTo)
        {
            int depth = 0;
            // The result can go below zero when closing parentheses outnumber opening ones.
            for (int i = from; i < upTo; i++)
            {
                if (toks[i].Kind == TokenKind.OpenParen) depth++;
                else if (toks[i].Kind == TokenKind.CloseParen) depth--;
            }
            return depth;
        }

        /// <summary>The statement the caret sits in — what Ctrl+Enter executes.</summary>
        public static TextChange StatementAt(string text, int caret)
        {
            var toks = SignificantTokens(text);
            if (toks.Count == 0) return null;
            int[] stmt = SqlContextAnalyzer.AssignStatements(toks);
            // Use the last token that starts at or before the caret; after a semicolon, a following statement
            // on the caret's line takes over.
            int idx = -1;
            // Keeps the last token whose start is at or before the caret.
            for (int i = 0; i < toks.Count; i++) { if (toks[i].Start > caret) break; idx = i; }
            if (idx < 0) idx = 0; // caret is before any token: attach to the first one
            // Moves forward from a GO, or from a semicolon the caret has passed when the next
            // statement starts on the caret's line: in "SELECT 1; SELECT 2" with the caret after
            // the semicolon, the second SELECT is chosen.
            if (toks[idx].IsGo || (toks[idx].Kind == TokenKind.Semicolon && toks[idx].End < caret && idx + 1 < toks.Count && !toks[idx + 1].IsGo && LineOf(text, toks[idx + 1].Start) == LineOf(text, caret)))
                idx = System.Math.Min(toks.Count - 1, idx + 1);
            // Also covers two GO tokens in a row, and a final GO that the Min clamp leaves in
            // place.
            if (toks[idx].IsGo) return null; // caret is on a GO line (start of a batch): nothing to execute
            int s = stmt[idx];
            // Widens the span over neighbouring tokens that share the statement number, stopping
            // at GO.
            int from = idx, to = idx;
            while (from > 0 && stmt[from - 1] == s && !toks[from - 1].IsGo) from--;
            while (to + 1 < toks.Count && stmt[to + 1] == s && !toks[to + 1].IsGo) to++;
            while (from < to && toks[from].Kind == TokenKind.Semicolon) from++;
            // The span runs from the first token's start to the last token's end; Text is left
            // unset because only the range is used.
            return new TextChange { Start = toks[from].Start, Length = toks[to].End - toks[from].Start };
        }

        /// <summary>Statement-by-statement outline: every statement with its first line and opening words.</summary>
        public static List<Finding> Outline(string text)
        {
            var found = new List<Finding>();
            var toks = SignificantTokens(text);
            int[] stmt = SqlContextAnalyzer.AssignStatements(toks);
            int batchNo = 1;
            int i = 0;
            while (i < toks.Count)
            {
                // Batch numbers start at 1 and rise with each GO, for the "GO n." prefix added
                // from the second batch on.
                if (toks[i].IsGo) { batchNo++; i++; continue; }
                int s = stmt[i];
                int from = i;
                while (i < toks.Count && stmt[i] == s && !toks[i].IsGo) i++;
                int to = i - 1;
                // Skip leading semicolons.
                while (from <= to && toks[from].Kind == TokenKind.Semicolon) from++;
                // A statement made only of semicolons adds nothing; i has already moved past it.
                if (from > to) continue;
                string verb = toks[from].Kind == TokenKind.Word ? toks[from].Text.ToUpperInvariant() : "";
                // A TRY statement is listed only when the next token is BEGIN, CATCH or END; THROW
                // and RAISERROR statements are never listed.
                if (verb == "TRY" && (from >= to || !(toks[from + 1].IsWord("BEGIN") || toks[from + 1].IsWord("CATCH") || toks[from + 1].IsWord("END")))) continue;
                if (verb == "THROW" || verb == "RAISERROR") continue;
                string head = text.Substring(toks[from].Start, toks[to].End - toks[from].Start);
                // Uses the first statement kind that SqlRisk.Analyze reports for this text and
                // falls back to the upper-cased first word, which is empty when that token is not
                // a word.
                string kind = System.Linq.Enumerable.FirstOrDefault((SqlRisk.Analyze(head).Statements)) ?? verb;
                if (kind.EndsWith("JOIN", System.StringComparison.Ordinal)) kind = verb; // "LEFT JOIN x" => SELECT dominates, it's a SELECT
                // Collapses all whitespace in the full statement to single spaces; the Detail then
                // keeps the first 90 characters and adds an ellipsis.
                string firstLine = System.Text.RegularExpressions.Regex.Replace(head, @"\s+", " ").Trim();
                found.Add(new Finding
                {
                    Line = LineOf(text, toks[from].Start), Start = toks[from].Start, Length = toks[to].End - toks[from].Start,
                    Item = kind, Detail = (batchNo > 1 ? "GO " + batchNo.ToString() + ".  " : "") + (firstLine.Length > 90 ? firstLine.Substring(0, 90) + "…" : firstLine)
                });
            }
            return found;
        }
    }
}
