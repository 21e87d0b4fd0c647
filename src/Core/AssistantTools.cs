/*
 * Exposes schema-exploration tools to a language model: a fixed list of tool descriptors, plus a
 * query tool appended only when the context carries a RunSql delegate. Run takes a tool name and
 * its input, reads the context's DatabaseMetadata and returns plain text, with each result bounded
 * by a Take cap or by truncation. The object and definition tools both resolve names through Find,
 * and the object tool formats its answer with the private Describe overload. The public Describe
 * only builds a short label for a tool call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalteRix.Core;

namespace RalteRix.Core
{
    /// <summary>
    /// Définition et exécution des outils utilisés par l'agent (appels de fonction Anthropic).
    /// Les sorties sont strictement bornées pour ne pas exploser la fenêtre de contexte.
    /// </summary>
    public static class AssistantTools
    {
        /// <summary>
        /// Name of the query tool; DefinitionsFor adds its descriptor only when the connection can
        /// run SQL.
        /// </summary>
        public const string RunSqlTool = "run_sql";

        /// <summary>Outils finaux, avec run_sql (propre à la connexion active) en plus si possible.</summary>
        public static List<object> DefinitionsFor(AssistantContext ctx)
        {
            // Copies the shared list, so adding the query tool never changes the static
            // Definitions.
            List<object> list = new List<object>(Definitions);
            // A null context is accepted here and yields only the base tools.
            if (ctx != null && ctx.RunSql != null)
                list.Add(RunSqlDefinition);
            return list;
        }

        /// <summary>
        /// Each descriptor has a name, a description and an input_schema with one required string
        /// property. The names are the AssistantAgent constants that Run switches on, so the two
        /// must stay in step.
        /// </summary>
        public static readonly List<object> Definitions = new List<object>
        {
            Json.O("name", AssistantAgent.SearchTool, "description",
                "Recherche des objets (tables, vues, procédures...) dans le schéma courant par nom. Retourne les correspondances.",
                "input_schema", Json.O("type", "object", "properties",
                    Json.O("query", Json.O("type", "string", "description", "Fragment de nom à chercher.")),
                    "required", new List<object> { "query" })),
            Json.O("name", AssistantAgent.ObjectTool, "description",
                "Décrit un objet : colonnes, types, clés, dépendances et voisinage relationnel.",
                "input_schema", Json.O("type", "object", "properties",
                    Json.O("name", Json.O("type", "string", "description", "Nom d'objet, éventuellement qualifié (schema.nom).")),
                    "required", new List<object> { "name" })),
            Json.O("name", AssistantAgent.DefinitionTool, "description",
                "Retourne le texte du script CREATE d'un objet (vue, procédure, fonction, déclencheur). Pour une table, donne une synthèse structurée.",
                "input_schema", Json.O("type", "object", "properties",
                    Json.O("name", Json.O("type", "string", "description", "Nom d'objet, éventuellement qualifié (schema.nom).")),
                    "required", new List<object> { "name" }))
        };

        /// <summary>Outil propre à la connexion active : exécuter une requête de sélection.</summary>
        private static readonly object RunSqlDefinition = Json.O("name", RunSqlTool, "description",
            "Exécute une requête SQL de SÉLECTION (SELECT ... / WITH ...) sur la connexion active et retourne les lignes (tronquées). Utiliser setvar pour renseigner les paramètres @nom avant. Aucune écriture n'est possible.",
            "input_schema", Json.O("type", "object", "properties",
                Json.O("sql", Json.O("type", "string", "description", "La requête SELECT à exécuter."),
                       "setvar", Json.O("type", "string", "description", "Ex. [\"@Id=5\",\"@Nom='x'\"]. SQL Server uniquement.")),
                "required", new List<object> { "sql" }));

        /// <summary>
        /// Builds a short label for a tool call from its name and input, and unknown names get a
        /// generic label. A missing field from Json.Str concatenates as empty text.
        /// </summary>
        public static string Describe(string tool, object input)
        {
            switch (tool)
            {
                case AssistantAgent.SearchTool:
                    return "Recherche « " + Json.Str(input, "query") + " » ";
                case AssistantAgent.ObjectTool:
                    return "Lecture de « " + Json.Str(input, "name");
                case AssistantAgent.DefinitionTool:
                    return "Lecture du script de « " + Json.Str(input, "name");
                case RunSqlTool:
                    return "Exécution d'une requête sur la base " + Json.Str(input, "setvar");
                default:
                    return "Outil ";
            }
        }

        /// <summary>Exécute un outil et renvoie le texte retourné au modèle.</summary>
        public static string Run(string tool, object input, AssistantContext ctx)
        {
            // Unlike DefinitionsFor, this dereferences ctx, so the context must not be null.
            // Without a loaded schema, every tool returns the same message.
            DatabaseMetadata db = ctx.Db;
            if (db == null)
                return "Aucun schéma n'est chargé.";

            switch (tool)
            {
                case AssistantAgent.SearchTool:
                    {
                        // A missing query becomes empty, and IndexOf of an empty string returns 0,
                        // so every non-system object then matches by name, up to the cap of 60.
                        string query = Json.Str(input, "query") ?? "";
                        // System objects are excluded from both the name pass and the column pass.
                        List<DbObject> all = db.Objects.Where(o => !o.IsSystem).ToList();
                        // Name matches are case-insensitive substring matches, at most 60, kept in
                        // db.Objects order.
                        List<DbObject> direct = all
                            .Where(o => o.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                            .Take(60).ToList();
                        // Column matches only consider objects not already listed by name, and
                        // keep every matching column name for each object. Objects without a match
                        // drop out before the cap of 40 applies. For query "id", a table whose
                        // name lacks it but which has ClientId and ParentId yields one line
                        // listing both.
                        List<KeyValuePair<DbObject, List<string>>> colHits = all
                            .Where(o => !direct.Contains(o))
                            .Select(o => new KeyValuePair<DbObject, List<string>>(o,
                                o.Columns.Where(c => c.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
                                 .Select(c => c.Name).ToList()))
                            .Where(p => p.Value.Count > 0)
                            .Take(40).ToList();

                        // An explicit message replaces what would otherwise be an empty string.
                        if (direct.Count == 0 && colHits.Count == 0)
                            return "Aucun objet ni colonne ne correspond à « " + query + " ».";

                        StringBuilder sb = new StringBuilder();
                        // Writes one line per object: schema.name and kind label, and for column
                        // hits, the matching column names too.
                        foreach (DbObject o in direct)
                            sb.Append(o.Schema).Append('.').Append(o.Name).Append(" (").Append(o.KindLabel).Append(")\n");
                        foreach (KeyValuePair<DbObject, List<string>> hit in colHits)
                            sb.Append(hit.Key.Schema).Append('.').Append(hit.Key.Name).Append(" (").Append(hit.Key.KindLabel)
                              .Append(") — colonnes : ").Append(string.Join(", ", hit.Value)).Append('\n');
                        return sb.ToString();
                    }
                case AssistantAgent.ObjectTool:
                    {
                        // Find accepts bare or qualified names, and the failure message also names
                        // the database.
                        DbObject found = Find(db, Json.Str(input, "name"));
                        if (found == null)
                            return "Objet « " + Json.Str(input, "name") + " » introuvable dans « " + db.Name + " ».";
                        return Describe(db, found);
                    }
                case AssistantAgent.DefinitionTool:
                    {
                        DbObject found = Find(db, Json.Str(input, "name"));
                        if (found == null)
                            return "Objet « " + Json.Str(input, "name") + " » introuvable dans « " + db.Name + " ».";
                        // Tables are scripted from the loaded metadata through ScriptBuilder
                        // instead of the LoadDefinition callback.
                        if (found.Kind == ObjectKind.Table)
                            return ScriptBuilder.CreateTable(found);

                        // LoadDefinition is optional, so a missing callback and a null result both
                        // fall through to the failure message.
                        string script = ctx.LoadDefinition?.Invoke(db.Name, found.Schema + "." + found.Name);
                        if (script != null)
                            return AssistantConversation.Cap(script, 40000);
                        return "Impossible de lire le script de « " + found + " » (droits ou objet chiffré).";
                    }
                default:
                    return "Outil inconnu : " + tool;
            }
        }

        /// <summary>Retrouve un objet. Forme qualifiée exacte prioritaire, sinon première correspondance.</summary>
        public static DbObject Find(DatabaseMetadata db, string name)
        {
            // Null or blank names resolve to nothing.
            if (string.IsNullOrWhiteSpace(name))
                return null;

            // sans les crochets ni les guillemets : "[dbo].[Client]" → Client
            List<string> parti = name.Split('.').Select(p => p.Trim().Trim('[', ']', '"')).Where(p => p.Length > 0).ToList();
            // A name made only of dots, brackets or quotes leaves no parts: "[]." splits into "[]"
            // and "", both trim to empty and are filtered out.
            if (parti.Count == 0)
                return null;

            // The last part is the object name and the part before it is the schema, and anything
            // earlier is ignored. For example, "db.dbo.Client" gives schema dbo and name Client.
            string wanted = parti[parti.Count - 1];
            string schemaOf = parti.Count > 1 ? parti[parti.Count - 2] : null;

            // Matching is case-insensitive, and system objects are not excluded here. Without a
            // schema, objects of that name in every schema are candidates.
            List<DbObject> hits = db.Objects.Where(o =>
                string.Equals(o.Name, wanted, StringComparison.OrdinalIgnoreCase) &&
                (schemaOf == null || string.Equals(o.Schema, schemaOf, StringComparison.OrdinalIgnoreCase))).ToList();

            // The default schema wins among candidates, otherwise the first in db.Objects order.
            // When a schema was given, every hit already shares it.
            return hits.FirstOrDefault(o => string.Equals(o.Schema, db.DefaultSchema, StringComparison.OrdinalIgnoreCase))
                   ?? hits.FirstOrDefault();
        }

        /// <summary>Fiche d'un objet : colonnes/paramètres, PK, relations uniquement s'il en existe.</summary>
        private static string Describe(DatabaseMetadata db, DbObject o)
        {
            DbObject target = o.Target;            // la fiche décrit la cible réelle
            StringBuilder sb = new StringBuilder();
            sb.Append(target.Schema).Append('.').Append(target.Name).Append(" (").Append(target.KindLabel).Append(")\n");
            // A target other than the requested object means the header names the target, and this
            // line names what was asked for.
            if (!ReferenceEquals(o, target))
                sb.Append("Synonyme sur ").Append(o).Append(" — la description concerne la table.\n");

            // Each section is written only when it has entries, so an object without parameters
            // gets no parameter heading.
            if (target.Parameters.Count > 0)
            {
                sb.Append("Paramètres :\n");
                foreach (DbParameter p in target.Parameters)
                    sb.Append("  - ").Append(p.Name).Append(' ').Append(p.TypeName).Append(p.IsOutput ? " (output)" : "").Append('\n');
            }
            if (target.Columns.Count > 0)
            {
                // For procedures, the heading says the columns are returned ones.
                sb.Append(target.Kind == ObjectKind.Procedure ? "Colonnes retournées :\n" : "Colonnes :\n");
                foreach (DbColumn c in target.Columns)
                    sb.Append("  - ").Append(c.Name).Append(' ').Append(c.Describe()).Append(c.Computed ? " (calculée)" : "").Append('\n');
            }
            if (target.PrimaryKeyColumns.Count > 0)
                sb.Append("Clé primaire : ").Append(string.Join(", ", target.PrimaryKeyColumns)).Append('\n');

            // Indexes objects by Id for the key lookups. GroupBy keeps the first object of a
            // duplicated Id, so ToDictionary does not throw.
            Dictionary<int, DbObject> byId = db.Objects.GroupBy(x => x.Id).ToDictionary(g => g.Key, g => g.First());
            // Each key is checked in both directions: outgoing when the target is its parent,
            // incoming when the target is referenced. A key whose other end is not loaded is
            // skipped. A key from a table to itself matches the first branch, so it is listed
            // once, as outgoing.
            foreach (ForeignKey fk in db.ForeignKeys)
            {
                DbObject parent;
                // Each column pair's Key is the local column and its Value is the referenced
                // column.
                if (fk.ParentId == target.Id && byId.TryGetValue(fk.ReferencedId, out parent))
                    sb.Append("→ ").Append(fk.Name).Append(" (").Append(string.Join(", ", fk.Columns.Select(p => p.Key)))
                      .Append(") référence ").Append(parent).Append(" (").Append(string.Join(", ", fk.Columns.Select(p => p.Value))).Append(")\n");
                else if (fk.ReferencedId == target.Id && byId.TryGetValue(fk.ParentId, out parent))
                    sb.Append("← référencé par ").Append(parent).Append(" (").Append(string.Join(", ", fk.Columns.Select(p => p.Key))).Append(") — ").Append(fk.Name).Append('\n');
            }
            return sb.ToString();
        }
    }

    /// <summary>Names of the schema tools, as the system prompt gives them to the model.</summary>
    public static class AssistantAgent
    {
        public const string SearchTool = "find_objects";
        public const string ObjectTool = "get_object";
        public const string DefinitionTool = "get_definition";
    }
}
