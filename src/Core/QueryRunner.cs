/*
 * Runs a SQL script through an ADO.NET connection and captures its output as text. SplitBatches
 * cuts the script at GO tokens, and Run executes the batches in order, copying each result set
 * into a row-capped ResultTable and adding rows affected into one QueryResult. A cancellation
 * token stops the command currently running. In rollback mode all batches share one transaction
 * that is always rolled back. QueryResult renders a one-line Summary and a text view, and each
 * table exports as CSV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using RalteRix;

namespace RalteRix.Core
{
    public sealed class ResultTable
    {
        public List<string> Columns = new List<string>();
        public List<string[]> Rows = new List<string[]>();
        /// <summary>
        /// Set when Run stopped reading at the row cap, so more rows existed than Rows holds.
        /// </summary>
        public bool Truncated;

        public string ToCsv()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Join(",", Columns.Select(c => Quote(c))));
            foreach (var r in Rows) sb.AppendLine(string.Join(",", r.Select(c => Quote(c))));
            return sb.ToString();
        }
        static string Quote(string s)
        {
            if (s == null) return "";
            // Quotes a cell only when it holds a comma, quote or line break, doubling inner
            // quotes: a"b becomes "a""b".
            return s.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
        }
    }

    public sealed class QueryResult
    {
        public List<ResultTable> Tables = new List<ResultTable>();
        public int RowsAffected;
        public TimeSpan Elapsed;
        public bool RolledBack;
        public string Error;

        public string Summary
        {
            get
            {
                var parts = new List<string>();
                if (Error != null) parts.Add("ERROR: " + Error);
                // A trailing plus marks a capped table, so one table of 100 capped rows after 1.23
                // seconds summarises as 100+ rows - 1.2s.
                foreach (var t in Tables) parts.Add(t.Rows.Count + (t.Truncated ? "+" : "") + " row" + (t.Rows.Count == 1 ? "" : "s"));
                if (RowsAffected > 0) parts.Add(RowsAffected + " row" + (RowsAffected == 1 ? "" : "s") + " affected" + (RolledBack ? " (rolled back)" : ""));
                // Used only when there is no error, no table and no affected rows, e.g. a DDL
                // batch; the seconds always use a dot decimal.
                if (parts.Count == 0) parts.Add(RolledBack ? "completed (rolled back)" : "completed");
                parts.Add(Elapsed.TotalSeconds.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "s");
                return string.Join(" - ", parts);
            }
        }

        /// <summary>Compact text form of the results.</summary>
        public string ToText(int maxRowsPerTable = 50)
        {
            var sb = new StringBuilder(Summary).Append('\n');
            int i = 0;
            foreach (var t in Tables)
            {
                sb.Append("result ").Append(++i).Append(": ").Append(string.Join(" | ", t.Columns)).Append('\n');
                foreach (var r in t.Rows.Take(maxRowsPerTable)) sb.Append(string.Join(" | ", r)).Append('\n');
                // The marker covers rows hidden by this view and rows Run never read because of
                // its cap.
                if (t.Rows.Count > maxRowsPerTable || t.Truncated) sb.Append("... (result truncated for view)\n");
            }
            return sb.ToString();
        }
    }

    /// <summary>Executes SQL with go-aware batch splitting, row caps, a timeout, and optional rollback.</summary>
    public static class QueryRunner
    {
        public static List<string> SplitBatches(string sql)
        {
            var toks = SqlLexer.Tokenize(sql ?? "");
            var list = new List<string>();
            int start = 0;
            foreach (var t in toks.Where(t => t.IsGo))
            {
                // Cuts the original text at the GO token offsets, so each batch keeps its exact
                // text and GO itself is dropped; SELECT 1, GO, GO, SELECT 2 on separate lines
                // gives three pieces, and the blank one is removed below.
                list.Add(sql.Substring(start, t.Start - start));
                start = t.End;
            }
            // Adds the tail after the last GO; Math.Min keeps Substring within the string.
            list.Add((sql ?? "").Substring(Math.Min(start, (sql ?? "").Length)));
            return list.Where(s => s.Trim().Length > 0).ToList();
        }

        public static QueryResult Run(IDbConnection conn, string sql, int maxRows, int timeoutSeconds, bool rollback, CancellationToken ct)
        {
            var res = new QueryResult { RolledBack = rollback };
            var sw = Stopwatch.StartNew();
            IDbTransaction tx = null;
            IDbCommand activeCmd = null;
            // On cancellation the callback stops whichever command activeCmd holds at that moment,
            // and any error from Cancel is swallowed.
            using (ct.Register(() => { try { activeCmd?.Cancel(); } catch { } }))
            {
                // Any failure skips the remaining batches, keeping tables already read and only
                // the innermost exception message; a cancellation exception raised by this token
                // is not stored as an error.
                try
                {
                    if (conn.State != ConnectionState.Open) conn.Open();
                    // In rollback mode every batch joins this one transaction, and the finally
                    // block always rolls it back.
                    if (rollback) tx = conn.BeginTransaction();
                    foreach (var batch in SplitBatches(sql))
                    {
                        // Checked between batches; a command that is already running is stopped by
                        // the registered callback instead.
                        ct.ThrowIfCancellationRequested();
                        using (var cmd = conn.CreateCommand())
                        {
                            activeCmd = cmd;
                            cmd.CommandText = batch;
                            cmd.CommandTimeout = timeoutSeconds;
                            if (tx != null) cmd.Transaction = tx;
                            using (var r = cmd.ExecuteReader())
                            {
                                do
                                {
                                    if (r.FieldCount > 0)
                                    {
                                        var table = new ResultTable();
                                        // Unnamed columns, such as computed expressions, get the
                                        // header column.
                                        for (int i = 0; i < r.FieldCount; i++) table.Columns.Add(string.IsNullOrEmpty(r.GetName(i)) ? "column" : r.GetName(i));
                                        while (r.Read())
                                        {
                                            // The cap is checked before each new row: with maxRows
                                            // 2 and three rows, the third Read sets Truncated and
                                            // stops, and NextResult moves on to the next result
                                            // set.
                                            if (table.Rows.Count >= maxRows) { table.Truncated = true; break; }
                                            var row = new string[r.FieldCount];
                                            for (int i = 0; i < r.FieldCount; i++) row[i] = FormatValue(r.IsDBNull(i) ? null : r.GetValue(i));
                                            table.Rows.Add(row);
                                        }
                                        res.Tables.Add(table);
                                    }
                                } while (r.NextResult());
                                // Skips the -1 that ADO.NET reports for read-only batches, so
                                // RowsAffected totals only real changes across batches.
                                if (r.RecordsAffected > 0) res.RowsAffected += r.RecordsAffected;
                            }
                        }
                    }
                }
                catch (Exception ex) { if (!(ex is OperationCanceledException) || !ct.IsCancellationRequested) res.Error = ex.GetBaseException().Message; }
                finally
                {
                    activeCmd = null;
                    // Rolls back after success, error or cancellation alike; a failing Rollback is
                    // ignored so the transaction is still disposed.
                    if (tx != null) { try { tx.Rollback(); } catch { } tx.Dispose(); }
                }
            }
            // Cancellation that produced no other error is turned into a message, so the result
            // always says why the run stopped.
            if (ct.IsCancellationRequested && res.Error == null) res.Error = "Cancelled. Any open transaction was released - check the result before assuming nothing changed.";
            res.Elapsed = sw.Elapsed;
            return res;
        }

        static string FormatValue(object v)
        {
            switch (v)
            {
                case null: return "NULL";
                // Shows at most 32 bytes as hex: a 40-byte value gives 0x, 64 hex digits and three
                // dots.
                case byte[] b: return "0x" + BitConverter.ToString(b.Take(32).ToArray()).Replace("-", "") + (b.Length > 32 ? "..." : "");
                // Must come before IFormattable, which DateTime implements; midnight values print
                // as a date only.
                case DateTime dt: return dt.ToString(dt.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                case IFormattable f: return f.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    // Strings and other non-formattable values are cut to 2000 characters plus
                    // three dots.
                    string s = v.ToString();
                    return s.Length > 2000 ? s.Substring(0, 2000) + "..." : s;
            }
        }
    }
}
