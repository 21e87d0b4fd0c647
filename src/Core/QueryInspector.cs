/*
 * Checks a SQL script for errors, or fetches its estimated plans, without running it: it turns on
 * a session setting, sends each batch, then turns the setting off again. Both public entry points
 * split the script with BatchesWithLines and send every setting through the private Exec helper on
 * the caller's connection, which they leave open. Compile keeps going after a failing batch. It
 * turns each database exception into CompileError entries, and their line numbers are mapped back
 * to the whole script through the batch's start line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>
    /// Validates a query by running it under SET NOEXEC ON — the SQL Server parser and name resolver
    /// check the statement but no row is ever read and no side effect happens.
    ///
    /// SET NOEXEC is a session setting, and ADO.NET pools connections, so it must be switched back
    /// off or the pooled connection keeps skipping execution for whoever reuses it. The `finally`
    /// restores it even when a batch throws.
    ///
    /// Batches are split with SqlLexer rather than on the word `GO`, which also occurs inside a
    /// string literal.
    /// </summary>
    public static class QueryInspector
    {
        public static List<CompileError> Compile(IDbConnection conn, string sql, int timeoutSeconds = 30)
        {
            List<CompileError> errors = new List<CompileError>();
            if (conn.State != ConnectionState.Open) conn.Open();

            // The SET is sent as its own command before any batch, so it is already in force for
            // the session when the first batch arrives.
            Exec(conn, "SET NOEXEC ON", timeoutSeconds);
            try
            {
                foreach (KeyValuePair<int, string> batch in BatchesWithLines(sql))
                {
                    // A failing batch only adds errors and the loop moves on, so one bad batch
                    // does not hide errors in the batches after it.
                    try { Exec(conn, batch.Value, timeoutSeconds); }
                    catch (Exception ex) { errors.AddRange(Errors(ex, batch.Key)); }
                }
            }
            finally { try { Exec(conn, "SET NOEXEC OFF", timeoutSeconds); } catch { } }

            return errors;
        }

        /// <summary>
        /// SET SHOWPLAN_XML asks the server to return the estimated plan instead of running the
        /// statement — nothing executes. Estimated only, because it never runs.
        /// </summary>
        public static List<string> EstimatedPlan(IDbConnection conn, string sql, int timeoutSeconds = 60)
        {
            List<string> plans = new List<string>();
            if (conn.State != ConnectionState.Open) conn.Open();

            // SET SHOWPLAN_XML must be the only statement in its batch, so it is sent on its own
            // before the script.
            Exec(conn, "SET SHOWPLAN_XML ON", timeoutSeconds);
            try
            {
                // Unlike Compile, an error here is not caught per batch. It leaves the method
                // after the finally has switched the setting off, and no plans are returned.
                foreach (KeyValuePair<int, string> batch in BatchesWithLines(sql))
                {
                    using (IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = batch.Value;
                        cmd.CommandTimeout = timeoutSeconds;
                        // A batch can yield several result sets, so every set and every row is
                        // read. The plan XML is the first column, and null values are skipped.
                        using (IDataReader r = cmd.ExecuteReader())
                            do
                            {
                                while (r.Read())
                                    if (!r.IsDBNull(0)) plans.Add(r.GetValue(0).ToString());
                            }
                            while (r.NextResult());
                    }
                }
            }
            finally { try { Exec(conn, "SET SHOWPLAN_XML OFF", timeoutSeconds); } catch { } }

            return plans;
        }

        private static void Exec(IDbConnection c, string sql, int timeout)
        {
            using (IDbCommand cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.CommandTimeout = timeout;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Split a script on GO outside comments/strings, pairing each batch with its 1-based start line.</summary>
        public static List<KeyValuePair<int, string>> BatchesWithLines(string sql)
        {
            List<KeyValuePair<int, string>> batches = new List<KeyValuePair<int, string>>();
            sql = sql ?? "";
            // `from` is the start of the current batch; the text between it and the next GO token
            // becomes that batch.
            int from = 0;

            // start a new batch wherever a `go` token begins
            foreach (SqlToken tk in SqlLexer.Tokenize(sql))
            {
                if (!tk.IsGo) continue;
                AddBatch(tk.Start);
                from = tk.End;
            }
            // The text after the last GO, or the whole script when there is no GO, is the final
            // batch.
            AddBatch(sql.Length);
            return batches;

            void AddBatch(int end)
            {
                string text = sql.Substring(from, end - from);
                // Whitespace-only text is dropped, so a leading or trailing GO, or two GOs in a
                // row, add no empty batch.
                if (text.Trim().Length == 0) return;
                int line = 1 + sql.Take(from).Count(ch => ch == '\n');
                batches.Add(new KeyValuePair<int, string>(line, text));
            }
        }

        /// <summary>Turn a database exception into compile errors, mapping its line numbers into the script.</summary>
        private static IEnumerable<CompileError> Errors(Exception ex, int batchLine)
        {
            List<CompileError> list = new List<CompileError>();
            // The Errors collection and each item's LineNumber, Number and Message are read by
            // reflection, so any exception type with properties of those names is understood. A
            // missing property yields 0 or null.
            IEnumerable reported = ex.GetType().GetProperty("Errors")?.GetValue(ex) as IEnumerable;
            if (reported != null)
                foreach (object e in reported)
                {
                    Type t = e.GetType();
                    int sqlLine = Convert.ToInt32(t.GetProperty("LineNumber")?.GetValue(e) ?? 0, CultureInfo.InvariantCulture);
                    list.Add(new CompileError
                    {
                        // the reported line is relative to the batch
                        Line = batchLine + Math.Max(0, sqlLine - 1),
                        Number = Convert.ToInt32(t.GetProperty("Number")?.GetValue(e) ?? 0, CultureInfo.InvariantCulture),
                        Message = t.GetProperty("Message")?.GetValue(e) as string
                    });
                }
            // When nothing could be read from Errors, the whole exception becomes one error at the
            // batch's start line, with number 0.
            if (list.Count == 0) list.Add(new CompileError { Line = batchLine, Message = ex.GetBaseException().Message });
            return list;
        }
    }
}
