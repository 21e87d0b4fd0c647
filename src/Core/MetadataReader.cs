/*
 * Reads one database's catalog into a DatabaseMetadata by running a fixed sequence of queries on
 * the caller's connection, switching its current database first when needed. The objects query
 * runs first and fills two id-keyed maps, one for user objects and one for sys and
 * INFORMATION_SCHEMA objects. The columns, parameters and primary-key queries then attach their
 * rows to objects found in those maps, and rows whose object id is absent are skipped. Foreign
 * keys are grouped from ordered rows and stored by object id. LoadDefinition and LoadDatabases are
 * separate one-query helpers that set up commands the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RalteRix.Core
{
    /// <summary>
    /// Loads the metadata of one database from SQL Server's catalog views: schemas,
    /// objects, columns, parameters, primary keys and foreign keys, one query each.
    ///
    /// Uses plain ADO.NET interfaces, so any open connection will do.
    /// </summary>
    public static class MetadataReader
    {
        /// <summary>
        /// The fifth column tells user rows (0) from system rows (1); only user rows can carry a
        /// synonym's base object name, and system rows always return NULL there.
        /// </summary>
        const string ObjectsSql = @"
SELECT s.name, o.name, o.type, o.object_id, CAST(0 AS bit), syn.base_object_name
FROM sys.objects o
JOIN sys.schemas s ON s.schema_id = o.schema_id
LEFT JOIN sys.synonyms syn ON syn.object_id = o.object_id
WHERE o.type IN ('U','V','P','PC','X','FN','FS','IF','TF','FT','SN') AND o.is_ms_shipped = 0
UNION ALL
SELECT s.name, o.name, o.type, o.object_id, CAST(1 AS bit), NULL
FROM sys.all_objects o
JOIN sys.schemas s ON s.schema_id = o.schema_id
WHERE s.name IN ('sys','INFORMATION_SCHEMA') AND o.type IN ('V','IF','TF','P','X');";

        /// <summary>
        /// Column 9 carries the same user/system bit as the objects query, so Load attaches each
        /// column to an object from the matching half of that union.
        /// </summary>
        const string ColumnsSql = @"
SELECT c.object_id, c.name, TYPE_NAME(c.user_type_id), c.max_length, c.precision, c.scale, c.is_nullable, c.is_identity, c.column_id, CAST(0 AS bit), c.is_computed, c.collation_name
FROM sys.columns c
JOIN sys.objects o ON o.object_id = c.object_id
WHERE o.type IN ('U','V','IF','TF','FT') AND o.is_ms_shipped = 0
UNION ALL
SELECT c.object_id, c.name, TYPE_NAME(c.user_type_id), c.max_length, c.precision, c.scale, c.is_nullable, c.is_identity, c.column_id, CAST(1 AS bit), c.is_computed, c.collation_name
FROM sys.all_columns c
JOIN sys.all_objects o ON o.object_id = c.object_id
WHERE o.schema_id IN (SCHEMA_ID('sys'), SCHEMA_ID('INFORMATION_SCHEMA')) AND o.type IN ('V','IF','TF');";

        /// <summary>
        /// parameter_id 0 is a function's return value, so the filter keeps only real parameters;
        /// the ORDER BY delivers them in declaration order, which Load keeps by appending.
        /// </summary>
        const string ParametersSql = @"
SELECT p.object_id, p.name, TYPE_NAME(p.user_type_id), p.max_length, p.precision, p.scale, p.is_output
FROM sys.parameters p
JOIN sys.objects o ON o.object_id = p.object_id
WHERE o.is_ms_shipped = 0 AND p.parameter_id > 0
ORDER BY p.object_id, p.parameter_id;";

        /// <summary>
        /// Ordering by key and then column position puts all rows of one multi-column key next to
        /// each other, which the grouping loop in Load depends on.
        /// </summary>
        const string ForeignKeysSql = @"
SELECT fk.name, fkc.parent_object_id, fkc.referenced_object_id, pc.name, rc.name
FROM sys.foreign_keys fk
JOIN sys.foreign_key_columns fkc ON fkc.constraint_object_id = fk.object_id
JOIN sys.columns pc ON pc.object_id = fkc.parent_object_id AND pc.column_id = fkc.parent_column_id
JOIN sys.columns rc ON rc.object_id = fkc.referenced_object_id AND rc.column_id = fkc.referenced_column_id
ORDER BY fk.object_id, fkc.constraint_column_id;";

        /// <summary>
        /// key_ordinal order lets Load append key columns in the key's own order.
        /// </summary>
        const string PrimaryKeysSql = @"
SELECT i.object_id, i.name, c.name
FROM sys.indexes i
JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
JOIN sys.objects o ON o.object_id = i.object_id
WHERE i.is_primary_key = 1 AND o.is_ms_shipped = 0
ORDER BY i.object_id, ic.key_ordinal;";

        /// <summary>
        /// Two result sets: every schema name, then the caller's default schema.
        /// </summary>
        const string SchemasSql = "SELECT name FROM sys.schemas ORDER BY name; SELECT SCHEMA_NAME();";

        public const string DatabasesSql = "SELECT name FROM sys.databases WHERE state = 0 ORDER BY name;";

        public static DatabaseMetadata Load(IDbConnection conn, string database, int commandTimeoutSeconds = 60)
        {
            // The switch persists on the caller's connection; the case-insensitive comparison
            // avoids a switch when the names differ only in case.
            if (!string.IsNullOrEmpty(database) && !string.Equals(conn.Database, database, StringComparison.OrdinalIgnoreCase))
                conn.ChangeDatabase(database);

            var db = new DatabaseMetadata { Name = conn.Database };
            // User and system objects are kept apart so each column row, tagged with its own bit,
            // is looked up only among objects from the same half of the union.
            var byId = new Dictionary<int, DbObject>();
            var systemById = new Dictionary<int, DbObject>();

            using (var r = Command(conn, SchemasSql, commandTimeoutSeconds))
            {
                while (r.Read()) db.Schemas.Add(r.GetString(0));
                // If the second result set is missing or NULL, DefaultSchema keeps its initial
                // value.
                if (r.NextResult() && r.Read() && !r.IsDBNull(0)) db.DefaultSchema = r.GetString(0);
            }

            using (var r = Command(conn, ObjectsSql, commandTimeoutSeconds))
                while (r.Read())
                {
                    // sys.objects.type is a two-character code padded with a space, for example "U
                    // ", hence the Trim before Classify.
                    var o = new DbObject
                    {
                        Schema = r.GetString(0), Name = r.GetString(1), Kind = Classify(r.GetString(2).Trim()),
                        Id = r.GetInt32(3), IsSystem = r.GetBoolean(4), SynonymTarget = r.IsDBNull(5) ? null : r.GetString(5)
                    };
                    db.Objects.Add(o);
                    (o.IsSystem ? systemById : byId)[o.Id] = o;
                }

            using (var r = Command(conn, ColumnsSql, commandTimeoutSeconds))
                while (r.Read())
                {
                    var dict = r.GetBoolean(9) ? systemById : byId;
                    if (!dict.TryGetValue(r.GetInt32(0), out var o)) continue;
                    o.Columns.Add(new DbColumn
                    {
                        Name = r.GetString(1),
                        TypeName = TypeName(r.GetString(2), r.GetInt16(3), r.GetByte(4), r.GetByte(5)),
                        Nullable = !r.IsDBNull(6) && r.GetBoolean(6),
                        Identity = !r.IsDBNull(7) && r.GetBoolean(7),
                        Ordinal = r.GetInt32(8),
                        Computed = !r.IsDBNull(10) && r.GetBoolean(10),
                        BaseType = r.GetString(2),
                        Collation = r.IsDBNull(11) ? null : r.GetString(11)
                    });
                }

            // The columns query has no ORDER BY, so each object's columns are sorted by column_id
            // here to match the table's column order.
            foreach (var o in db.Objects) o.Columns.Sort((a, b) => a.Ordinal.CompareTo(b.Ordinal));

            using (var r = Command(conn, ParametersSql, commandTimeoutSeconds))
                while (r.Read())
                {
                    // Only user objects get parameters; system procedures and functions keep an
                    // empty list.
                    if (!byId.TryGetValue(r.GetInt32(0), out var o)) continue;
                    o.Parameters.Add(new DbParameter
                    {
                        Name = r.GetString(1),
                        TypeName = TypeName(r.GetString(2), r.GetInt16(3), r.GetByte(4), r.GetByte(5)),
                        IsOutput = r.GetBoolean(6)
                    });
                }

            using (var r = Command(conn, PrimaryKeysSql, commandTimeoutSeconds))
                while (r.Read())
                {
                    if (!byId.TryGetValue(r.GetInt32(0), out var o)) continue;
                    // Every row of one key carries the same index name, so the repeated assignment
                    // leaves the same value.
                    o.PrimaryKeyName = r.GetString(1);
                    o.PrimaryKeyColumns.Add(r.GetString(2));
                }

            using (var r = Command(conn, ForeignKeysSql, commandTimeoutSeconds))
            {
                ForeignKey current = null;
                while (r.Read())
                {
                    string name = r.GetString(0);
                    int parent = r.GetInt32(1), referenced = r.GetInt32(2);
                    // A new key starts whenever the name or the parent table changes; otherwise
                    // the row adds another column pair. Example: rows (FK_A, 5, 9, X, P) and
                    // (FK_A, 5, 9, Y, Q) give one key with the pairs X→P and Y→Q.
                    if (current == null || current.Name != name || current.ParentId != parent)
                    {
                        current = new ForeignKey { Name = name, ParentId = parent, ReferencedId = referenced };
                        db.ForeignKeys.Add(current);
                    }
                    current.Columns.Add(new KeyValuePair<string, string>(r.GetString(3), r.GetString(4)));
                }
            }

            // LoadedAt is what MetadataCache compares against its maximum age to decide on a
            // refresh.
            db.LoadedAt = DateTime.UtcNow;
            db.Index();
            return db;
        }

        const string DefinitionSql = "SELECT OBJECT_DEFINITION(OBJECT_ID(@name));";

        /// <summary>The definition of an object, looked up by its quoted
        /// <c>[schema].[name]</c>. Null for objects without one.</summary>
        public static string LoadDefinition(IDbConnection conn, string database, string schema, string name, int commandTimeoutSeconds = 15)
        {
            // OBJECT_ID resolves names in the connection's current database, so the switch must
            // come before the query.
            if (!string.IsNullOrEmpty(database) && !string.Equals(conn.Database, database, StringComparison.OrdinalIgnoreCase))
                conn.ChangeDatabase(database);
            var cmd = conn.CreateCommand();
            cmd.CommandText = DefinitionSql;
            cmd.CommandTimeout = commandTimeoutSeconds;
            // The quoted name travels as a parameter value rather than as part of the SQL text.
            var p = cmd.CreateParameter(); p.ParameterName = "@name"; p.Value = SqlLexer.QuoteParts(new[] { schema, name });
            cmd.Parameters.Add(p);
            object value = cmd.ExecuteScalar();
            // OBJECT_DEFINITION gives NULL for objects without a definition, such as tables, and
            // for names that do not resolve.
            return value is DBNull || value == null ? null : (string)value;
        }

        /// <summary>Every online database on the server, alphabetical.</summary>
        public static List<string> LoadDatabases(IDbConnection conn, int commandTimeoutSeconds = 30)
        {
            var result = new List<string>();
            using (var r = Command(conn, DatabasesSql, commandTimeoutSeconds))
                while (r.Read()) result.Add(r.GetString(0));
            return result;
        }

        /// <summary>
        /// The reader is returned open; each caller disposes it through its using block before the
        /// next command runs on the same connection.
        /// </summary>
        static IDataReader Command(IDbConnection conn, string sql, int timeout)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandTimeout = timeout;
            return cmd.ExecuteReader();
        }

        static ObjectKind Classify(string type)
        {
            switch (type)
            {
                case "U": return ObjectKind.Table;
                case "V": return ObjectKind.View;
                case "P": case "PC": case "X": return ObjectKind.Procedure;
                case "FN": case "FS": return ObjectKind.ScalarFunction;
                case "IF": case "TF": case "FT": return ObjectKind.TableFunction;
                case "SN": return ObjectKind.Synonym;
                default: return ObjectKind.Other;
            }
        }

        /// <summary>
        /// Builds the display type from catalog sizes. max_length is in bytes and -1 means max, so
        /// nvarchar with 100 becomes nvarchar(50) because each character takes two bytes, while
        /// varchar with 100 stays varchar(100). decimal with precision 18 and scale 2 becomes
        /// decimal(18,2), and datetime2 with scale 7 becomes datetime2(7). Any other type, int for
        /// example, is returned bare.
        /// </summary>
        static string TypeName(string type, short maxLength, byte precision, byte scale)
        {
            // Matching is case-insensitive, but the output keeps the type name's original
            // spelling.
            switch (type.ToLowerInvariant())
            {
                case "nvarchar": case "nchar":
                    return type + "(" + (maxLength == -1 ? "max" : (maxLength / 2).ToString()) + ")";
                case "varchar": case "char": case "varbinary": case "binary":
                    return type + "(" + (maxLength == -1 ? "max" : maxLength.ToString()) + ")";
                case "decimal": case "numeric":
                    return type + "(" + precision + "," + scale + ")";
                case "datetime2": case "datetimeoffset": case "time":
                    return type + "(" + scale + ")";
                default:
                    return type;
            }
        }
    }
}
