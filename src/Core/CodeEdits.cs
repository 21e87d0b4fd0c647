/*
 * Computes the text edits behind the editor's SQL commands and returns them as TextChange lists,
 * or for the line commands as a rewritten string. Each token-based command lexes the whole text
 * with comments dropped and edits only tokens lying fully inside the from–to selection. Changes
 * are sorted by descending Start so Apply can splice them back to front. Before returning, Verify
 * applies the changes and compares the old and new text with a per-command equality, throwing
 * InvalidOperationException on a mismatch; QualifyObjectNames returns its changes without this
 * check. AddCommas and AddQuotesAndCommas work on plain lines through MapLines instead of tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>코드 명령 — 키워드 대소문자, 세미콜론, 개체 한정자, 대괄호, 콤마.</summary>
    public static class CodeEdits
    {
        /// <summary>
        /// Case-insensitive set. ApplyCasing recases a word as a data type only when
        /// IsDataTypePosition also holds for it.
        /// </summary>
        public static readonly HashSet<string> DataTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "bigint", "binary", "bit", "char", "cursor", "date", "datetime", "datetime2", "datetimeoffset",
            "decimal", "float", "geography", "geometry", "hierarchyid", "image", "int", "money", "nchar",
            "ntext", "numeric", "nvarchar", "real", "smalldatetime", "smallint", "smallmoney", "sql_variant",
            "sysname", "table", "text", "time", "timestamp", "tinyint", "uniqueidentifier", "varbinary",
            "varchar", "xml"
        };

        /// <summary>
        /// Case-insensitive copies of the SqlKeywords lists, so that membership tests ignore the
        /// case of the word being checked.
        /// </summary>
        static readonly HashSet<string> ReservedSet = new HashSet<string>(SqlKeywords.Reserved, StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> FunctionSet = new HashSet<string>(SqlKeywords.Functions, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Words cased like keywords and excluded from bracketing and data-type detection. Under
        /// OrdinalIgnoreCase the upper- and lower-case duplicates collapse into one entry.
        /// </summary>
        static readonly HashSet<string> Pseudo = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "INSERTED", "DELETED", "inserted", "deleted", "default", "NEXT", "PATH", "exist", "modify", "value", "query"
        };

        /// <summary>
        /// A statement whose last word is in this set is treated as unfinished and gets no
        /// semicolon.
        /// </summary>
        static readonly HashSet<string> StatementContinuers = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "AS", "ON", "AND", "DECLARE", "default", "NEXT"
        };

        /// <summary>
        /// The plain word just before a name that makes the name a candidate for schema
        /// qualification or bracketing.
        /// </summary>
        static readonly HashSet<string> QualifyStarters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "from", "into", "update", "join"
        };

        /// <summary>
        /// Invariant casing keeps the result independent of the machine culture. Any WordCase other
        /// than Lower or Upper returns the word unchanged.
        /// </summary>
        static string ChangeCase(string word, WordCase wordCase)
        {
            switch (wordCase)
            {
                case WordCase.Lower: return word.ToLowerInvariant();
                case WordCase.Upper: return word.ToUpperInvariant();
                default: return word;
            }
        }

        /// <summary>
        /// Dropping comments makes the previous and next neighbours skip over comments, and it
        /// keeps comments from ever being edited.
        /// </summary>
        static List<SqlToken> Tokens(string text) => SqlLexer.Tokenize(text).Where(t => t.Kind != TokenKind.Comment).ToList();

        static List<TextChange> Descending(IEnumerable<TextChange> changes) => changes.OrderByDescending(ch => ch.Start).ToList();

        /// <summary>
        /// Applying the changes from the highest Start down means no splice shifts the offsets of
        /// changes still to come. For example, "ab" with {0,1,"X"} and {1,1,"YY"} gives "aYY" and
        /// then "XYY". Overlapping changes are not handled.
        /// </summary>
        public static string Apply(string text, IEnumerable<TextChange> changes)
        {
            var sb = new System.Text.StringBuilder(text);
            foreach (var ch in Descending(changes))
                sb.Remove(ch.Start, ch.Length).Insert(ch.Start, ch.Text);
            return sb.ToString();
        }

        /// <summary>[키워드 대소문자] — 선택 영역(문자 단위)의 알려진 단어를 규칙에 따라 바꾼다.
        /// 주석은 건드리지 않으며, @변수도 WordCase.Functions 규칙을 따른다.
        /// 식별자는 예약어·함수·데이터 형식 목록에 있는 것만 대상으로 한다.</summary>
        public static List<TextChange> ApplyCasing(string text, int from, int to, CasingOptions options)
        {
            List<SqlToken> tokens = Tokens(text);
            List<TextChange> changes = new List<TextChange>();
            for (int i = 0; i < tokens.Count; i++)
            {
                SqlToken token = tokens[i];
                // A token that straddles either edge of the selection is skipped.
                if (token.Start < from || token.End > to) continue;
                SqlToken previous = i > 0 ? tokens[i - 1] : null;
                SqlToken next = i + 1 < tokens.Count ? tokens[i + 1] : null;
                string changed = null;

                // Variables take the Functions case option.
                if (token.Kind == TokenKind.Variable && token.Text.StartsWith("@", StringComparison.Ordinal))
                    changed = ChangeCase(token.Text, options.Functions);
                else if (token.Kind == TokenKind.Word)
                {
                    // && binds tighter than ||, so a dot on either side skips the token. This way
                    // both parts of dbo.Orders stay as written.
                    if (previous != null && previous.Kind == TokenKind.Dot || next != null && next.Kind == TokenKind.Dot)
                        continue; // 개체 이름 부분은 대상에서 제외한다
                    bool call = next != null && next.Kind == TokenKind.OpenParen;
                    // The checks run in a fixed order: data type, then function (only when '('
                    // follows), then keyword. In CAST(x AS int), "int" follows AS and takes the
                    // DataTypes option.
                    if (IsDataTypePosition(tokens, i) && DataTypes.Contains(token.Text)) changed = ChangeCase(token.Text, options.DataTypes);
                    else if (call && FunctionSet.Contains(token.Text)) changed = ChangeCase(token.Text, options.Functions);
                    else if (ReservedSet.Contains(token.Text) || Pseudo.Contains(token.Text)) changed = ChangeCase(token.Text, options.Keywords);
                }
                // A change is recorded only when it alters the text, so an already-correct word
                // produces no edit.
                if (changed != null && changed != token.Text)
                    changes.Add(new TextChange { Start = token.Start, Length = token.Length, Text = changed });
            }
            changes = Descending(changes);
            // The recased text must still pass SqlLayoutFormatter.SameTokens, or the whole command
            // throws.
            Verify(text, changes, "대소문자 변환", SqlLayoutFormatter.SameTokens);
            return changes;
        }

        static bool IsDataTypePosition(List<SqlToken> tokens, int index)
        {
            SqlToken prev = index > 0 ? tokens[index - 1] : null;
            if (prev == null) return false;
            if (prev.Kind == TokenKind.Variable) return true;
            if (prev.IsWord("AS")) return true;
            if (prev.IsWord("EXEC")) return IsInsideCall(tokens, index, "INSERT", "CREATE");
            if (prev.Kind == TokenKind.OpenParen && index >= 2 && (tokens[index - 2].IsWord("CAST") || tokens[index - 2].IsWord("CONVERT"))) return true;
            if (prev.IsIdentifier && !ReservedSet.Contains(prev.Text) && !Pseudo.Contains(prev.Text) && index >= 2
                && (tokens[index - 2].Kind == TokenKind.OpenParen || tokens[index - 2].Kind == TokenKind.Comma)) return true;
            return false;
        }

        /// <summary>
        /// Scans backwards and counts closing parentheses as depth, so nested pairs are skipped.
        /// The first '(' met at depth 0 is the enclosing one, and the word before it is compared
        /// with names. In "INSERT ( EXEC int", scanning back from "int" reaches '(' at depth 0, and
        /// INSERT precedes it.
        /// </summary>
        static bool IsInsideCall(List<SqlToken> tokens, int index, params string[] names)
        {
            int depth = 0;
            for (int i = index - 1; i >= 0; i--)
            {
                if (tokens[i].Kind == TokenKind.CloseParen) depth++;
                else if (tokens[i].Kind == TokenKind.OpenParen)
                {
                    if (depth == 0) return i > 0 && names.Any(word => tokens[i - 1].IsWord(word));
                    depth--;
                }
            }
            return false;
        }

        /// <summary>[문장 구분자 삽입] — 선택 영역에서 세미콜론이 빠진 문장 끝마다 ' ;'을 붙인다.
        /// 이미 세미콜론이 있거나 이음 단어로 끝나는 문장은 건드리지 않는다.</summary>
        public static List<TextChange> InsertSemicolons(string text, int from, int to)
        {
            List<SqlToken> tokens = Tokens(text);
            // Gives the statement number of each token. Statements are the token runs that share a
            // number.
            int[] statement = SqlContextAnalyzer.AssignStatements(tokens);
            List<TextChange> changes = new List<TextChange>();
            int i = 0;
            while (i < tokens.Count)
            {
                int st = statement[i];
                int start = i;
                while (i < tokens.Count && statement[i] == st && !tokens[i].IsGo && tokens[i].Kind != TokenKind.Semicolon) i++;
                int end = i - 1;
                // True only when the semicolon that stopped the scan belongs to the same
                // statement.
                bool already = i < tokens.Count && tokens[i].Kind == TokenKind.Semicolon && statement[i] == st;
                while (i < tokens.Count && statement[i] == st) i++; // 문장의 나머지를 건너뛴다
                // end < start happens when a statement opens with GO or a semicolon.
                if (end < start || already) continue;
                SqlToken first = tokens[start], last = tokens[end];
                // The statement is handled only if its last token ends in the range (from, to].
                if (last.End <= from || last.End > to || first.IsGo) continue;
                string keyword = first.Kind == TokenKind.Word ? first.Text.ToUpperInvariant() : "";
                if (keyword == "CREATE" || keyword == "ALTER" || keyword == "DECLARE" || keyword == "BEGIN") continue;
                // A statement starting with ON is handled only when its second word is DELETE,
                // UPDATE or NOT.
                if (keyword == "ON" && !(end > start && (tokens[start + 1].IsWord("DELETE") || tokens[start + 1].IsWord("UPDATE") || tokens[start + 1].IsWord("NOT")))) continue;
                // A statement is skipped when its last word is a continuer or ends in "_SIGN". The
                // _SIGN test is case-sensitive.
                if (last.Kind == TokenKind.Word && (StatementContinuers.Contains(last.Text) || last.Text.EndsWith("_SIGN", StringComparison.Ordinal))) continue;
                SqlToken follower = i < tokens.Count ? tokens[i] : null;
                // Statements that are only the single word RETURN, COMMIT or ROLLBACK are skipped.
                if (end == start && (keyword == "RETURN" || keyword == "COMMIT" || keyword == "ROLLBACK")) continue;
                // A lone ON is skipped when MERGE, USING or '(' comes next.
                if (end == start && keyword == "ON" && follower != null && (follower.IsWord("MERGE") || follower.IsWord("USING") || follower.Kind == TokenKind.OpenParen)) continue;
                // The " ;" is inserted right after the last token, ahead of any trailing
                // whitespace or comment.
                changes.Add(new TextChange { Start = last.End, Length = 0, Text = " ;" });
            }
            changes = Descending(changes);
            // The inserted " ;" pieces are stripped again before comparing, so only the original
            // tokens are compared.
            Verify(text, changes, ";", (before, after) => SqlLayoutFormatter.SameTokens(before, RemoveInserted(after, changes)));
            return changes;
        }

        /// <summary>삽입된 텍스트를 다시 떼어 내어 원문을 복원한다.</summary>
        static string RemoveInserted(string text, List<TextChange> changes)
        {
            // This works because every insertion has Length 0: once the earlier insertions are
            // removed, each later one sits at its original Start. For "a b" with inserts at 1 and
            // 3, the result "a ; b ;" becomes "a b ;" and then "a b".
            var sb = new System.Text.StringBuilder(text);
            foreach (var added in changes.OrderBy(ch => ch.Start))
                sb.Remove(added.Start, added.Text.Length);
            return sb.ToString();
        }

        /// <summary>[개체 한정자] — FROM/JOIN/INTO/UPDATE 다음의 이름 앞에 스키마를 붙인다.
        /// 임시 테이블(#)과 별칭은 한정하지 않는다.</summary>
        public static List<TextChange> QualifyObjectNames(string text, int from, int to, IMetadataProvider metadata)
        {
            List<TextChange> changes = new List<TextChange>();
            // Without metadata, the result is always an empty list.
            if (metadata == null) return changes;
            List<SqlToken> tokens = Tokens(text);
            HashSet<string> aliases = CollectAliases(tokens); // 별칭은 한정 대상이 아니다
            // Starts from the current database. A USE statement anywhere earlier in the text, even
            // outside the selection, switches the database for the names after it.
            string database = metadata.CurrentDatabase;
            for (int i = 0; i < tokens.Count; i++)
            {
                SqlToken token = tokens[i];
                if (token.IsWord("USE") && i + 1 < tokens.Count && tokens[i + 1].IsIdentifier)
                {
                    database = tokens[i + 1].Value;
                    continue;
                }
                if (token.Start < from || token.End > to || !token.IsIdentifier) continue;
                // The previous token must be an unquoted QualifyStarters word.
                if (i == 0 || tokens[i - 1].Kind != TokenKind.Word || !QualifyStarters.Contains(tokens[i - 1].Text)) continue;
                // A name followed by a dot is already qualified.
                if (i + 1 < tokens.Count && tokens[i + 1].Kind == TokenKind.Dot) continue; // 이미 한정됨
                string value = token.Value;
                if (value.StartsWith("#", StringComparison.Ordinal)) continue;
                if (aliases.Contains(value)) continue;
                // INTO는 앞 단어가 맞을 때만 한정한다
                if (tokens[i - 1].IsWord("INTO") && !(i >= 2 && (tokens[i - 2].IsWord("SELECT") || tokens[i - 2].IsWord("BULK") || tokens[i - 2].IsWord("INSERT")))) continue;
                var database_ = metadata.GetDatabase(database);
                // Unknown names and system objects are left alone.
                DbObject found = database_?.Find(null, value);
                if (found == null || found.IsSystem) continue;
                // Inserts "schema." before the name and keeps the name itself unchanged.
                changes.Add(new TextChange { Start = token.Start, Length = 0, Text = SqlLexer.QuoteIfNeeded(found.Schema) + "." });
            }
            return Descending(changes);
        }

        /// <summary>
        /// Collects names that follow FROM or a comma when AS comes next, or the alias after that AS
        /// when one follows it, and names that follow FROM when '(' comes next. "FROM t AS o" gives
        /// o, and ", c AS (" gives the common table expression c. The set is case-insensitive.
        /// </summary>
        static HashSet<string> CollectAliases(List<SqlToken> tokens)
        {
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 2 < tokens.Count; i++)
                if ((tokens[i].IsWord("FROM") || tokens[i].Kind == TokenKind.Comma) && tokens[i + 1].IsIdentifier && (tokens[i + 2].IsWord("AS") || (tokens[i + 2].Kind == TokenKind.OpenParen && tokens[i].IsWord("FROM"))))
                    set.Add(tokens[i + 2].IsWord("AS") && i + 3 < tokens.Count && tokens[i + 3].IsIdentifier ? tokens[i + 3].Value : tokens[i + 1].Value);
            return set;
        }

        /// <summary>[대괄호 제거] — 굳이 필요 없는 [식별자]의 대괄호를 벗긴다.</summary>
        public static List<TextChange> RemoveBrackets(string text, int from, int to)
        {
            List<TextChange> changes = new List<TextChange>();
            foreach (SqlToken token in Tokens(text))
            {
                // Only terminated square-bracket identifiers are considered; double-quoted ones
                // are left as they are.
                if (token.Kind != TokenKind.QuotedIdentifier || !token.Text.StartsWith("[", StringComparison.Ordinal) || token.Unterminated) continue;
                if (token.Start < from || token.End > to) continue;
                string value = token.Value;
                // A name keeps its brackets when it is empty or when QuoteIfNeeded would return it
                // changed.
                if (value.Length == 0 || SqlLexer.QuoteIfNeeded(value) != value) continue; // 대괄호가 필요한 이름은 남긴다
                // Names starting with $ or # also keep their brackets.
                if (value.StartsWith("$", StringComparison.Ordinal) || value.StartsWith("#", StringComparison.Ordinal)) continue;
                changes.Add(new TextChange { Start = token.Start, Length = token.Length, Text = value });
            }
            var result = Descending(changes);
            // Unbracketed identifiers must compare equal to the originals by Value.
            Verify(text, result, "대괄호", SameIdentifiers);
            return result;
        }

        /// <summary>[대괄호 넣기] — FROM/JOIN/INTO/UPDATE 등 다음에 오는 개체 이름의 각 부분을 [식별자]로 감싼다.
        /// 임시 테이블·별칭·함수 호출과 CREATE/ALTER/DROP 문은 제외한다.</summary>
        public static List<TextChange> AddBrackets(string text, int from, int to)
        {
            List<SqlToken> tokens = Tokens(text);
            HashSet<string> aliases = CollectAliases(tokens);
            int[] statement = SqlContextAnalyzer.AssignStatements(tokens);

            // Maps each statement number to its first unquoted word in upper case. Only the first
            // word seen is kept.
            var ddl = new Dictionary<int, string>();
            for (int i = 0; i < tokens.Count; i++)
                if (!ddl.ContainsKey(statement[i]) && tokens[i].Kind == TokenKind.Word)
                    ddl[statement[i]] = tokens[i].Text.ToUpperInvariant();

            var changes = new List<TextChange>();
            // The loop starts at 1 because every candidate needs a previous token.
            for (int i = 1; i < tokens.Count; i++)
            {
                if (tokens[i - 1].Kind != TokenKind.Word || !QualifyStarters.Contains(tokens[i - 1].Text)) continue;
                // Names inside CREATE, ALTER and DROP statements are never bracketed.
                if (ddl.TryGetValue(statement[i], out string ddlName) && (ddlName == "CREATE" || ddlName == "ALTER" || ddlName == "DROP")) continue;
                if (tokens[i - 1].IsWord("INTO") && !(i >= 2 && (tokens[i - 2].IsWord("SELECT") || tokens[i - 2].IsWord("BULK") || tokens[i - 2].IsWord("INSERT")))) continue;
                int j = i;
                var run = new List<SqlToken>();
                // Gathers dotted parts only when the dot touches the next part. "dbo.T" gives
                // [dbo, T], while "dbo. T" gives just [dbo].
                while (j < tokens.Count && tokens[j].IsIdentifier)
                {
                    run.Add(tokens[j]);
                    if (j + 2 < tokens.Count && tokens[j + 1].Kind == TokenKind.Dot && tokens[j + 2].IsIdentifier && tokens[j + 1].End == tokens[j + 2].Start)
                    {
                        j += 2;
                        continue;
                    }
                    break;
                }
                // The run is empty when token i is not an identifier.
                if (run.Count == 0) continue;
                if (run.Count == 1 && (run[0].Value.StartsWith("#", StringComparison.Ordinal) || aliases.Contains(run[0].Value))) continue;
                // Each extra part adds a dot and a name, which is two tokens. For a run of 2
                // starting at i, after is i + 3.
                int after = i + run.Count * 2 - 1; // run[0] .. run[run.Count-1]의 다음 토큰 index
                // A single name followed by '(' is a function call and is skipped.
                if (run.Count == 1 && after < tokens.Count && tokens[after].Kind == TokenKind.OpenParen) continue; // 함수 호출
                // If any unquoted part is a keyword or a pseudo word, the whole name is skipped.
                if (run.Any(it => it.Kind == TokenKind.Word && (ReservedSet.Contains(it.Text) || Pseudo.Contains(it.Text)))) continue;
                foreach (SqlToken part in run)
                {
                    // Parts that are already bracketed or lie outside the selection are left as
                    // they are.
                    if (part.Kind != TokenKind.Word || part.Start < from || part.End > to) continue;
                    if (part.Text.StartsWith("@", StringComparison.Ordinal) || part.Text.StartsWith("#", StringComparison.Ordinal)) continue;
                    changes.Add(new TextChange { Start = part.Start, Length = part.Length, Text = "[" + part.Text + "]" });
                }
            }
            var result = Descending(changes);
            Verify(text, result, "대괄호", SameIdentifiers);
            return result;
        }

        /// <summary>[대괄호]/[대괄호 제거] 공용 — 두 텍스트의 토큰이 같은지 비교한다.
        /// 식별자는 대괄호를 뺀 값으로 비교한다.</summary>
        static bool SameIdentifiers(string before, string after)
        {
            // Identifiers are compared by Value, case-sensitively, so brackets do not matter; all
            // other tokens must match in both kind and exact text.
            List<SqlToken> beforeTokens = Tokens(before), afterTokens = Tokens(after);
            if (beforeTokens.Count != afterTokens.Count) return false;
            for (int i = 0; i < beforeTokens.Count; i++)
            {
                if (beforeTokens[i].IsIdentifier && afterTokens[i].IsIdentifier) { if (beforeTokens[i].Value != afterTokens[i].Value) return false; }
                else if (beforeTokens[i].Kind != afterTokens[i].Kind || beforeTokens[i].Text != afterTokens[i].Text) return false;
            }
            return true;
        }

        /// <summary>[, 추가 — 복사한 블럭에 콤마를 맞춘다(마지막은 빼고).</summary>
        public static string AddCommas(string block)
        {
            return MapLines(block, (line, isLast) =>
            {
                // Every non-blank line except the last gets its trailing whitespace trimmed and a
                // comma added if it lacks one. A comma already on the last line is kept.
                if (!isLast && !line.TrimEnd().EndsWith(",", StringComparison.Ordinal)) return line.TrimEnd() + ",";
                return line;
            });
        }

        /// <summary>[', 추가 — 각 줄의 값을 작은따옴표로 감싸고 콤마를 붙인다(마지막은 빼고). (예: Name -> 'Name',)</summary>
        public static string AddQuotesAndCommas(string block)
        {
            return MapLines(block, (line, isLast) =>
            {
                // Keeps the line's leading whitespace.
                string indent = line.Substring(0, line.Length - line.TrimStart().Length);
                // Strips trailing commas, and unquotes a value that is already quoted, so running
                // the command twice does not double the quotes. "  'O''Neil'," yields O'Neil and
                // is rebuilt as "  'O''Neil',".
                string value = line.Trim().TrimEnd(',').Trim();
                if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
                    value = value.Substring(1, value.Length - 2).Replace("''", "'");
                return indent + "'" + value.Replace("'", "''") + "'" + (isLast ? "" : ",");
            });
        }

        static string MapLines(string block, Func<string, bool, string> map)
        {
            // If the block holds any CRLF, every line is rejoined with CRLF.
            string lineBreak = block.Contains("\r\n") ? "\r\n" : "\n";
            string[] lines = block.Replace("\r\n", "\n").Split('\n');
            // Blank lines pass through unchanged and never count as last. If all lines are blank,
            // last is -1.
            int last = Array.FindLastIndex(lines, line => line.Trim().Length > 0);
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].Trim().Length > 0)
                    lines[i] = map(lines[i], i == last);
            return string.Join(lineBreak, lines);
        }

        static void Verify(string text, List<TextChange> changes, string label, Func<string, string, bool> same)
        {
            // An empty change list skips the comparison, so commands that find nothing never
            // throw.
            if (changes.Count == 0) return;
            if (!same(text, Apply(text, changes))) throw new InvalidOperationException("호환성 검사: " + label + " 결과를 확인할 수 없습니다.");
        }
    }
}
