/*
 * Holds the plain data the assistant works with. AssistantContext carries connection names,
 * metadata, editor text, attachments and two callbacks into the host, for loading definitions and
 * running SQL. AssistantModel keeps a fixed catalogue of models per provider, which For filters.
 * AssistantException carries a message only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace RalteRix.Core {
  // --- the assistant, plain values keep the UI out of here -------------------------------------------

  public sealed class AssistantContext {
    public string Server;
    public string Database;
    /// <summary>
    /// Metadata for the database being worked in, alongside its server and database names.
    /// </summary>
    public DatabaseMetadata Db;
    public string EditorText;
    /// <summary>
    /// Tells whether EditorText is the selection rather than the whole editor.
    /// </summary>
    public bool EditorIsSelection;
    public Func<string, string, string> LoadDefinition;                                 // database, "schema.object" -> text
    public Func<string, string, CancellationToken, Task<string>> RunSql;               // database, sql -> rendered result grids
    public string Attachment;                                                           // "FileName:\ncontents", one block per file
  }

  /// <summary>The models the assistant offers, grouped by provider.</summary>
  public sealed class AssistantModel {
    /// <summary>
    /// A shared, mutable list; For returns its entries in this order.
    /// </summary>
    public static readonly List<AssistantModel> All = new List<AssistantModel> {
      new AssistantModel { Provider = AssistantProvider.OpenAI, Id = "gpt-5.4", Name = "GPT-5.4", Why = "Flagship, strongest at simple and medium T-SQL" },
      new AssistantModel { Provider = AssistantProvider.OpenAI, Id = "gpt-5.4-mini", Name = "GPT-5.4 mini", Why = "Fast everyday help, renames and docstrings" },
      new AssistantModel { Provider = AssistantProvider.OpenAI, Id = "o3", Name = "o3", Why = "Reasoning model, complex queries and how-do-I" },
      new AssistantModel { Provider = AssistantProvider.OpenAI, Id = "o4-mini", Name = "o4-mini", Why = "Reasoning model that's fast for its class" },
      new AssistantModel { Provider = AssistantProvider.OpenAI, Id = "gpt-4.1", Name = "GPT-4.1", Why = "Long context, pasting in lots of schema" },
      new AssistantModel { Provider = AssistantProvider.Claude, Id = "claude-sonnet-4-6", Name = "Claude Sonnet 4.6", Why = "Fast and cheap, writes SQL well" },
      new AssistantModel { Provider = AssistantProvider.Claude, Id = "claude-opus-4-7", Name = "Claude Opus 4.7", Why = "Hardest SQL, deep reasoning" },
      new AssistantModel { Provider = AssistantProvider.Claude, Id = "claude-haiku-4-5-20251001", Name = "Claude Haiku 4.5", Why = "Near-instant edits" }
    };

    public AssistantProvider Provider;
    public string Id;
    public string Name;
    /// <summary>
    /// A short line on what the model is suited for.
    /// </summary>
    public string Why;

    /// <summary>
    /// Returns a new list holding the same model objects in catalogue order, and an empty list for
    /// a provider with no entries.
    /// </summary>
    public static List<AssistantModel> For(AssistantProvider p) => All.Where(m => m.Provider == p).ToList();
  }

  public sealed class AssistantException : Exception {
    public AssistantException(string message) : base(message) { }
  }
}
