/*
 * Check reads every store, drops the ones that fail verification, merges the rest, and moves the
 * last-seen time forward. It then seals one blob and writes it back to all stores before turning
 * the state into a LicenseInfo. Seal and Open are inverses: a blob is five pipe-separated fields
 * in Base64, a dot, and a Base64 HMAC keyed by Secret plus the machine id. Store wraps a read and
 * write pair, so registry values and files are handled the same way in Check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace RalteRix.Licensing
{
    // 15-day evaluation, restart-safe. The trial start is planted in several
    // independent places: HKLM (all users of the machine), a file under
    // ProgramData, two HKCU keys and a hidden file under the local
    // (non-roaming) AppData. Every planting is HMAC-signed with the machine id,
    // so a trial can never be transplanted to another machine, and foreign or
    // altered data locks the trial instead of starting a fresh one. The
    // stores are merged: earliest start, latest seen time.
    public static class Trial
    {
        /// <summary>
        /// The start day counts as the first day, so a trial started on the 1st local time lasts
        /// through the 15th.
        /// </summary>
        public const int Days = 15;
        internal const string NoKey = "No licence key entered.";
        const string Secret = "RalteRix.Trial|v1|REPLACE_WITH_TRIAL_SECRET";

        // How far the clock may lag behind the newest plant before it counts
        // as set back.
        const double TamperToleranceHours = 36;

        sealed class State { public DateTime Started; public DateTime LastSeen; public bool Expired; } // UTC, UTC
        sealed class Store { public Func<string> Read; public Action<string> Write; }

        /// <summary>
        /// The Registry64 view opens the 64-bit hive even from a 32-bit process. A missing key
        /// reads as null, and a write creates the path.
        /// </summary>
        static Store Reg(RegistryHive hive, string path, string value) => new Store {
            Read = () => { using (var k = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                           using (var s = k.OpenSubKey(path)) return s?.GetValue(value) as string; },
            Write = v => { using (var k = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                           using (var s = k.CreateSubKey(path)) s.SetValue(value, v); }
        };

        static Store FileStore(string path, bool hidden) => new Store {
            Read = () => File.Exists(path) ? File.ReadAllText(path) : null,
            Write = v => {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The attributes are reset to Normal before writing because File.WriteAllText
                // refuses to overwrite a hidden file.
                if (File.Exists(path)) File.SetAttributes(path, FileAttributes.Normal);
                File.WriteAllText(path, v);
                if (hidden) File.SetAttributes(path, FileAttributes.Hidden);
            }
        };

        static List<Store> Stores()
        {
            string pd = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string la = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return new List<Store> {
                Reg(RegistryHive.LocalMachine, @"SOFTWARE\valbevia\RalteRix", "Trial"),
                FileStore(Path.Combine(pd, "RalteRix", "trial.dat"), hidden: false),
                Reg(RegistryHive.CurrentUser, @"Software\valbevia\RalteRix", "Trial"),
                // Second HKCU plant under the package registration key.
                Reg(RegistryHive.CurrentUser, @"Software\valbevia\RalteRix\PackageRegistration", "9F6C7E0A-1B4E-4F8A-9C2D-RPV"),
                FileStore(Path.Combine(la, "RalteRix", "Licence", "state.dat"), hidden: true)
            };
        }

        /// <summary>
        /// The key is the SHA-256 of Secret concatenated with the machine id, so each machine signs
        /// with a different key and a blob from one machine fails on another.
        /// </summary>
        static byte[] Mac(string payload, string machine)
        {
            using (var sha = SHA256.Create())
            using (var hmac = new HMACSHA256(sha.ComputeHash(Encoding.UTF8.GetBytes(Secret + machine))))
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(payload));
        }

        static string Seal(State st, string machine)
        {
            string payload = string.Join("|", "SQLS-TRIAL", machine, st.Started.Ticks.ToString(CultureInfo.InvariantCulture),
                st.LastSeen.Ticks.ToString(CultureInfo.InvariantCulture), st.Expired ? "X1" : "X0");
            // The output has the form Base64(payload) + "." + Base64(mac).
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)) + "." + Convert.ToBase64String(Mac(payload, machine));
        }

        // Any failure (wrong machine, tampering, junk) reads as "not planted".
        static State Open(string blob, string machine)
        {
            try {
                // Trim removes stray whitespace or newlines that a file store may carry.
                var parts = blob.Trim().Split('.');
                if (parts.Length != 2) return null;
                string payload = Encoding.UTF8.GetString(Convert.FromBase64String(parts[0]));
                byte[] mac = Convert.FromBase64String(parts[1]);
                byte[] expect = Mac(payload, machine);
                if (mac.Length != expect.Length) return null;
                // Every byte is compared and the differences are ORed together, so the time taken
                // does not depend on where the first mismatch is.
                int diff = 0; for (int i = 0; i < mac.Length; i++) diff |= mac[i] ^ expect[i];
                if (diff != 0) return null;
                var p = payload.Split('|');
                // Besides the MAC, the payload must carry this machine's id and the expected tag.
                if (p.Length != 5 || p[0] != "SQLS-TRIAL" || p[1] != machine) return null;
                return new State { Started = new DateTime(long.Parse(p[2], CultureInfo.InvariantCulture), DateTimeKind.Utc),
                                   LastSeen = new DateTime(long.Parse(p[3], CultureInfo.InvariantCulture), DateTimeKind.Utc),
                                   Expired = p[4] == "X1" };
            } catch { return null; }
        }

        // start: the app was just launched; a never-planted machine starts now.
        // Without start the trial is reported available, not silently planted.
        public static LicenseInfo Check(bool start = false)
        {
            string machine = Licensing.MachineId();
            var stores = Stores();
            var opened = new List<State>();
            bool garbled = false; // foreign/unreadable data where a plant is expected
            foreach (var s in stores)
            {
                string blob = null;
                // A failing read, such as one denied access, counts the same as an empty store.
                try { blob = s.Read(); } catch { }
                // Empty stores are skipped rather than marked garbled, so a machine where nothing
                // has been planted is not treated as tampered.
                if (string.IsNullOrWhiteSpace(blob)) continue;
                var st = Open(blob, machine);
                if (st == null) garbled = true;
                else opened.Add(st);
            }

            DateTime now = DateTime.UtcNow;
            State cur;
            if (opened.Count > 0)
            {
                // For example, stores with starts on the 1st and 3rd and last-seen times on the
                // 5th and 4th merge to a start on the 1st and a last-seen time on the 5th.
                cur = new State {
                    Started = opened.Min(x => x.Started),
                    LastSeen = opened.Max(x => x.LastSeen),
                    Expired = garbled || opened.Any(x => x.Expired) // any valid+garbled => locked
                };
            }
            else if (garbled)
            {
                // Stores exist but none signed for this machine (tampered or
                // transplanted). Expire rather than plant a fresh trial.
                cur = new State { Started = now.AddDays(-15), LastSeen = now, Expired = true };
            }
            else if (start) cur = new State { Started = now, LastSeen = now };
            else return new LicenseInfo { Problem = "No licence key entered.", TrialAvailable = true };

            // The UTC start is converted to a local date so that trial days follow the local
            // calendar. The expiry is the start day plus 14 days.
            DateTime startLocal = cur.Started.ToLocalTime().Date;
            var expires = startLocal.AddDays(Days - 1);

            // Clock tampering: current time earlier than the newest plant.
            bool clockTampered = now < cur.LastSeen.AddHours(-TamperToleranceHours);
            // When tampering is detected, neither the last-seen time nor the expired flag is
            // updated, and the state is written back unchanged.
            if (!clockTampered)
            {
                if (now > cur.LastSeen) cur.LastSeen = now;
                if (DateTime.Today > expires) cur.Expired = true;
            }

            string blobOut = Seal(cur, machine);
            // Each write failure is ignored on its own, so one unwritable location does not stop
            // the others from being updated.
            foreach (var s in stores) { try { s.Write(blobOut); } catch { } }

            // Expires is the last trial day at local midnight, which LicenseInfo.DaysLeft counts
            // through to the end of that day.
            var info = new LicenseInfo { IsTrial = true, Edition = Licensing.ProEdition, Name = "Evaluation",
                                          Issued = cur.Started.ToLocalTime(), Expires = expires };
            // An expired state takes priority over clock tampering. The changed-data message is
            // used only when nothing verified.
            if (cur.Expired)
                info.Problem = garbled && opened.Count == 0
                    ? "The trial data on this machine was changed. Please install a licence key."
                    : "The " + Days + "-day evaluation expired on " + expires.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                      + ". Please install a licence key.";
            else if (clockTampered)
                info.Problem = "The system clock has been set back, so the trial could not be verified. Please set the clock correctly or install a licence key.";
            else info.Valid = true;
            return info;
        }
    }
}
