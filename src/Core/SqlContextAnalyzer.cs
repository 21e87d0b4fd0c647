/*
 * Completion context is worked out from the tokens of the whole script and a character offset.
 * Analyze finds the identifier being typed and any dotted qualifier before it. AssignStatements
 * gives every non-comment token a statement number, and only the tokens of the caret's statement
 * form the scope list. The helpers fill one shared SqlContext in order: common table expressions,
 * the scope's table references, then local tables read from the whole batch. Classify runs last
 * because some of its answers read ctx.Tables and flags that the earlier helpers set. Indexes into
 * sig and indexes into scope (which point into sig) are both used, so each helper documents which
 * kind it takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>
    /// Determines what kind of completion is appropriate at a given position
    /// in a T-SQL batch. The batch is first split into statements, so that
    /// only the statement the cursor is inside contributes its tables. The
    /// common table expressions, table references and local tables in view
    /// are then collected, and the token before the cursor is classified.
    /// </summary>
    public static class SqlContextAnalyzer
    {
        /// <summary>Keywords after which an object name is expected.</summary>
        static readonly HashSet<string> ObjectNameIntroducers =
            WordSet(Kw.Eg, Kw.fn, Kw.EH, Kw.ds, Kw.fo, Kw.fO, Kw.dU, Kw.dS, Kw.dT);

        /// <summary>Keywords after which a column is expected.</summary>
        static readonly HashSet<string> OperandStarters = WordSet(Kw.dr, Kw.GJ, Kw.hC, Kw.Bn, Kw.Hr, Kw.hc, Kw.hD,
            Kw.fN, Kw.EN, Kw.HT, Kw.GB, Kw.hd, Kw.Eo, Kw.EM, Kw.Em, Kw.EO, Kw.hE, Kw.he, Kw.hF, Kw.El,
            Kw.fF, Kw.HL, Kw.Gb, Kw.hf, Kw.hG);

        /// <summary>Keywords that open the clause the cursor may be in.</summary>
        static readonly HashSet<string> ClauseKeywords = WordSet(Kw.dr, Kw.Eg, Kw.GJ, Kw.Hr, Kw.hc, Kw.El, Kw.HL,
            Kw.Gj, Kw.fn, Kw.fF, Kw.EL, Kw.EH, Kw.ds, Kw.hD, Kw.fN, Kw.EN, Kw.fo, Kw.fO, Kw.ew);

        /// <summary>
        /// Reserved words compared without regard to case; IsNonAliasWord and SpanExpression use
        /// them to tell a keyword from an alias or column name.
        /// </summary>
        static readonly HashSet<string> Keywords = new HashSet<string>(SqlKeywords.Reserved, StringComparer.OrdinalIgnoreCase);

        /// <summary>Words that, following the starter, do not name a common table expression.</summary>
        static readonly HashSet<string> NonCteNames = WordSet(Kw.hg, Kw.hH, Kw.hh, Kw.dx, Kw.hI, Kw.ew, Kw.ha,
            Kw.hi, Kw.hJ, Kw.hj, Kw.fd, Kw.hK, Kw.fa, Kw.hk);

        /// <summary>Object type words; a starter right after one of them does not begin a statement.</summary>
        static readonly HashSet<string> ObjectTypeWords = WordSet(Kw.EI, Kw.Bp, Kw.BP, Kw.Bo, Kw.BQ, Kw.Hz, Kw.Bq,
            Kw.hL, Kw.hl, Kw.hM, Kw.hm, Kw.HU, Kw.Hx, Kw.Hy, Kw.hN, Kw.hn, Kw.hO);

        /// <summary>Calls that keep an expression out of the grouping list.</summary>
        static readonly HashSet<string> NonGroupableCalls = WordSet(Kw.ho, Kw.hP, Kw.hp, Kw.hQ, Kw.hq, Kw.hR,
            Kw.hr, Kw.hS, Kw.hs, Kw.hT, Kw.ht, Kw.hU, Kw.hu, Kw.hV, Kw.hv);

        /// <summary>
        /// Every word set is built here with OrdinalIgnoreCase, so a lookup matches the script's
        /// text in any letter case, and repeated arguments collapse into one entry.
        /// </summary>
        static HashSet<string> WordSet(params string[] words)
            => new HashSet<string>(words, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// caret is a character offset into text. ReplaceStart starts at caret with no replacement
        /// length, so without a partial identifier a completion is inserted at the caret.
        /// </summary>
        public static SqlContext Analyze(string text, int caret)
        {
            var ctx = new SqlContext { ReplaceStart = caret };

            // Comments stay in this token list so the loop below can see whether the caret sits in
            // one; they are dropped from sig afterwards.
            var tokens = SqlLexer.Tokenize(text);

            // Identifier at or directly before the caret.
            SqlToken partial = null;
            // Only tokens with Start < caret <= End are considered. For "SELECT ab" with the caret
            // at 9, the token "ab" (Start 7, End 9) touches it. The loop stops at the first token
            // starting at or after the caret.
            foreach (var t in tokens)
            {
                if (t.Start >= caret) break;
                if (caret > t.End) continue;
                switch (t.Kind)
                {
                    // A comment suppresses completion if it is unterminated, if the caret is
                    // strictly inside it, or if it begins with Kw.HR even when the caret is at its
                    // end.
                    case TokenKind.Comment:
                        if (t.Text.StartsWith(Kw.HR, StringComparison.Ordinal)
                            || t.Unterminated || caret < t.End) { ctx.Kind = ContextKind.None; return ctx; }
                        break;
                    // Strings follow the same rule: only a closed string that ends exactly at the
                    // caret lets analysis go on.
                    case TokenKind.String:
                        if (t.Unterminated || caret < t.End) { ctx.Kind = ContextKind.None; return ctx; }
                        break;
                    // A caret touching a number never gets completion.
                    case TokenKind.Number:
                        ctx.Kind = ContextKind.None;
                        return ctx;
                    case TokenKind.Word:
                    case TokenKind.QuotedIdentifier:
                    case TokenKind.Variable:
                        // An unterminated quote never "closes", so position
                        // just past it is still inside its text.
                        if (t.Kind != TokenKind.QuotedIdentifier || t.Unterminated || caret != t.End) partial = t;
                        break;
                }
            }

            // sig holds the tokens every later step works on; partialIndex is the partial's
            // position in it, or -1.
            var sig = tokens.Where(t => t.Kind != TokenKind.Comment).ToList();
            int partialIndex = partial != null ? sig.IndexOf(partial) : -1;

            if (partial != null)
            {
                // The replacement covers the whole token, text after the caret included, while
                // Prefix holds only the part before the caret. With a word starting at 10, length
                // 9 and the caret at 15, the whole 9 characters are replaced and the prefix is its
                // first 5.
                ctx.ReplaceStart = partial.Start;
                ctx.ReplaceLength = partial.Length;
                string cut = partial.Text.Substring(0, caret - partial.Start);
                // A leading Kw.eH or Kw.aB character is dropped from Prefix only; the replaced
                // range still starts at the token start.
                if (cut.StartsWith(Kw.eH, StringComparison.Ordinal) || cut.StartsWith(Kw.aB, StringComparison.Ordinal))
                    cut = cut.Substring(1);
                ctx.Prefix = cut;
            }

            // Qualifier chain directly before the partial: a.b.<caret>.
            int dotScan = partialIndex >= 0 ? partialIndex - 1 : IndexAtOrBefore(sig, caret);
            int d = dotScan;
            var qualifier = new List<string>();
            // Each dot with an identifier or variable touching it on the left adds that name and
            // steps back two tokens. A dot without one adds Kw.f and steps back one. For db..t
            // with t being typed, the scan yields [db, Kw.f].
            while (d >= 0 && sig[d].Kind == TokenKind.Dot)
            {
                if (d - 1 >= 0 && (sig[d - 1].IsIdentifier || sig[d - 1].Kind == TokenKind.Variable)
                    && sig[d - 1].End == sig[d].Start)
                {
                    qualifier.Insert(0, sig[d - 1].Value);
                    d -= 2;
                }
                else
                {
                    qualifier.Insert(0, Kw.f);
                    d--;
                }
            }
            // Loop exit leaves d on the first non-dot token, or -1.
            ctx.Qualifier = qualifier;

            int k = d; // last significant token strictly before the qualified part
            // start is the first token of the qualified part, or the partial itself when there is
            // no qualifier, or -1 when neither exists.
            int start = qualifier.Count > 0 ? k + 1 : partialIndex;

            // The caret's statement comes from the qualified part or partial if any, else from
            // token k. When k is a semicolon or GO, the caret opens a new statement, so the next
            // token after the caret decides it. -1 means no statement, which leaves scope empty.
            var stmt = AssignStatements(sig);
            int cur;
            if (start >= 0) cur = stmt[start];
            else if (k >= 0 && sig[k].Kind != TokenKind.Semicolon && !sig[k].IsGo) cur = stmt[k];
            else
            {
                int nx = sig.FindIndex(t => t.Start >= caret);
                cur = nx >= 0 ? stmt[nx] : -1;
            }

            // The partial and its qualifier tokens (k+1 through dotScan) are kept out of scope, so
            // a half-typed name is never read as a table or alias. Without a qualifier, k equals
            // dotScan and that range is empty.
            var partialIndices = new HashSet<int>();
            if (partialIndex >= 0) partialIndices.Add(partialIndex);
            for (int i = k + 1; i <= dotScan; i++) partialIndices.Add(i);

            var scope = new List<int>();
            for (int i = 0; i < sig.Count; i++)
                if (stmt[i] == cur && !partialIndices.Contains(i)) scope.Add(i);

            // Common table expressions are read before the table references. ReadLocalTables works
            // on all of sig rather than scope, so definitions anywhere in the batch count.
            ReadCommonTableExpressions(sig, scope, ctx);
            AnalyzeFromClause(sig, scope, ctx);        // tables referenced in the current statement
            ReadLocalTables(sig, ctx);
            // Variables come from the whole batch, minus the partial and any starting with Kw.ev,
            // with duplicates removed regardless of case.
            ctx.Variables = sig.Where((t, i) => t.Kind == TokenKind.Variable && i != partialIndex && !t.Text.StartsWith(Kw.ev, StringComparison.Ordinal))
                               .Select(t => t.Text).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            // Of the Kw.EP word plus identifier pairs ending at or before the caret, the last one
            // sets UseDatabase.
            for (int i = 0; i + 1 < sig.Count && sig[i].End <= caret; i++)
                if (sig[i].IsWord(Kw.EP) && sig[i + 1].IsIdentifier && i + 1 != partialIndex)
                    ctx.UseDatabase = sig[i + 1].Value;

            // JoinedTable is the join entry that begins nearest before the caret.
            ctx.JoinedTable = ctx.Tables.Where(t => t.IsJoin && t.TokenStart < caret).OrderBy(t => t.TokenStart).LastOrDefault();

            var prev = k >= 0 ? sig[k] : null;
            // PreviousWord is set only when token k is a Word, upper-cased.
            ctx.PreviousWord = prev != null && prev.Kind == TokenKind.Word ? prev.Text.ToUpperInvariant() : null;

            // Up to four consecutive words ending at k are collected in source order, stopping at
            // a non-word or GO, so three words before the caret become a three-item list. Nothing
            // is collected when a qualifier is present.
            if (!ctx.HasQualifier)
                for (int i = k; i >= 0 && i > k - 4 && sig[i].Kind == TokenKind.Word && !sig[i].IsGo; i--)
                    ctx.PrecedingWords.Insert(0, sig[i].Text.ToUpperInvariant());

            // Grouping expressions are offered only right after Kw.HS followed by Stmt.Hr; the
            // index passed is that of the Kw.HS token.
            if (ctx.PreviousWord == Stmt.Hr && k > 0 && sig[k - 1].IsWord(Kw.HS))
                ctx.GroupByExpressions = ExtractGroupByExpressions(text, sig, scope, k - 1);

            // The host clause must be found before Classify, which needs it to decide what a comma
            // means. InFromClause is true when the nearest clause word at the same depth is Kw.Eg,
            // Kw.fn or Kw.fo.
            var clause = LocateHostClause(sig, k, stmt, cur);
            ctx.InFromClause = clause.Keyword == Kw.Eg || clause.Keyword == Kw.fn || clause.Keyword == Kw.fo;
            ctx.Kind = Classify(sig, k, stmt, cur, clause, ctx);
            return ctx;
        }

        /// <summary>
        /// sig is in source order, so the loop can stop at the first token ending past pos. It
        /// returns -1 when the first token already ends after pos; a token that spans pos is not
        /// counted.
        /// </summary>
        static int IndexAtOrBefore(List<SqlToken> sig, int pos)
        {
            int best = -1;
            for (int i = 0; i < sig.Count && sig[i].End <= pos; i++) best = i;
            return best;
        }

        /// <summary>
        /// Keyword is null when nothing was found and Kw.gx for an enclosing open parenthesis.
        /// ClauseAt is the sig index of that token.
        /// </summary>
        struct HostClause { public string Keyword; public int ClauseAt; public bool InParens; }

        /// <summary>
        /// Walks back within the statement to the nearest unmatched open
        /// parenthesis or clause keyword at the same parenthesis depth.
        /// </summary>
        static HostClause LocateHostClause(List<SqlToken> sig, int k, int[] stmt, int cur)
        {
            // Walking backwards, each close parenthesis raises depth and each open one lowers it,
            // so an open parenthesis met at depth 0 encloses the caret. For f(a, (b), | the walk
            // skips "(b)" and returns the parenthesis after f. The walk never leaves the current
            // statement.
            int depth = 0;
            for (int i = k; i >= 0 && stmt[i] == cur; i--)
            {
                var t = sig[i];
                if (t.Kind == TokenKind.CloseParen) depth++;
                else if (t.Kind == TokenKind.OpenParen)
                {
                    if (depth == 0) return new HostClause { Keyword = Kw.gx, ClauseAt = i, InParens = true };
                    depth--;
                }
                else if (depth == 0 && t.Kind == TokenKind.Word && ClauseKeywords.Contains(t.Text))
                    return new HostClause { Keyword = t.Text.ToUpperInvariant(), ClauseAt = i };
            }
            return new HostClause { Keyword = null, ClauseAt = -1 };
        }

        /// <summary>
        /// Checks run in order and the first match wins. No preceding token, or a semicolon or GO
        /// before the caret, means a new statement.
        /// </summary>
        static ContextKind Classify(List<SqlToken> sig, int k, int[] stmt, int cur, HostClause meta, SqlContext ctx)
        {
            if (k < 0) return ContextKind.StatementStart;
            var t = sig[k];
            if (t.Kind == TokenKind.Semicolon || t.IsGo) return ContextKind.StatementStart;

            // upper is the upper-cased first word of the current statement, or null when it starts
            // with another token or cur is -1.
            string upper = StatementFirstWord(sig, stmt, cur);

            switch (t.Kind)
            {
                // After a comma inside parentheses, the parenthesis decides the answer. Otherwise
                // a comma in a Kw.Eg list asks for another object, one after Kw.EL asks for
                // nothing, and any other comma asks for a column.
                case TokenKind.Comma:
                    if (meta.InParens)
                        return PredicateArgumentContext(sig, meta.ClauseAt, ctx, upper);
                    if (meta.Keyword == Kw.Eg) return ContextKind.ObjectName;
                    if (meta.Keyword == Kw.EL) return ContextKind.None;
                    return ContextKind.Column;

                // An open parenthesis directly before the caret is judged by the token before it.
                case TokenKind.OpenParen:
                    return PredicateArgumentContext(sig, k, ctx, upper);

                case TokenKind.Operator:
                    return ContextKind.Column;

                case TokenKind.Dot:
                    return ContextKind.None;

                // Close parentheses, literals, variables and quoted identifiers before the caret
                // end an expression. The default label's position among the cases has no effect on
                // matching.
                default:
                    return ContextKind.AfterExpression;

                case TokenKind.Word:
                    string w  = t.Text.ToUpperInvariant();
                    // pw is the word before the previous word, upper-cased, or null when that
                    // token is not a Word.
                    string pw = k > 0 && sig[k - 1].Kind == TokenKind.Word ? sig[k - 1].Text.ToUpperInvariant() : null;

                    // ctx.IsJoin is set only on this path.
                    if (w == Kw.fn)            { ctx.IsJoin = true; return ContextKind.ObjectName; }
                    // IsInsertInto is only flagged here; classification goes on through the rules
                    // below.
                    if ((w == Kw.EH && pw == Kw.dS) || w == Kw.dS) ctx.IsInsertInto = true;

                    string name = w;
                    string prev = pw;
                    // When Kw.fq follows Kw.Em and two more words, those two earlier words are
                    // used as the object word and the verb. A sequence X Y Kw.Em Kw.fq is
                    // therefore judged like X Y.
                    if (w == Kw.fq && pw == Kw.Em && k >= 3 && sig[k - 2].Kind == TokenKind.Word && sig[k - 3].Kind == TokenKind.Word)
                    {
                        name = sig[k - 2].Text.ToUpperInvariant();
                        prev = sig[k - 3].Text.ToUpperInvariant();
                    }

                    // An object-type word after Stmt.BN or Stmt.dV, or a Kw.EI word after Kw.dw,
                    // asks for an existing object of that type and records the type and verb in
                    // ctx. After Stmt.BM the same words yield None.
                    DdlTarget ddl = DdlTargetOf(name);
                    if (ddl != DdlTarget.Any && (prev == Stmt.BN || prev == Stmt.dV || ddl == DdlTarget.Table && prev == Kw.dw))
                    {
                        ctx.DdlTarget = ddl;
                        ctx.DdlVerb = prev;
                        return ContextKind.ObjectName;
                    }
                    if (ddl != DdlTarget.Any && prev == Stmt.BM)
                        return ContextKind.None;

                    if (w == Kw.EI) return ContextKind.None;

                    if (w == Kw.dS || w == Kw.dT || w == Kw.dU) return ContextKind.ObjectName;

                    // Kw.ds right after Kw.fN gives keywords instead of object names.
                    if (w == Kw.ds)            return pw == Kw.fN ? ContextKind.Keyword : ContextKind.ObjectName;

                    if (ObjectNameIntroducers.Contains(w)) return ContextKind.ObjectName;

                    // Kw.dv or Kw.dx gives procedures, except after Kw.dR, which gives keywords.
                    if (w == Kw.dv || w == Kw.dx)   return pw == Kw.dR ? ContextKind.Keyword : ContextKind.Procedure;
                    if (w == Kw.EP) return ContextKind.Database;

                    // Kw.Gj asks for an object name when the statement starts with one of the
                    // listed words, and for a join condition otherwise.
                    if (w == Kw.Gj)
                        return upper == Stmt.BM || upper == Stmt.BN || upper == Stmt.dV || upper == Kw.Ej || upper == Kw.Ek || upper == Kw.EK ? ContextKind.ObjectName : ContextKind.JoinOn;
                    if (w == Kw.eX)
                        return upper == Stmt.BM || upper == Stmt.BN ? ContextKind.StatementStart : ContextKind.None;

                    if (w == Kw.EL || w == Kw.Hs) return ContextKind.None;
                    // Kw.HT words before k in this statement are matched against Kw.En words. An
                    // unmatched Kw.HT makes Kw.EN introduce a column; otherwise Kw.EN starts a
                    // statement. A stray Kw.En never drives the count below zero.
                    if (w == Kw.EN)
                    {
                        int parenDepth = 0;
                        for (int i = 0; i < k; i++)
                        {
                            if (stmt[i] != cur) continue;
                            if (sig[i].IsWord(Kw.HT)) parenDepth++;
                            else if (sig[i].IsWord(Kw.En) && parenDepth > 0) parenDepth--;
                        }
                        return parenDepth > 0 ? ContextKind.Column : ContextKind.StatementStart;
                    }
                    if (w == Kw.ED) return ContextKind.StatementStart;
                    // Kw.El gives keywords when the statement itself begins with Kw.El, and a
                    // column otherwise.
                    if (w == Kw.El) return upper == Kw.El ? ContextKind.Keyword : ContextKind.Column;
                    if (OperandStarters.Contains(w))  return ContextKind.Column;
                    if (w == Kw.Eh) return ContextKind.None;
                    // Other reserved or non-alias words give keywords. A plain word after Kw.EL
                    // also gives keywords. Any other plain word is taken as the end of an
                    // expression.
                    if (IsNonAliasWord(t)) return ContextKind.Keyword;
                    if (pw == Kw.EL) return ContextKind.Keyword;

                    return ContextKind.AfterExpression;
            }
        }

        /// <summary>
        /// grouping is a sig index and is looked up in scope. A token outside the current statement
        /// gives an empty list.
        /// </summary>
        static List<string> ExtractGroupByExpressions(string text, List<SqlToken> sig, List<int> scope, int grouping)
        {
            var exprs = new List<string>();
            int gi = scope.IndexOf(grouping);
            if (gi < 0) return exprs;

            int parenDepth = 0;
            int selectAt = -1, listEnd = -1;
            // Scanning back at the grouping word's depth stops at an enclosing open parenthesis,
            // so a grouped subquery uses only its own select list. listEnd is the Kw.Eg nearest
            // the grouping word, and selectAt is the nearest Kw.dr before it.
            for (int i = gi - 1; i >= 0; i--)
            {
                var tk = sig[scope[i]];
                if (tk.Kind == TokenKind.CloseParen) parenDepth++;
                else if (tk.Kind == TokenKind.OpenParen)
                {
                    if (parenDepth == 0) break;
                    parenDepth--;
                }
                else if (parenDepth == 0 && tk.IsWord(Kw.Eg) && listEnd < 0) listEnd = i;
                else if (parenDepth == 0 && tk.IsWord(Kw.dr)) { selectAt = i; break; }
            }
            // p and listEnd are scope positions, not sig indexes.
            if (selectAt < 0 || listEnd < 0) return exprs;

            // Leading Kw.GB or Kw.Gb words are skipped. A Kw.Eh clause is then skipped too: its
            // argument (a parenthesized group to its match, or a single token), an optional Kw.Ei,
            // and an optional Kw.dR Kw.fd pair.
            int p = selectAt + 1;
            while (p < listEnd && (sig[scope[p]].IsWord(Kw.GB) || sig[scope[p]].IsWord(Kw.Gb))) p++;
            if (p < listEnd && sig[scope[p]].IsWord(Kw.Eh))
            {
                p++;
                if (p < listEnd && sig[scope[p]].Kind == TokenKind.OpenParen)
                {
                    int d = 0;
                    for (; p < listEnd; p++)
                    {
                        if (sig[scope[p]].Kind == TokenKind.OpenParen) d++;
                        else if (sig[scope[p]].Kind == TokenKind.CloseParen) { if (--d == 0) { p++; break; } }
                    }
                }
                else p++;
                if (p < listEnd && sig[scope[p]].IsWord(Kw.Ei)) p++;
                if (p + 1 < listEnd && sig[scope[p]].IsWord(Kw.dR) && sig[scope[p + 1]].IsWord(Kw.fd)) p += 2;
            }

            var run = new List<SqlToken>();
            int depth = 0;
            // Items are split at top-level commas. Position listEnd acts as a sentinel that
            // flushes the last item. The source text of each kept span is used as written, and a
            // repeat differing only in case is dropped. For x, f(y), z with f in
            // NonGroupableCalls, the result is x and z.
            for (int i = p; i <= listEnd; i++)
            {
                SqlToken tk = i < listEnd ? sig[scope[i]] : null;
                bool atEnd = tk == null || (depth == 0 && tk.Kind == TokenKind.Comma);
                if (atEnd)
                {
                    var span = SpanExpression(run);
                    if (span != null)
                    {
                        string expr = text.Substring(span[0].Start, span[span.Count - 1].End - span[0].Start);
                        if (!exprs.Contains(expr, StringComparer.OrdinalIgnoreCase)) exprs.Add(expr);
                    }
                    run.Clear();
                    continue;
                }
                if (tk.Kind == TokenKind.OpenParen) depth++;
                else if (tk.Kind == TokenKind.CloseParen) depth--;
                run.Add(tk);
            }
            return exprs;
        }

        /// <summary>
        /// null means the item offers nothing to group by. That is the case for an empty item, one
        /// calling a NonGroupableCalls name, one containing Kw.Ht, a lone Kw.GC operator, or an
        /// item ending in one.
        /// </summary>
        static List<SqlToken> SpanExpression(List<SqlToken> toks)
        {
            if (toks.Count == 0) return null;

            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (t.Kind == TokenKind.Word && i + 1 < toks.Count && toks[i + 1].Kind == TokenKind.OpenParen && NonGroupableCalls.Contains(t.Text))
                    return null;
                if (t.IsWord(Kw.Ht)) return null;
            }
            if (toks.Count == 1 && toks[0].Kind == TokenKind.Operator && toks[0].Text == Kw.GC)
                return null;
            if (toks.Count >= 2 && toks[toks.Count - 1].Kind == TokenKind.Operator && toks[toks.Count - 1].Text == Kw.GC)
                return null;

            var span = new List<SqlToken>(toks);
            // A leading "name Kw.Hb" pair is removed when at least one more token follows, leaving
            // the expression.
            if (span.Count >= 3 && span[0].IsIdentifier && span[1].Kind == TokenKind.Operator && span[1].Text == Kw.Hb)
                span.RemoveRange(0, 2);

            // A trailing alias is removed: either Kw.eX plus a name, or a bare identifier not
            // preceded by a dot or operator. For t.x y the span becomes t.x, while t.x keeps x
            // because a dot precedes it.
            if (span.Count >= 3 && span[span.Count - 2].IsWord(Kw.eX))
                span.RemoveRange(span.Count - 2, 2);
            else if (span.Count >= 2 && span[span.Count - 1].IsIdentifier && span[span.Count - 2].Kind != TokenKind.Dot && span[span.Count - 2].Kind != TokenKind.Operator)
                if (span[span.Count - 1].Kind != TokenKind.Word || !Keywords.Contains(span[span.Count - 1].Text)) span.RemoveAt(span.Count - 1);

            if (span.Count == 0) return null;
            // Spans made only of literals, variables and Kw.eb words are dropped.
            if (span.All(t => t.Kind == TokenKind.Number || t.Kind == TokenKind.String || t.Kind == TokenKind.Variable || t.IsWord(Kw.eb))) return null;
            return span;
        }

        /// <summary>
        /// A null word, such as a missing token, maps to Any, as does any unlisted word; Kw.Bo and
        /// Kw.BP both map to Procedure.
        /// </summary>
        static DdlTarget DdlTargetOf(string word)
        {
            if (word == null) return DdlTarget.Any;
            if (word == Kw.Bo || word == Kw.BP) return DdlTarget.Procedure;
            if (word == Kw.Bp) return DdlTarget.View;
            if (word == Kw.BQ) return DdlTarget.Function;
            if (word == Kw.EI) return DdlTarget.Table;
            if (word == Kw.Bq) return DdlTarget.Trigger;
            if (word == Kw.HU) return DdlTarget.Synonym;
            return DdlTarget.Any;
        }

        /// <summary>
        /// openAt is the sig index of the open parenthesis. With nothing before it, a column is
        /// expected.
        /// </summary>
        static ContextKind PredicateArgumentContext(List<SqlToken> sig, int openAt, SqlContext ctx, string stmt)
        {
            var before = openAt > 0 ? sig[openAt - 1] : null;
            if (before == null) return ContextKind.Column;

            if (before.IsIdentifier || before.Kind == TokenKind.Variable)
            {
                // The callee start moves back over identifier-dot pairs, so for s.t( it lands on
                // s, and pw is the word before the whole dotted name.
                int calleeStart = openAt - 1;
                while (calleeStart - 2 >= 0 && sig[calleeStart - 1].Kind == TokenKind.Dot && sig[calleeStart - 2].IsIdentifier)
                    calleeStart -= 2;
                string pw = calleeStart - 1 >= 0 && sig[calleeStart - 1].Kind == TokenKind.Word
                    ? sig[calleeStart - 1].Text.ToUpperInvariant() : null;

                // A column list after Kw.EH or Kw.dS completes the insert target's columns. The
                // first table AnalyzeFromClause flagged as an insert target is attached.
                if (pw == Kw.EH || pw == Kw.dS)
                {
                    ctx.InsertTarget = ctx.Tables.FirstOrDefault(t => t.IsInsertTarget);
                    return ContextKind.InsertColumns;
                }

                // A Kw.EI word before the callee or just before the parenthesis yields no
                // completion. A Kw.dR word just before it yields keywords.
                if (pw == Kw.EI || (calleeStart - 1 >= 0 && sig[calleeStart].Kind == TokenKind.Variable && before.IsWord(Kw.EI)))
                    return ContextKind.None;
                if (before.IsWord(Kw.EI)) return ContextKind.None;
                if (before.IsWord(Kw.dR)) return ContextKind.Keyword;
            }
            return ContextKind.Column;
        }

        /// <summary>
        /// The first token with statement number cur decides. The result is null when it is not a
        /// word or when no token has that number, which is the case for -1.
        /// </summary>
        static string StatementFirstWord(List<SqlToken> sig, int[] stmt, int cur)
        {
            for (int i = 0; i < sig.Count; i++)
            {
                if (stmt[i] != cur) continue;
                return sig[i].Kind == TokenKind.Word ? sig[i].Text.ToUpperInvariant() : null;
            }
            return null;
        }

        /// <summary>
        /// Only Word tokens can qualify, so a quoted identifier spelling a keyword can still serve
        /// as an alias or table name.
        /// </summary>
        static bool IsNonAliasWord(SqlToken w)
        {
            return w.Kind == TokenKind.Word && (Keywords.Contains(w.Text) || SqlKeywords.NotAnAlias.Contains(w.Text));
        }

        /// <summary>
        /// Assigns each significant token the index of its enclosing
        /// statement. A new statement starts after GO, after a semicolon that
        /// ends a statement, and at an unnested statement starter that
        /// <see cref="ShouldStartNewStatement"/> accepts.
        /// </summary>
        public static int[] AssignStatements(List<SqlToken> sig)
        {
            // stmt runs parallel to sig, one statement number per token.
            var stmt = new int[sig.Count];
            int current = 0;
            int depth = 0;            // parenthesis depth
            // nesting counts Kw.HT words at depth 0 not yet closed by Kw.En. Inside them, Kw.EN
            // and Kw.En never split a statement.
            int nesting = 0;
            // statementWord is the upper-cased word that opened the current statement, Kw.DQ if a
            // non-word opened it, or null when none has been seen since the last break.
            string statementWord = null;
            bool mainStatementSeen = false;
            SqlToken previous = null;

            for (int i = 0; i < sig.Count; i++)
            {
                var t = sig[i];
                // A semicolon or GO belongs to the statement it ends. A semicolon with no open
                // statement does not advance the number, so in "A; ; B" both semicolons and B
                // share numbers 0, 0, 1. GO always advances.
                if (t.IsGo || t.Kind == TokenKind.Semicolon)
                {
                    stmt[i] = current;
                    if (statementWord != null || t.IsGo) current++;
                    statementWord = null;
                    depth = 0;
                    nesting = 0;
                    mainStatementSeen = false;
                    previous = t;
                    continue;
                }

                // Depth never goes below zero, and words inside parentheses are never tested as
                // starters, so subqueries stay in the enclosing statement.
                if (t.Kind == TokenKind.OpenParen) depth++;
                else if (t.Kind == TokenKind.CloseParen) depth = Math.Max(0, depth - 1);
                else if (t.Kind == TokenKind.Word && depth == 0)
                {
                    string w = t.Text.ToUpperInvariant();
                    if (w == Kw.HT) { nesting++; }
                    else
                    {
                        // A Kw.En that closes a Kw.HT is numbered and skipped before the starter
                        // test.
                        if (w == Kw.En && nesting > 0) { nesting--; stmt[i] = current; previous = t; continue; }
                        // The starter test runs only once a statement is open; the first word of a
                        // statement just becomes statementWord below.
                        if (SqlKeywords.StatementStarters.Contains(w) && statementWord != null)
                        {
                            var next = i + 1 < sig.Count ? sig[i + 1] : null;
                            var after = i + 2 < sig.Count ? sig[i + 2] : null;
                            string boundary;
                            if (ShouldStartNewStatement(w, statementWord, previous, next, after,
                                                        nesting, ref mainStatementSeen, out boundary))
                            {
                                current++;
                                nesting = 0;
                                mainStatementSeen = false;
                                statementWord = w;
                            }
                            else if (boundary != null) statementWord = boundary;
                        }
                    }
                    if (statementWord == null) statementWord = w;
                }
                else if (statementWord == null)
                    statementWord = t.Kind == TokenKind.Word ? t.Text.ToUpperInvariant() : Kw.DQ;

                stmt[i] = current;
                previous = t;
            }
            return stmt;
        }

        /// <summary>
        /// starter and stmt are upper-cased words. previous, next and after are the neighbouring
        /// tokens. true means starter begins a new statement. Rules run in order and the first that
        /// applies decides.
        /// </summary>
        static bool ShouldStartNewStatement(string starter, string stmt, SqlToken previous,
                                            SqlToken next, SqlToken after, int nesting,
                                            ref bool mainStatementSeen, out string boundary)
        {
            boundary = null;
            string prev = previous != null && previous.Kind == TokenKind.Word ? previous.Text.ToUpperInvariant() : null;
            // Inside an open Kw.HT, the Kw.EN and Kw.En words never split.
            if (nesting > 0)
                if (starter == Kw.EN || starter == Kw.En) return false;

            if (stmt == Kw.dU) return false;
            // A statement begun by Kw.dU is never split. Neither is a starter preceded by any of
            // the listed words.
            if (prev == Kw.Hu || prev == Kw.Gb || prev == Kw.HV || prev == Kw.Hv || prev == Kw.HW || prev == Kw.Bn)
                return false;

            // Kw.dR splits only when it has the shape of a common table expression head: an
            // identifier not in NonCteNames, followed by Kw.eX or an open parenthesis.
            if (starter == Kw.dR)
                return next != null && next.IsIdentifier && !NonCteNames.Contains(next.Text) && after != null
                    && (after.IsWord(Kw.eX) || after.Kind == TokenKind.OpenParen);

            // After a Kw.dR head, the first of these verbs is the statement's main verb. It does
            // not split, but sets mainStatementSeen and relabels the statement.
            if (stmt == Kw.dR && !mainStatementSeen)
                if (starter == Kw.dr || starter == Kw.dS || starter == Kw.ds || starter == Kw.dT || starter == Kw.dU)
                { mainStatementSeen = true; boundary = starter; return false; }

            // Kw.dr does not split inside a Kw.dS statement, nor after Kw.eX in a Stmt.BM or
            // Stmt.BN statement.
            if (starter == Kw.dr)
            {
                if (stmt == Kw.dS) return false;
                if ((stmt == Kw.BM || stmt == Kw.BN) && prev == Kw.eX) return false;
                return true;
            }
            // These verbs split unless they follow one of the listed words or a comma.
            if (starter == Kw.dT || starter == Kw.dS || starter == Kw.ds)
                return prev != Kw.fN && prev != Kw.HW && prev != Kw.fE && prev != Kw.HY
                    && (previous == null || previous.Kind != TokenKind.Comma);
            if (starter == Kw.El)
                return stmt != Kw.ds && stmt != Kw.BN && stmt != Kw.dU;
            if (starter == Kw.Hw || starter == Kw.dV)
                return stmt != Kw.BN;
            if (starter == Kw.dv || starter == Kw.dx)
                return stmt != Kw.dS && prev != Kw.dR;
            if (starter == Kw.ER)
                return prev != Kw.fc && prev != Kw.HX;
            // Stmt.BN does not split after Kw.Bn, nor inside a Stmt.BN statement when Kw.Hx
            // follows.
            if (starter == Kw.BN)
                return prev != Kw.Bn && (stmt != Kw.BN || next == null || !next.IsWord(Kw.Hx));
            // Kw.Em splits unless it follows an object type word.
            if (starter == Kw.Em)
                return prev == null || !ObjectTypeWords.Contains(prev);
            return true;
        }

        static void ReadCommonTableExpressions(List<SqlToken> sig, List<int> scope, SqlContext ctx)
        {
            // Common table expressions are read only when the scope starts with Kw.dR. Each pass
            // reads a name, an optional column list, an optional Kw.eX and a parenthesized body.
            if (scope.Count == 0 || !sig[scope[0]].IsWord(Kw.dR)) return;
            int i = 1;
            while (i < scope.Count)
            {
                var cte = sig[scope[i]];
                // A non-identifier where a name should be ends the list.
                if (!cte.IsIdentifier) return;
                var local = new LocalTable { Name = cte.Value };
                i++;

                if (i < scope.Count && sig[scope[i]].Kind == TokenKind.OpenParen) // optional explicit column list
                {
                    // Only identifiers from the explicit list are kept. An explicit list wins over
                    // the body's select list, which fills the columns only when the list gave
                    // none.
                    int close = FindMatchingClose(sig, scope, i);
                    for (int j = i + 1; j < close; j++)
                        if (sig[scope[j]].IsIdentifier) local.Columns.Add(sig[scope[j]].Value);
                    // FindMatchingClose returns the last scope position when the parenthesis is
                    // unbalanced, so i moves past the end and the loop stops.
                    i = close + 1;
                }
                if (i < scope.Count && sig[scope[i]].IsWord(Kw.eX)) i++;
                if (i < scope.Count && sig[scope[i]].Kind == TokenKind.OpenParen)
                {
                    int close = FindMatchingClose(sig, scope, i);
                    if (local.Columns.Count == 0) local.Columns.AddRange(ExtractSelectList(sig, scope, i + 1, close));
                    i = close + 1;
                }

                // Entries are stored by name, so a later definition with the same name replaces an
                // earlier one. Reading continues only after a comma.
                ctx.Ctes[local.Name] = local;
                if (i < scope.Count && sig[scope[i]].Kind == TokenKind.Comma) i++;
                else return;
            }
        }

        /// <summary>
        /// Collects the tables referenced in the statement. A stack records
        /// the parenthesis depths that hold an open table list, so a comma
        /// at such a depth introduces another table.
        /// </summary>
        static void AnalyzeFromClause(List<SqlToken> sig, List<int> scope, SqlContext ctx)
        {
            // parens holds the depths that have an open table list; depth is the current
            // parenthesis depth within scope.
            var parens = new Stack<int>();
            int depth = 0;

            for (int i = 0; i < scope.Count; i++)
            {
                var t = sig[scope[i]];
                if (t.Kind == TokenKind.OpenParen) depth++;
                else if (t.Kind == TokenKind.CloseParen)
                {
                    // Closing a parenthesis discards lists opened deeper than the new depth, so a
                    // subquery's table list ends with it.
                    depth = Math.Max(0, depth - 1);
                    while (parens.Count > 0 && parens.Peek() > depth) parens.Pop();
                }
                else
                {
                    // scoped is true when the current depth has an open table list, so a comma
                    // there introduces another table.
                    bool scoped = parens.Count > 0 && parens.Peek() == depth;
                    if (t.Kind == TokenKind.Comma)
                    {
                        if (scoped) ReadTableEntry(sig, scope, i + 1, ctx, true, false, false);
                    }
                    else if (t.Kind == TokenKind.Word)
                    {
                        var w = t.Text.ToUpperInvariant();
                        var next = i + 1 < scope.Count ? sig[scope[i + 1]] : null;
                        var prev = i > 0 ? sig[scope[i - 1]] : null;

                        // A word in SqlKeywords.FromClauseEnders at the list's depth closes the
                        // list, so later commas are not read as tables.
                        if (scoped && SqlKeywords.FromClauseEnders.Contains(w)) parens.Pop();

                        // Kw.Eg always pushes its depth. Kw.fn and Kw.fo push only when no list is
                        // open at this depth, and tables after Kw.fn are marked as joins.
                        if (w == Kw.Eg)
                        {
                            parens.Push(depth);
                            ReadTableEntry(sig, scope, i + 1, ctx, true, false, false);
                        }
                        else if (w == Kw.fn || w == Kw.fo)
                        {
                            if (parens.Count == 0 || parens.Peek() != depth) parens.Push(depth);
                            ReadTableEntry(sig, scope, i + 1, ctx, true, w == Kw.fn, false);
                        }
                        else if (w == Kw.EH)
                        {
                            // A table after Kw.EH counts as an insert target only when Kw.dS
                            // precedes it.
                            bool updateTarget = prev != null && (prev.IsWord(Kw.dS) || prev.IsWord(Kw.dU));
                            ReadTableEntry(sig, scope, i + 1, ctx, false, false, updateTarget && prev.IsWord(Kw.dS));
                        }
                        else if (w == Kw.dS)
                        {
                            // A Kw.dS followed by Kw.EH is skipped here, so the Kw.EH branch reads
                            // the table once.
                            if (next == null || next.IsWord(Kw.EH)) continue;
                            ReadTableEntry(sig, scope, i + 1, ctx, false, false, true);
                        }
                        else if (w == Kw.ds || w == Kw.dT)
                        {
                            // When Kw.ds or Kw.dT is followed by one of these words, no table is
                            // read here.
                            if (next == null || next.IsWord(Kw.Eg) || next.IsWord(Kw.El) || next.IsWord(Kw.Eh)) continue;
                            ReadTableEntry(sig, scope, i + 1, ctx, false, false, false);
                        }
                        else if (w == Kw.dU || w == Kw.fO)
                        {
                            if (next == null || next.IsWord(Kw.EH)) continue;
                            ReadTableEntry(sig, scope, i + 1, ctx, false, false, false);
                        }
                        else if (w == Kw.EI)
                        {
                            // A Kw.EI word introduces a table only after Kw.dw.
                            if (prev != null && prev.IsWord(Kw.dw))
                                ReadTableEntry(sig, scope, i + 1, ctx, false, false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses a table entry starting at scope[start]: a parenthesized
        /// derived table, a table variable, or a possibly schema- and
        /// database-qualified name, then an optional alias.
        /// </summary>
        static void ReadTableEntry(List<SqlToken> sig, List<int> scope, int start, SqlContext ctx, bool skipArguments, bool isJoin, bool isInsertTarget)
        {
            // start is a scope position. An entry past the end of scope adds nothing.
            if (start >= scope.Count) return;
            var head = sig[scope[start]];

            var entry = new TableRef { TokenStart = head.Start, IsJoin = isJoin, IsInsertTarget = isInsertTarget };

            // A derived table is recorded with its select-list columns, but only when it has an
            // alias.
            if (head.Kind == TokenKind.OpenParen)
            {
                int close = FindMatchingClose(sig, scope, start);
                entry.IsDerived = true;
                entry.DerivedColumns = ExtractSelectList(sig, scope, start + 1, close);
                entry.Alias = ReadAlias(sig, scope, close + 1);
                if (entry.Alias != null)
                    ctx.Tables.Add(entry);

                return;
            }

            // A table variable is recorded with or without an alias.
            if (head.Kind == TokenKind.Variable)
            {
                entry.Name = head.Text;
                entry.Alias = ReadAlias(sig, scope, start + 1);
                ctx.Tables.Add(entry);
                return;
            }

            // A word that is reserved or never an alias is not a table name, so a keyword right
            // after a list word adds nothing.
            if (!head.IsIdentifier || head.Kind == TokenKind.Word && IsNonAliasWord(head)) return;

            var parts = new List<string> { head.Value };
            int i = start + 1;
            // Dotted parts are collected, with Kw.f for an empty part between two dots. A name
            // ending in a dot adds nothing. For db.s.t x the entry gets Name t, Schema s, Database
            // db and Alias x.
            while (i < scope.Count && sig[scope[i]].Kind == TokenKind.Dot)
            {
                if (i + 1 < scope.Count && sig[scope[i + 1]].IsIdentifier)
                {
                    parts.Add(sig[scope[i + 1]].Value);
                    i += 2;
                }
                else if (i + 1 < scope.Count && sig[scope[i + 1]].Kind == TokenKind.Dot)
                {
                    parts.Add(Kw.f);
                    i++;
                }
                else return;
            }

            entry.Name = parts[parts.Count - 1];
            if (parts.Count >= 2) entry.Schema = SchemaOf(parts[parts.Count - 2]);
            if (parts.Count >= 3) entry.Database = SchemaOf(parts[parts.Count - 3]);

            // In a table list, a parenthesized argument list after the name is skipped so the
            // alias after it is still found.
            if (skipArguments && i < scope.Count && sig[scope[i]].Kind == TokenKind.OpenParen)
                i = FindMatchingClose(sig, scope, i) + 1;

            // Insert targets never get an alias.
            if (!isInsertTarget) entry.Alias = ReadAlias(sig, scope, i);

            ctx.Tables.Add(entry);
        }

        /// <summary>
        /// i is a scope position. One Kw.eX is skipped before the candidate.
        /// </summary>
        static string ReadAlias(List<SqlToken> sig, List<int> scope, int i)
        {
            if (i >= scope.Count) return null;
            var cand = sig[scope[i]];
            if (cand.IsWord(Kw.eX))
                cand = i + 1 < scope.Count ? sig[scope[i + 1]] : null;
            if (cand == null || !cand.IsIdentifier) return null;
            // Reserved, non-alias or GO words are not taken as aliases.
            if (cand.Kind == TokenKind.Word && (IsNonAliasWord(cand) || cand.IsGo)) return null;
            return cand.Value;
        }

        /// <summary>
        /// start and end are scope positions, and end is exclusive. Only the first Kw.dr at or
        /// after start is used, after skipping the same leading modifiers and Kw.Eh clause as the
        /// grouping reader.
        /// </summary>
        static List<string> ExtractSelectList(List<SqlToken> sig, List<int> scope, int start, int end)
        {
            var cols = new List<string>();

            int i = start;
            while (i < end && !sig[scope[i]].IsWord(Kw.dr)) i++;
            if (i >= end) return cols;
            i++;

            if (i < end)
                if (sig[scope[i]].IsWord(Kw.GB) || sig[scope[i]].IsWord(Kw.Gb)) i++;
            if (i < end && sig[scope[i]].IsWord(Kw.Eh))
            {
                i++;
                if (i < end && sig[scope[i]].Kind == TokenKind.OpenParen)
                    i = FindMatchingClose(sig, scope, i) + 1;
                else i++;

                if (i < end && sig[scope[i]].IsWord(Kw.Ei)) i++;
            }

            var expr = new List<SqlToken>();
            int depth = 0;
            // Items end at top-level commas. Kw.Eg, Kw.EH, Kw.GJ or Kw.Hu at the top level, or end
            // itself, closes the last item and stops the scan. A Kw.dr list of "a, b.c, d Kw.eX e"
            // followed by Kw.Eg gives columns a, c and e.
            for (; i <= end; i++)
            {
                SqlToken t = i < end ? sig[scope[i]] : null;
                bool itemEnd = t == null || depth == 0 &&
                    (t.Kind == TokenKind.Comma || t.IsWord(Kw.Eg) || t.IsWord(Kw.EH) || t.IsWord(Kw.GJ) || t.IsWord(Kw.Hu));

                if (itemEnd)
                {
                    string col = ColumnName(expr);
                    if (col != null) cols.Add(col);
                    expr.Clear();
                    if (t == null) break;
                    if (t.Kind != TokenKind.Comma) break;
                    continue;
                }
                if (t.Kind == TokenKind.OpenParen) depth++;
                if (t.Kind == TokenKind.CloseParen) depth--;
                expr.Add(t);
            }
            return cols;
        }

        /// <summary>
        /// Three forms name a column: "name Kw.Hb expr" gives name; an item ending in an identifier
        /// gives that identifier; an item ending in a string literal gives its text with the quotes
        /// trimmed. Other items, such as one ending in a parenthesis, give null.
        /// </summary>
        static string ColumnName(List<SqlToken> expr)
        {
            if (expr.Count == 0) return null;
            if (expr.Count >= 2 && expr[0].IsIdentifier && expr[1].Kind == TokenKind.Operator && expr[1].Text == Kw.Hb)
                return expr[0].Value;

            var last = expr[expr.Count - 1];
            if (!last.IsIdentifier && last.Kind != TokenKind.String) return null;
            if (last.Kind == TokenKind.String) return last.Text.Trim('\'');
            return last.Value;
        }

        /// <summary>
        /// Local tables whose shape the batch makes known, either from an
        /// explicit table definition with a column list or from a select list
        /// that fills a new local table. Statements in the same batch can then
        /// complete their columns against the table.
        /// </summary>
        static void ReadLocalTables(List<SqlToken> sql, SqlContext ctx)
        {
            // Two definition shapes are recognised: Stmt.BM Kw.EI, then a word starting with
            // Kw.Fb, then "("; or Kw.EL, then a variable, then Kw.EI, then "(".
            for (int i = 0; i + 2 < sql.Count; i++)
            {
                string name = null;
                int open = -1;
                if (sql[i].IsWord(Kw.EI) && i > 0 && sql[i - 1].IsWord(Stmt.BM)
                    && sql[i + 1].Kind == TokenKind.Word && sql[i + 1].Text.StartsWith(Kw.Fb, StringComparison.Ordinal)
                    && sql[i + 2].Kind == TokenKind.OpenParen) { name = sql[i + 1].Text; open = i + 2; }
                else if (sql[i].Kind == TokenKind.Variable && i > 0 && sql[i - 1].IsWord(Kw.EL)
                    && sql[i + 1].IsWord(Kw.EI) && sql[i + 2].Kind == TokenKind.OpenParen) { name = sql[i].Text; open = i + 2; }
                if (name != null)
                {
                    var lt = new LocalTable { Name = name };
                    // The first token of each top-level comma-separated item is a column, unless
                    // it is one of the listed words. Nested parentheses, such as type arguments,
                    // are skipped without splitting, and the list ends at the matching close
                    // parenthesis.
                    int depth = 0;
                    bool startColumn = true;
                    for (int j = open + 1; j < sql.Count; j++)
                    {
                        var tk = sql[j];
                        if (tk.Kind == TokenKind.OpenParen) depth++;
                        else if (tk.Kind == TokenKind.CloseParen) { if (depth == 0) break; depth--; }
                        else if (depth == 0 && tk.Kind == TokenKind.Comma) startColumn = true;
                        else if (startColumn && depth == 0)
                        {
                            startColumn = false;
                            if (tk.IsIdentifier && !tk.IsWord(Kw.Hy) && !tk.IsWord(Kw.HZ) && !tk.IsWord(Kw.Hz)
                                && !tk.IsWord(Kw.hA) && !tk.IsWord(Kw.ha) && !tk.IsWord(Kw.hB) && !tk.IsWord(Kw.hb))
                                lt.Columns.Add(tk.Value);
                        }
                    }
                    // A later definition with the same name replaces an earlier one.
                    ctx.LocalTables[name] = lt;
                }
            }

            // A Kw.EH followed by a word starting with Kw.Fb that has no definition yet takes its
            // columns from the select list before it. The Kw.dr is found by walking back at the
            // same parenthesis depth.
            for (int i = 1; i < sql.Count; i++)
            {
                if (!sql[i].IsWord(Kw.EH)) continue;
                if (i + 1 >= sql.Count || sql[i + 1].Kind != TokenKind.Word || !sql[i + 1].Text.StartsWith(Kw.Fb, StringComparison.Ordinal)
                    || ctx.LocalTables.ContainsKey(sql[i + 1].Text)) continue;

                int k = i - 1;
                int depth = 0;
                for (; k >= 0; k--)
                {
                    if (sql[k].Kind == TokenKind.CloseParen) depth++;
                    else if (sql[k].Kind == TokenKind.OpenParen) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && sql[k].IsWord(Kw.dr)) break;
                }
                if (k < 0 || !sql[k].IsWord(Kw.dr)) continue;

                // These tokens are the whole list rather than one statement, so an identity index
                // range serves as the scope.
                var scope = Enumerable.Range(0, sql.Count).ToList();
                var local = new LocalTable { Name = sql[i + 1].Text };
                // The list starts at the Kw.dr itself, and the Kw.EH word ends it, since that word
                // ends a select item.
                local.Columns.AddRange(ExtractSelectList(sql, scope, k, i + 1));
                ctx.LocalTables[local.Name] = local;
            }
        }

        /// <summary>
        /// openIndex is the scope position of an open parenthesis. For ( a ( b ) c ) starting at 0,
        /// the result is 6. An unbalanced parenthesis gives the last scope position.
        /// </summary>
        static int FindMatchingClose(List<SqlToken> sig, List<int> scope, int openIndex)
        {
            int depth = 0;
            for (int i = openIndex; i < scope.Count; i++)
            {
                if (sig[scope[i]].Kind == TokenKind.OpenParen) depth++;
                else if (sig[scope[i]].Kind == TokenKind.CloseParen) { if (--depth == 0) return i; }
            }
            return scope.Count - 1;
        }

        /// <summary>
        /// null and empty parts both become null.
        /// </summary>
        static string SchemaOf(string word)
        {
            return string.IsNullOrEmpty(word) ? null : word;
        }
    }
}
