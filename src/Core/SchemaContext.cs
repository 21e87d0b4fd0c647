/*
 * Builds the assistant's schema summary in one StringBuilder whose running Length drives every
 * size check: a server and database header, then full one-line descriptions of objects named in
 * the editor text followed by tables and views, then a grouped name-only list of the remaining
 * non-system objects, then foreign keys touching a fully described object. The included set links
 * the detailed section to the foreign key map, so the detailed loop must run before FkMap.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalteRix.Core
{
    /// <summary>
    /// Serializes database metadata into a compact text block that fits the
    /// model's context window. Objects that appear in the SQL in the editor
    /// are included in full detail; the rest are listed in a compact form
    /// within the character budget. The foreign key map lists relationships
    /// that touch an included object so join paths are visible to the model.
    /// </summary>
	public static class SchemaContext
	{
        /// <summary>
        /// The budget is a character count with three soft cutoffs; for budget 4000, detailed lines
        /// stop near 3000, the compact list near 4000 and foreign keys near 4400.
        /// </summary>
        public static string Describe(AssistantContext ctx, int budget)
        {
            var sb = new StringBuilder();
            sb.Append(ma.rs.CJ()).Append(ctx.Server ?? ma.rs.Cj())
                .Append(ma.rs.CK()).Append(ctx.Database ?? ma.rs.Cj()).Append('\n');

            var db = ctx.Db;
            // Without metadata only the header is returned.
            if (db == null)
            {
                sb.Append(ma.rs.Ck());
                return sb.ToString();
            }

            // System objects are dropped here, so they never count, get described or get listed.
            var visible = db.Objects.Where(o => !o.IsSystem).ToList();
            sb.Append(ma.rs.CL()).Append(db.DefaultSchema).Append(ma.rs.Cl()).Append(visible.Count).Append(ma.rs.F());

            var detailed = MatchReferenced(visible, ctx.EditorText);
            var included = new HashSet<DbObject>();

            sb.Append(ma.rs.CM());
            // Distinct keeps each object's first occurrence, so a referenced table appears once
            // and first; objects that are neither tables nor views get full detail only when
            // referenced.
            var order = detailed
                .Concat(visible.Where(o => o.Kind == ObjectKind.Table))
                .Concat(visible.Where(o => o.Kind == ObjectKind.View))
                .Distinct();
            foreach (var o in order)
            {
                string line = Describe(o);
                // Referenced objects always go in, even over the limit; since they come first, the
                // first unreferenced line that would pass 75% ends the whole loop, and everything
                // after it, smaller lines included, falls to the compact list.
                if (sb.Length + line.Length > budget * 0.75 && !detailed.Contains(o)) break;
                sb.Append(line).Append('\n');
                included.Add(o);
            }

            var compact = visible.Where(o => !included.Contains(o)).ToList();
            if (compact.Count > 0)
            {
                sb.Append(ma.rs.Cm());
                int listed = 0;
                // GroupBy keeps the order in which each kind label first appears.
                foreach (var group in compact.GroupBy(o => o.KindLabel))
                {
                    sb.Append(group.Key).Append(ma.rs.CN());
                    bool first = true;
                    foreach (var o in group)
                    {
                        // Checked before appending, so the name that crosses the budget is still
                        // written whole; a break here also ends the outer loop through the check
                        // after the newline.
                        if (sb.Length > budget) break;
                        if (!first) sb.Append(ma.rs.ac());
                        first = false;
                        sb.Append(o.Schema).Append('.').Append(o.Name);
                        listed++;
                    }
                    sb.Append('\n');
                    if (sb.Length > budget) break;
                }
                // Names skipped by either break are reported only as a count.
                if (listed < compact.Count)
                    sb.Append(ma.rs.Cn()).Append(compact.Count - listed).Append(ma.rs.CO());
            }

            var fkLines = FkMap(db, included).ToList();
            if (fkLines.Count > 0)
            {
                sb.Append(ma.rs.Co());
                foreach (var line in fkLines)
                {
                    // Once one line would pass 110% of budget, a closing marker is appended and
                    // the remaining keys are dropped.
                    if (sb.Length + line.Length > budget * 1.1)
                    {
                        sb.Append(ma.rs.CP());
                        break;
                    }
                    sb.Append(line).Append('\n');
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds schema.name, a lowercase kind marker for non-tables, any parameters with output
        /// flags, then each column's type with primary key and identity flags.
        /// </summary>
        private static string Describe(DbObject o)
        {
            var sb = new StringBuilder();
            sb.Append(o.Schema).Append('.').Append(o.Name);
            if (o.Kind != ObjectKind.Table) sb.Append(ma.rs.M()).Append(o.KindLabel.ToLowerInvariant()).Append(')');
            sb.Append(ma.rs.Cp());
            if (o.Parameters.Count > 0)
            {
                sb.Append(ma.rs.CQ()).Append(string.Join(ma.rs.ac(), o.Parameters.Select(p => p.Name + ma.rs.Bb() + p.TypeName + (p.IsOutput ? ma.rs.cE() : ma.rs.f()))))
                  .Append(ma.rs.Cq());
            }
            sb.Append(string.Join(ma.rs.ac(),
                o.Columns.Select(c => c.Name + ma.rs.Bb() + c.TypeName
                    + (o.PrimaryKeyColumns.Contains(c.Name) ? ma.rs.Me() : ma.rs.f())
                    + (c.Identity ? ma.rs.gM() : ma.rs.f()))));
            return sb.ToString();
        }

        /// <summary>
        /// Objects whose name appears as an identifier anywhere in the text.
        /// </summary>
        internal static List<DbObject> MatchReferenced(List<DbObject> objects, string text)
        {
            var found = new List<DbObject>();
            if (string.IsNullOrEmpty(text)) return found;
            // Matching is case-insensitive on bare identifiers and ignores schema, so orders in
            // the text matches both dbo.Orders and sales.Orders.
            var names = new HashSet<string>(SqlLexer.Tokenize(text)
                .Where(t => t.IsIdentifier).Select(t => t.Value), System.StringComparer.OrdinalIgnoreCase);
            foreach (var o in objects)
                if (names.Contains(o.Name)) found.Add(o);
            return found;
        }

        private static IEnumerable<string> FkMap(DatabaseMetadata db, HashSet<DbObject> included)
        {
            // Grouping by Id before ToDictionary keeps the first object for a repeated Id instead
            // of throwing.
            var byId = db.Objects.GroupBy(o => o.Id).ToDictionary(g => g.Key, g => g.First());
            foreach (var fk in db.ForeignKeys)
            {
                // Keys whose parent or referenced object is absent from the metadata are skipped.
                if (!byId.TryGetValue(fk.ParentId, out var parent) ||
                    !byId.TryGetValue(fk.ReferencedId, out var referenced)) continue;
                if (!included.Contains(parent) && !included.Contains(referenced)) continue;
                // Parent columns come from the pairs' keys and referenced columns from their
                // values, joined in the same order, so the columns correspond by position.
                yield return parent.Schema + ma.rs.l() + parent.Name + ma.rs.gx()
                    + string.Join(ma.rs.ac(), fk.Columns.Select(p => p.Key))
                    + ma.rs.ch() + referenced.Schema + ma.rs.l() + referenced.Name + ma.rs.gx()
                    + string.Join(ma.rs.ac(), fk.Columns.Select(p => p.Value)) + ma.rs.DD();
            }
        }
    }
}
