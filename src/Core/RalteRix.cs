/*
 * Turns table, view and procedure metadata into script text for the editor, and defines the table
 * references and ad-hoc tables that completion works with. ScriptBuilder reads each object through
 * its Target before generating anything. CreateTable and Describe emit definition text, while
 * InsertColumnsAndValues and ExecParameters build aligned scaffolds whose placeholder literals
 * come from DefaultValue. All generated text uses CRLF line breaks and four-space indentation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalteRix.Core
{
    /// <summary>
    /// One table source found in a statement; a derived source keeps its columns in DerivedColumns
    /// instead of a catalog name.
    /// </summary>
    public sealed class TableRef
    {
        public string Database;        // optional, as written
        public string Schema;          // null if unqualified
        public string Name;
        public string Alias;           // null if none
        public bool IsDerived;         // FROM ( ... )
        public bool IsInsertTarget;    // the table being inserted into
        public bool IsJoin;            // introduced by JOIN
        public List<string> DerivedColumns; // columns of a derived table
        public int TokenStart;

        /// <summary>
        /// Name other clauses use for this source: the alias when present, so "Orders o" exposes
        /// "o", otherwise the bare table name.
        /// </summary>
        public string ExposedName { get { return Alias ?? Name; } }

        public override string ToString()
        {
            // Derived sources print as "(subquery)" because they have no catalog name to quote.
            return (IsDerived ? "(subquery)" : SqlLexer.QuoteParts(Database, Schema, Name))
                   + (Alias != null ? " " + Alias : "");
        }
    }

    // Ad-hoc tables defined by WITH cte / SELECT INTO / CTAS — sourced from the editor,
    // not the catalog. Column names are whatever the syntax carried.
    public sealed class LocalTable
    {
        public string Name;
        public List<string> Columns = new List<string>();
    }

    public static class ScriptBuilder
    {
        private const string NewLine = "\r\n";
        private const string Indent = "    ";

        // CREATE TABLE matching the column metadata (identity / collation / nullability shapes the script)
        public static string CreateTable(DbObject table)
        {
            DbObject t = table.Target;
            var sb = new StringBuilder();
            sb.Append("CREATE TABLE ").Append(Bracket(t.Schema)).Append('.').Append(Bracket(t.Name)).Append(NewLine).Append('(').Append(NewLine);
            var lines = new List<string>();
            foreach (DbColumn c in t.Columns)
            {
                var col = new StringBuilder(Indent).Append(Bracket(c.Name)).Append(' ').Append(StandardizeType(c.TypeName));
                if (c.Collation != null) col.Append(" COLLATE ").Append(c.Collation);
                // IDENTITY is always written as (1,1); no seed or increment is read from the
                // metadata.
                if (c.Identity) col.Append(" IDENTITY(1,1)");
                col.Append(c.Nullable ? " NULL" : " NOT NULL");
                lines.Add(col.ToString());
            }
            // The key constraint is added only when key columns exist, and without a stored name
            // it is called PK_ plus the table name.
            if (t.PrimaryKeyColumns.Count > 0)
                lines.Add(Indent + "CONSTRAINT " + Bracket(t.PrimaryKeyName ?? ("PK_" + t.Name))
                          + " PRIMARY KEY (" + string.Join(", ", t.PrimaryKeyColumns.Select(Bracket)) + ")");
            // Joining with a comma and CRLF leaves no trailing comma after the last column or
            // constraint.
            sb.Append(string.Join("," + NewLine, lines)).Append(NewLine).Append(')');
            return sb.ToString();
        }

        // The definition text when one is given, CREATE TABLE for a table,
        // otherwise a commented summary of the object's parameters and columns.
        public static string Describe(DbObject o, string definition = null)
        {
            // Supplied definition text takes precedence over any generated script; only
            // surrounding whitespace is removed.
            if (definition != null) return definition.Trim();
            DbObject t = o.Target;
            if (t.Kind == ObjectKind.Table) return CreateTable(t);
            var sb = new StringBuilder();
            // Non-table objects get a commented header of kind label and schema-qualified name,
            // then parameter and column sections only when those lists are non-empty.
            sb.Append("-- ").Append(t.KindLabel).Append(' ').Append(t.Schema).Append('.').Append(t.Name);
            if (t.Parameters.Count > 0)
            {
                sb.Append(NewLine).Append("-- parameters");
                foreach (DbParameter p in t.Parameters)
                    sb.Append(NewLine).Append("--   ").Append(p.Name).Append(' ').Append(p.TypeName).Append(p.IsOutput ? " OUTPUT" : "");
            }
            if (t.Columns.Count > 0)
            {
                sb.Append(NewLine).Append("-- columns");
                foreach (DbColumn c in t.Columns)
                    sb.Append(NewLine).Append("--   ").Append(c.Name).Append(' ').Append(c.Describe());
            }
            return sb.ToString();
        }

        // Generated from the column metadata we hold (identity, computed and timestamp
        // columns are skipped), aligned like an editor scaffold.
        public static string InsertColumnsAndValues(DbObject table)
        {
            // Only columns that accept an explicit value are listed, so the column list and the
            // VALUES rows stay the same length.
            List<DbColumn> columns = table.Target.Columns.Where(c => !c.Identity && !c.Computed && !IsTimestamp(c)).ToList();
            // With nothing insertable the result is the bare "VALUES ()" with no column list.
            if (columns.Count == 0) return "VALUES ()";
            var sb = new StringBuilder();
            sb.Append(NewLine).Append('(').Append(NewLine);
            for (int i = 0; i < columns.Count; i++)
                sb.Append(Indent).Append(SqlLexer.QuoteIfNeeded(columns[i].Name)).Append(i < columns.Count - 1 ? "," : "").Append(NewLine);
            sb.Append(")").Append(NewLine).Append("VALUES").Append(NewLine);
            var defaults = columns.Select(DefaultValue).ToList();
            // Width is the longest default plus one, so a value followed by its comma still lines
            // up; for defaults "0" and "''" the width is 3, giving "0, " and "'' " before the
            // trailing comments.
            int width = defaults.Max(d => d.Length) + 1; // room for the comma
            for (int i = 0; i < columns.Count; i++)
            {
                string value = defaults[i] + (i < columns.Count - 1 ? "," : "");
                // The first row opens with "(" and later rows with the indent; each row ends with
                // a comment naming the column and its declared type.
                sb.Append(i == 0 ? "(" : Indent).Append(value.PadRight(width)).Append(" -- ").Append(columns[i].Name).Append(" : ").Append(columns[i].TypeName).Append(NewLine);
            }
            sb.Append(')');
            return sb.ToString();
        }

        // EXECUTE dbo.usp ... — parameters aligned, each followed by its type.
        public static string ExecParameters(DbObject proc)
        {
            List<DbParameter> ps = proc.Target.Parameters;
            if (ps.Count == 0) return "";
            // Output parameters are bound to a variable of the same name, as in "@id = @id", while
            // inputs get a type-based placeholder such as "@count = 0".
            List<string> names = ps.Select(p => p.Name + " = " + (p.IsOutput ? p.Name : DefaultValue(p.TypeName))).ToList();
            int width = names.Max(n => n.Length) + 1;
            var sb = new StringBuilder();
            for (int i = 0; i < ps.Count; i++)
            {
                string value = names[i] + (i < ps.Count - 1 ? "," : "");
                // Each entry is padded to the widest name-and-value text plus one, then followed
                // by a comment with the type and OUTPUT marker; the first entry starts with a
                // single space and the rest with a line break and the indent.
                sb.Append(i == 0 ? " " : NewLine + Indent).Append(value.PadRight(width)).Append(" -- ").Append(ps[i].TypeName).Append(ps[i].IsOutput ? " OUTPUT" : "");
            }
            return sb.ToString();
        }

        public static string DefaultValue(DbColumn c) { return DefaultValue(c.TypeName); }
        public static string DefaultValue(string typeName)
        {
            // A null type is treated as empty and so falls through to NULL; lowercasing makes the
            // match case-insensitive.
            string t = (typeName ?? "").ToLowerInvariant();
            int paren = t.IndexOf('(');
            // Any size or precision suffix is dropped before matching, so "decimal(10,2)" gives
            // "0" and "nvarchar(max)" gives "''".
            if (paren >= 0) t = t.Substring(0, paren);
            switch (t)
            {
                case "int":
                case "bigint":
                case "smallint":
                case "tinyint":
                case "bit":
                case "money":
                case "smallmoney":
                case "real":
                case "float":
                case "decimal":
                case "numeric": return "0";
                case "nchar":
                case "nvarchar":
                case "ntext":
                case "sysname":
                case "xml": return "''";
                case "char":
                case "varchar":
                case "text": return "''";
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime": return "''";
                case "time": return "'00:00:00'";
                case "datetimeoffset": return "'1900-01-01 00:00:00.0 +00:00'";
                case "uniqueidentifier": return "'00000000-0000-0000-0000-000000000000'";
                default: return "NULL";
            }
        }

        private static bool IsTimestamp(DbColumn c)
        {
            // BaseType is checked before TypeName when it is set, so a column whose base type is
            // timestamp or rowversion is skipped under any declared type name.
            string t = (c.BaseType ?? c.TypeName ?? "").ToLowerInvariant();
            return t == "timestamp" || t == "rowversion";
        }

        private static string Bracket(string n)
        {
            // Closing brackets are doubled so the name stays one identifier, e.g. "a]b" becomes
            // "[a]]b]".
            return "[" + n.Replace("]", "]]") + "]";
        }

        private static string StandardizeType(string typeName)
        {
            // Only the base type name is bracketed, and the parenthesised suffix is kept after a
            // space, e.g. "nvarchar(50)" becomes "[nvarchar] (50)".
            int paren = typeName.IndexOf('(');
            if (paren < 0) return Bracket(typeName);
            return Bracket(typeName.Substring(0, paren)) + " " + typeName.Substring(paren);
        }
    }

}
