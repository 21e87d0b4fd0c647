/*
 * Formats SQL in one pass over the lexer's tokens. Each token goes into a Builder that tracks the
 * column and the line state, and line breaks and indentation come from the current Clause frame
 * plus stacks for BEGIN blocks and parenthesised subqueries. Comments are left out of the code
 * list used for statement numbering and look-ahead, but they are still written in place during the
 * walk. Format then re-tokenizes the input and the output with SameTokens and rejects any result
 * whose token sequence differs, ignoring only keyword case and trailing whitespace in comments.
 * The local functions FindNext, BaseIndent, Indent and StartClause close over the walk's state, so
 * they see the current clause and indents at the moment they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalteRix.Core {
    // Renders well-formatted SQL as text. It lays out the token stream it is given according to typical
    // SQL coding standards, and re-lays out whole-line comments along with the code around them.
    public static class SqlLayoutFormatter {

        /// <summary>
        /// Compared without regard to case. Text upper-cases these words, and WriteLayout keeps a
        /// space between one of them and a following parenthesis unless it is also a built-in
        /// function.
        /// </summary>
        static readonly HashSet<string> ReservedSet = new HashSet<string>(SqlKeywords.Reserved, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Further keywords that Text upper-cases alongside ReservedSet.
        /// </summary>
        static readonly HashSet<string> ExtraKeywords = new HashSet<string>(new[] { ma.rs.Fx(), ma.rs.FY(), ma.rs.Fz(), ma.rs.fA(), ma.rs.ew(), ma.rs.ff(), ma.rs.fa(), ma.rs.fb(), ma.rs.fF(), ma.rs.fc(), ma.rs.fD(), ma.rs.fG(), ma.rs.fC(), ma.rs.fh(), ma.rs.fd(), ma.rs.fo(), ma.rs.Fy(), ma.rs.FZ(), ma.rs.Ju(), ma.rs.JU(), ma.rs.Jt(), ma.rs.fE(), ma.rs.fe(), ma.rs.hg(), ma.rs.hh(), ma.rs.hH(), ma.rs.hR() }, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Function names: Text upper-cases them only when the next code token is an open
        /// parenthesis, so the same word used as a column name keeps its case.
        /// </summary>
        static readonly HashSet<string> BuiltInFunctions = new HashSet<string>(SqlKeywords.Functions, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Words that open a join line in a FROM clause when the next code token is one of the
        /// follow-on words tested in the walk.
        /// </summary>
        static readonly HashSet<string> JoinPrefixes = new HashSet<string>(new[] { ma.rs.IO(), ma.rs.IQ(), ma.rs.iD(), ma.rs.IL(), ma.rs.Ib(), ma.rs.IX() }, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Contains every JoinPrefixes word plus more; when the previous keyword is one of these, a
        /// following join word stays on the modifier's line instead of breaking again.
        /// </summary>
        static readonly HashSet<string> JoinModifiers = new HashSet<string>(new[] { ma.rs.IO(), ma.rs.IQ(), ma.rs.iD(), ma.rs.IL(), ma.rs.Ib(), ma.rs.IX(), ma.rs.ld(), ma.rs.dU(), ma.rs.lE(), ma.rs.lF() }, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// In statements that have one of two particular statement keywords, the first of these
        /// words seen at clause depth becomes Clause.ControlWord.
        /// </summary>
        static readonly HashSet<string> ControlWords = new HashSet<string>(new[] { ma.rs.Bo(), ma.rs.BP(), ma.rs.BQ(), ma.rs.Bp(), ma.rs.Bq() }, StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Operator texts that WriteLayout spaces on both sides; matched by exact text.
        /// </summary>
        static readonly HashSet<string> AttachedToPrecedingWord = new HashSet<string>(new[] { ma.rs.Hb(), ma.rs.lf(), ma.rs.lG(), ma.rs.lg(), ma.rs.lH(), ma.rs.lh(), ma.rs.lI(), ma.rs.li(), ma.rs.lJ(), ma.rs.lj(), ma.rs.lK() }, StringComparer.Ordinal);

        // Formats the SQL, and throws InvalidOperationException if the token stream of the output
        // differs from that of the input.
        public static string Format(string sql, SqlFormatOptions o = null) {
            // A null options argument falls back to defaults.
            string result = FormatCore(sql, o ?? new SqlFormatOptions());
            // Whitespace-only input comes back unchanged from FormatCore, so it always passes this
            // check.
            if(!SameTokens(sql, result)) {
                throw new InvalidOperationException("Formatting the SQL would alter (or fail to tokenize) the code.");
            }
            return result;
        }

        static string FormatCore(string sql, SqlFormatOptions o) {
            if(string.IsNullOrWhiteSpace(sql)) {
                return sql;
            }
            // Any CRLF anywhere in the input makes every line break of the output CRLF; otherwise
            // LF is used, so mixed endings come out uniform.
            string ending = sql.Contains("\r\n") ? "\r\n" : "\n";

            var tokens  = SqlLexer.Tokenize(sql);
            var code    = tokens.Where(t => !(t.Kind == TokenKind.Comment)).ToList();
            // The statement numbers are index-aligned with the comment-free code list.
            int[] stmt  = SqlContextAnalyzer.AssignStatements(code);

            // Keyed by token object so that tokens reached through the full list, which includes
            // comments, can look up their statement and code position.
            var statementOf = new Dictionary<SqlToken, int>();
            for(int i = 0; i < code.Count; i++) {
                statementOf[code[i]] = stmt[i];
            }
            // Position of each code token, so that the code can be looked at around a comment.
            var position = new Dictionary<SqlToken, int>();
            for(int i = 0; i < code.Count; i++) {
                position[code[i]] = i;
            }

            var output = new Builder(ending);
            int baseIndent = 0;
            // While it is 0 or more, BaseIndent returns it instead of baseIndent; it is set after
            // TABLE, CREATE and one other statement word so that later statements of the construct
            // sit one level deeper.
            int overrideIndent = -1;  // a one-shot indentation for the next statement
            int parenDepth = 0;
            int statement = -1;
            int textEnd = 0;
            // Pushed by a block BEGIN and popped by END, so nested blocks restore both the base
            // indent and the line indent that BEGIN itself had.
            var indentStack = new Stack<KeyValuePair<int, int>>();  // base indent, line indent before a block
            // Outer clauses saved while a subquery is open; cleared whenever a statement starts,
            // so an unclosed parenthesis cannot leak into the next statement.
            var parenClauses = new Stack<Clause>();
            Clause clause = null;
            SqlToken prev = null;
            // A line break deferred from a comma to the next code token; because comments skip
            // this check, a trailing comment after the comma stays on the comma's line.
            int pendingLine = -1;
            bool lastLineComment = false;
            // Makes the next code token open a new statement line even though its statement number
            // is unchanged; set when a control head ends.
            bool forceStatement = false;
            // Set after a clause word whose next word is to be joined on the same line.
            bool pendingBy = false;
            bool noBlankLine = false;
            bool createTable = false;

            foreach(var t in tokens) {
                // Source text between the previous token and this one; its newline count decides
                // blank lines and comment placement, and hadSpace records whether any separator
                // existed at all.
                string gap = sql.Substring(textEnd, t.Start - textEnd);
                int newlines = gap.Count(ch => ch == '\n');
                bool hadSpace = gap.Length > 0;
                textEnd = t.End;

                if(t.Kind == TokenKind.Comment) {
                    bool lineComment = t.Text.StartsWith("--", StringComparison.Ordinal);
                    // A comment gets its own line if it began a line in the source, if it comes
                    // first, or if it follows a line comment, which always runs to the end of its
                    // line.
                    if(newlines > 0 || output.Empty || lastLineComment) {
                        // Two or more newlines mean a blank line in the source, and that blank
                        // line is kept.
                        if(newlines >= 2 && !output.Empty) {
                            output.BlankLine();
                        }
                        // After a semicolon, or before any clause, the comment takes the statement
                        // indentation; otherwise it takes the indentation of the current clause's
                        // items.
                        int indent = clause == null || prev != null && prev.Kind == TokenKind.Semicolon ? BaseIndent() : Indent();
                        // A comment before the first statement or between two statements goes at the statement indentation.
                        int prevStatement;
                        // If the code token after prev belongs to a different statement, the
                        // comment sits between statements. For example, a comment after "SELECT 1"
                        // and before "SELECT 2" goes at the base indent, not at the item column.
                        if(prev == null || statementOf.TryGetValue(prev, out prevStatement) && FindNext(prev) != null && statementOf[FindNext(prev)] != prevStatement) {
                            indent = BaseIndent();
                        }
                        output.Line(indent);
                    } else {
                        output.Write(" ");  // a trailing comment stays on its line
                    }
                    // The carriage return is dropped from a line comment because Builder supplies
                    // its own line endings; SameTokens trims comment text, so the comparison still
                    // matches.
                    output.Write(lineComment ? t.Text.TrimEnd('\r') : t.Text);
                    lastLineComment = lineComment;
                    continue;
                }

                string word = t.Kind == TokenKind.Word ? t.Text.ToUpperInvariant() : null;
                // A semicolon is never counted as a statement start even when its statement number
                // differs, so it stays attached to the end of the previous line.
                bool startsStatement = t.IsGo || statementOf[t] != statement && !(t.Kind == TokenKind.Semicolon) || forceStatement;
                // The deferred break is applied only when this token does not start a statement,
                // because a statement start places its own line.
                if(pendingLine >= 0) {
                    int newIndent = pendingLine;
                    pendingLine = -1;
                    if(!startsStatement) {
                        output.Line(newIndent);
                        lastLineComment = false;
                    }
                }
                // GO always goes at column 0 and resets every indent, stack and clause, so nothing
                // carries across it.
                if(t.IsGo) {
                    if(newlines >= 2) {
                        output.BlankLine();
                    }
                    output.Line(0);
                    // Upper-casing GO is accepted by SameTokens because keywords are compared
                    // without regard to case.
                    output.Write(o.UppercaseKeywords ? "GO" : t.Text);
                    baseIndent = 0;
                    overrideIndent = -1;
                    indentStack.Clear();
                    parenClauses.Clear();
                    clause = null;
                    parenDepth = 0;
                    statement = statementOf[t];
                    prev = t;
                    lastLineComment = false;
                    forceStatement = false;
                    continue;
                }

                // The next code token is passed so that Text can tell a function call from a plain
                // word.
                string text = Text(t, word, FindNext(t), o);
                if(startsStatement) {
                    // A forced start inside the same statement keeps baseIndent and skips the
                    // one-shot overrideIndent.
                    bool sameStatement = forceStatement && statementOf[t] == statement;
                    forceStatement = false;
                    statement = statementOf[t];
                    parenClauses.Clear();
                    parenDepth = 0;
                    // Right after CREATE with a following TABLE, a TABLE that opens a statement is
                    // written on the same line. It gets a top-level clause at the current indent
                    // and an override so that following lines sit one level in.
                    if(createTable && word == "TABLE" && !lastLineComment) {
                        createTable = false;
                        output.Write(" ");
                        var table = new Clause() { Depth = 0 };
                        table.Indent = clause?.Indent ?? baseIndent;
                        table.StatementKeyword = "TABLE";
                        clause = table;
                        output.Write(text);
                        overrideIndent = clause.Indent + o.IndentSize;
                        prev = t;
                        lastLineComment = false;
                        continue;
                    }
                    createTable = false;
                    bool isEnd = word == "END";
                    int indent;
                    // END takes back the base indent and line indent that its BEGIN saved; an END
                    // with no open block is indented like any other statement.
                    if(isEnd && indentStack.Count > 0) {
                        var saved = indentStack.Pop();
                        baseIndent = saved.Key;
                        indent = saved.Value;
                        overrideIndent = -1;
                    } else {
                        indent = sameStatement ? baseIndent : BaseIndent();
                    }
                    // noBlankLine suppresses the source blank line once, directly after a control
                    // head has ended.
                    if(newlines >= 2 && !output.Empty && !noBlankLine) {
                        output.BlankLine();
                    }
                    noBlankLine = false;
                    output.Line(indent);
                    var p = new Clause();
                    p.Depth = 0;
                    p.Indent = indent;
                    p.StatementKeyword = word;
                    clause = p;
                    if(!isEnd) {
                        // For TABLE, CREATE and one other word, the following statements get one
                        // extra indent level; any other word clears the override. END keeps the
                        // override it had.
                        overrideIndent = word == "TABLE" || word == ma.rs.EO() || word == "CREATE" ? indent + o.IndentSize : -1;
                    }
                    if(word == "CREATE" && FindNext(t) != null && FindNext(t).IsWord("TABLE")) {
                        createTable = true;
                    }
                    if(word == "BEGIN") {
                        SqlToken next = FindNext(t);
                        // BEGIN counts as a block unless it is followed by one of five particular
                        // words. For example, with IndentSize 4, a block BEGIN at indent 0 puts
                        // its inner statements at 4, and the matching END pops back to 0.
                        bool block = next == null || !next.IsWord(ma.rs.Ed()) && !next.IsWord(ma.rs.EE()) && !next.IsWord(ma.rs.ez()) && !next.IsWord(ma.rs.lC()) && !next.IsWord(ma.rs.lc());
                        output.Write(text);
                        if(block) {
                            indentStack.Push(new KeyValuePair<int, int>(baseIndent, indent));
                            baseIndent = indent + o.IndentSize;
                            overrideIndent = -1;
                        }
                    } else if(word == "SELECT") {
                        StartClause(text);
                        clause.InSelectHead = true;
                    } else if(word == "UPDATE") {
                        StartClause(text);
                        clause.Keyword = "UPDATE";
                    } else {
                        output.Write(text);
                    }
                    prev = t;
                    lastLineComment = false;
                    continue;
                }

                // Code after a line comment must go on a fresh line, because otherwise it would
                // become part of the comment.
                if(lastLineComment) {
                    output.Line(Indent());
                    lastLineComment = false;
                }
                // Only tokens at the clause's own parenthesis depth are read as clause words;
                // words inside the clause's parentheses are laid out as ordinary tokens.
                bool atClauseDepth = clause != null && parenDepth == clause.Depth;
                if(atClauseDepth && word != null && !clause.ControlDone) {
                    if(clause.StatementKeyword == ma.rs.BM() || clause.StatementKeyword == ma.rs.BN()) {
                        if(ControlWords.Contains(word) && clause.ControlWord == null) {
                            clause.ControlWord = word;
                        }
                    }
                }
                if(atClauseDepth && clause.ControlWord != null && !clause.ControlDone) {
                    // The word that ends a control head, unless one of two particular words comes
                    // right before it, goes on its own line at the clause indent. The body is then
                    // indented one level, and the next token is forced onto a new statement line.
                    if(word == ma.rs.eX() && (prev == null || !prev.IsWord(ma.rs.dx()) && !prev.IsWord(ma.rs.dv()))) {
                        output.Line(clause.Indent);
                        output.Write(text);
                        clause.ControlDone = true;
                        baseIndent = clause.Indent + o.IndentSize;
                        overrideIndent = -1;
                        forceStatement = true;
                        noBlankLine = true;
                        prev = t;
                        continue;
                    }
                    // These words break back to the clause indent; the second one breaks only when
                    // the control word differs from one particular value.
                    if(word == ma.rs.ew() || word == ma.rs.dR() && clause.ControlWord != ma.rs.Bp()) {
                        output.Line(clause.Indent);
                        output.Write(text);
                        prev = t;
                        continue;
                    }
                    if(clause.ControlWord == ma.rs.Bo() || clause.ControlWord == ma.rs.BP()) {
                        // For two of the control words, the first variable starts a list one level
                        // in, and later commas defer a break to that same column.
                        if(t.Kind == TokenKind.Variable && !clause.InVariableList) {
                            clause.InVariableList = true;
                            output.Line(clause.Indent + o.IndentSize);
                            output.Write(text);
                            prev = t;
                            continue;
                        }
                    }
                    if(clause.InVariableList && t.Kind == TokenKind.Comma) {
                        output.Write(ma.rs.z());
                        pendingLine = clause.Indent + o.IndentSize;
                        prev = t;
                        continue;
                    }
                }

                if(atClauseDepth && word != null) {
                    string clauseWord = null;
                    // The joined word completes the two-word clause keyword. ItemColumn is
                    // recomputed from the combined keyword length, so a long keyword pushes the
                    // items further right.
                    if(pendingBy && word == ma.rs.Hr()) {
                        pendingBy = false;
                        output.Write(" " + text);
                        clause.ItemColumn = clause.Indent + Math.Max(o.ClauseWidth, clause.Keyword.Length + 1);
                        clause.AlignPending = true;
                        prev = t;
                        continue;
                    }
                    if(word == ma.rs.HS() || word == ma.rs.Iw()) {
                        // This starts a two-word clause only when the next word completes it, and
                        // not in statements with one particular statement keyword.
                        if(FindNext(t) != null && FindNext(t).IsWord(ma.rs.Hr()) && clause.StatementKeyword != ma.rs.Ht()) {
                            StartClause(text);
                            clause.Keyword = word + ma.rs.lD();
                            pendingBy = true;
                            prev = t;
                            continue;
                        }
                    }
                    if(word == "SELECT") {
                        StartClause(text);
                        clause.InSelectHead = true;
                        prev = t;
                        continue;
                    } else if(word == "FROM") {
                        // FROM does not open a clause right after one particular word, or in a
                        // statement with that keyword before any clause has started.
                        if(!(prev != null && prev.IsWord(ma.rs.dT()) || clause.StatementKeyword == ma.rs.dT() && clause.Keyword == null)) {
                            clauseWord = text;
                        }
                    } else if(word == "HAVING" || word == ma.rs.HL() || word == ma.rs.IW() || word == "WHERE") {
                        clauseWord = text;
                    } else if(word == "INTO") {
                        // INTO opens a clause only inside a SELECT clause.
                        if(clause.Keyword == "SELECT") {
                            clauseWord = text;
                        }
                    } else if(word == ma.rs.fF()) {
                        if(clause.StatementKeyword == ma.rs.dS() || clause.StatementKeyword == "UPDATE" || clause.StatementKeyword == ma.rs.dT() || clause.StatementKeyword == ma.rs.dU()) {
                            clauseWord = text;
                        }
                    } else if(word == "SET") {
                        if(clause.StatementKeyword == "UPDATE") {
                            clauseWord = text;
                        }
                    } else if(word == ma.rs.HV() || word == "UNION" || word == "RETURNING") {
                        // These words stand alone at the clause indent and clear ItemColumn, so
                        // Indent() falls back to Indent + IndentSize for what follows.
                        output.Line(clause.Indent);
                        output.Write(text);
                        clause.Keyword = word;
                        clause.ItemColumn = -1;
                        prev = t;
                        continue;
                    }
                    if(clauseWord != null) {
                        StartClause(clauseWord);
                        prev = t;
                        continue;
                    }
                    // Inside FROM, a join either starts with a prefix word followed by one of the
                    // listed follow-on words, or is one of two bare words not preceded by a join
                    // modifier. Either way it starts a line at the item column, or one level in
                    // when there is no item column.
                    if((JoinPrefixes.Contains(word) && FindNext(t) != null && (FindNext(t).IsWord(ma.rs.fn()) || FindNext(t).IsWord(ma.rs.IX()) || FindNext(t).IsWord(ma.rs.fo()) || FindNext(t).IsWord(ma.rs.ld()) || FindNext(t).IsWord(ma.rs.dU()) || FindNext(t).IsWord(ma.rs.lE()))
                        || (word == ma.rs.fn() || word == ma.rs.fo()) && (prev == null || prev.Kind != TokenKind.Word || !JoinModifiers.Contains(prev.Text)))
                        && clause.Keyword == "FROM") {
                        output.Line(clause.ItemColumn >= 0 ? clause.ItemColumn : clause.Indent + o.IndentSize);
                        output.Write(text);
                        clause.AlignPending = false;
                        prev = t;
                        continue;
                    }
                    if(word == ma.rs.hE()) {
                        // The AND that follows this word belongs to the same expression, so it
                        // does not break the line; that AND clears the flag.
                        clause.InBetween = true;
                    }
                    if(word == "AND" || word == "OR") {
                        if(o.AndOrOnNewLines) {
                            if(word == "AND" && clause.InBetween) {
                                clause.InBetween = false;
                            } else if(clause.Keyword == "WHERE" || clause.Keyword == "HAVING" || clause.Keyword == "FROM") {
                                // In WHERE and HAVING, AND and OR line up at the item column. In
                                // FROM they go one level deeper than the join column: with
                                // ItemColumn 7 and IndentSize 4, that gives 11.
                                int indent = clause.Keyword == "FROM" ? (clause.ItemColumn >= 0 ? clause.ItemColumn : clause.Indent) + o.IndentSize : clause.ItemColumn;
                                output.Line(indent);
                                output.Write(text);
                                prev = t;
                                continue;
                            }
                        }
                    }
                }

                if(atClauseDepth && clause.InSelectHead) {
                    // Certain words and a parenthesised or numeric argument directly after SELECT
                    // stay on the SELECT line. Parentheses there are counted into parenDepth, so
                    // what they contain is not read at clause depth.
                    if(word == ma.rs.GB() || word == ma.rs.Gb() || word == ma.rs.Eh() || word == ma.rs.Ei() || word == ma.rs.dR() || word == ma.rs.fd()
                        || prev != null && prev.IsWord(ma.rs.Eh()) && (t.Kind == TokenKind.Number || t.Kind == TokenKind.OpenParen)) {
                        output.Write(" ");
                        clause.AlignPending = false;
                        if(t.Kind == TokenKind.OpenParen) {
                            parenDepth++;
                            output.Write(ma.rs.gx());
                            prev = t;
                            continue;
                        }
                        output.Write(text);
                        prev = t;
                        continue;
                    }
                    clause.InSelectHead = false;
                    // If the head words have already reached the item column, the first item
                    // starts a new line there. For example, SELECT at indent 0 with a long
                    // modifier past column 7 puts the first item on the next line at column 7.
                    if(output.Column >= clause.ItemColumn) {
                        output.NewLine(clause.ItemColumn);
                        clause.AlignPending = false;
                    }
                }

                if(t.Kind == TokenKind.Comma) {
                    output.Write(ma.rs.z());
                    // Only select, set and two other item lists put each item on its own line, at
                    // the clause's item column.
                    if(atClauseDepth && o.ListItemsOnNewLines) {
                        if(clause.Keyword == "SELECT" || clause.Keyword == ma.rs.Gk() || clause.Keyword == ma.rs.GK() || clause.Keyword == "SET") {
                            pendingLine = clause.ItemColumn;
                        }
                    }
                    prev = t;
                } else if(t.Kind == TokenKind.OpenParen) {
                    SqlToken next = FindNext(t);
                    // A parenthesis followed by SELECT or one other word opens a subquery. The
                    // subquery's clause indent is the column after the opening text, so its
                    // clauses line up under its first word.
                    bool subquery = next != null && (next.IsWord("SELECT") || next.IsWord(ma.rs.dR()));
                    WriteLayout(output, clause, prev, t, hadSpace);
                    output.Write(ma.rs.gx());
                    parenDepth++;
                    if(subquery) {
                        output.Write(" ");
                        parenClauses.Push(clause);
                        var inner = new Clause();
                        inner.Depth = parenDepth;
                        inner.Indent = output.Column;
                        inner.StatementKeyword = "SELECT";
                        inner.IsSubquery = true;
                        // ContinuesLine lets the subquery's first StartClause stay on the
                        // parenthesis line instead of breaking.
                        inner.ContinuesLine = true;
                        clause = inner;
                    }
                    prev = t;
                } else if(t.Kind == TokenKind.CloseParen) {
                    // A close at the subquery's own depth ends the subquery and restores the outer
                    // clause.
                    if(clause != null && clause.IsSubquery && parenDepth == clause.Depth) {
                        output.Write(ma.rs.le());
                        clause = parenClauses.Count > 0 ? parenClauses.Pop() : null;
                    } else {
                        output.Write(ma.rs.DD());
                    }
                    // Floored at 0, so an unbalanced close cannot make the depth negative.
                    parenDepth = Math.Max(0, parenDepth - 1);
                    prev = t;
                } else if(t.Kind == TokenKind.Semicolon) {
                    output.Write(ma.rs.Fa());
                    prev = t;
                } else {
                    WriteLayout(output, clause, prev, t, hadSpace);
                    output.Write(text);
                    prev = t;
                }
            }

            string formatted = output.ToString();
            // A trailing newline in the input is kept, using the detected line ending.
            if(sql.EndsWith("\n") && !formatted.EndsWith("\n")) {
                formatted += ending;
            }
            return formatted;

            // The next code token — skipping any comment that sits between it and this one.
            SqlToken FindNext(SqlToken token) {
                // Positions come from the comment-free list, so the result skips comments; the
                // token passed in must be a code token. Returns null at the end of the code.
                int i = position[token] + 1;
                if(i >= code.Count) {
                    return null;
                }
                return code[i];
            }

            // The one-shot override wins while it is set.
            int BaseIndent() {
                return overrideIndent < 0 ? baseIndent : overrideIndent;
            }

            int Indent() {
                if(clause != null) {
                    // Items of a clause go at its item column, or one level in when the clause has
                    // none; outside any clause the base indent is used.
                    return clause.ItemColumn < 0 ? clause.Indent + o.IndentSize : clause.ItemColumn;
                }
                return baseIndent;
            }

            void StartClause(string keyword) {
                // Only a subquery's first clause continues the open line; each later clause word
                // breaks to the clause indent.
                if(clause.ContinuesLine) {
                    clause.ContinuesLine = false;
                } else {
                    output.Line(clause.Indent);
                }
                output.Write(keyword);
                clause.Keyword = keyword.ToUpperInvariant();
                // For example, with ClauseWidth 7 at indent 0, both "SELECT" (6+1) and "FROM"
                // (4+1) give column 7, so their items line up; a longer keyword sets its own
                // column.
                clause.ItemColumn = clause.Indent + Math.Max(o.ClauseWidth, keyword.Length + 1);
                clause.AlignPending = true;
                clause.InBetween = false;
            }
        }

        /// <summary>
        /// Chooses the separator written before a token: previousWordAC is the preceding code
        /// token, previousWordToken is the token being placed, and sameAsPrev reports whether the
        /// source had whitespace between them. The checks are tried in order, and the first match
        /// returns.
        /// </summary>
        static void WriteLayout(Builder sqlOut, Clause parentClause, SqlToken previousWordAC, SqlToken previousWordToken, bool sameAsPrev) {
            if(sqlOut.AtLineStart) {
                return;
            }
            // The first item of a clause is padded out to the clause's item column.
            if(parentClause != null && parentClause.AlignPending) {
                parentClause.AlignPending = false;
                sqlOut.PadTo(parentClause.ItemColumn);
                return;
            }

            if(previousWordAC == null) {
                return;
            }

            // A dot sits straight against the word on either side of it.
            if(previousWordToken.Kind == TokenKind.Dot || previousWordAC.Kind == TokenKind.Dot) {
                return;
            }
            // Nothing goes between an open parenthesis and the token after it.
            if(previousWordAC.Kind == TokenKind.OpenParen) {
                return;
            }
            if(previousWordAC.Kind == TokenKind.Comma) {
                sqlOut.Write(" ");
                return;
            }

            // Listed operators get a single space on both sides, whatever the source spacing was.
            if(IsOperatorSymbol(previousWordToken) || IsOperatorSymbol(previousWordAC)) {
                sqlOut.Write(" ");
                return;
            }

            if(previousWordToken.Kind == TokenKind.OpenParen) {
                // A reserved word that is not a function keeps a space before its parenthesis.
                bool spaced = previousWordAC.Kind == TokenKind.Word && ReservedSet.Contains(previousWordAC.Text) && !BuiltInFunctions.Contains(previousWordAC.Text);
                // Before a parenthesis, a space is kept if the source had one, or added after a
                // reserved non-function keyword; a function name stays directly against its
                // parenthesis.
                if(sameAsPrev || spaced) {
                    sqlOut.Write(" ");
                }
                return;
            }

            // Any run of source whitespace becomes one space, and no whitespace stays none, so
            // tokens that touched in the source still touch.
            if(sameAsPrev) {
                sqlOut.Write(" ");
            }
        }

        static bool IsOperatorSymbol(SqlToken t) {
            // Only tokens of kind Operator whose text is in AttachedToPrecedingWord match.
            return t.Kind == TokenKind.Operator && AttachedToPrecedingWord.Contains(t.Text);
        }

        /// <summary>
        /// Returns the text to write for a token. Every case change made here must be one that
        /// SameTokens ignores, meaning keywords and variables with the tested prefix; any other
        /// change would make Format throw.
        /// </summary>
        static string Text(SqlToken t, string word, SqlToken next, SqlFormatOptions o) {
            if(!o.UppercaseKeywords) {
                return t.Text;
            }
            // Variables with this prefix are upper-cased whole.
            if(t.Kind == TokenKind.Variable && t.Text.StartsWith(ma.rs.ev(), StringComparison.Ordinal)) {
                return t.Text.ToUpperInvariant();
            }
            if(t.Kind != TokenKind.Word) {
                return t.Text;
            }
            if(ReservedSet.Contains(word) || ExtraKeywords.Contains(word)) {
                return word;
            }
            if(BuiltInFunctions.Contains(word) && next != null && next.Kind == TokenKind.OpenParen) {
                return word;
            }
            return t.Text;
        }

        /// <summary>
        /// Compares the token sequences of two texts: the same count, and kind and text equal at
        /// each index. Keyword text, and variables with one particular prefix, are compared without
        /// regard to case, and comments are compared after their trailing whitespace is trimmed.
        /// Token positions are never compared, so any change in layout alone passes.
        /// </summary>
        public static bool SameTokens(string a, string b) {
            var left = SqlLexer.Tokenize(a);
            var right = SqlLexer.Tokenize(b);
            if(left.Count != right.Count) {
                return false;
            }
            for(int i = 0; i < left.Count; i++) {
                if(left[i].Kind != right[i].Kind) {
                    return false;
                }
                bool ignoreCase = left[i].Kind == TokenKind.Word || left[i].Kind == TokenKind.Variable && left[i].Text.StartsWith(ma.rs.ev(), StringComparison.Ordinal);
                string leftText = left[i].Kind == TokenKind.Comment ? left[i].Text.TrimEnd() : left[i].Text;
                string rightText = right[i].Kind == TokenKind.Comment ? right[i].Text.TrimEnd() : right[i].Text;
                if(!string.Equals(leftText, rightText, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)) {
                    return false;
                }
            }
            return true;
        }

        // The frame a clause, expression or parenthesis is being laid out in.
        sealed class Clause {
            /// <summary>
            /// Parenthesis depth at which this clause's keywords are recognised; 0 for a
            /// statement's clauses, and the depth inside the parenthesis for a subquery.
            /// </summary>
            public int Depth;
            public int Indent;
            public string StatementKeyword;
            public string Keyword;
            public bool AlignPending;
            public bool InSelectHead;
            public bool InBetween;
            public string ControlWord;
            public bool ControlDone;
            public bool InVariableList;
            public bool IsSubquery;
            public bool ContinuesLine;
            /// <summary>
            /// Column where the clause's items start; -1 means none, and Indent() then uses Indent
            /// + IndentSize.
            /// </summary>
            public int ItemColumn = -1;
        }

        // The output under construction: every token, comment and line break goes through here, so the
        // column, whether anything has been written at all, and whether a line is still empty are tracked
        // in one place instead of being recomputed (and the whole string re-copied) for each decision.
        sealed class Builder {
            readonly string lineEnding;
            private readonly StringBuilder text = new StringBuilder();
            // Where the current line begins in text.
            private int lineStart;
            /// <summary>
            /// Stays true while only whitespace has been written on the line, so indentation can
            /// still be replaced by Line.
            /// </summary>
            private bool atLineStart = true;
            private bool lastLineBlank;

            public Builder(string lineEnding) {
                this.lineEnding = lineEnding;
            }

            public bool Empty => this.text.Length == 0;

            // The number of characters typed on the current line.
            public int Column => this.text.Length - this.lineStart;
            // Whether nothing has been typed on the current line yet.
            public bool AtLineStart {
                get {
                    return this.atLineStart;
                }
                private set {
                    this.atLineStart = value;
                }
            }
            // Whether the line that was just closed off was left empty (by trailing spaces being trimmed).
            public bool LastLineBlank {
                get {
                    return this.lastLineBlank;
                }
                private set {
                    this.lastLineBlank = value;
                }
            }

            // Starts a new line, indented to column indent.
            public void NewLine(int indent) {
                this.TrimLine();
                if(this.text.Length > 0) {
                    // Trailing spaces are trimmed first, so a line holding only indentation counts
                    // as blank. The very first line gets no line ending in front of it.
                    this.LastLineBlank = this.text.Length - this.lineStart == 0;
                    this.text.Append(this.lineEnding);
                }
                this.lineStart = this.text.Length;
                this.text.Append(' ', System.Math.Max(0, indent));
                this.AtLineStart = true;
            }

            // Indents an empty current line to column indent, or starts a new line indented so.
            public void Line(int indent) {
                // A still-empty line has its indentation replaced, so several Line calls in a row
                // never leave empty lines behind.
                if(this.AtLineStart) {
                    this.text.Length = this.lineStart;
                    this.text.Append(' ', System.Math.Max(0, indent));
                } else {
                    this.NewLine(indent);
                }
            }

            // Leaves a blank line, unless the output is empty or already ends in one.
            public void BlankLine() {
                // A blank line never comes first in the output and never follows another blank
                // line.
                if(this.text.Length == 0 || (this.AtLineStart && this.LastLineBlank)) {
                    return;
                }
                if(this.AtLineStart) {
                    // There is nothing on the line after all, so use it rather than padding it out.
                    this.text.Length = this.lineStart;
                    this.LastLineBlank = true;
                    this.text.Append(this.lineEnding);
                } else {
                    // NewLine closes the written line, and the appended ending leaves an empty
                    // line after it; lineStart then moves past both.
                    this.NewLine(0);
                    this.LastLineBlank = true;
                    this.text.Append(this.lineEnding);
                }
                this.lineStart = this.text.Length;
            }

            // Writes such a string of text onto the current line.
            public void Write(string value) {
                this.text.Append(value);
                // A value with its own line breaks, such as a block comment, ends a line inside it.
                int lastBreak = value.LastIndexOf('\n');
                if(lastBreak >= 0) {
                    this.lineStart = this.text.Length - value.Length + lastBreak + 1;
                }
                // Whitespace-only writes leave AtLineStart true, so a space written at the start
                // of a line can still be replaced by re-indenting it.
                if(value.Length > 0 && value.Trim().Length > 0) {
                    this.AtLineStart = false;
                    this.LastLineBlank = false;
                }
            }

            // Pads the current line up to column (at least a space).
            public void PadTo(int column) {
                // For example, at column 9 with a target of 7, a single space is still written.
                int required = column - this.Column;
                this.text.Append(' ', System.Math.Max(1, required));
            }

            // Trims trailing spaces off the current line.
            private void TrimLine() {
                int i = this.text.Length;
                while(i > this.lineStart && this.text[i - 1] == ' ') {
                    i--;
                }
                this.text.Length = i;
            }

            public override string ToString() {
                // The last line is trimmed like every other line before the text is returned.
                this.TrimLine();
                return this.text.ToString();
            }
        }
    }
}
