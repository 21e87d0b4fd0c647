/*
 * Fetches a JSON manifest over HTTP, compares its latest and minRequired versions with the running
 * build, and returns an UpdateInfo, or null on any failure, so callers treat every problem as no
 * answer. Pre-release suffixes are cut off before any comparison. A stamp file under local
 * application data limits automatic checks to one per calendar day: callers ask ShouldAutoCheck
 * first, then call StampChecked once a check has run. The environment variable RALTERIX_UPDATE_URL,
 * when set, names the manifest to ask instead of UpdateManifestUrl.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using RalteRix.Core;
using RalteRix.Vs;

namespace RalteRix
{
    /// <summary>
    /// Phones home for the latest released build.
    /// </summary>
    public static class UpdateService
    {
        public const string ProductPage      = "https://updates.example/products/ralterix";
        public const string UpdateManifestUrl = "https://updates.example/products/ralterix/latest.json";

        public static bool UpdateRequired;

        /// <summary>The manifest asked: RALTERIX_UPDATE_URL when set, else UpdateManifestUrl.</summary>
        private static string ManifestUrl =>
            Environment.GetEnvironmentVariable("RALTERIX_UPDATE_URL") is string url && url.Length > 0 ? url : UpdateManifestUrl;

        /// <summary>
        /// One client serves every check, and its 10-second timeout bounds how long a check can
        /// hang.
        /// </summary>
        private static readonly HttpClient http = Make();

        private static HttpClient Make()
        {
            var h = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            // A user agent that fails to parse is swallowed, so the static initializer cannot
            // throw and make the whole class unusable.
            try { h.DefaultRequestHeaders.UserAgent.ParseAdd("RalteRix/" + ProductInfo.Version); } catch { }
            return h;
        }

        public sealed class UpdateInfo
        {
            public string  LatestVersion = "";
            public bool    IsNewer;
            public bool    IsRequired;
            public string  Notes = "";
            public string  DownloadUrl = ProductPage;
        }

        public static async Task<UpdateInfo> CheckAsync()
        {
            try
            {
                string json = await http.GetStringAsync(ManifestUrl).ConfigureAwait(false);
                var m = Json.Obj(Json.Parse(json));
                string latest = Json.Str(m, "latest");
                Version latestV, currentV;
                if (m == null || !Version.TryParse(Digits(latest), out latestV))
                {
                    Log.Write("Update manifest: missing or unreadable 'latest' field");
                    return null;
                }
                // If the running build's own version is unreadable it counts as 0.0, so any
                // published version looks newer.
                if (!Version.TryParse(Digits(ProductInfo.Version), out currentV)) currentV = new Version(0, 0);
                Version minV;
                // For example, current 1.2 with minRequired 1.3 gives true, while a missing or
                // unreadable minRequired gives false.
                bool req = Version.TryParse(Digits(Json.Str(m, "minRequired") ?? ""), out minV) && currentV < minV;
                string u = Json.Str(m, "url");
                return new UpdateInfo
                {
                    IsNewer        = latestV > currentV,
                    IsRequired     = req,
                    LatestVersion  = (latest ?? "").Trim(),
                    Notes          = (Json.Str(m, "notes") ?? "").Trim(),
                    DownloadUrl    = string.IsNullOrWhiteSpace(u) ? ProductPage : u.Trim()
                };
            }
            catch (Exception ex)
            {
                // No network, server down, wrong shape - never surface this to the user.
                Log.Error("Update check failed", ex);
                return null;
            }
        }

        /// <summary>Cuts a pre-release suffix such as "-beta" so that only the leading version is compared.</summary>
        private static string Digits(string v)
        {
            v = (v ?? "").Trim();
            // For example, "2.1.0-beta" becomes "2.1.0"; a hyphen at index 0 leaves the string
            // whole.
            int cut = v.IndexOf('-');
            return cut > 0 ? v.Substring(0, cut) : v;
        }

        //  ------------------------------------------------------------------------ once-a-day throttle

        private static string StampFile =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalteRix", "update-check.txt");

        /// <summary>True when we have not checked today.</summary>
        public static bool ShouldAutoCheck()
        {
            try
            {
                string f = StampFile;
                if (!System.IO.File.Exists(f)) return true;
                // Returns true when the stamp is missing, unreadable or from an earlier day, and
                // any I/O error also returns true.
                return !DateTime.TryParse(System.IO.File.ReadAllText(f).Trim(), out var d) || d.Date < DateTime.Now.Date;
            }
            catch { return true; }
        }

        public static void StampChecked()
        {
            try
            {
                string f = StampFile;
                // The folder may not exist yet on the first run.
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(f));
                // The time is written as UTC in the universal sortable pattern, which ShouldAutoCheck
                // parses back to local time with DateTime.TryParse.
                System.IO.File.WriteAllText(f, DateTime.UtcNow.ToString("u"));
            }
            catch (Exception ex) { Log.Error("Stamping the update check failed", ex); }
        }
    }
}
