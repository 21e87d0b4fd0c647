/*
 * Decides whether the extension is licensed by reading a key file, checking its RSA signature and
 * terms, and falling back to the trial from Trial.Check when no key is valid. Issue builds a
 * newline-separated field payload and signs it, and Verify rebuilds the fields from a key and
 * checks them in turn. Load, Activate, StartTrial and Deactivate all refresh the shared state and
 * stateToday. Current reloads that state when it is empty or the date has changed, and the last
 * three methods raise Changed after updating it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace RalteRix.Licensing
{
    /// <summary>
    /// Licences are a .NET RSACryptoServiceProvider signature over a small data blob
    /// that contains the customer and their terms.
    /// </summary>
    ///
    /// The public half of the key is compiled into the assembly as an embedded resource
    /// and can only verify keys. The private half is passed to Issue to sign keys.
    public static class Licensing
    {
        /// <summary>
        /// Written into every payload as the p field and checked by Verify, so keys signed for
        /// another product string are rejected. It also names the folder that holds the key files.
        /// </summary>
        public const string Product = "RalteRix";

        /// <summary>Edition of a trial licence.</summary>
        public const string ProEdition = "Pro";

        /// <summary>
        /// Cached verification key text, filled on the first successful LoadPublicKey call. A
        /// missing resource is not cached, so the lookup is retried on each call.
        /// </summary>
        private static string publicKeyXml;

        // ----- Current licence state -----

        private static LicenseInfo state;
        /// <summary>
        /// The date of the last Load or Activate. Current compares it with today so that a key
        /// passing its expiry date is re-verified after midnight without a restart.
        /// </summary>
        private static DateTime stateToday;

        /// <summary>Per-user key file</summary>
        public static string UserKeyPath
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    Product, "licence.key");
            }
        }

        /// <summary>Machine-wide key file. </summary>
        public static string MachineKeyPath
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    Product, "licence.key");
            }
        }

        /// <summary>
        /// Returns a short id for this machine, derived from the Windows machine GUID in the
        /// registry, or from the machine name when that cannot be read.
        /// </summary>
        public static string MachineId()
        {
            // The machine name is used only if the registry GUID cannot be read or is empty; the
            // catch below leaves it in place.
            string name = Environment.MachineName;
            try
            {
                // The 64-bit view is opened explicitly so a 32-bit host process reads the same key
                // as a 64-bit one.
                using (Microsoft.Win32.RegistryKey root = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
                {
                    using (Microsoft.Win32.RegistryKey key = root.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    {
                        string id = key?.GetValue("MachineGuid") as string;
                        if (!string.IsNullOrEmpty(id)) name = id;
                    }
                }
            }
            catch { /* fall back to the machine name */ }

            using (SHA256 sha = SHA256.Create())
            {
                // Upper-casing makes the id independent of the letter case of the GUID or name.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes("sqlsmarts-machine:" + name.ToUpperInvariant()));
                // The first 10 hash bytes give 20 hex characters, e.g. "A1B2C3D4E5F60718293A".
                string hex = BitConverter.ToString(hash, 0, 10).Replace("-", "");
                // The 20 characters are split into five groups of four, giving
                // "A1B2-C3D4-E5F6-0718-293A".
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
        }

        private static string LoadPublicKey()
        {
            if (publicKeyXml != null) return publicKeyXml;
            Assembly asm = typeof(Licensing).Assembly;
            // Takes the first embedded resource whose name ends in .xml as the public key. Verify
            // reports it as missing when none exists.
            string resource = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
            if (resource == null) return null;
            using (Stream s = asm.GetManifestResourceStream(resource))
            using (StreamReader r = new StreamReader(s)) return publicKeyXml = r.ReadToEnd();
        }

        /// <summary>
        /// Builds the exact bytes that are signed, one "name=value" line per field in a fixed
        /// order. Verify parses these same names back, so renaming a field breaks every key issued
        /// earlier.
        /// </summary>
        private static string Payload(LicenseInfo li)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            return string.Join("\n", new[]
            {
                "p=" + Product,
                "k=" + li.KeyId,
                "n=" + Clean(li.Name),
                "c=" + Clean(li.Company),
                "e=" + Clean(li.Email),
                "ed=" + Clean(li.Edition),
                "i=" + li.Issued.ToString("yyyy-MM-dd", inv),
                "x=" + (li.NeverExpires ? "never" : li.Expires.ToString("yyyy-MM-dd", inv)),
                "m=" + Clean(li.MachineId)
            });
        }

        /// <summary>
        /// Replacing newlines stops a value from starting an extra line that Verify would read as
        /// another field.
        /// </summary>
        private static string Clean(string s)
        {
            return (s ?? "").Replace("|", " ").Replace("\n", " ").Trim();
        }

        /// <summary>
        /// Signs a licence with the private key and returns the key text.
        /// </summary>
        public static string Issue(LicenseInfo l, string privateKeyXml)
        {
            // A blank KeyId is filled with 12 upper-case hex characters taken from a new GUID.
            // This changes the caller's object, so the caller sees the id that was signed.
            if (string.IsNullOrEmpty(l.KeyId))
                l.KeyId = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            byte[] data = Encoding.UTF8.GetBytes(Payload(l));
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(privateKeyXml);
                byte[] signature = rsa.SignData(data, CryptoConfig.MapNameToOID("SHA256"));
                // The key is base64(payload) + "." + base64(signature). Base64 never contains a
                // dot, so Verify can split the two parts at the first one.
                return Convert.ToBase64String(data) + "." + Convert.ToBase64String(signature);
            }
        }

        /// <summary>
        /// Checks a key's signature, product, expiry and (optionally) machine.
        /// </summary>
        public static LicenseInfo Verify(string key, string publicKeyXml = null, bool checkMachine = true)
        {
            LicenseInfo info = new LicenseInfo();
            try
            {
                // Base64 text has no spaces, pipes or newlines, so removing them lets a key that
                // was wrapped or spaced when pasted still parse.
                key = (key ?? "").Trim().Replace("|", "").Replace("\n", "").Replace(" ", "");
                int dot = key.IndexOf('.');
                // A dot that is missing or in first place leaves no payload to decode.
                if (dot <= 0)
                {
                    info.Problem = "The licence key is not in a valid format.";
                    return info;
                }
                byte[] data = Convert.FromBase64String(key.Substring(0, dot));
                byte[] signature = Convert.FromBase64String(key.Substring(dot + 1));
                // A caller-supplied key overrides the embedded one.
                string xml = publicKeyXml ?? LoadPublicKey();
                if (xml == null)
                {
                    info.Problem = "The licence verification key is missing.";
                    return info;
                }
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(xml);
                    // The signature is checked before any field is read, so the parsed terms come
                    // only from signed bytes.
                    if (!rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), signature))
                    {
                        info.Problem = "The licence key signature is not valid.";
                        return info;
                    }
                }
                var fields = new Dictionary<string, string>();
                foreach (string line in Encoding.UTF8.GetString(data).Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    // Each line is split at its first '=', so a value may itself contain '='.
                    // Lines with no name before the '=' are skipped.
                    if (eq > 0) fields[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
                if (Field("p", ref fields) != Product)
                {
                    info.Problem = "The licence key is for a different product.";
                    return info;
                }
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                info.KeyId = Field("k", ref fields);
                info.Name = Field("n", ref fields);
                info.Company = Field("c", ref fields);
                info.Email = Field("e", ref fields);
                info.Edition = Field("ed", ref fields);
                info.MachineId = Field("m", ref fields);
                // A missing "i" field becomes "" and ParseExact throws, which the FormatException
                // handler reports as a bad format.
                info.Issued = DateTime.ParseExact(Field("i", ref fields), "yyyy-MM-dd", inv);
                info.Expires = Field("x", ref fields) == "never"
                    ? DateTime.MaxValue
                    : DateTime.ParseExact(Field("x", ref fields), "yyyy-MM-dd", inv);
                // The check uses a strict greater-than, so a key expiring on 2024-03-31 is still
                // valid for that whole day.
                if (!info.NeverExpires && DateTime.Today > info.Expires)
                {
                    info.Problem = "The licence expired on " + info.Expires.ToString("d MMM yyyy", inv) + ".";
                    return info;
                }
                // A key with an empty m field is not tied to a machine. A non-empty one must match
                // this machine's id, ignoring case, unless checkMachine is false.
                if (checkMachine && !string.IsNullOrEmpty(info.MachineId) && !string.Equals(info.MachineId, MachineId(), StringComparison.OrdinalIgnoreCase))
                {
                    info.Problem = "The licence is for machine " + info.MachineId + ", not this one.";
                    return info;
                }
                info.Valid = true;
            }
            catch (FormatException)
            {
                // Raised by bad base64 and by bad dates alike.
                info.Problem = "The licence key is not in a valid format.";
            }
            catch (Exception ex)
            {
                info.Problem = "The licence key could not be checked: " + ex.Message;
            }
            return info;
        }

        /// <summary>
        /// Returns "" for a missing name, so later comparisons never see null.
        /// </summary>
        private static string Field(string key, ref Dictionary<string, string> d)
        {
            string v; return d.TryGetValue(key, out v) ? v : "";
        }

        // We use this when we have a signed licence, and use a trial otherwise

        /// <summary>
        /// The current licence
        /// </summary>
        public static LicenseInfo Current
        {
            get
            {
                // Reloads on first use and whenever the date has changed since the last Load or
                // Activate.
                if (state == null || stateToday != DateTime.Today) Load();
                return state;
            }
        }

        public static bool IsLicensed { get { return Current.Valid; } }

        public static event Action Changed;

        /// <summary>
        /// Searches for an existing licence, in order
        /// </summary>
        public static LicenseInfo Load()
        {
            LicenseInfo found = null;
            // The per-user file is tried before the machine-wide one, and the first valid key
            // wins.
            foreach (string path in new[] { UserKeyPath, MachineKeyPath })
            {
                try
                {
                    if (!File.Exists(path)) continue;
                    LicenseInfo li = Verify(File.ReadAllText(path));
                    if (li.Valid)
                    {
                        found = li;
                        break;
                    }
                    // When neither key is valid, the first rejected one is kept so its Problem can
                    // be shown.
                    if (found == null)
                        found = li; // remember why this one was rejected
                }
                catch { }
            }

            if (found == null || !found.Valid)
            {
                // Without a valid key, fall back to the trial
                LicenseInfo trial;
                try
                {
                    trial = Trial.Check(false);
                }
                catch (Exception ex)
                {
                    trial = new LicenseInfo { Problem = "The free trial is unavailable: " + ex.Message };
                }
                // The trial result replaces the key when the trial is valid, when no key file was
                // read, or when no trial is available. A rejected key's message is kept only when
                // a trial is available but not valid.
                if (trial.Valid || found == null || !trial.TrialAvailable) found = trial;
            }

            state = found;
            stateToday = DateTime.Today;
            return state;
        }

        public static LicenseInfo StartTrial()
        {
            // Check(true) is called before Load so that the reload picks up the trial that was
            // just started.
            LicenseInfo info = Trial.Check(true);
            Load();
            // Copying the event to a local first means a handler unsubscribing at the same moment
            // cannot leave a null delegate to be invoked.
            Action changed = Changed;
            if (changed != null) changed();
            return info;
        }

        public static bool HasAnyKeyFile { get { return File.Exists(UserKeyPath) || File.Exists(MachineKeyPath); } }

        /// <summary>
        /// Installs a key, when it verifies. machineWide writes to the common application
        /// data folder (needs admin rights) so every user of the machine gets licensed.
        /// </summary>
        public static LicenseInfo Activate(string key, bool machineWide = false)
        {
            // Only a key that verifies is written, so a bad key never replaces a working key file.
            LicenseInfo info = Verify(key);
            if (!info.Valid) return info;
            string path = machineWide ? MachineKeyPath : UserKeyPath;
            // Creates the product folder, which may not exist yet before the first activation.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, key.Trim());
            // The verified result is stored directly instead of calling Load. A valid user key
            // found by Load would take priority over a newly written machine-wide key.
            state = info;
            stateToday = DateTime.Today;
            Action changed = Changed;
            if (changed != null) changed();
            return info;
        }

        public static void Deactivate()
        {
            try
            {
                // Each delete has its own try, so a machine-wide file that cannot be deleted
                // without admin rights does not stop the user file from being removed.
                if (File.Exists(UserKeyPath)) File.Delete(UserKeyPath);
            }
            catch { }
            try
            {
                if (File.Exists(MachineKeyPath)) File.Delete(MachineKeyPath);
            }
            catch { }
            // Reloads afterwards. With both files gone this falls back to the trial, and a machine
            // file that could not be deleted still counts.
            Load();
            Action changed = Changed;
            if (changed != null) changed();
        }
    }
}
