/*
 * Registers a priority command target that sees shell commands before their normal handlers. It
 * recognizes Query.Execute by mapping each guid/id pair to a command name. If the text being run
 * matches a schema-changing pattern, it schedules a metadata cache refresh for the current
 * database on a background task. Both command methods always report an unknown group, so every
 * command still reaches its real handler.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;

namespace RalteRix.Vs
{
    // Watches Query.Execute in every open editor and, after DDL, asks the metadata cache
    // to refresh the affected database. Registered as a priority command target so it runs
    // ahead of SSMS's own Execute handling.
    internal sealed class ExecutionWatcher : IOleCommandTarget
    {
        // Only schema-changing statements invalidate the cache.
        private static readonly Regex Ddl = new Regex(
            @"\b(CREATE|ALTER|DROP|sp_rename)\b|\bSELECT\b[\s\S]*?\bINTO\s+[\w\[]",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static ExecutionWatcher _instance;
        private static IVsCmdNameMapping _names;
        /// <summary>
        /// Registration cookie handed back by the shell.
        /// </summary>
        private static uint _cookie;
        /// <summary>
        /// Keyed by guid string plus decimal id; false answers are stored too, so each pair is
        /// mapped once.
        /// </summary>
        private static readonly Dictionary<string, bool> IsExecuteCommand = new Dictionary<string, bool>();

        public static void Start(System.IServiceProvider services)
        {
            ThreadHelper.ThrowIfNotOnUIThread("Start");
            var register = services.GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
            _names = services.GetService(typeof(SVsCmdNameMapping)) as IVsCmdNameMapping;
            // With either service missing nothing is registered, so Exec is never called.
            if (register == null || _names == null)
            {
                Log.Write("Execution watcher: shell services not available");
                return;
            }
            _instance = new ExecutionWatcher();
            // ThrowOnFailure turns a failing HRESULT into an exception for the caller.
            ErrorHandler.ThrowOnFailure(register.RegisterPriorityCommandTarget(0, _instance, out _cookie));
        }

        // Command names come from the compiled command table; a guid/id pair never changes
        // meaning within one process, so caching the answer is safe.
        private static bool IsExecute(Guid group, uint id)
        {
            var key = group + ":" + id;
            bool result;
            if (IsExecuteCommand.TryGetValue(key, out result)) return result;
            try
            {
                var g = group;
                string name;
                // Zero is S_OK; any other result, a different name, or an exception counts as not
                // Execute and is cached as such.
                result = _names.MapGUIDIDToName(ref g, id, 0, out name) == 0
                    && string.Equals(name, "Query.Execute", StringComparison.OrdinalIgnoreCase);
            }
            catch { result = false; }
            IsExecuteCommand[key] = result;
            return result;
        }

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Status queries are left entirely to other command targets.
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
        }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                if (IsExecute(pguidCmdGroup, nCmdID)) OnExecute();
            }
            catch (Exception ex) { Log.Error("Execution watcher", ex); }
            // Not claiming the command lets the normal Execute handler run; exceptions are logged
            // and swallowed so a watcher failure never stops the query.
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
        }

        private static void OnExecute()
        {
            ThreadHelper.ThrowIfNotOnUIThread("OnExecute");
            var conn = SsmsConnection.ForActiveWindow();
            var view = Commands.ActiveView(true);
            if (conn == null || view == null) return;

            var sel = view.Selection;
            // Only a single non-empty span is used; an empty selection or a multi-span box
            // selection falls back to the whole buffer.
            var text = !sel.IsEmpty && sel.SelectedSpans.Count == 1
                ? sel.SelectedSpans[0].GetText(): view.TextSnapshot.GetText();
            // "SELECT * INTO dbo.T FROM x" matches through the INTO branch, but "INTO #t" does
            // not, because '#' is neither a word character nor '['; "CREATED" does not match
            // CREATE because of the word boundary.
            if (!Ddl.IsMatch(text)) return;

            // Captured now, so the refresh targets the database that was current at execute time
            // even if it changes during the delay.
            var db = conn.CurrentDatabase;
            // SSMS still owns the connection while executing; wait for it to finish first.
            Task.Delay(TimeSpan.FromSeconds(4)).ContinueWith(_ =>
            {
                // Runs on the thread pool and passes conn.Connect as a delegate rather than an
                // open connection.
                if (db != null) MetadataService.Cache.Refresh(conn.ServerKey, db, conn.Connect);
                Log.Write("Schema change detected; refreshing " + db);
            }, TaskScheduler.Default);
        }
    }
}
