/*
 * Captures the server, login and database of the active SSMS query window and returns a delegate
 * that opens connections like it. ForActiveWindow reads the connection from the window's document
 * view and falls back to SSMS's script factory, reaching SSMS types by name through reflection.
 * Open first tries SSMS's own connection factory and falls back to a SqlClient connection built
 * from the same connection object's properties. FindType caches the type lookups. GetProperty
 * turns any missing member or failed getter into null, so each step of the lookup simply fails
 * through to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualStudio.Shell;
using Shell = Microsoft.VisualStudio.Shell;

namespace RalteRix.Vs
{
    /// <summary>
    /// The connection an SSMS query window is on, captured as SSMS exposes it,
    /// and a way to open it on a given database.
    /// </summary>
    internal sealed class SsmsConnection
    {
        /// <summary>
        /// Server and user name joined by '|': server SQL1 with user app gives "SQL1|app", and no
        /// user gives "SQL1|". This keeps two logins to one server apart; MetadataService splits on
        /// '|' to show only the server.
        /// </summary>
        public string ServerKey;
        public string ServerName;
        public string CurrentDatabase;
        /// <summary>
        /// Takes a database name; null or empty keeps the connection's own default. It returns an
        /// open connection or throws when the fallback cannot open.
        /// </summary>
        public Func<string, System.Data.IDbConnection> Connect;
        /// <summary>The SSMS connection object itself.</summary>
        public object UiConnection;

        /// <summary>
        /// NonPublic is included so members that are not public on SSMS's types can still be read.
        /// </summary>
        private const BindingFlags AnyInstance = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The connection the active query window is on, or null when nothing usable is open. Main thread only.
        /// </summary>
        public static SsmsConnection ForActiveWindow()
        {
            // Throws when called off the main thread, because the shell services below are used
            // only from there.
            ThreadHelper.ThrowIfNotOnUIThread();

            object uiConnection = null;
            string currentDb = null;
            try
            {
                // Goes from the selection monitor to the current window frame and then to its
                // document view; each call must return 0 (S_OK) for the next step to run.
                if (Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection)) is Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection monitor
                    && monitor.GetCurrentElementValue((uint)Microsoft.VisualStudio.VSConstants.VSSELELEMID.SEID_WindowFrame, out object windowFrame) == 0
                    && windowFrame is Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame frame
                    && frame.GetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_DocView, out object backing) == 0
                    && backing != null)
                {
                    // A document view without these properties yields null, and the script factory
                    // path below is tried instead.
                    uiConnection = GetProperty(backing, "Connection");
                    currentDb = GetProperty(backing, "CurrentDB") as string;
                }
            }
            catch (Exception ex) { Log.Error("Reading editor connection", ex); }

            // Second path: the static ScriptFactory's information for the currently active window.
            if (uiConnection == null)
            {
                try
                {
                    object scriptFactory = FindType("Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache")?
                        .GetProperty("ScriptFactory", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
                    object windowInfo = scriptFactory != null ? GetProperty(scriptFactory, "CurrentlyActiveWndConnectionInfo") : null;
                    uiConnection = windowInfo != null ? GetProperty(windowInfo, "UIConnectionInfo") : null;
                }
                catch (Exception ex) { Log.Error("Reading active window connection", ex); }
            }

            // Null when neither path found a connection object.
            if (uiConnection == null) return null;

            string server = GetProperty(uiConnection, "ServerName") as string;
            if (string.IsNullOrEmpty(server)) return null;

            string user = GetProperty(uiConnection, "UserName") as string;
            // With no database from the document view, the DATABASE entry of AdvancedOptions is
            // used when that collection exists.
            if (string.IsNullOrEmpty(currentDb))
            {
                // some SSMS versions keep the backing object empty and expose the database here
                if (GetProperty(uiConnection, "AdvancedOptions") is NameValueCollection options)
                    currentDb = options["DATABASE"];
            }

            // The delegate and UiConnection share this one object, so later opens use the
            // connection as captured now.
            object captured = uiConnection;
            return new SsmsConnection
            {
                ServerName = server,
                ServerKey = server + "|" + user,
                CurrentDatabase = string.IsNullOrEmpty(currentDb) ? null : currentDb,
                Connect = (db) => Open(captured, db),
                UiConnection = captured
            };
        }

        /// <summary>
        /// Static, so a factory failure is logged once per process rather than for every connection
        /// opened.
        /// </summary>
        private static bool _loggedFallback;

        /// <summary>
        /// Opens a connection through SSMS's own connection factory, falling back to
        /// SqlClient when that is not available.
        /// </summary>
        private static IDbConnection Open(object uiConnection, string database)
        {
            try
            {
                // The GetCoreConnectionInfo overload chosen is the one whose single parameter
                // accepts this connection object's type.
                var util = FindType("Microsoft.SqlServer.Management.UI.ConnectionDlg.UIConnectionInfoUtil");
                var get = util?.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "GetCoreConnectionInfo" && m.GetParameters().Length == 1
                                         && m.GetParameters()[0].ParameterType.IsInstanceOfType(uiConnection));
                object core = get?.Invoke(null, new[] { uiConnection });
                if (core != null)
                {
                    // The database is set on the core info before the connection is created;
                    // SetProperty skips it when it is not writable.
                    if (!string.IsNullOrEmpty(database)) SetProperty(core, "DatabaseName", database);
                    SetProperty(core, "ApplicationName", "RalteRix Studio");
                    var create = core.GetType().GetMethod("CreateConnectionObject", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                    if (create?.Invoke(core, null) is IDbConnection c)
                    {
                        try
                        {
                            // Hand back an open connection on the requested database.
                            if (c.State != ConnectionState.Open) c.Open();
                            // The factory's connection may land on another database, so a
                            // case-insensitive mismatch is corrected with ChangeDatabase.
                            if (!string.IsNullOrEmpty(database) && !string.Equals(c.Database, database, StringComparison.OrdinalIgnoreCase)) c.ChangeDatabase(database);
                            return c;
                        }
                        // A connection that failed to open or switch is released before the
                        // fallback.
                        catch { c.Dispose(); throw; }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception on the factory path, including from Open or ChangeDatabase, falls
                // through to SqlClient below.
                if (!_loggedFallback) Log.Error("SSMS connection factory failed, using SqlClient", ex);
                _loggedFallback = true;
            }

            // The fallback uses only the server name, the authentication settings and the database
            // read from the SSMS object, with a 15 second connect timeout.
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = GetProperty(uiConnection, "ServerName") as string,
                ApplicationName = "RalteRix Studio",
                ConnectTimeout = 15,
                TrustServerCertificate = true
            };
            object authType = GetProperty(uiConnection, "AuthenticationType");
            // A missing or non-int AuthenticationType counts as 0 and selects Windows
            // authentication; any other value uses a SQL login.
            bool windows = (authType is int ai ? ai : 0) == 0;
            if (windows)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = GetProperty(uiConnection, "UserName") as string;
                string pw = GetProperty(uiConnection, "Password") as string;
                // Password is tried first, then InMemoryPassword when it is a SecureString.
                if (string.IsNullOrEmpty(pw) && GetProperty(uiConnection, "InMemoryPassword") is SecureString ss)
                    pw = ToPlain(ss);
                // With no password found, an empty one is sent.
                builder.Password = pw ?? "";
            }
            if (!string.IsNullOrEmpty(database)) builder.InitialCatalog = database;

            var fallback = new SqlConnection(builder.ConnectionString);
            // Open throws on failure, and the exception goes to whoever called Connect.
            fallback.Open();
            return fallback;
        }

        /// <summary>
        /// Copies the secure string into unmanaged memory, reads it back, and zeroes and frees the
        /// buffer in finally, even when the read throws.
        /// </summary>
        private static string ToPlain(SecureString s)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(s);
                return Marshal.PtrToStringUni(ptr);
            }
            finally { if (ptr != IntPtr.Zero) Marshal.ZeroFreeGlobalAllocUnicode(ptr); }
        }

        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        /// <summary>
        /// Finds a type by full name in any loaded assembly.
        /// </summary>
        private static Type FindType(string fullName)
        {
            // The lock guards the shared dictionary when several callers look up types at once.
            lock (TypeCache)
            {
                if (TypeCache.TryGetValue(fullName, out Type cached)) return cached;
                Type result = null;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic) continue;
                    // An assembly that fails to answer is skipped and the search goes on.
                    try { result = asm.GetType(fullName, false); } catch { }
                    if (result != null) break;
                }
                // Only hits are cached, so a type whose assembly loads later is still found on a
                // later call.
                if (result != null) TypeCache[fullName] = result;
                return result;
            }
        }

        private static object GetProperty(object target, string name)
        {
            // Searches one type level at a time with DeclaredOnly, most derived first, so a
            // property redeclared in a subclass is taken from there and no ambiguous match arises.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly);
                // Indexers are skipped, and a throwing getter yields null.
                if (p != null && p.GetIndexParameters().Length == 0)
                {
                    try { return p.GetValue(target); } catch { return null; }
                }
            }
            return null;
        }

        private static void SetProperty(object target, string name, object value)
        {
            // Does nothing when the property is missing or read-only; exceptions from the setter
            // are not caught here.
            var p = target.GetType().GetProperty(name, AnyInstance);
            if (p != null && p.CanWrite) p.SetValue(target, value);
        }
    }
}
