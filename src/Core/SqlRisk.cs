/*
 * Builds a plain-English risk report for SQL text without contacting a server. Analyze lexes the
 * text, drops comments and groups the tokens into statements. It classifies each statement by its
 * leading verb, looking past a WITH head to find the real verb. Each verb adds a summary line, may
 * add warnings and sets one of four flags, and Target supplies a best-effort object name for those
 * lines. Once every statement is read, the warning count and the flags decide Level, which
 * LevelText renders as a short label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RalteRix;

namespace RalteRix.Core
{
    /// <summary>
    /// Human-readable description of what a SQL text would do, produced locally:
    /// one plain-English line per statement plus warnings. Deliberately rule-based.
    /// </summary>
    public sealed class SqlRisk
    {
        public SqlRiskLevel Level;
        public List<string> Statements = new List<string>();   // one-line summary per statement
        public List<string> Warnings = new List<string>();     // e.g. "UPDATE has no WHERE - this affects EVERY row"
        public bool ChangesData, ChangesSchema, ControlsTransactions, RunsProcedures;
        public string LevelText
        {
            get
            {
                switch (Level)
                {
                    case SqlRiskLevel.Modifies: return ">> CHANGES DATA or SCHEMA";
                    case SqlRiskLevel.ControlsTransactions: return "~ CONTROLS TRANSACTIONS";
                    default: return "OK READ ONLY";
                }
            }
        }

        /// <summary>
        /// Checked only in the default branch, so verbs that have their own case never reach this
        /// set.
        /// </summary>
        static readonly HashSet<string> SchemaVerbs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "CREATE", "ALTER", "DROP", "RENAME", "GRANT", "REVOKE" };

        static readonly HashSet<string> DataVerbs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "INSERT", "UPDATE", "DELETE", "MERGE", "TRUNCATE", "BULK" };

        /// <summary>
        /// Leading words that never count as a procedure call in the default branch; any other
        /// unmatched word is treated as one.
        /// </summary>
        static readonly HashSet<string> NonProcedureWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "WITH", "VALUES", "TABLE", "SET", "USE", "DECLARE", "BEGIN", "END", "PRINT", "RAISERROR", "IF", "ELSE", "WHILE", "RETURN", "BREAK", "CONTINUE", "THEN", "DO", "GO" };

        public static SqlRisk Analyze(string sql)
        {
            SqlRisk risk = new SqlRisk();
            // Comments are removed first, so a leading comment cannot become a statement's verb
            // and commented-out WHERE or KILL words are not counted.
            var toks = SqlLexer.Tokenize(sql ?? "").Where(t => t.Kind != TokenKind.Comment).ToList();
            int[] depth = SqlContextAnalyzer.AssignStatements(toks);

            // group by statement
            foreach (var stmtGroup in Enumerable.Range(0, toks.Count).Where(i => !toks[i].IsGo && toks[i].Kind != TokenKind.Semicolon).GroupBy(i => depth[i]))
            {
                // Token indexes are grouped by the value AssignStatements gives each token, with
                // GO and semicolons left out, so each group holds one statement's tokens in source
                // order.
                var grp = stmtGroup.Select(i => toks[i]).ToList();
                if (grp.Count == 0) continue;
                int head = 0;
                // For WITH c AS (SELECT 1) DELETE FROM t, the inner SELECT is at paren depth 1 and
                // is skipped, and DELETE at depth 0 becomes head; if nothing matches, head stays
                // 0, the verb is WITH and the default branch adds nothing.
                if (grp[0].IsWord("WITH"))          // find the real verb after a CTE head
                {
                    int pd = 0;
                    for (int i = 0; i < grp.Count; i++)
                    {
                        if (grp[i].Kind == TokenKind.OpenParen) pd++;
                        else if (grp[i].Kind == TokenKind.CloseParen) pd--;
                        else if (pd == 0 && i > 0 && grp[i].Kind == TokenKind.Word && (DataVerbs.Contains(grp[i].Text) || grp[i].IsWord("SELECT"))) { head = i; break; }
                    }
                }
                string verb = grp[head].Kind == TokenKind.Word ? grp[head].Text.ToUpperInvariant() : grp[head].Text;
                string target = Target(grp, head);
                // Only a WHERE outside parentheses counts, so one inside a subquery or CTE body
                // does not.
                bool hasWhere = false;
                for (int i = 0, pd = 0; i < grp.Count; i++)
                {
                    if (grp[i].Kind == TokenKind.OpenParen) pd++;
                    else if (grp[i].Kind == TokenKind.CloseParen) pd--;
                    else if (pd == 0 && grp[i].IsWord("WHERE")) hasWhere = true;
                }

                switch (verb)
                {
                    case "SELECT":
                        // SELECT ... INTO counts as a data change and is named after INTO, e.g.
                        // SELECT * INTO dbo.Copy FROM t reports dbo.Copy.
                        if (grp.Skip(head).Any(t => t.IsWord("INTO")))       // SELECT ... INTO forms a NEW table
                        {
                            risk.ChangesData = true;
                            risk.Statements.Add("Creates a new table from this query (SELECT ... INTO) " + Target(grp, grp.FindIndex(t => t.IsWord("INTO"))));
                        }
                        else
                        {
                            // The table read from is named after FROM, not after SELECT.
                            target = Target(grp, grp.FindIndex(head, t => t.IsWord("FROM")));
                            risk.Statements.Add("SELECT" + (target == null ? "" : " from " + target));
                        }
                        break;
                    case "INSERT": case "MERGE": case "BULK":
                        risk.ChangesData = true;
                        // String concatenation treats a null target as empty, so an unnamed INSERT
                        // reads as the verb and a space.
                        risk.Statements.Add(verb + " " + target);
                        break;
                    case "UPDATE": case "DELETE":
                        risk.ChangesData = true;
                        risk.Statements.Add(verb + " " + target);
                        // DELETE FROM dbo.Log with no WHERE anywhere adds the every-row warning
                        // naming dbo.Log, and that warning later forces Level to Modifies.
                        if (!hasWhere) risk.Warnings.Add(verb + " has no WHERE - this affects EVERY row in " + (target ?? "a table") + ".");
                        break;
                    case "TRUNCATE":
                        risk.ChangesData = true;
                        risk.Statements.Add("Removes ALL rows from " + target);
                        risk.Warnings.Add("TRUNCATE removes EVERY row from " + (target ?? "a table") + ".");
                        break;
                    case "DROP":
                        risk.ChangesSchema = true;
                        // Joins the next four token texts, so DROP TABLE dbo.T reads DROPS TABLE
                        // dbo . T because the dot is its own token.
                        risk.Statements.Add("DROPS " + string.Join(" ", grp.Skip(head + 1).Take(4).Select(t => t.Text)));
                        risk.Warnings.Add("DROP removes the object and everything that depends on it: " + string.Join(" ", grp.Skip(head + 1).Take(4).Select(t => t.Text)) + ".");
                        break;
                    case "EXEC": case "EXECUTE":
                        risk.RunsProcedures = true;
                        risk.Statements.Add("Runs stored procedure " + target);
                        break;
                    case "COMMIT": case "ROLLBACK": case "SAVE":
                        risk.ControlsTransactions = true;
                        risk.Statements.Add(verb + " transaction");
                        break;
                    default:
                        if (SchemaVerbs.Contains(verb))
                        {
                            risk.ChangesSchema = true;
                            // Shows the next three tokens: CREATE TABLE dbo.T gives CREATE TABLE
                            // dbo .
                            risk.Statements.Add(verb + " " + string.Join(" ", grp.Skip(head + 1).Take(3).Select(t => t.Text)));
                        }
                        else if (verb == "BEGIN" && grp.Count > 1 && (grp[1].IsWord("TRAN") || grp[1].IsWord("TRANSACTION")))
                        {
                            // Reached only when the second token is TRAN or TRANSACTION; a bare
                            // BEGIN block falls to the next check, which ignores it.
                            risk.ControlsTransactions = true;
                            risk.Statements.Add("Starts a transaction");
                        }
                        else if (!NonProcedureWords.Contains(verb))
                        {
                            // Any other leading word, such as a procedure name called without
                            // EXEC, sets RunsProcedures.
                            risk.RunsProcedures = true;
                            risk.Statements.Add(verb + " (server command that changes runtime behaviour)");
                        }
                        break;
                }

                // Checked for every statement whatever its verb, since these words can appear
                // anywhere in it.
                if (grp.Any(t => t.IsWord("SHUTDOWN") || t.IsWord("KILL") || t.IsWord("WAITFOR")))
                    risk.Warnings.Add("Contains a server-level command (SHUTDOWN / KILL / WAITFOR) - review before running.");
            }

            bool writes = risk.ChangesData || risk.ChangesSchema || risk.RunsProcedures;
            // A warning or a change gives Modifies: an UPDATE without WHERE, a lone INSERT or a
            // procedure call. Transaction control alone gives ControlsTransactions, and a plain
            // SELECT gives ReadOnly.
            risk.Level = risk.Warnings.Count > 0 || writes ? SqlRiskLevel.Modifies : risk.ControlsTransactions ? SqlRiskLevel.ControlsTransactions : SqlRiskLevel.ReadOnly;
            // Added when procedures run and no data or schema change was seen, so it never
            // changes Level.
            if (risk.RunsProcedures && risk.Level == SqlRiskLevel.Modifies && !risk.ChangesData && !risk.ChangesSchema)
                risk.Warnings.Add("This SQL runs a procedure, whose effect cannot be verified - its source is unknown to ralterix.");
            return risk;
        }

        /// <summary>Best-effort table name that follows a verb - crude on purpose, never fatal.</summary>
        static string Target(List<SqlToken> toks, int verbIndex)
        {
            // FindIndex gives -1 when the statement has no INTO, which ends the search here.
            if (verbIndex < 0) return null;
            // Looks at most seven tokens past the verb, skipping connector words, parentheses,
            // numbers, SET, non-identifiers and reserved words other than VALUES, and returns the
            // first remaining identifier.
            for (int i = verbIndex + 1; i < toks.Count && i < verbIndex + 8; i++)
            {
                if (toks[i].IsWord("FROM") || toks[i].IsWord("INTO") || toks[i].IsWord("UPDATE") || toks[i].IsWord("JOIN") || toks[i].Kind == TokenKind.OpenParen || toks[i].Kind == TokenKind.Number)
                    continue;
                if (toks[i].Kind == TokenKind.CloseParen || toks[i].IsWord("SET")) continue;
                if (!toks[i].IsIdentifier) continue;
                if (toks[i].Kind == TokenKind.Word && SqlKeywords.Reserved.Contains(toks[i].Text.ToUpperInvariant()) && !toks[i].IsWord("VALUES")) continue;
                var name = new StringBuilder(toks[i].Text);
                // Appends dotted parts: in DELETE FROM dbo.Orders WHERE, FROM is skipped, dbo is
                // found and .Orders is added, giving dbo.Orders.
                while (i + 2 < toks.Count && toks[i + 1].Kind == TokenKind.Dot && toks[i + 2].IsIdentifier) { name.Append('.').Append(toks[i + 2].Text); i += 2; }
                return name.ToString();
            }
            return null;
        }
    }
}
