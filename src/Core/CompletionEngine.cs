/*
 * Builds the completion list for the SQL being edited. GetItems takes a parsed SqlContext,
 * resolves the active database through the metadata provider, and sends control either to the
 * qualified-name path (text such as "x." or "db.schema.") or to a switch on the context kind. Each
 * branch calls several Add* gatherers, each with its own base Priority; the gatherers append to
 * one shared list and share column resolution and alias generation. A second entry point,
 * ExpandWildcard/ExpandAllWildcards, re-tokenizes and re-analyzes the text itself and returns text
 * replacements rather than items. The context of the latest GetItems call is kept in _ctx, which
 * keyword matching reads later in the same call.
 */
using Microsoft.VisualStudio.Text;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Res = RalteRix.My.Resources;

namespace RalteRix.Core
{
    /// <summary>
    /// Turns a <see cref="SqlContext"/> and metadata into a list of <see cref="CompletionItem"/>s.
    /// </summary>
    public sealed class CompletionEngine
    {
        /// <summary>
        /// May be null. Every use goes through ?. or comes after IsKnownDatabase, which returns
        /// false when there is no provider, so the direct _metadata.GetDatabase calls in
        /// AddQualified are only reached with a provider present.
        /// </summary>
        private readonly IMetadataProvider _metadata;
        /// <summary>
        /// Never null after construction: a null argument falls back to RalteRixSettings.Current.
        /// </summary>
        private readonly RalteRixSettings _settings;
        /// <summary>
        /// Backing field of IsLoading. GetItems recomputes it on every call, and AddQualified may
        /// raise it again while the same call is running.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Context of the most recent GetItems call. WordsJustBeforePrefix reads it, so it must be
        /// assigned before any keyword gathering; ExpandWildcard works from its own analysis and
        /// never updates it.
        /// </summary>
        private SqlContext _ctx;

        public CompletionEngine(IMetadataProvider metadata, RalteRixSettings settings)
        {
            _metadata = metadata;
            _settings = settings ?? RalteRixSettings.Current;
        }

        /// <summary>True when part of the suggestions depends on a database that is not loaded yet.</summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set => _isLoading = value;
        }

        /// <summary>
        /// Returns an empty list for ContextKind.None. Otherwise each gatherer appends in turn, so
        /// the order of calls in a branch sets the order of the list, while Priority sets the
        /// ranking. Gatherers lower Priority to favour an item; for example, the FROM-clause
        /// keyword boost subtracts from it.
        /// </summary>
        public List<CompletionItem> GetItems(SqlContext ctx)
        {
            var items = new List<CompletionItem>();
            _ctx = ctx;
            if (ctx.Kind == ContextKind.None) { IsLoading = false; return items; }

            // A database named by the query text (UseDatabase) wins over the connection's current
            // database.
            string dbName = ctx.UseDatabase ?? _metadata?.CurrentDatabase;
            DatabaseMetadata db = dbName != null ? _metadata?.GetDatabase(dbName) : null;
            // Loading means a database was named but its metadata is not available yet. With no
            // name at all, nothing is pending, so the flag is false.
            IsLoading = dbName != null && db == null;

            // Any typed qualifier bypasses the switch entirely, so qualified and unqualified
            // suggestions are never mixed.
            if (ctx.HasQualifier)
            {
                AddQualified(ctx, db, items);
            }
            else
            {
                switch (ctx.Kind)
                {
                    case ContextKind.StatementStart:
                        AddSnippets(items, 5);
                        AddKeywords(items, 10);
                        break;

                    case ContextKind.Keyword:
                    case ContextKind.AfterExpression:
                        // In a FROM clause the base is 10 instead of 20, so keywords rank higher
                        // there, and AddKeywords lowers the join-related ones by another 5.
                        AddKeywords(items, ctx.InFromClause ? 10 : 20, inFromClause: ctx.InFromClause);
                        break;

                    case ContextKind.ObjectName:
                        // After a DDL verb only objects of the target kind are offered, with no
                        // aliases and no joins. AddDdlAdvisories runs before AddSchemas, so the
                        // later schema items are never flagged.
                        if (ctx.DdlTarget != DdlTarget.Any)
                        {
                            AddObjects(db, items, o => !o.IsSystem && OfTargetKind(o, ctx.DdlTarget), ctx, 10);
                            AddDdlAdvisories(ctx, db, items);
                            AddSchemas(db, items, 30);
                        }
                        else
                        {
                            // Join snippets are added before plain objects. Their priorities (0
                            // and 2) sit below the object base of 10.
                            if (ctx.IsJoin && _settings.SuggestJoins)
                                AddJoins(ctx, db, items);

                            AddObjects(db, items, o => o.IsRowSource && !o.IsSystem, ctx, 10);
                            // CTEs and declared tables get 5, ahead of database objects at 10 and
                            // later, because query-local names shadow the catalog in
                            // ResolveColumns as well.
                            AddCtesAndLocals(ctx, items, 5);
                            AddSchemas(db, items, 30);
                            AddDatabases(items, 40);
                            AddKeywords(items, 50);
                        }

                        break;

                    case ContextKind.Procedure:
                        // System procedures are kept only when their name starts with Res.sp_
                        // (ignoring case). MakeItem then ranks procedures at 10 + 2 = 12.
                        AddObjects(db, items, o => o.Kind == ObjectKind.Procedure && (!o.IsSystem || o.Name.StartsWith(Res.sp_, StringComparison.OrdinalIgnoreCase)), ctx, 10);
                        // The parameter expansion is applied here, not inside the unqualified
                        // AddObjects, which never appends it. This loop runs before AddSchemas and
                        // AddDatabases, so at this point the list holds only the procedure items
                        // just added.
                        if (_settings.ExpandInsertAndExec)
                        {
                            foreach (var it in items)
                            {
                                if (it.Kind == ItemKind.Procedure && it.Source != null)
                                    it.Insert += ScriptBuilder.ExecParameters(it.Source);
                            }
                        }
                        AddSchemas(db, items, 30);
                        AddDatabases(items, 40);
                        break;

                    case ContextKind.Database:
                        AddDatabases(items, 10);
                        break;

                    case ContextKind.JoinOn:
                        if (_settings.SuggestJoins) AddJoinCondition(ctx, db, items);
                        // Columns and aliases follow any join conditions, which use priorities 0
                        // and 2 and so rank first.
                        AddColumns(ctx, db, items, 10);
                        AddAliases(ctx, items, 20);
                        AddFunctions(items, 40);
                        break;

                    case ContextKind.InsertColumns:
                        // Without a resolved insert target nothing is offered. Target columns get
                        // priority 0 and no Detail.
                        if (ctx.InsertTarget != null)
                        {
                            foreach (var c in ResolveColumns(ctx.InsertTarget, ctx, db))
                                items.Add(new CompletionItem
                                {
                                    Display = c.Name,
                                    Insert = SqlLexer.QuoteIfNeeded(c.Name),
                                    FilterText = c.Name,
                                    Kind = ItemKind.Column,
                                    Priority = 0,
                                    Description = c.Description,
                                    Source = c.DbObj,
                                    SourceColumn = c.Col,
                                    SourceDatabase = c.Database
                                });
                        }                          
                        break;

                    case ContextKind.Column:
                        // Offers the whole GROUP BY list as one item. Its priority of -5 places it
                        // above the columns at 10.
                        if (ctx.GroupByExpressions.Count > 0)
                        {
                            var expr = string.Join(Res.comma, ctx.GroupByExpressions);
                            // Display is capped at 60 characters. A 75-character joined list shows
                            // its first 57 characters plus Res.ellipsis, while Insert keeps the
                            // full text. FilterText is only the first expression, so typing its
                            // start matches the item.
                            items.Add(new CompletionItem
                            {
                                Display = expr.Length > 60 ? expr.Substring(0, 57) + Res.ellipsis : expr,
                                Detail = Res.groupByMarker,
                                Insert = expr,
                                FilterText = ctx.GroupByExpressions[0],
                                Kind = ItemKind.Snippet,
                                Priority = -5,
                                Description = Res.groupBySpace + string.Join(Res.spaceColonSpace, ctx.GroupByExpressions)
                            });
                        }
                        AddColumns(ctx, db, items, 10);
                        AddAliases(ctx, items, 20);
                        // Variables jump from 25 to 0 once the prefix starts with Res.At, putting
                        // them ahead of the columns at 10.
                        AddVariables(ctx, items, ctx.Prefix.StartsWith(Res.At) ? 0 : 25);
                        AddFunctions(items, 30);
                        AddKeywords(items, 40);
                        break;
                }
            }

            return items;
        }

        // --- context-specific gatherers ----------------------------------------

        // "prefix." or "db.schema." : schemas, tables, procedures...
        private void AddQualified(SqlContext ctx, DatabaseMetadata db, List<CompletionItem> items)
        
        {
            // For a DDL context the object filter follows the DDL target. Otherwise it follows the
            // context kind through ObjectFilterFor.
            var qual = ctx.Qualifier;
            var kindFilter = ctx.DdlTarget != DdlTarget.Any
                ? (Func<DbObject, bool>)(o => OfTargetKind(o, ctx.DdlTarget))
                : ObjectFilterFor(ctx.Kind);

            // A single qualifier is tried in this order: table alias or table name in the query,
            // CTE or declared table, schema of the current database, row-source object in any
            // schema, and finally another known database.
            if (qual.Count == 1)
            {
                // "prefix." may be an alias, a table name, a schema name or
                // a database name (cross-database query: "otherdb.")
                var name = qual[0];
                // An alias match wins first, then an unaliased table with that name, then any
                // table with that name. So if "o" is an alias and also a table name, the aliased
                // reference is used.
                var table = ctx.Tables.FirstOrDefault(t => Same(t.Alias, name))
                         ?? ctx.Tables.FirstOrDefault(t => t.Alias == null && Same(t.Name, name))
                         ?? ctx.Tables.FirstOrDefault(t => Same(t.Name, name));

                if (table != null || ctx.Ctes.ContainsKey(name) || ctx.LocalTables.ContainsKey(name))
                {
                    // CTEs and declared tables may have no TableRef in the query, so one is made
                    // from the bare name. ResolveColumns then finds them by name.
                    AddColumnsFor(table ?? new TableRef { Name = name }, ctx, db, items, 0);
                }
                else if (db?.HasSchema(name) == true)
                {
                    // The schema overload inserts unqualified names, because the schema is already
                    // typed, and uses priority 0.
                    AddObjects(db, name, items, kindFilter, ctx);

                    if (ctx.DdlTarget != DdlTarget.Any)
                        AddDdlAdvisories(ctx, db, items);
                }
                else
                {
                    // The name is looked up with no schema. Only row sources lead to columns here;
                    // procedures and functions fall through to the database check.
                    var sibling = db?.Find(null, name);
                    if (sibling != null && sibling.IsRowSource)
                        AddColumnsFor(new TableRef { Name = sibling.Name, Schema = sibling.Schema }, ctx, db, items, 0);
                    else if (IsKnownDatabase(name))
                    {
                        // A known database whose metadata is not available yet sets IsLoading and
                        // stops, leaving the list empty.
                        var other = _metadata.GetDatabase(name);

                        if (other == null)
                        {
                            IsLoading = true;
                            return;
                        }

                        // loadingOtherDb keeps the other database's default schema in the list,
                        // because after "otherdb." no schema can be left out.
                        AddSchemas(other, items, 0, loadingOtherDb: true);
                    }                        
                }
            }
            else
            {
                // At most the last three parts are kept. For server.db.schema.tbl the list becomes
                // [db, schema, tbl]; for a.b it stays [a, b].
                var parts = qual.Skip(Math.Max(0, qual.Count - 3)).ToList();
                // Two parts can mean db.schema, db.. (empty schema), or schema.object in the
                // current database.
                if (parts.Count == 2)
                {
                    // db.schema.  /  db..  /  schema.object.
                    if (IsKnownDatabase(parts[0]))
                    {
                        // A name that is both a known database and a schema of the current
                        // database is read as a schema: control falls through to the schema.object
                        // lookup below.
                        if (db == null || !db.HasSchema(parts[0]))
                        {
                            var other = _metadata.GetDatabase(parts[0]);
                            if (other == null) { IsLoading = true; return; }
                            // An empty middle part, as in "db..", means the other database's
                            // DefaultSchema.
                            var schema = parts[1] == Res.empty ? other.DefaultSchema : parts[1];
                            if (other.HasSchema(schema))
                                AddObjects(other, schema, items, kindFilter, ctx);
                            // Returns even when the schema does not exist, so a known database
                            // name is never retried as schema.object.
                            return;
                        }
                    }
                    if (db != null)
                    {
                        var obj = db.Find(parts[0], parts[1]);
                        if (obj != null)
                            AddColumnsFor(new TableRef { Schema = obj.Schema, Name = obj.Name }, ctx, db, items, 0);
                    }
                    return;
                }

                // db.schema.object.  /  db..object.
                var otherDb = _metadata?.GetDatabase(parts[0]);
                if (otherDb == null)
                {
                    // Loading is reported only when a provider exists. Without one, no load can be
                    // pending.
                    IsLoading = _metadata != null;
                    return;
                }
                var found = otherDb.Find(parts[1] == Res.empty ? null : parts[1], parts[2]);
                if (found != null)
                    AddColumnsFor(new TableRef { Database = parts[0], Schema = found.Schema, Name = found.Name }, ctx, db, items, 0);
            }
        }

        // After CREATE, objects of the target kind are marked to have their definition scripted on commit.
        private void AddDdlAdvisories(SqlContext ctx, DatabaseMetadata db, List<CompletionItem> items)
        {
            // Applies only after the Res.verb_CREATE verb, for targets other than tables and
            // synonyms, and only with a current database.
            if (ctx.DdlVerb != Res.verb_CREATE || ctx.DdlTarget == DdlTarget.Table || ctx.DdlTarget == DdlTarget.Synonym || db == null)
                return;

            foreach (var it in items)
            {
                // Only items that carry a source object are flagged, and schema items are
                // excluded. The items are also tagged with the current database name.
                if (it.Source != null && it.Kind != ItemKind.Schema)
                {
                    it.ScriptDefinitionOnCommit = true;
                    it.SourceDatabase = db.Name;
                    it.Description = Res.sourceOnCommit + it.Description;
                }
                    
            }
        }

        /// <summary>
        /// Functions match both scalar and table-valued kinds. Any other target, including None,
        /// matches nothing.
        /// </summary>
        private static bool OfTargetKind(DbObject o, DdlTarget target)
        {
            switch (target)
            {
                case DdlTarget.Procedure: return o.Kind == ObjectKind.Procedure;
                case DdlTarget.View: return o.Kind == ObjectKind.View;
                case DdlTarget.Function: return o.Kind == ObjectKind.ScalarFunction || o.Kind == ObjectKind.TableFunction;
                case DdlTarget.Table: return o.Kind == ObjectKind.Table;
                case DdlTarget.Synonym: return o.Kind == ObjectKind.Synonym;
            }
            return false;
        }

        /// <summary>
        /// Used for qualified names outside DDL. After a schema in a general context, every kind
        /// except procedures is offered.
        /// </summary>
        private static Func<DbObject, bool> ObjectFilterFor(ContextKind kind)
        {
            switch (kind)
            {
                case ContextKind.ObjectName: return o => o.IsRowSource;
                case ContextKind.Procedure: return o => o.Kind == ObjectKind.Procedure;
                default: return o => o.Kind != ObjectKind.Procedure;
            }
        }

        /// <summary>
        /// Compares names ignoring case. Returns false when there is no provider or it lists no
        /// databases.
        /// </summary>
        private bool IsKnownDatabase(string name)
        {
            return _metadata?.Databases?.Any(d => Same(d, name)) == true;
        }

        /// <summary>
        /// Schema-qualified listing. Only objects in that schema (ignoring case) that pass the
        /// filter are added, all at priority 0.
        /// </summary>
        private void AddObjects(DatabaseMetadata db, string schema, List<CompletionItem> items, Func<DbObject, bool> filter, SqlContext ctx)
        {
            foreach (var o in db.Objects)
            {
                if (!Same(o.Schema, schema)) continue;
                if (!filter(o)) continue;

                var insert = SqlLexer.QuoteIfNeeded(o.Name);

                // The kind is checked on o.Target, so a synonym is expanded according to what its
                // Target holds.
                if (ctx.IsInsertInto && _settings.ExpandInsertAndExec &&
                    (o.Target.Kind == ObjectKind.Table || o.Target.Kind == ObjectKind.View))
                {
                    insert = insert + ScriptBuilder.InsertColumnsAndValues(o);
                }
                else if (ctx.Kind == ContextKind.Procedure && _settings.ExpandInsertAndExec)
                {
                    insert = insert + ScriptBuilder.ExecParameters(o);
                }

                items.Add(MakeItem(o, db, ctx, insert, o.Name, 0));
            }
        }

        /// <summary>
        /// Unqualified listing. Schema qualification, INSERT expansion and automatic aliases are
        /// all decided per object here.
        /// </summary>
        private void AddObjects(DatabaseMetadata db, List<CompletionItem> items, Func<DbObject, bool> filter, SqlContext ctx, int priority)
        {
            if (db == null) return;

            // Names already exposed by the query, as aliases or bare table names, that a new alias
            // must not reuse.
            var aliasTaken = new HashSet<string>(ctx.Tables.Select(t => t.ExposedName).Where(n => n != null), StringComparer.OrdinalIgnoreCase);

            foreach (var o in db.Objects)
            {
                if (!filter(o)) continue;

                string insert;

                // Always qualifies every object. WhenNotDefault qualifies only objects outside the
                // database's DefaultSchema, so with default dbo an object in sales gets its schema
                // while one in dbo does not.
                if (_settings.QualifyObjects == SchemaQualification.Always ||
                    _settings.QualifyObjects == SchemaQualification.WhenNotDefault && !Same(o.Schema, db.DefaultSchema))
                    insert = SqlLexer.QuoteParts(o.Schema, o.Name);
                else
                    insert = SqlLexer.QuoteIfNeeded(o.Name);

                // INSERT INTO expansion takes precedence, so an expanded insert never also gets an
                // alias.
                if (ctx.IsInsertInto && _settings.ExpandInsertAndExec &&
                    (o.Target.Kind == ObjectKind.Table || o.Target.Kind == ObjectKind.View))
                {
                    insert = insert + ScriptBuilder.InsertColumnsAndValues(o);
                }
                else if (_settings.AssignAliases &&
                    ctx.Kind == ContextKind.ObjectName &&
                    ctx.DdlTarget == DdlTarget.Any &&
                    o.IsRowSource &&
                    ctx.PreviousWord != Res.into && ctx.PreviousWord != Res.table && ctx.PreviousWord != Res.view && ctx.PreviousWord != Res.synonym && ctx.PreviousWord != Res.update)
                {
                    // Each object gets an alias checked against a fresh copy of the taken names.
                    // The reservation made by MakeAlias is discarded, so candidates never affect
                    // each other's aliases.
                    insert = insert + Res.wordSeparator + MakeAlias(o.Name, new HashSet<string>(aliasTaken, StringComparer.OrdinalIgnoreCase));
                }

                items.Add(MakeItem(o, db, ctx, insert, o.Name, priority));
            }
        }

        /// <summary>
        /// The final priority adds 0 for tables, 1 for views and 2 for everything else. With a base
        /// of 10, a view ranks 11 and a procedure 12.
        /// </summary>
        private CompletionItem MakeItem(DbObject o, DatabaseMetadata db, SqlContext ctx, string insert, string display, int priority)
        {
            return new CompletionItem
            {
                Display = display,
                Detail = o.Schema,
                Source = o,
                SourceDatabase = db?.Name,                
                Insert = insert,
                FilterText = o.Name,
                Kind = ToItemKind(o),
                Priority = priority + (o.Kind == ObjectKind.Table ? 0 : o.Kind == ObjectKind.View ? 1 : 2),
                Description = BuildDescription(o, db)
            };
        }

        /// <summary>
        /// Kinds without a matching case are shown as tables.
        /// </summary>
        private static ItemKind ToItemKind(DbObject o)
        {
            switch (o.Kind)
            {
                case ObjectKind.Table: return ItemKind.Table;
                case ObjectKind.View: return ItemKind.View;
                case ObjectKind.Procedure: return ItemKind.Procedure;
                case ObjectKind.ScalarFunction: return ItemKind.ScalarFunction;
                case ObjectKind.TableFunction: return ItemKind.TableFunction;
                case ObjectKind.Synonym: return ItemKind.Synonym;
                default: return ItemKind.Table;
            }
        }

        /// <summary>
        /// The description is built from o.Target, so a synonym whose target is a table is
        /// described by that table's CREATE script.
        /// </summary>
        private static string BuildDescription(DbObject o, DatabaseMetadata db)
        {
            // Tables are described by their CREATE script; everything else gets a summary.
            if (o.Target.Kind == ObjectKind.Table)
                return ScriptBuilder.CreateTable(o.Target);

            var sb = new StringBuilder();
            // Header: kind label, then database.schema.name. Synonyms with a known target also get
            // Res.arrow and the target.
            sb.Append(o.KindLabel).Append(Res.space).Append(db.Name).Append('.').Append(o.Schema).Append('.').Append(o.Name);
            if (o.Kind == ObjectKind.Synonym && o.SynonymTarget != null)
                sb.Append(Res.arrow).Append(o.SynonymTarget);

            var def = o.Target;
            // At most 20 parameters are listed. Any more add only Res.comma_ellipsis.
            if (def.Parameters.Count > 0)
            {
                sb.Append(Res.space_hyph_space);
                foreach (var p in def.Parameters.Take(20))
                    sb.Append(Res.comma_space).Append(p.Name).Append(' ').Append(p.TypeName).Append(p.IsOutput ? Res.space_OUTPUT : Res.empty);
                if (def.Parameters.Count > 20) sb.Append(Res.comma_ellipsis);
            }
            // At most 25 columns are listed. With 30 columns, 25 are written and then the total of
            // 30 follows Res.commaEllipis_OPEN.
            if (def.Columns.Count > 0)
            {
                sb.Append(Res.space_OPEN);
                foreach (var c in def.Columns.Take(25))
                    sb.Append(Res.comma_space).Append(c.Name).Append(Res.space).Append(c.Describe());
                if (def.Columns.Count > 25) sb.Append(Res.commaEllipis_OPEN).Append(def.Columns.Count).Append(Res.space_closingParenthesis);
            }
            return sb.ToString();
        }

        /// <summary>
        /// CTE names are quoted if needed. Declared-table names are inserted exactly as written,
        /// since they come from the query text.
        /// </summary>
        private void AddCtesAndLocals(SqlContext ctx, List<CompletionItem> items, int priority)
        {
            foreach (var cte in ctx.Ctes.Values)
            {
                items.Add(new CompletionItem
                {
                    Display = cte.Name,
                    Insert = SqlLexer.QuoteIfNeeded(cte.Name),
                    FilterText = cte.Name,
                    Kind = ItemKind.Cte,
                    Priority = priority,
                    Description = Res.commonTableExpr + string.Join(Res.comma, cte.Columns)
                });
            }
            foreach (var t in ctx.LocalTables.Values)
            {
                items.Add(new CompletionItem
                {
                    Display = t.Name,
                    Insert = t.Name,
                    FilterText = t.Name,
                    Kind = ItemKind.LocalTable,
                    Priority = priority,
                    Description = (t.Name.StartsWith(Res.At) ? Res.tableVariable : Res.tempTable) + Res.spaceColonSpace + string.Join(Res.comma, t.Columns)
                });
            }
        }

        /// <summary>
        /// Lists the database's schemas at the given priority. Outside a cross-database qualifier
        /// the default schema is skipped, because unqualified names already resolve to it.
        /// </summary>
        private void AddSchemas(DatabaseMetadata db, List<CompletionItem> items, int priority, bool loadingOtherDb = false)
        {
            if (db == null) return;
            foreach (var s in db.Schemas)
            {
                if (!loadingOtherDb && Same(s, db.DefaultSchema)) continue;
                // Skip schemas with no visible objects unless it is the default.
                if (!(db.Objects.Any(o => Same(o.Schema, s)) || Same(s, db.DefaultSchema))) continue;
                items.Add(new CompletionItem
                {
                    Display = s,
                    Insert = SqlLexer.QuoteIfNeeded(s),
                    FilterText = s,
                    Kind = ItemKind.Schema,
                    Priority = priority,
                    Description = Res.schemaOfData + db.Name + Res.dot + s
                });
            }
        }

        /// <summary>
        /// Offers every database the provider lists. Nothing is added without a provider.
        /// </summary>
        private void AddDatabases(List<CompletionItem> items, int priority)
        {
            var names = _metadata?.Databases;
            if (names == null) return;
            foreach (var n in names)
            {
                items.Add(new CompletionItem
                {
                    Display = n,
                    Insert = SqlLexer.QuoteIfNeeded(n),
                    FilterText = n,
                    Kind = ItemKind.Database,
                    Priority = priority,
                    Description = Res.databaseOnServer + n
                });
            }
        }

        /// <summary>
        /// Common shape for columns from any source. TypeName, DbObj, Col and Database stay null
        /// for derived tables, CTEs and declared tables; AddColumns then shows the exposed name as
        /// Detail.
        /// </summary>
        private sealed class ColumnInfo
        {
            public string Name;
            public string TypeName;
            public string Description;
            public DbObject DbObj;
            public DbColumn Col;
            public string Database;
        }

        /// <summary>
        /// A replacement for the text span [Start, Start + Length), covering "*" or "alias.*".
        /// </summary>
        public sealed class WildcardExpansion
        {
            public int Start;
            public int Length;
            public string Text;
        }

        // --- columns -----------------------------------------------------------

        private List<ColumnInfo> ResolveColumns(TableRef t, SqlContext ctx, DatabaseMetadata currentDb)
        {
            // Lookup order: derived table, then CTE, then declared table, then database object.
            // The result is empty when none matches.
            var list = new List<ColumnInfo>();
            var exposed = t.ExposedName;

            if (t.IsDerived)
            {
                // A derived table with no recorded columns yields an empty list and never reaches
                // the catalog.
                foreach (var c in t.DerivedColumns ?? new List<string>()) list.Add(new ColumnInfo { Name = c, Description = Res.from + exposed });
                return list;
            }

            //CTEs and declared tables take precedence over database objects
            if (t.Schema == null && t.Database == null && ctx.Ctes.TryGetValue(t.Name, out var cte))
            {
                foreach (var c in cte.Columns)
                    list.Add(new ColumnInfo { Name = c, Description = Res.cte_colon + cte.Name });
                return list;
            }
            // Declared tables are matched by name alone, even when a schema or database was
            // written.
            if (ctx.LocalTables.TryGetValue(t.Name, out var local))
            {
                foreach (var c in local.Columns)
                    list.Add(new ColumnInfo { Name = c, Description = Res.variable_colon + local.Name });
                return list;
            }

            // A reference naming another database is read from that database's metadata. If it is
            // not available, the list stays empty.
            var db = t.Database != null ? _metadata?.GetDatabase(t.Database) : currentDb;
            var obj = db?.Find(t.Schema, t.Name);
            if (obj == null) return list;

            foreach (var c in obj.Target.Columns)
            {
                list.Add(new ColumnInfo
                {
                    Name = c.Name,
                    TypeName = c.TypeName + (c.Nullable ? Res.empty : Res.notNullMarker),
                    Description = c.Name + Res.space + c.Describe() + Res.spaceColonSpace + obj.KindLabel + Res.wordSeparator + obj.Schema + Res.dot + obj.Name,
                    DbObj = obj,
                    Col = c,
                    Database = db.Name
                });
            }
            return list;
        }

        /// <summary>
        /// Lists the columns of a single source, used for "x." qualifiers. Each item records the
        /// exposed name as its Owner.
        /// </summary>
        private void AddColumnsFor(TableRef t, SqlContext ctx, DatabaseMetadata db, List<CompletionItem> items, int priority)
        {
            foreach (var c in ResolveColumns(t, ctx, db))
            {
                items.Add(new CompletionItem
                {
                    Display = c.Name,
                    Detail = c.TypeName,
                    Insert = SqlLexer.QuoteIfNeeded(c.Name),
                    FilterText = c.Name,
                    Kind = ItemKind.Column,
                    Priority = priority,
                    Description = c.Description,
                    Source = c.DbObj,
                    SourceColumn = c.Col,
                    SourceDatabase = c.Database,
                    Owner = t.ExposedName
                });
            }
        }

        /// <summary>
        /// Lists columns from every table in the query. A name that appears more than once,
        /// ignoring case, is shown and inserted with its table's exposed name.
        /// </summary>
        private void AddColumns(SqlContext ctx, DatabaseMetadata db, List<CompletionItem> items, int priority)
        {
            var refs = ctx.Tables.Select(t => new { Ref = t, Cols = ResolveColumns(t, ctx, db) }).ToList();

            // names shared across tables would be ambiguous: show and insert them with the alias
            var nameCount = refs.SelectMany(r => r.Cols).Select(c => c.Name).GroupBy(n => n, StringComparer.OrdinalIgnoreCase)
                               .ToDictionary(g => g.Key, g => g.Count(), StringComparer.OrdinalIgnoreCase);

            // With more than one table, Detail names the source. When QualifyColumnsWithAlias is
            // on, every insert is prefixed even if the name is unique.
            bool qualify = refs.Count > 1;
            foreach (var r in refs)
            {
                var exposed = r.Ref.ExposedName;
                foreach (var c in r.Cols)
                {
                    bool ambiguous = nameCount[c.Name] > 1;
                    items.Add(new CompletionItem
                    {
                        Display = ambiguous && exposed != null ? c.Name + Res.doubleQuote_OPEN + exposed + Res.closeParens_doubleQuote : c.Name,
                        Detail = c.TypeName == null ? exposed : c.TypeName + (qualify && exposed != null ? Res.detailFrom + exposed : Res.empty),
                        Insert = (ambiguous || (qualify && _settings.QualifyColumnsWithAlias)) && exposed != null
                            ? SqlLexer.QuoteIfNeeded(exposed) + Res.dot + SqlLexer.QuoteIfNeeded(c.Name)
                            : SqlLexer.QuoteIfNeeded(c.Name),
                        FilterText = c.Name,
                        Kind = ItemKind.Column,
                        Priority = priority,
                        Description = c.Description,
                        Source = c.DbObj,
                        SourceColumn = c.Col,
                        SourceDatabase = c.Database,
                        Owner = exposed
                    });
                }
            }
        }

        /// <summary>
        /// One item per table reference that has an exposed name. The description differs for
        /// aliased and unaliased references.
        /// </summary>
        private void AddAliases(SqlContext ctx, List<CompletionItem> items, int priority)
        {
            foreach (var t in ctx.Tables)
            {
                var exposed = t.ExposedName;
                if (exposed == null) continue;
                items.Add(new CompletionItem
                {
                    Display = exposed,
                    Insert = SqlLexer.QuoteIfNeeded(exposed),
                    FilterText = exposed,
                    Kind = ItemKind.Alias,
                    Priority = priority,
                    Description = (t.Alias != null ? Res.as_colon : Res.references_colon) + t
                });
            }
        }

        /// <summary>
        /// Variables are inserted exactly as found in the query, without quoting.
        /// </summary>
        private void AddVariables(SqlContext ctx, List<CompletionItem> items, int priority)
        {
            foreach (var v in ctx.Variables)
            {
                items.Add(new CompletionItem
                {
                    Display = v,
                    Insert = v,
                    FilterText = v,
                    Kind = ItemKind.Variable,
                    Priority = priority,
                    Description = Res.variableDescription
                });
            }
        }

        // --- wildcard expansion ------------------------------------------------

        /// <summary>Replaces the "*" (or "alias.*") starting at <paramref name="starIndex"/> with the column list it stands for.</summary>
        public WildcardExpansion ExpandWildcard(string text, int starIndex, string newline = "\r\n")
        {
            // Comments are removed first, so a comment between tokens does not break the adjacency
            // and previous-token checks below.
            var tokens = SqlLexer.Tokenize(text).Where(t => t.Kind != TokenKind.Comment).ToList();
            // Only an operator token matching Res.star that starts exactly at starIndex is
            // expanded. Otherwise the result is null.
            int starPos = tokens.FindIndex(t => t.Start == starIndex && t.Kind == TokenKind.Operator && t.Text == Res.star);
            if (starPos < 0) return null;

            // "alias.*" limits the expansion to one table
            string qualifier = null;
            int first = starPos;
            // The qualifier, the dot and the star must touch. "t.*" counts as a qualified star,
            // but "t . *" keeps first at the star; its previous token is then the dot, the
            // select-list test fails, and null is returned.
            if (starPos >= 2 && tokens[starPos - 1].Kind == TokenKind.Dot)
            {
                if (tokens[starPos - 2].IsIdentifier || tokens[starPos - 2].Kind == TokenKind.Variable)
                {
                    if (tokens[starPos - 1].Start == tokens[starPos - 2].End && tokens[starPos].Start == tokens[starPos - 1].End)
                    {
                        qualifier = tokens[starPos - 2].Value;
                        first = starPos - 2;
                    }
                }
            }

            // The star must follow a comma or one of the listed words, or sit two tokens after
            // Res.wordTwoBeforeStar. A "*" used as multiplication is therefore left alone.
            var before = first > 0 ? tokens[first - 1] : null;
            bool inSelectList = before != null &&
                (before.Kind == TokenKind.Comma || before.IsWord(Res.wordBeforeStar1) || before.IsWord(Res.wordBeforeStar2) || before.IsWord(Res.wordBeforeStar3)
                 || first >= 2 && tokens[first - 2].IsWord(Res.wordTwoBeforeStar)
                 || before.IsWord(Res.wordBeforeStar4) || before.IsWord(Res.wordBeforeStar5));
            if (!inSelectList) return null;

            // The context is analysed as if the caret were just after the star, to learn which
            // tables and CTEs the statement uses.
            var ctx = SqlContextAnalyzer.Analyze(text, tokens[starPos].End);
            string dbName = ctx.UseDatabase ?? _metadata?.CurrentDatabase;
            DatabaseMetadata db = dbName != null ? _metadata?.GetDatabase(dbName) : null;

            // The table receiving an INSERT never contributes columns to the list.
            var tables = ctx.Tables.Where(t => !t.IsInsertTarget).ToList();
            if (qualifier != null)
                tables = tables.Where(t => Same(t.Alias, qualifier) || t.Alias == null && Same(t.Name, qualifier)).Take(1).ToList();
            if (tables.Count == 0) return null;

            // Column names are prefixed when a qualifier was typed or several tables contribute. A
            // table with no exposed name still yields bare names.
            bool qualify = qualifier != null || tables.Count > 1;
            var columns = new List<string>();
            foreach (var t in tables)
            {
                var exposed = t.ExposedName;
                foreach (var c in ResolveColumns(t, ctx, db))
                {
                    columns.Add(qualify && exposed != null
                        ? SqlLexer.QuoteIfNeeded(exposed) + Res.dot + SqlLexer.QuoteIfNeeded(c.Name)
                        : SqlLexer.QuoteIfNeeded(c.Name));
                }
            }
            if (columns.Count == 0) return null;

            // Replacement starts at the qualifier, or at the star if there is none, and ends after
            // the star.
            int start = tokens[first].Start;
            // Indent is the number of characters from the line start to the replacement. For
            // "SELECT\n  *" the star starts at 9, the last newline before it is at 6, and
            // lineStart is 7, so two spaces follow each separator and the columns line up under
            // the star. Tabs count as one space each.
            int lineStart = text.LastIndexOf('\n', Math.Max(0, start - 1)) + 1;
            var indent = new string(' ', start - lineStart);
            return new WildcardExpansion
            {
                Start = start,
                Length = tokens[starPos].End - start,
                Text = string.Join(Res.columnSeparator + newline + indent, columns)
            };
        }

        /// <summary>
        /// Expands every star lying wholly inside [from, to]. Stars outside a select list or
        /// without resolvable columns are skipped, so the result may be empty.
        /// </summary>
        public List<WildcardExpansion> ExpandAllWildcards(string text, int from, int to, string newline = "\r\n")
        {
            var result = new List<WildcardExpansion>();
            foreach (var t in SqlLexer.Tokenize(text))
            {
                if (t.Start >= from && t.End <= to && t.Kind == TokenKind.Operator && t.Text == Res.star)
                {
                    var expansion = ExpandWildcard(text, t.Start, newline);
                    if (expansion != null)
                        result.Add(expansion);
                }
            }
            // Reversed so that, with tokens in text order, later spans come first. A caller
            // applying them in order then never shifts the offsets of those still to apply.
            result.Reverse();
            return result;
        }

        /// <summary>Suggests conditions for the ON clause of the table being joined.</summary>
        private void AddJoinCondition(SqlContext ctx, DatabaseMetadata db, List<CompletionItem> items)
        {
            // Needs the table being joined and a current database. Only tables written before it
            // are paired with it.
            var joined = ctx.JoinedTable;
            if (joined == null || db == null) return;
            var obj = ResolveObject(joined, db);
            if (obj == null) return;

            var a = joined.ExposedName ?? obj.Name;
            foreach (var p in ctx.Tables)
            {
                // Tables that appear after the joined table, or the table itself, are skipped.
                if (p == joined || p.TokenStart > joined.TokenStart) continue;
                var pObj = ResolveObject(p, db);
                if (pObj == null) continue;
                var b = p.ExposedName ?? pObj.Name;

                // The name-based guess is used only when no foreign key links the pair, and it
                // ranks behind key-based conditions (2 against 0).
                if (_settings.SuggestJoinsByName && !db.ForeignKeysBetween(obj, pObj).Any())
                {
                    var pkPairs = SuggestJoinsByPrimaryKeyOrFallback(obj.Target, pObj.Target);
                    if (pkPairs.Count > 0)
                    {
                        var cond = string.Join(Res.space_AND_space, pkPairs.Select(kv => SqlLexer.QuoteIfNeeded(a) + Res.dot + SqlLexer.QuoteIfNeeded(kv.Key) + Res.space_opEQUALS_space + SqlLexer.QuoteIfNeeded(b) + Res.dot + SqlLexer.QuoteIfNeeded(kv.Value)));
                        items.Add(new CompletionItem
                        {
                            Display = cond,
                            Insert = cond,
                            FilterText = cond,
                            Kind = ItemKind.Join,
                            Priority = 2,
                            Description = Res.columnNameCondition
                        });
                    }
                }

                // Every foreign key between the two objects gives one condition, with its column
                // pairs joined by Res.space_AND_space.
                foreach (var fk in db.ForeignKeysBetween(obj, pObj))
                {
                    // Key holds the column of the object whose Id equals fk.ParentId, and Value
                    // the other object's column. The choice keeps the joined table's own column on
                    // the left, next to alias a.
                    var parentIsNew = fk.ParentId == obj.Target.Id;
                    var cond = string.Join(Res.space_AND_space, fk.Columns.Select(c =>
                    {
                        var child   = parentIsNew ? c.Key : c.Value;
                        var parent = parentIsNew ? c.Value : c.Key;
                        return SqlLexer.QuoteIfNeeded(a) + Res.dot + SqlLexer.QuoteIfNeeded(child) + Res.space_opEQUALS_space + SqlLexer.QuoteIfNeeded(b) + Res.dot + SqlLexer.QuoteIfNeeded(parent);
                    }));
                    items.Add(new CompletionItem
                    {
                        Display = cond,
                        Insert = cond,
                        FilterText = cond,
                        Kind = ItemKind.Join,
                        Priority = 0,
                        Description = Res.foreignKeyPrefix + fk.Name
                    });
                }
            }
        }

        /// <summary>
        /// Returns a single-column primary key. Otherwise it returns the column named exactly
        /// Res.idSuffix (ignoring case), so composite keys fall back to that name or to null.
        /// </summary>
        internal static string GetSingleIdPKForJoin(DbObject t)
        {
            if (t.PrimaryKeyColumns.Count == 1) return t.PrimaryKeyColumns[0];

            return t.Columns.FirstOrDefault(c => Same(c.Name, Res.idSuffix))?.Name;
        }

        /// <summary>
        /// Column names, compared ignoring case, that are never used for the key-like fallback
        /// match in SuggestJoinsByPrimaryKeyOrFallback.
        /// </summary>
        private static readonly HashSet<string> _pkMatchBlacklist = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Res.idSuffix, Res.nonKeyColumn1, Res.nonKeyColumn2, Res.keySuffix1, Res.nonKeyColumn3, Res.nonKeyColumn4, Res.nonKeyColumn5,
            Res.nonKeyColumn6, Res.nonKeyColumn7, Res.nonKeyColumn8, Res.nonKeyColumn9, Res.nonKeyColumn10, Res.nonKeyColumn11,
            Res.nonKeyColumn12, Res.nonKeyColumn13, Res.nonKeyColumn14, Res.nonKeyColumn15, Res.nonKeyColumn16, Res.nonKeyColumn17,
            Res.nonKeyColumn18, Res.nonKeyColumn19, Res.nonKeyColumn20, Res.nonKeyColumn21, Res.nonKeyColumn22, Res.nonKeyColumn23,
            Res.nonKeyColumn24, Res.nonKeyColumn25, Res.nonKeyColumn26, Res.nonKeyColumn27
        };

        /// <summary>The table name followed by its singular forms.</summary>
        internal static IEnumerable<string> MatchColumnForJoin(string name)
        {
            // Yields the name first, so an exact table-name match is always tried before the
            // shortened forms.
            yield return name;

            // A name ending in Res.pluralSuffix3 loses its last three characters and gains
            // Res.singularEnding. The later checks can also fire, so one name may yield several
            // forms.
            if (name.EndsWith(Res.pluralSuffix3, StringComparison.OrdinalIgnoreCase))
                yield return name.Substring(0, name.Length - 3) + Res.singularEnding;

            if (name.EndsWith(Res.pluralSuffix2, StringComparison.OrdinalIgnoreCase))
                yield return name.Substring(0, name.Length - 2);

            if (name.EndsWith(Res.pluralSuffix1, StringComparison.OrdinalIgnoreCase))
                yield return name.Substring(0, name.Length - 1);
        }

        /// <summary>
        /// Returns the column's spelling as stored in the table, not the searched spelling, or null
        /// when there is no such column.
        /// </summary>
        internal static string FindColumn(DbObject table, string columnName)
        {
            return table.Columns.FirstOrDefault(x => Same(x.Name, columnName))?.Name;
        }

        /// <summary>
        /// Returns at most one pair whose Key is a column of firstTable and whose Value is a column
        /// of secondTable. It is empty for the same object or when either side has no columns.
        /// </summary>
        private static List<KeyValuePair<string, string>> SuggestJoinsByPrimaryKeyOrFallback(DbObject firstTable, DbObject secondTable)
        {
            var fieldmatches = new List<KeyValuePair<string, string>>();
            if (firstTable == secondTable || firstTable.Columns.Count == 0 || secondTable.Columns.Count == 0)
                return fieldmatches;

            // Either key may be null. A null key skips its direction only.
            var firstPK = GetSingleIdPKForJoin(firstTable);
            var secondPK = GetSingleIdPKForJoin(secondTable);

            // the key of one table referenced by a column named after that table in the other one
            if (firstPK != null)
            {
                // firstTable's key is matched with a secondTable column named after firstTable.
                // Each name form is tried with Res.idSuffix, then Res.pkSuffix1, then Res.pkSuffix2;
                // the first hit wins.
                foreach (var name in MatchColumnForJoin(firstTable.Name))
                {
                    var match = FindColumn(secondTable, name + Res.idSuffix) ?? FindColumn(secondTable, name + Res.pkSuffix1) ?? FindColumn(secondTable, name + Res.pkSuffix2);
                    if (match != null)
                    {
                        fieldmatches.Add(new KeyValuePair<string, string>(firstPK, match));
                        return fieldmatches;
                    }
                }
            }

            if (secondPK != null)
            {
                // Mirror case: the pair is reversed so that Key stays on firstTable.
                foreach (var name in MatchColumnForJoin(secondTable.Name))
                {
                    var match = FindColumn(firstTable, name + Res.idSuffix) ?? FindColumn(firstTable, name + Res.pkSuffix1) ?? FindColumn(firstTable, name + Res.pkSuffix2);
                    if (match != null)
                    {
                        fieldmatches.Add(new KeyValuePair<string, string>(match, secondPK));
                        return fieldmatches;
                    }
                }
            }

            // a key-like column of the first table that also exists in the second one
            foreach (var col in firstTable.Columns)
            {
                // Last resort: the first non-blacklisted key-like column of firstTable that
                // secondTable also has. The Res.keySuffix3 ending is compared case-sensitively; the
                // other endings ignore case.
                if (_pkMatchBlacklist.Contains(col.Name)) continue;

                string colmatch = col.Name.EndsWith(Res.idSuffix, StringComparison.OrdinalIgnoreCase) || col.Name.EndsWith(Res.keySuffix1, StringComparison.OrdinalIgnoreCase) ||
                                  col.Name.EndsWith(Res.keySuffix2, StringComparison.OrdinalIgnoreCase) || col.Name.EndsWith(Res.keySuffix3, StringComparison.Ordinal)
                                      ? FindColumn(secondTable, col.Name)
                                      : null;
                if (colmatch != null)
                {
                    fieldmatches.Add(new KeyValuePair<string, string>(col.Name, colmatch));
                    return fieldmatches;
                }
            }

            return fieldmatches;
        }

        /// <summary>
        /// Returns null for derived or unnamed references and for references to a different
        /// database. Join suggestions therefore only pair objects of the current database.
        /// </summary>
        private DbObject ResolveObject(TableRef t, DatabaseMetadata db)
        {
            if (t.IsDerived || t.Name == null) return null;
            if (t.Database != null && !Same(t.Database, db.Name)) return null;
            return db.Find(t.Schema, t.Name);
        }        

        // --- joins -------------------------------------------------------------
        /// <summary>Builds an alias from the initials of a name, numbered when it is already used.</summary>
        public static string MakeAlias(string name, HashSet<string> used, bool reserve = true)
        {
            // Takes a letter at the start, after a non-alphanumeric character, or at a
            // lower-to-upper change. "CustomerOrder" gives "co" and "order_items" gives "oi"; in
            // "Table2X" the X follows a digit, so only "t" is taken.
            var sb = new StringBuilder();

            //First letter of each "word" in the name, lower-cased => "CustomerOrder" => "co"
            for (int i = 0; i < name.Length; i++)
            {
                var ch = name[i];
                if (char.IsLetter(ch))
                {
                    if (i == 0 || !char.IsLetterOrDigit(name[i - 1]) || char.IsUpper(ch) && char.IsLower(name[i - 1]))
                        sb.Append(char.ToLowerInvariant(ch));
                }
            }
            // A name with no letters falls back to Res.defaultAlias. A result that is a reserved
            // word or is listed in NotAnAlias gets Res.underscore appended.
            string baseAlias = sb.Length > 0 ? sb.ToString() : Res.defaultAlias;
            if (SqlKeywords.Reserved.Contains(baseAlias.ToUpperInvariant()) || SqlKeywords.NotAnAlias.Contains(baseAlias))
                baseAlias += Res.underscore;

            string alias = baseAlias;
            // Numbering starts at 2: with "co" taken, the tries are co2, then co3. With reserve
            // false the set is left unchanged, so repeated calls return the same alias.
            int n = 2;
            while (used.Contains(alias)) alias = baseAlias + n++.ToString();
            if (reserve) used.Add(alias);
            return alias;
        }

        private void AddJoins(SqlContext ctx, DatabaseMetadata db, List<CompletionItem> items)
        {
            if (db == null) return;

            // Existing references are the non-derived tables written before the replacement point
            // that resolve in the current database.
            var refs = ctx.Tables.Where(t => !t.IsDerived && t.TokenStart < ctx.ReplaceStart).Select(t => new { Ref = t, Obj = ResolveObject(t, db) }).Where(t => t.Obj != null).ToList();
            if (refs.Count == 0) return;

            // Aliases are checked against every exposed name in the query, but never reserved, so
            // all suggestions for one object share the same alias.
            var aliasesUsed = new HashSet<string>(ctx.Tables.Select(t => t.ExposedName).Where(n => n != null), StringComparer.OrdinalIgnoreCase);

            // Every non-system table, view or synonym is paired with every existing reference.
            // Work grows with objects times references.
            foreach (var o in db.Objects)
            {
                if (o.IsSystem) continue;
                if (o.Kind != ObjectKind.Table && o.Kind != ObjectKind.View && o.Kind != ObjectKind.Synonym) continue;

                foreach (var existing in refs)
                {
                    // Same rule as in AddJoinCondition: a name-based snippet at 2 only when no
                    // foreign key exists, and key-based snippets at 0.
                    if (_settings.SuggestJoinsByName && !db.ForeignKeysBetween(o, existing.Obj).Any())
                    {
                        var pkPairs = SuggestJoinsByPrimaryKeyOrFallback(o.Target, existing.Obj.Target);
                        if (pkPairs.Count > 0)
                        {
                            string alias = MakeAlias(o.Name, aliasesUsed, false);
                            var cond = string.Join(Res.space_AND_space, pkPairs.Select(p => SqlLexer.QuoteIfNeeded(alias) + Res.dot + SqlLexer.QuoteIfNeeded(p.Key) + Res.space_opEQUALS_space + SqlLexer.QuoteIfNeeded(existing.Ref.ExposedName ?? existing.Obj.Name) + Res.dot + SqlLexer.QuoteIfNeeded(p.Value)));
                            
                            bool qualify = _settings.QualifyObjects == SchemaQualification.Always || _settings.QualifyObjects == SchemaQualification.WhenNotDefault && !Same(o.Schema, db.DefaultSchema);
                            // A snippet is the object name (qualified by the same rule as
                            // AddObjects), its alias, Res.space_ON and the condition. FilterText is
                            // the object name, so typing the table name finds it.
                            var snippet = (qualify ? SqlLexer.QuoteParts(o.Schema, o.Name) : SqlLexer.QuoteIfNeeded(o.Name)) + Res.wordSeparator + SqlLexer.QuoteIfNeeded(alias) + Res.space_ON + cond;
                            items.Add(new CompletionItem
                            {
                                Display = snippet,
                                Insert = snippet,
                                FilterText = o.Name,
                                Kind = ItemKind.Join,
                                Priority = 2,
                                Description = Res.columnName
                            });
                        }
                    }

                    foreach (var fk in db.ForeignKeysBetween(o, existing.Obj))
                    {
                        string alias = MakeAlias(o.Name, aliasesUsed, false);
                        // As in AddJoinCondition, the new object's column goes on the left, next
                        // to its alias.
                        bool parentIsNew = fk.ParentId == o.Target.Id;
                        var cond = string.Join(Res.space_AND_space, fk.Columns.Select(c =>
                        {
                            var child   = parentIsNew ? c.Key : c.Value;
                            var parent = parentIsNew ? c.Value : c.Key;
                            return SqlLexer.QuoteIfNeeded(alias) + Res.dot + SqlLexer.QuoteIfNeeded(child) + Res.space_opEQUALS_space + SqlLexer.QuoteIfNeeded(existing.Ref.ExposedName ?? existing.Obj.Name) + Res.dot + SqlLexer.QuoteIfNeeded(parent);
                        }));

                        bool qualify = _settings.QualifyObjects == SchemaQualification.Always || _settings.QualifyObjects == SchemaQualification.WhenNotDefault && !Same(o.Schema, db.DefaultSchema);
                        var snippet = (qualify ? SqlLexer.QuoteParts(o.Schema, o.Name) : SqlLexer.QuoteIfNeeded(o.Name)) + Res.wordSeparator + SqlLexer.QuoteIfNeeded(alias) + Res.space_ON + cond;
                        items.Add(new CompletionItem
                        {
                            Display = snippet,
                            Insert = snippet,
                            FilterText = o.Name,
                            Kind = ItemKind.Join,
                            Priority = 0,
                            Description = Res.foreignKey + fk.Name
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Keywords are lowercased unless UppercaseKeywords is set. Join-related words are raised
        /// by 5 in a FROM clause; the test runs on the original keyword, not on its lowercased
        /// form.
        /// </summary>
        private void AddKeywords(List<CompletionItem> items, int priority, bool inFromClause = false)
        {
            foreach (var k in SqlKeywords.Completion)
            {
                var text = _settings.UppercaseKeywords ? k : k.ToLowerInvariant();
                var p = priority;
                if (inFromClause)
                {
                    // words that usually follow a table in a FROM clause
                    if (k.EndsWith(Res.JOIN) || k == Res.AS || k == Res.ON || k == Res.ONLY || k.EndsWith(Res.OUTER) || k == Res.USING || k == Res.UNNEST)
                        p -= 5;
                }

                var insert = text;
                var filter = text;
                // When leading words of a multi-word keyword were already typed, only the rest is
                // inserted and the item is raised by 3. Display keeps the full keyword.
                var typedWords = WordsJustBeforePrefix(k);
                if (typedWords > 0)
                {
                    // After "left outer", the keyword LEFT OUTER JOIN gives 2, so Insert and
                    // FilterText become just the last word.
                    insert = filter = string.Join(Res.wordSeparator, text.Split(' ').Skip(typedWords).ToArray());
                    p -= 3;
                }

                items.Add(new CompletionItem
                {
                    Display = text,
                    Insert = insert,
                    FilterText = filter,
                    Kind = ItemKind.Keyword,
                    Priority = p,
                    Description = Res.keyword
                });
            }
        }

        /// <summary>How many leading words of a multi-word keyword were already typed just before the caret.</summary>
        private int WordsJustBeforePrefix(string s)
        {
            // Reads _ctx, so it depends on GetItems having stored the current context. Single-word
            // keywords and an empty word history return 0.
            string[] parts = s.Split(' ');
            List<string> ctxPrevWds = _ctx?.PrecedingWords;
            if (parts.Length < 2 || ctxPrevWds == null || ctxPrevWds.Count == 0)
                return 0;

            // try the longest run of already typed words first
            for (int windowSize = Math.Min(parts.Length - 1, ctxPrevWds.Count); windowSize >= 1; windowSize--)
            {
                bool isMatch = true;
                // The last windowSize typed words must equal the keyword's first windowSize words,
                // ignoring case. With history [..., "order"] and the keyword ORDER BY, a window of
                // 1 matches.
                for (int i = 0; i < windowSize && isMatch; i++)
                    isMatch = Same(ctxPrevWds[ctxPrevWds.Count - windowSize + i], parts[i]);

                if (isMatch) return windowSize;
            }

            return 0;
        }

        /// <summary>
        /// Every built-in function is offered at one priority, lowercased unless UppercaseKeywords
        /// is set.
        /// </summary>
        private void AddFunctions(List<CompletionItem> items, int priority)
        {
            foreach (var f in SqlKeywords.Functions)
            {
                var text = _settings.UppercaseKeywords ? f : f.ToLowerInvariant();
                items.Add(new CompletionItem { Display = text, Insert = text, FilterText = text, Kind = ItemKind.Function, Priority = priority, Description = Res.builtinFunction });
            }
        }

        private void AddSnippets(List<CompletionItem> items, int priority)
        {
            // Snippets are offered only when ShowSnippets is set.
            if (!_settings.ShowSnippets) return;
            foreach (var sn in SqlKeywords.Snippets)
            {
                var body = _settings.UppercaseKeywords ? sn.Body : DowncaseKeywords(sn.Body);
                // CaretOffset is the index of the first '$' in the body, or -1 when there is none.
                var caret = body.IndexOf('$');
                items.Add(new CompletionItem
                {
                    Display = sn.Shortcut,
                    Insert = body.Replace(Res.caretMarker, Res.empty),
                    CaretOffset = caret,
                    FilterText = sn.Shortcut,
                    Kind = ItemKind.Snippet,
                    Priority = priority,
                    Description = Res.snippet + sn.Description + Res.snippetBodySeparator + body.Replace(Res.caretMarker, Res.empty)
                });
            }
        }

        /// <summary>Lower-cases the reserved words of a snippet body.</summary>
        private static string DowncaseKeywords(string body)
        {
            // Changes letters in place inside each token's span. Length is unchanged, so every
            // token offset stays valid.
            var sb = new StringBuilder(body);
            var tokens = SqlLexer.Tokenize(body);
            foreach (var t in tokens)
            {
                // Only identifier tokens whose text is a reserved word are lowercased. Strings,
                // comments and other tokens keep their case.
                if (t.Kind == TokenKind.Word && SqlKeywords.Reserved.Contains(t.Text))
                {
                    for (int i = 0; i < t.Length; i++)
                        sb[t.Start + i] = char.ToLowerInvariant(sb[t.Start + i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Ordinal comparison ignoring case. Two nulls count as the same, while null never equals a
        /// non-null name.
        /// </summary>
        private static bool Same(string a, string b) =>
            string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
