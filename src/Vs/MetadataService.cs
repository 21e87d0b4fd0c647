/*
 * Holds one metadata cache shared by every query window and gives each window a provider bound to
 * its connection. The static constructor attaches status-bar and Output reporting to the cache's
 * Loaded and Failed events once, and passes Loaded on as MetadataLoaded. Providers are created per
 * call, keep only the connection, and forward each lookup to the cache with that connection's
 * server key and opener.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using RalteRix.Core;

namespace RalteRix.Vs
{
    /// <summary>
    /// Shared metadata cache for the package, plus the provider each query
    /// window queries it with. Objects load in the background and report the
    /// result through the status bar in SSMS and the Output window.
    /// </summary>
    internal static class MetadataService
    {
        public static readonly MetadataCache Cache = new MetadataCache();

        /// <summary>Raised when an objects load finishes, so open popups can refresh.</summary>
        public static event Action MetadataLoaded;

        static MetadataService()
        {
            Cache.Loaded += (server, db) =>
            {
                // The server key is "server|user", so only the part before '|' is shown.
                Log.Write("Loaded objects for " + db + " on " + server.Split('|')[0]);
                Log.Status("RalteRix Studio: suggestions ready for " + db);
                MetadataLoaded?.Invoke();
            };
            Cache.Failed += (what, ex) =>
            {
                Log.Error("Could not load metadata for " + what.Replace("|", " "), ex);
                Log.Status("RalteRix Studio: could not load objects - see Output > RalteRix Studio");
            };
        }

        public static IMetadataProvider For(SsmsConnection conn) =>
            conn != null ? new Provider(conn) : null;

        private sealed class Provider : IMetadataProvider
        {
            private readonly SsmsConnection _conn;
            public Provider(SsmsConnection conn) { _conn = conn; }

            /// <summary>
            /// A window with no known database resolves names against master.
            /// </summary>
            public string CurrentDatabase => _conn.CurrentDatabase ?? "master";

            public DatabaseMetadata GetDatabase(string name)
            {
                // The lifetime is read from settings on every call, so a changed value applies to
                // the next lookup.
                var lifetime = TimeSpan.FromMinutes(RalteRixSettings.Current.CacheMinutes);
                DatabaseMetadata meta = Cache.Get(_conn.ServerKey, name, _conn.Connect, lifetime);
                // Null is reported on the status bar as a load in progress; the Loaded handler
                // above reports when it is ready.
                if (meta == null) Log.Status("RalteRix Studio: loading objects for " + name + "...");
                return meta;
            }

            public IReadOnlyList<string> Databases => Cache.GetDatabases(_conn.ServerKey, _conn.Connect);
        }
    }
}
