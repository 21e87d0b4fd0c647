/*
 * Maps a caret position in query text to catalog metadata. The lexer finds the identifier at the
 * caret, and the context analyzer supplies its qualifier parts, the tables in scope and any USE
 * database. The resulting name chain is matched by its number of parts: one-part names try tables
 * in scope, then objects, then columns of scoped tables; two-part names try alias.column,
 * schema.object, table.column and database.object; three-part names try database.schema.object,
 * then schema.table.column. The first match wins and carries the token's span.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>What a Go To Definition request landed on: the object and, for a
    /// <c>table.column</c> reference, the column (null when the position was on the
    /// object itself).</summary>
    public sealed class HoverTarget
    {
        /// <summary>
        /// The database the object was found in, which can differ from the current one for
        /// database-qualified references.
        /// </summary>
        public DatabaseMetadata Database;
        public DbObject Object;
        public DbColumn Column;
        public int Start, Length;
    }

    /// <summary>Resolves the identifier chain under the caret to metadata using the
    /// same context analysis the completion engine uses. Null when nothing
    /// matches.</summary>
    public static class ObjectResolver
    {
        public static HoverTarget Resolve(string text, int position, IMetadataProvider metadata)
        {
            if (metadata == null) return null;
            List<SqlToken> tokens = SqlLexer.Tokenize(text);

            // The word containing the caret, else the one ending exactly there (caret just past it).
            SqlToken token = tokens.FirstOrDefault(t => t.Start <= position && position < t.End);
            // Falls back to a token ending exactly at the caret, for example when the caret sits
            // right after the last letter of a name.
            if (token == null || (!token.IsIdentifier && token.Kind != TokenKind.Variable))
                token = tokens.FirstOrDefault(t => t.End == position && (t.IsIdentifier || t.Kind == TokenKind.Variable));
            if (token == null) return null;

            // A reserved keyword never names an object.
            if (token.Kind == TokenKind.Word && SqlKeywords.Reserved.Contains(token.Text.ToUpperInvariant()))
                return null;

            SqlContext context = SqlContextAnalyzer.Analyze(text, token.End);
            // The qualifier parts before the token come first, and the token's own value completes
            // the chain.
            var chain = new List<string>(context.Qualifier) { token.Value };
            // A USE database found by the analysis overrides the provider's current database.
            string currentDatabase = context.UseDatabase ?? metadata.CurrentDatabase;
            DatabaseMetadata database = currentDatabase != null ? metadata.GetDatabase(currentDatabase) : null;
            // Without metadata for that database nothing resolves, not even names qualified with
            // another database.
            if (database == null) return null;

            HoverTarget target = Resolve(chain, context, database, metadata);
            if (target != null) { target.Start = token.Start; target.Length = token.Length; }
            return target;
        }

        static HoverTarget Resolve(List<string> chain, SqlContext context, DatabaseMetadata db, IMetadataProvider provider)
        {
            // Unqualified name: a table alias in scope, any object, or a column of a table in scope.
            if (chain.Count == 1)
            {
                string name = chain[0];
                // A name matching an alias, or an unaliased table in scope, resolves to that table
                // before any object lookup is tried.
                TableRef table = ResolveTable(context, name);
                if (table != null)
                {
                    var (objDb, obj) = ResolveObject(table, db, provider);
                    if (obj == null) return null;
                    return new HoverTarget { Database = objDb, Object = obj };
                }
                DbObject bare = db.Find(null, name);
                if (bare != null) return new HoverTarget { Database = db, Object = bare };
                // Columns are searched table by table in scope order, so when two scoped tables
                // share a column name, the first one listed wins.
                foreach (TableRef scoped in context.Tables)
                {
                    var (objDb, obj) = ResolveObject(scoped, db, provider);
                    DbColumn column = obj == null ? null : obj.Target.Columns.FirstOrDefault(c => EqualsIgnoreCase(c.Name, name));
                    if (column != null) return new HoverTarget { Database = objDb, Object = obj, Column = column };
                }
                return null;
            }

            // Only the last three parts of a longer chain are used: db.schema.object,
            // schema.table.column, schema.object or alias.column.
            var tail = chain.Count > 3 ? chain.Skip(chain.Count - 3).ToList() : chain;
            if (tail.Count == 2)
            {
                // alias.column / table.column (the table may itself be qualified).
                TableRef aliased = ResolveTable(context, tail[0]);
                // With "FROM dbo.Orders o", the chain o.Name matches alias o and looks up Name in
                // Orders; a missing column returns null without trying the other readings.
                if (aliased != null)
                {
                    var (objDb, obj) = ResolveObject(aliased, db, provider);
                    DbColumn column = obj == null ? null : obj.Target.Columns.FirstOrDefault(c => EqualsIgnoreCase(c.Name, tail[1]));
                    if (column == null) return null;
                    return new HoverTarget { Database = objDb, Object = obj, Column = column };
                }
                DbObject inCurrent = db.Find(tail[0], tail[1]);
                if (inCurrent != null) return new HoverTarget { Database = db, Object = inCurrent };
                // table.column for a table that is not in scope.
                DbObject maybeTable = db.Find(null, tail[0]);
                DbColumn schemaCol = maybeTable?.Target.Columns.FirstOrDefault(c => EqualsIgnoreCase(c.Name, tail[1]));
                if (schemaCol != null) return new HoverTarget { Database = db, Object = maybeTable, Column = schemaCol };
                // Last reading: database.object, when the first part names a database known to the
                // provider.
                if (provider.Databases?.Any(d => EqualsIgnoreCase(d, tail[0])) == true)
                {
                    DatabaseMetadata otherDb = provider.GetDatabase(tail[0]);
                    DbObject otherTable = otherDb?.Find(null, tail[1]);
                    if (otherTable != null) return new HoverTarget { Database = otherDb, Object = otherTable };
                }
                return null;
            }

            // Three-part: db.schema.object, else schema.table.column.
            if (provider.Databases?.Any(d => EqualsIgnoreCase(d, tail[0])) == true)
            {
                DatabaseMetadata named = provider.GetDatabase(tail[0]);
                // An empty middle part, as in Sales..Orders, is passed as null, the same schema
                // argument used for unqualified lookups.
                DbObject obj = named?.Find(tail[1] == "" ? null : tail[1], tail[2]);
                if (obj != null) return new HoverTarget { Database = named, Object = obj };
            }
            // Falls back to schema.table.column in the current database.
            DbObject maybeColumn = db.Find(tail[0], tail[1]);
            DbColumn hitColumn = maybeColumn?.Target.Columns.FirstOrDefault(c => EqualsIgnoreCase(c.Name, tail[2]));
            if (hitColumn != null) return new HoverTarget { Database = db, Object = maybeColumn, Column = hitColumn };
            return null;
        }

        /// <summary>
        /// Alias matches win; a table name matches only references without an alias, so an aliased
        /// table is reachable only through its alias.
        /// </summary>
        static TableRef ResolveTable(SqlContext context, string name)
            => context.Tables.FirstOrDefault(t => EqualsIgnoreCase(t.Alias, name))
               ?? context.Tables.FirstOrDefault(t => t.Alias == null && EqualsIgnoreCase(t.Name, name));

        static (DatabaseMetadata db, DbObject obj) ResolveObject(TableRef table, DatabaseMetadata current, IMetadataProvider provider)
        {
            // Derived tables and unnamed sources have no catalog object.
            if (table.IsDerived || table.Name == null) return (null, null);
            // A database-qualified reference is looked up in that database's metadata, which is
            // null while it has not loaded.
            DatabaseMetadata db = table.Database != null ? provider.GetDatabase(table.Database) : current;
            return (db, db?.Find(table.Schema, table.Name));
        }

        static bool EqualsIgnoreCase(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
