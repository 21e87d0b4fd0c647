/*
 * Holds a loaded snapshot of database objects, their columns, parameters and foreign keys, and
 * resolves names against it. Index must run after Objects is filled: it builds the id and name
 * lookups that ById and Find read, then binds each synonym to its target through Find. Before
 * Index, ById and Find return null. Once a synonym is bound, DbObject.Target and IsRowSource
 * follow it to its target, and ForeignKeysBetween relies on that.
 */
using System;
using Strings = ma.rs;
using System.Collections.Generic;
using System.Linq;

namespace RalteRix.Core
{
    /// <summary>Database column information</summary>
    public sealed class DbColumn
    {
        public string Name, TypeName;
        public bool Nullable, Identity, Computed;
        public string Collation;
        public int Ordinal;
        /// <summary>The declared type for a user-type column ([phone] is defined over [PhoneNumber],
        /// itself over nvarchar(35)); empty when the column is directly typed. Shown after the formatted
        /// type, so the user sees both what the data is built from and the name it arrives as.</summary>
        public string BaseType;
        /// <summary>
        /// Concatenates the type name with one suffix chosen by Identity and one chosen by
        /// Nullable. BaseType and Collation are not included.
        /// </summary>
        public string Describe()
            => TypeName + (Identity ? Strings.gM() : Strings.f()) + (Nullable ? Strings.gN() : Strings.gm());
    }

    public sealed class DbParameter
    {
        public string Name, TypeName;
        public bool IsOutput;
    }

    /// <summary>Schema-qualified database object with its defined columns and parameters</summary>
    public sealed class DbObject
    {
        /// <summary>
        /// Id is the key for ById and is what ForeignKey.ParentId and ReferencedId are compared
        /// with.
        /// </summary>
        public int Id;
        public string Schema, Name;
        public ObjectKind Kind;
        public bool IsSystem;
        public string SynonymTarget;
        public string PrimaryKeyName;      // "PK_Order": names the unique index, on screen only
        public List<string> PrimaryKeyColumns = new List<string>();

        /// <summary>A synonym fabricates nothing: every answer about it is the target's answer, so
        /// consumers call this instead of re-deriving the fallthrough where one is needed.</summary>
        public DbObject Target => Kind == ObjectKind.Synonym && Resolved != null ? Resolved : this;
        /// <summary>Resolves in FROM position without parentheses. Correlated table-valued
        /// functions participate in the same name resolution; FROM still needs call syntax.</summary>
        public bool IsRowSource => Kind == ObjectKind.Table || Kind == ObjectKind.View
            || Kind == ObjectKind.TableFunction
            || (Kind == ObjectKind.Synonym && (Resolved == null || Resolved.IsRowSource));

        public List<DbColumn> Columns = new List<DbColumn>();
        public List<DbParameter> Parameters = new List<DbParameter>();

        /// <summary>The name word for the catalogue view and its meta line. In Czech a function is
        /// feminine and a view masculine, so the word also decides the adjective and the article -
        /// hence one key per kind rather than a shared "kind" and a grammar trap.</summary>
        public string KindLabel
        {
            get
            {
                // Each kind reads its own string key. A synonym gets its own word rather than its
                // target's, and any unlisted kind shares the default key.
                switch (Kind)
                {
                    case ObjectKind.Table:          return Strings.DP();
                    case ObjectKind.View:           return Strings.gn();
                    case ObjectKind.Procedure:      return Strings.gO();
                    case ObjectKind.ScalarFunction: return Strings.go();
                    case ObjectKind.TableFunction:  return Strings.gP();
                    case ObjectKind.Synonym:        return Strings.gp();
                    default:                        return Strings.Dn();
                }
            }
        }

        /// <summary>A synonym's target, resolved the way metadata resolves everything else: present
        /// only once the name bound to a real object here. Absent for a foreign database, unset, or a
        /// target that does not exist, all of which would otherwise pass for working relations.</summary>
        public DbObject Resolved;

        /// <summary>
        /// Schema and name joined with Strings.l(), without bracket quoting.
        /// </summary>
        public override string ToString() => Schema + Strings.l() + Name;
    }

    /// <summary>A foreign key relation between two tables</summary>
    public sealed class ForeignKey
    {
        public string Name;
        /// <summary>
        /// ForeignKeysBetween compares these ids with the Id of each object's Target. Each Columns
        /// pair holds two column names.
        /// </summary>
        public int ParentId, ReferencedId;
        public List<System.Collections.Generic.KeyValuePair<string, string>> Columns
            = new List<System.Collections.Generic.KeyValuePair<string, string>>();
    }

    /// <summary>Database metadata snapshot</summary>
    public sealed class DatabaseMetadata
    {
        /// <summary>
        /// The same Strings.EJ() value is also Find's fallback schema after DefaultSchema, so the
        /// two steps coincide until DefaultSchema is changed.
        /// </summary>
        public string DefaultSchema = Strings.EJ();
        public string Name;
        public System.DateTime LoadedAt;
        public List<string> Schemas = new List<string>();
        public List<DbObject> Objects = new List<DbObject>();
        public List<ForeignKey> ForeignKeys = new List<ForeignKey>();

        // Index for fast lookup
        private Dictionary<int, DbObject> _byId;
        private System.Linq.ILookup<string, DbObject> _byName;

        /// <summary>Index objects and wire synonyms, for metadata that arrived whole rather than
        /// through <see cref="MetadataLoader"/>: a sidecar handed across, or a test. The loader calls
        /// it once at the end of a load.</summary>
        public void Index()
        {
            _byId = new Dictionary<int, DbObject>();
            // System objects are left out of the id index, so ById returns null for them. If two
            // objects share an id, the later one wins.
            foreach (var o in Objects) { if (!o.IsSystem) _byId[o.Id] = o; }
            // The name lookup keeps every object, system ones included, grouped case-insensitively
            // by bare name. Find narrows by schema afterwards.
            _byName = Objects.ToLookup(o => o.Name, StringComparer.OrdinalIgnoreCase);

            // A synonym hands every question to its target, so its bracketed target - a name in the
            // same form every other recorded name uses - is resolved here, against the database it
            // is read from. Three-part bindings to another database are recorded as written by that
            // database's own metadata rather than guessed across databases. Every consumer below
            // already reads the target's answers through <see cref="DbObject.Target"/>.
            foreach (var syn in Objects.Where(o => o.Kind == ObjectKind.Synonym && o.SynonymTarget != null))
            {
                var parts = IdentifierParts(syn.SynonymTarget);
                // A two-part target resolves in this snapshot. A three-part target resolves only
                // when its first part equals this database's Name, so [Sales].[dbo].[Order] binds
                // only when Name is Sales. A one-part or four-part target leaves Resolved null.
                if (parts.Count == 2
                    || (parts.Count == 3 && string.Equals(parts[0], Name, StringComparison.OrdinalIgnoreCase)))
                    syn.Resolved = Find(parts[parts.Count - 2], parts[parts.Count - 1]);
            }
        }

        // A synonym target is a bracketed multi-part name; lexing it keeps only the identifier
        // tokens, so brackets and dots never end up in a part.
        static List<string> IdentifierParts(string code)
        {
            var parts = new List<string>();
            foreach (var t in SqlLexer.Tokenize(code))
                if (t.IsIdentifier) parts.Add(t.Value);
            return parts;
        }

        /// <summary>
        /// Returns null before Index has run and for an id that is absent or belongs to a system
        /// object.
        /// </summary>
        public DbObject ById(int id) => _byId != null && _byId.TryGetValue(id, out var o) ? o : null;

        /// <summary>Resolution order: explicit schema -> default schema -> dbo -> any user object -> any.</summary>
        public DbObject Find(string schema, string name)
        {
            // With a schema given, the result is the first object of that name in that schema,
            // system or not, or null. Without one, the chain below tries non-system objects in
            // DefaultSchema, then in the Strings.EJ() schema, then in any schema, and finally
            // takes any object of that name.
            if (_byName == null || name == null) return null;
            // An ILookup yields an empty sequence for an unknown name, so each FirstOrDefault
            // below returns null rather than throwing.
            var byName = _byName[name];
            if (!string.IsNullOrEmpty(schema))
                return byName.FirstOrDefault(o => string.Equals(o.Schema, schema, StringComparison.OrdinalIgnoreCase));
            // a system object owns the bare name but is not what the user typed;
            // the default-schema user object shadows it, and only an explicit schema reaches a system one
            return byName.FirstOrDefault(o => string.Equals(o.Schema, DefaultSchema, StringComparison.OrdinalIgnoreCase)
                                              && !o.IsSystem)
                ?? byName.FirstOrDefault(o => string.Equals(o.Schema, Strings.EJ(), StringComparison.OrdinalIgnoreCase)
                                              && !o.IsSystem)
                ?? byName.FirstOrDefault(o => !o.IsSystem)
                ?? byName.FirstOrDefault();
        }

        /// <summary>
        /// A case-insensitive membership test over the Schemas list only; Objects is not consulted.
        /// </summary>
        public bool HasSchema(string schema)
            => Schemas.Any(s => string.Equals(s, schema, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<ForeignKey> ForeignKeysBetween(DbObject a, DbObject b)
        {
            // A synonym carries none of its own, so ask with what it names.
            a = a.Target;
            b = b.Target;
            // A key matches in either direction, so the result holds keys where a is the parent
            // and b the referenced object, and keys the other way round.
            return ForeignKeys.Where(k => (k.ParentId == a.Id && k.ReferencedId == b.Id)
                                       || (k.ParentId == b.Id && k.ReferencedId == a.Id));
        }
    }
}
