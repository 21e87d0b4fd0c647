/*
 * Reads showplan XML and writes a short plain-text report for each statement: estimated cost and
 * rows, the most expensive operators, missing index suggestions and warnings. Summarize drives
 * everything and numbers statements across all the documents it is given. It uses Dbl, Cond and
 * Cols to read attributes, shorten text and gather column names. Each operator's own share of the
 * work is derived from the plan's cumulative subtree costs, and operators are ranked by that
 * share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace RalteRix.Core
{
    public static class PlanSummary
    {
        /// <summary>
        /// Every element name is qualified with this namespace; a lookup without it would match
        /// nothing in a showplan document.
        /// </summary>
        private static readonly XNamespace ns = "http://schemas.microsoft.com/sqlserver/2004/07/showplan";

        /// <summary>
        /// A missing or non-numeric attribute reads as 0. Invariant culture makes the '.' decimal
        /// separator in the XML parse under any locale.
        /// </summary>
        private static double Dbl(XElement e, string name)
        {
            double x;
            return double.TryParse((string)e.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out x) ? x : 0;
        }

        /// <summary>
        /// Collapses every run of whitespace to one space, then cuts at max characters and appends
        /// an ellipsis, so a predicate spread over several lines fits on one.
        /// </summary>
        private static string Cond(string s, int max)
        {
            s = Regex.Replace(s, @"\s+", " ").Trim();
            return s.Length <= max ? s : s.Substring(0, max) + "…";
        }

        /// <summary>
        /// Condense one or more showplan documents into a few lines: each statement's total cost and the
        /// operators carrying the most of it, missing index suggestions, and any warnings.
        /// Empty when there is no plan.
        /// </summary>
        public static string Summarize(IEnumerable<string> plans, int maxOperators = 12)
        {
            StringBuilder sb = new StringBuilder();
            int n = 0;

            foreach (string xml in plans)
            {
                XDocument doc;
                // A plan that isn't well-formed XML is skipped instead of failing the whole
                // summary.
                try { doc = XDocument.Parse(xml); }
                catch { continue; }

                foreach (XElement stmt in doc.Descendants(ns + "StmtSimple"))
                {
                    double stmtCost = Dbl(stmt, "StatementSubTreeCost");
                    // n is not reset for each document, so statements are numbered 1, 2, 3 across
                    // every plan passed in.
                    sb.Append("Statement ").Append(++n).Append(", est. subtree cost ").Append(stmtCost.ToString("0.########", CultureInfo.InvariantCulture)).Append('\n');

                    string opt;
                    double est = Dbl(stmt, "StatementEstRows");
                    sb.Append("  est. rows ").Append(est.ToString("0.#", CultureInfo.InvariantCulture)).Append('\n');
                    opt = (string)stmt.Attribute("StatementOptmLevel");
                    if (!string.IsNullOrWhiteSpace(opt)) sb.Append("  optimization level ").Append(Cond(opt, 200)).Append('\n');

                    // self cost = subtree cost minus the children's subtree cost
                    List<Tuple<XElement, double>> rows = stmt.Descendants(ns + "RelOp")
                        .Select(e => new Tuple<XElement, double>(e, Math.Max(0, Dbl(e, "EstimatedTotalSubtreeCost")
                            - e.Elements().SelectMany(c => c.Elements(ns + "RelOp")).Sum(c => Dbl(c, "EstimatedTotalSubtreeCost")))))
                        .OrderByDescending(t => t.Item2).Take(maxOperators).ToList();

                    // Child operators sit one element below each RelOp, so the ranking above
                    // subtracts grandchild RelOps. A RelOp with subtree cost 10 whose children
                    // cost 3 and 4 has self cost 3, and a negative difference counts as 0. Only
                    // the top maxOperators are kept.
                    if (rows.Count > 0) sb.Append("  top operators by self cost:\n");
                    foreach (Tuple<XElement, double> t in rows)
                    {
                        // The object shown is the first Object directly under the operator's own
                        // elements; failing that, it is the first Object anywhere beneath it,
                        // which may belong to a descendant operator.
                        XElement op = t.Item1.Elements().SelectMany(m => m.Elements(ns + "Object")).FirstOrDefault()
                                   ?? t.Item1.Descendants(ns + "Object").FirstOrDefault();
                        string detail = op == null ? "" : "  [" + string.Join(", ",
                            new[] { "Schema", "Table", "Index" }.Select(a => (string)op.Attribute(a)).Where(s => !string.IsNullOrEmpty(s))) + "]";
                        // Share of the statement cost: a self cost of 3 in a statement costing 12
                        // prints "25%"; a zero statement cost prints "-".
                        string pct = stmtCost > 0 ? (100 * t.Item2 / stmtCost).ToString("0", CultureInfo.InvariantCulture) + "%" : "-";

                        // The logical operator is added in parentheses only when it differs from
                        // the physical one.
                        sb.Append("    ").Append(pct).Append(" - ").Append((string)t.Item1.Attribute("PhysicalOp"))
                          .Append((string)t.Item1.Attribute("LogicalOp") != (string)t.Item1.Attribute("PhysicalOp") ? " (" + (string)t.Item1.Attribute("LogicalOp") + ")" : "")
                          .Append(detail).Append(", est rows ");
                        double rowsT = Dbl(t.Item1, "EstimatedRows");
                        sb.Append(rowsT.ToString("0.#", CultureInfo.InvariantCulture)).Append('\n');

                        // The first Predicate with a ScalarString found in the operator's subtree
                        // is shown, and it may come from a descendant operator.
                        string tt = t.Item1.Descendants(ns + "Predicate")
                            .Select(e => e.Descendants(ns + "ScalarOperator").FirstOrDefault()?.Attribute("ScalarString")?.Value)
                            .FirstOrDefault(s => s != null);
                        if (tt != null) sb.Append("      predicate: ").Append(Cond(tt, 160)).Append('\n');
                    }

                    // Each missing index of a group prints as database → schema.table followed by
                    // its equality and inequality columns; a kind with no columns is left out of
                    // the list.
                    foreach (XElement miss in stmt.Descendants(ns + "MissingIndexGroup"))
                        using (IEnumerator<XElement> g = miss.Elements(ns + "MissingIndex").GetEnumerator())
                            while (g.MoveNext())
                            {
                                XElement group = g.Current;

                                sb.Append("  missing index: ").Append((string)group.Attribute("Database")).Append(" → ")
                                  .Append((string)group.Attribute("Schema")).Append('.').Append((string)group.Attribute("Table"))
                                  .Append(" (").Append(string.Join(", ", new[] { Cols("EQUALITY", ref group), Cols("INEQUALITY", ref group) }.Where(s => s.Length > 0))).Append(")");

                                string inc = Cols("INCLUDE", ref group);
                                if (inc.Length > 0) sb.Append(" include (").Append(inc).Append(')');
                                sb.Append('\n');
                            }

                    // Every child of a Warnings element is one warning. Its detail is the SpillTo
                    // attribute, else SpillLevel, else the Column names of nested Warning
                    // elements; when that is empty, the warning name stands alone.
                    foreach (XElement warn in stmt.Descendants(ns + "Warnings").SelectMany(e => e.Elements()))
                    {
                        string kind = (string)warn.Attribute("SpillTo") ?? (string)warn.Attribute("SpillLevel")
                                   ?? string.Join(", ", warn.Descendants(ns + "Warning").Select(w => (string)w.Attribute("Column")));
                        sb.Append("  warning: ").Append(warn.Name.LocalName).Append(string.IsNullOrEmpty(kind) ? "" : ": " + Cond(kind, 160)).Append('\n');
                    }
                    foreach (XElement p in stmt.Descendants(ns + "Warnings").Where(e => (string)e.Attribute("Parallel") == "1"))
                        sb.Append("  uses parallelism\n");
                }
            }

            return sb.Length == 0 ? "" : sb.ToString();
        }

        /// <summary>
        /// Joins the Name of every Column in the group's ColumnGroups whose Usage equals name. No
        /// match gives an empty string, which callers use to drop that part.
        /// </summary>
        private static string Cols(string name, ref XElement group)
        {
            return string.Join(", ", group.Elements(ns + "ColumnGroup").Where(c => (string)c.Attribute("Usage") == name)
                .SelectMany(c => c.Elements(ns + "Column")).Select(c => (string)c.Attribute("Name")));
        }
    }
}
