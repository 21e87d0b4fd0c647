/*
 * Carries the result of analysing the statement around the caret, so completion code can read the
 * clause kind, the typed prefix and everything in scope from one object.
 */
using System;
using System.Collections.Generic;

namespace RalteRix.Core
{
    public sealed class SqlContext
    {
        public ContextKind Kind;
        /// <summary>
        /// Starts empty rather than null, as do the lists and maps below, so callers can read them
        /// without null checks.
        /// </summary>
        public string Prefix = "";
        public List<string> Qualifier = new List<string>();
        public int ReplaceStart;      // absolute offset where a replacement starts
        public int ReplaceLength;     // how many chars to swallow before inserting (the prefix being typed)
        public List<TableRef> Tables = new List<TableRef>();
        /// <summary>
        /// CTE and local-table lookups ignore case, so "ORDERS_CTE" finds a CTE declared as
        /// "orders_cte".
        /// </summary>
        public Dictionary<string, LocalTable> Ctes = new Dictionary<string, LocalTable>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, LocalTable> LocalTables = new Dictionary<string, LocalTable>(StringComparer.OrdinalIgnoreCase); // #temp, @table vars (CREATE + DECLARE)
        public List<string> Variables = new List<string>();
        public TableRef InsertTarget;
        public TableRef JoinedTable;
        public List<string> PrecedingWords = new List<string>();
        public bool IsJoin;
        public bool IsInsertInto;
        public DdlTarget DdlTarget;
        public string DdlVerb;
        public List<string> GroupByExpressions = new List<string>();
        public bool HasQualifier { get { return Qualifier.Count > 0; } }

        public bool InFromClause;
        // Database named by the closest preceding USE, if any.
        public string UseDatabase;
        // Raw previous keyword word, e.g. "EXECUTE".
        public string PreviousWord;
    }
}
