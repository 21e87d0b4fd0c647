/*
 * Keeps a per-user notes file of the original autocomplete setting for each registry key or
 * settings.json that gets changed, and later writes those originals back. Each call to Remember,
 * Forget or Find reloads the whole file through Read, and changes are saved by rewriting it with
 * Write, one pipe-separated line per entry. RestoreAll walks the current user's notes plus the
 * notes under every profile folder. It writes each original to the current user's hive, to another
 * user's loaded hive found by the stored SID, or into the JSON file, then rewrites each notes file
 * with only the entries that failed. A note from another profile's file is written only inside that
 * profile, and is otherwise kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace RalteRix
{
    /// <summary>
    /// Everything needed to hand SSMS its own IntelliSense back when the user uninstalls.
    ///
    /// The original value is remembered at the moment we switch it off, per profile, and uninstall puts
    /// that back and nothing else. The notes live under %LOCALAPPDATA%\RalteRix and carry the SID
    /// in plain text, so the right user hive can be found when the restore runs.
    /// </summary>
    public static class SsmsIntelliSenseBackup
    {
        public const  string RegistryValue = "EnableIntellisense";
        public const  string Moniker       = "languages.sql.intelliSense.enableIntellisense";
        private const string NotesFile     = "ssms-intellisense.txt";

        public static string UserFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalteRix", NotesFile);
        public static string CurrentSid
        {
            // This is empty when the identity or its SID is unavailable. RestoreAll compares each
            // entry's SID with it to choose between the current user's hive and HKEY_USERS.
            get { try { return WindowsIdentity.GetCurrent().User?.Value ?? ""; } catch { return ""; } }
        }

        public sealed class Entry
        {
            public string Kind;             // reg (registry) | json
            public string Sid;              // the user's SID, used to find the hive on restore
            public string Location;         // registry: path under the hive root; json: full path to settings.json
            public bool   Original;         // what was there before we switched it off

            /// <summary>
            /// A note is identified by its kind plus its location, ignoring case. The SID is left
            /// out, so one notes file holds at most one entry per location.
            /// </summary>
            public string Key => Kind + "|" + Location.ToLowerInvariant();

            /// <summary>
            /// Read accepts only lines with exactly four fields in this order, so this layout and
            /// separator must stay in step with it.
            /// </summary>
            public override string ToString() => Kind + "|" + Sid + "|" + Location + "|" + (Original ? "1" : "0");
        }

        //  ---------------------------------------------------------------- notes file

        public static List<Entry> Read(string file)
        {
            var list = new List<Entry>();
            // If the file cannot be read, the result is an empty list rather than an exception.
            try
            {
                if (!File.Exists(file)) return list;
                foreach (string line in File.ReadAllLines(file))
                {
                    var p = line.Split('|');
                    // Malformed lines and unknown kinds are skipped instead of failing the whole
                    // read.
                    if (p.Length != 4) continue;
                    if (p[0] != "reg" && p[0] != "registry" && p[0] != "json") continue;
                    // Only "1" reads as true; every other flag reads as false.
                    list.Add(new Entry { Kind = p[0], Sid = p[1], Location = p[2], Original = string.Equals(p[3], "1", StringComparison.OrdinalIgnoreCase) });
                }
            }
            catch { }
            return list;
        }

        private static void Write(string file, List<Entry> list)
        {
            // An empty list deletes the file, so no notes are left behind once RestoreAll has
            // restored every entry.
            if (list.Count == 0)
            {
                if (File.Exists(file)) File.Delete(file);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, list.Select(e => e.ToString()));
        }

        /// <summary>The note that already covers this location, if there is one.</summary>
        public static Entry Find(string kind, string location)
            => Read(UserFile).FirstOrDefault(e => e.Key == kind + "|" + location.ToLowerInvariant());

        /// <summary>Records the original value once; an existing note is kept, not overwritten.</summary>
        public static void Remember(string kind, string location, bool original)
        {
            var all = Read(UserFile);
            // The first write wins. Later calls for the same location are ignored, so a value that
            // has already been switched off is never recorded as the original.
            if (all.Any(e => e.Key == kind + "|" + location.ToLowerInvariant())) return;
            all.Add(new Entry { Kind = kind, Sid = CurrentSid, Location = location, Original = original });
            Write(UserFile, all);
        }

        public static void Forget(string kind, string location)
        {
            var all = Read(UserFile);
            // This removes the matching entry whichever SID stored it, because Key ignores the
            // SID.
            all.RemoveAll(e => e.Key == kind + "|" + location.ToLowerInvariant());
            Write(UserFile, all);
        }

        //  ---------------------------------------------------------------- the two stores

        /// <summary>Writes the value under the given key of a user hive.</summary>
        public static void WriteRegistry(RegistryKey userRoot, string keyPath, bool value)
        {
            // CreateSubKey creates any missing keys, and the value is stored as the string "1" or
            // "0".
            using (var k = userRoot.CreateSubKey(keyPath))
                k.SetValue(RegistryValue, value ? "1" : "0", RegistryValueKind.String);
        }

        public static bool? ReadRegistry(RegistryKey userRoot, string keyPath)
        {
            using (var k = userRoot.OpenSubKey(keyPath))
            {
                // A missing key or value gives null. An integer, or the "1" / "0" that
                // WriteRegistry stores, maps nonzero to true, and anything else goes through
                // bool.TryParse, giving null if that fails.
                object v = k?.GetValue(RegistryValue);
                if (v == null) return null;
                if (v is int i || int.TryParse(v.ToString(), out i)) return i != 0;
                return bool.TryParse(v.ToString(), out bool b) ? (bool?)b : null;
            }
        }

        /// <summary>
        /// Rewrite one editor's value without disturbing anything else in the file.
        ///
        /// Not a JSON round-trip: the existing line is replaced in place, or a new line is inserted
        /// after the first brace, so comments and ordering in the file survive.
        /// </summary>
        private static readonly Regex JsonValueLine = new Regex(@"(?im)^(?<lead>[ \t]*)""?" + Regex.Escape(Moniker) + @"""?[ \t]*:[ \t]*[^,\r\n}]+", RegexOptions.IgnoreCase);

        public static void WriteSettingsJson(string path, bool value)
        {
            string on  = value ? "true" : "false";
            // A missing file is treated as an empty object, so writing creates it.
            string txt = File.Exists(path) ? File.ReadAllText(path) : "{}";

            if (JsonValueLine.IsMatch(txt))
            {
                // Only the first matching line is rewritten. The lead group keeps its indentation,
                // and the old value is replaced up to the next comma, line end or closing brace.
                txt = JsonValueLine.Replace(txt, "${lead}\"" + Moniker + "\": " + on, 1);
            }
            else
            {
                int brace = txt.IndexOf('{');
                // Text with no brace at all gets an object appended, so there is somewhere to
                // insert.
                if (brace < 0) { txt += "{ }"; brace = txt.IndexOf('{'); }
                bool empty = txt.Substring(brace + 1).TrimStart().StartsWith("}");
                // The comma is added only when members follow. For example, "{}" becomes "{", a
                // newline, then "    "<moniker>": false}"; in "{"a": 1}" the new line ends with a
                // comma before the existing member.
                txt = txt.Insert(brace + 1, "\r\n    \"" + Moniker + "\": " + on + (empty ? "" : ","));
            }
            // The file is written as UTF-8 without a byte-order mark.
            File.WriteAllText(path, txt, new UTF8Encoding(false));
        }

        //  ---------------------------------------------------------------- the sweep

        /// <summary>
        /// Put back every value this install changed.
        ///
        /// Walks the current user's note file and the note file of every profile under
        /// <paramref name="usersRoot"/>. Entries that could not be restored are kept for a later run, and
        /// so are notes in another profile's file that reach outside that profile.
        /// </summary>
        public static int RestoreAll(string usersRoot)
        {
            int done = 0;

            // The current user's file comes first. Each profile path is built as
            // AppData\Local\RalteRix under the profile folder, and Distinct drops the repeat of
            // the current user's own path.
            var files = new List<string> { UserFile };
            try
            {
                if (Directory.Exists(usersRoot))
                    foreach (string dir in Directory.GetDirectories(usersRoot))
                        files.Add(Path.Combine(dir, "AppData", "Local", "RalteRix", NotesFile));
            }
            catch { }

            string self = CurrentSid;

            foreach (string file in files.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                var left = Read(file);
                // Missing or empty notes files are skipped and left untouched.
                if (left.Count == 0) continue;
                // Another profile's notes sit at <profile>\AppData\Local\RalteRix, so the profile
                // folder is three levels above the notes folder.
                string profile = string.Equals(file, UserFile, StringComparison.OrdinalIgnoreCase) ? null
                    : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "..")) + Path.DirectorySeparatorChar;

                var remaining = new List<Entry>();
                foreach (var e in left)
                {
                    try
                    {
                        if (profile != null && !InProfile(profile, e)) { remaining.Add(e); continue; }
                        if (e.Kind == "json")
                        {
                            // Only when the settings file is still there.
                            if (File.Exists(e.Location)) WriteSettingsJson(e.Location, e.Original);
                            // This counts as done even when the settings file is gone, so that
                            // note is dropped.
                            done++;
                        }
                        else if (string.Equals(e.Sid, self, StringComparison.OrdinalIgnoreCase))
                        {
                            // Entries recorded by the current user go straight to
                            // HKEY_CURRENT_USER.
                            WriteRegistry(Registry.CurrentUser, e.Location, e.Original);
                            done++;
                        }
                        else
                        {
                            // Other users' entries need their hive to be loaded under HKEY_USERS
                            // by SID and opened for writing.
                            using (var hive = Registry.Users.OpenSubKey(e.Sid, true))
                            {
                                if (hive == null) { remaining.Add(e); continue; }      // hive not loaded right now - try again next time rather than lose the note
                                WriteRegistry(hive, e.Location, e.Original);
                                done++;
                            }
                        }
                    }
                    catch
                    {
                        remaining.Add(e);   // keep it - a failed restore should not also forget how to retry
                    }
                }
                // Each file is rewritten with only the failures, and is deleted if none remain. If
                // this write fails, the old file stays, and rewriting values that were already
                // restored on the next run changes nothing.
                try { Write(file, remaining); } catch { }
            }
            // The total covers every file, including json entries whose settings file had gone.
            return done;
        }

        /// <summary>
        /// Whether a note from the notes file of the profile folder <paramref name="profile"/> stays
        /// inside that profile: its settings.json lies under the folder, or its SID is the one
        /// whose profile the folder is.
        /// </summary>
        private static bool InProfile(string profile, Entry e)
        {
            if (e.Kind == "json") return Path.GetFullPath(e.Location).StartsWith(profile, StringComparison.OrdinalIgnoreCase);
            using (var k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\" + e.Sid))
                return k?.GetValue("ProfileImagePath") is string path && string.Equals(
                    Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, profile, StringComparison.OrdinalIgnoreCase);
        }
    }
}
