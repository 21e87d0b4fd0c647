/*
 * Stores each conversation as one JSON file in a folder, named by its id, loads it back, and lists
 * the folder newest first. Save builds a dictionary through Json.O, writes it, sets the record's
 * Path and then trims the folder to the newest Keep files. Load reverses the mapping field by
 * field, and List calls Load on every file. Dates are written in the round-trip "O" format and
 * read back with RoundtripKind, so their kind is kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RalteRix.Core
{
    /// <summary>One saved conversation. <see cref="Path"/> is the file it loads from and saves to.</summary>
    public sealed class ChatRecord
    {
        /// <summary>
        /// A fresh id of 32 hex digits, which Save also uses as the file name.
        /// </summary>
        public string Id = Guid.NewGuid().ToString("N");
        public string Title;
        public DateTime Created = DateTime.Now, Updated = DateTime.Now;
        public string Database, Server, Provider, Model;
        public int InputTokens, OutputTokens;
        public List<ChatEntry> Entries = new List<ChatEntry>();
        public string Path;
    }

    /// <summary>
    /// Conversations stored one JSON file each, newest first.
    /// File-per-chat keeps a save to a single write and one corrupt file out of the
    /// others, where a shared file would lose everything on a bad byte.
    /// </summary>
    public static class ChatHistory
    {
        /// <summary>
        /// Save deletes every JSON file in the folder beyond this many, ranked by last write time.
        /// </summary>
        public const int Keep = 100;

        public static void Save(string folder, ChatRecord chat)
        {
            Directory.CreateDirectory(folder);
            // Updated is stamped before serializing, so the saved file carries the time of this
            // save.
            chat.Updated = DateTime.Now;

            Dictionary<string, object> o = Json.O(
                "id", chat.Id, "title", chat.Title, "database", chat.Database, "server", chat.Server,
                "provider", chat.Provider, "model", chat.Model, "created", chat.Created.ToString("O"),
                "updated", chat.Updated.ToString("O"), "input", chat.InputTokens, "output", chat.OutputTokens,
                "entries", chat.Entries.Select(e => (object)Json.O(
                    "role", e.Role, "text", e.Text, "note", e.Note, "time", e.Time.ToString("O"))).ToList());

            chat.Path = System.IO.Path.Combine(folder, chat.Id + ".json");
            // Written as UTF-8 without a byte-order mark; an existing file for the same id is
            // overwritten.
            File.WriteAllText(chat.Path, Json.Write(o), new UTF8Encoding(false));

            // keep the newest; a file that can't be deleted is skipped
            foreach (FileInfo f in new DirectoryInfo(folder).GetFiles("*.json").OrderByDescending(x => x.LastWriteTimeUtc).Skip(Keep))
                try { f.Delete(); } catch { }
        }

        public static ChatRecord Load(string path)
        {
            // Any read or parse failure propagates out of Load, and List relies on that to skip
            // bad files.
            object o = Json.Parse(File.ReadAllText(path, Encoding.UTF8));
            ChatRecord c = new ChatRecord
            {
                Id = Json.Str(o, "id"),
                Title = Json.Str(o, "title"),
                Database = Json.Str(o, "database"),
                Server = Json.Str(o, "server"),
                Provider = Json.Str(o, "provider"),
                Model = Json.Str(o, "model"),
                Created = Date(o, "created"),
                Updated = Date(o, "updated"),
                Path = path
            };
            object n = Json.Get(o, "input");
            // A token value that isn't a double becomes 0, and a fractional value is truncated.
            c.InputTokens = n is double ? (int)(double)n : 0;
            n = Json.Get(o, "output");
            c.OutputTokens = n is double ? (int)(double)n : 0;
            // A null text becomes an empty string, and a time that doesn't parse becomes
            // DateTime.MinValue.
            c.Entries = Json.Arr(Json.Get(o, "entries")).Select(x => new ChatEntry
            {
                Role = Json.Str(x, "role"),
                Text = Json.Str(x, "text") ?? "",
                Note = Json.Str(x, "note"),
                Time = DateTime.TryParse(Json.Str(x, "time"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime t) ? t : DateTime.MinValue
            }).ToList();
            return c;
        }

        public static List<ChatRecord> List(string folder)
        {
            List<ChatRecord> found = new List<ChatRecord>();
            if (!Directory.Exists(folder)) return found;
            // Files are ordered by last write time, newest first, and any file whose load throws
            // is left out.
            foreach (FileInfo f in new DirectoryInfo(folder).GetFiles("*.json").OrderByDescending(x => x.LastWriteTimeUtc))
                try { found.Add(Load(f.FullName)); } catch { /* a half-written file is skipped, not fatal */ }
            return found;
        }

        /// <summary>The first question, shortened for a tab title.</summary>
        public static string TitleFrom(string question)
        {
            // Runs of whitespace collapse to single spaces. Past 70 characters the text is cut and
            // "…" is appended, so a 100-character question becomes 70 characters plus the
            // ellipsis.
            string s = Regex.Replace(question ?? "", @"\s+", " ").Trim();
            return s.Length <= 70 ? s : s.Substring(0, 70) + "…";
        }

        private static DateTime Date(object json, string name)
        {
            // A date string that doesn't parse, including null, becomes DateTime.MinValue instead
            // of failing the load.
            return DateTime.TryParse(Json.Str(json, name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime t) ? t : DateTime.MinValue;
        }
    }
}
