/*
 * Implements editor commands that work on the text of the active query window or on its database
 * connection. Each runs on the UI thread, takes the active view, reads the whole snapshot as one
 * string and hands it to the Core Refactor analysis. The results come back as offsets into that
 * string, which are applied as one buffer edit, turned into a selection, or listed in a
 * FindingsWindow whose double-click calls Navigate. InvalidObjects instead queries the connected
 * database on a background task and returns to the main thread to show its list, and
 * ExecuteStatement selects a statement and posts the editor's own Query.Execute.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using RalteRix.Core;

namespace RalteRix.Vs
{
    internal static class RefactorCommands
    {
        public static void Rename()
        {
            // Editor views and buffers may only be used on the UI thread; this throws at once if
            // the command is called from any other thread.
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = Commands.ActiveView(mustHaveFocus: true);
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }

            var sql = view.TextSnapshot.GetText();
            // The caret position is an offset into the same snapshot that produced sql, so the
            // spans in the target line up with that text.
            var target = Refactor.FindRenameTarget(sql, view.Caret.Position.BufferPosition.Position);
            if (target == null)
            {
                Log.Status("RalteRix Studio: put the cursor on a @variable or a table alias to rename it");
                return;
            }

            var kind = target.Kind == RenameKind.Variable ? "variable" : "alias";
            // The dialog's validator runs Refactor.Rename on each candidate only to see whether it
            // throws. A null return accepts the name, and an ArgumentException's message is shown
            // as the reason. The hint pluralises the count: 1 span reads '1 place', 3 spans read
            // '3 places'.
            var name = RenameDialog.Ask(
                "Rename " + kind + " " + target.Name,
                target.Spans.Count + " place" + (target.Spans.Count == 1 ? "" : "s") + " in " + target.Scope + " will change. Ctrl+Z undoes it.",
                target.Name,
                candidate =>
                {
                    try { Refactor.Rename(target, candidate); return null; }
                    catch (ArgumentException e) { return e.Message; }
                });
            // A null name ends the command without any edit.
            if (name == null) return;

            // Rename runs again with the accepted name to get the edits; the results of the
            // validator's calls are thrown away.
            var edits = Refactor.Rename(target, name);
            // All replacements go into one ITextEdit, so they land as a single undo step. Its
            // positions refer to the snapshot the edit was created on, so edits computed from that
            // text need no shifting when an earlier replacement changes the length.
            using (var edit = view.TextBuffer.CreateEdit())
            {
                foreach (var change in edits)
                    edit.Replace(change.Start, change.Length, change.Text);
                edit.Apply();
            }
            // The status takes the first edit's text as the new name and counts the edits, not the
            // target's spans.
            Log.Status("RalteRix Studio: renamed " + target.Name + " to " + edits[0].Text + " in " + edits.Count + " place" + (edits.Count == 1 ? "" : "s"));
        }

        public static void UnusedVariables()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = Commands.ActiveView(mustHaveFocus: true);
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }

            // Variables and parameters found unused come back as offsets into this text. With none
            // found, a notice is shown instead of an empty list.
            var findings = Refactor.FindUnusedVariables(view.TextSnapshot.GetText());
            if (findings.Count == 0)
            {
                Log.Status("RalteRix Studio: no unused variables or parameters");
                FindingsWindow.ShowNotice("Unused variables", "Every variable and parameter in this script is used.");
                return;
            }
            // Each finding's Start and Length point into the text read above; Navigate clamps them
            // if the buffer has shrunk since.
            FindingsWindow.Show("Unused variables and parameters",
                findings.Count + " found. Double-click one to go to it.",
                findings, f => Navigate(view, f.Start, f.Length), true);
        }

        /// <summary>
        /// Execute the statement under the cursor, like SSMS's Execute. The
        /// statement is rolled into a selection and Query.Execute (F5) is posted,
        /// so connection, database and showplan settings all behave exactly as
        /// they do for a normal Execute.
        /// </summary>
        public static void ExecuteStatement()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = Commands.ActiveView(mustHaveFocus: true);
            // Unlike the other commands, a missing view ends this one without a status message.
            if (view == null) return;

            // An existing selection is kept and run as it is; only an empty selection is replaced
            // by the statement around the caret.
            if (view.Selection.IsEmpty)
            {
                var statement = Refactor.StatementAt(view.TextSnapshot.GetText(), view.Caret.Position.BufferPosition.Position);
                if (statement == null)
                {
                    Log.Status("RalteRix Studio: no statement at the cursor");
                    return;
                }
                // Select it, so F5 (Query.Execute) runs the selection.
                view.Selection.Select(new Microsoft.VisualStudio.Text.SnapshotSpan(view.TextSnapshot, statement.Start, statement.Length), isReversed: false);
            }

            // If the command can't be posted, the selection stays in place so the user can press
            // F5 themselves.
            if (!ExecuteQuery())
                Log.Status("RalteRix Studio: statement selected; press F5 to run it");
        }

        /// <summary>Post Query.Execute (F5). False if it fails.</summary>
        internal static bool ExecuteQuery()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                // The command is looked up by its name, which gives the command group GUID and id
                // needed to post it.
                var map = (Microsoft.VisualStudio.Shell.Interop.IVsCmdNameMapping)
                    Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsCmdNameMapping));
                var shell = (Microsoft.VisualStudio.Shell.Interop.IVsUIShell)
                    Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell));
                if (map == null || shell == null) return false;
                // MapNameToGUIDID returns an HRESULT; anything other than 0 (S_OK) means no
                // command was found, and nothing is posted.
                if (map.MapNameToGUIDID("Query.Execute", out var group, out var id) != 0) return false;
                object args = null;
                // PostExecCommand queues the command instead of running it now. It runs after the
                // current handler returns, with the caller's selection already in place, so true
                // means it was posted, not that the query ran.
                shell.PostExecCommand(ref group, id, 0, ref args);
                return true;
            }
            catch (Exception e) { Log.Error("Query.Execute", e); return false; }
        }

        public static void Outline()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = Commands.ActiveView(mustHaveFocus: true);
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }

            // One item per statement in the script; an empty result only sets a status message.
            var items = Refactor.Outline(view.TextSnapshot.GetText());
            if (items.Count == 0)
            {
                Log.Status("RalteRix Studio: the script has no statements");
                return;
            }
            FindingsWindow.Show("Script summary", items.Count + " statement" + (items.Count == 1 ? "" : "s") + ". Double-click one to go to it.", items, f => Navigate(view, f.Start, f.Length), true);
        }

        public static void InvalidObjects()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Needs a connected window rather than a text view. The method returns right after
            // starting the background work, and the list appears once the query finishes.
            var conn = SsmsConnection.ForActiveWindow();
            if (conn == null)
            {
                Log.Status("RalteRix Studio: open a connected query window first");
                return;
            }
            // When the window has no current database, the check runs against master.
            var db = conn.CurrentDatabase ?? "master";
            Log.Status("RalteRix Studio: looking for invalid objects in " + db + "...");

            ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
            {
                List<Finding> found;
                try
                {
                    // The query and reader run on a thread-pool thread so the UI stays responsive.
                    // The connection comes from conn.Connect(db) and is disposed before the task
                    // ends.
                    found = await System.Threading.Tasks.Task.Run(() =>
                    {
                        var results = new List<Finding>();
                        using (var connection = conn.Connect(db))
                        using (var command = connection.CreateCommand())
                        {
                            // sys.sql_expression_dependencies flags a dependency
                            // as ambiguous when it can't be resolved at save time,
                            // which is exactly the broken-reference case.
                            // Only names that resolve as SQL names, so column aliases
                            // ([Enabled], AS [Name]) don't masquerade as missing objects.
                            command.CommandText = @"
SELECT DISTINCT OBJECT_SCHEMA_NAME(d.referencing_id) AS SchemaName, OBJECT_NAME(d.referencing_id) AS ObjectName, o.type_desc,
       ISNULL(d.referenced_schema_name, '') AS MissingSchema, d.referenced_entity_name AS MissingName
FROM sys.sql_expression_dependencies d
JOIN sys.objects o ON o.object_id = d.referencing_id
WHERE d.referenced_id IS NULL AND d.is_ambiguous = 0 AND d.referenced_class = 1
  AND d.referenced_server_name IS NULL AND d.referenced_database_name IS NULL
  AND d.referenced_entity_name NOT LIKE '#%' AND d.referenced_entity_name NOT LIKE '@%'
  AND OBJECT_ID(QUOTENAME(ISNULL(d.referenced_schema_name, OBJECT_SCHEMA_NAME(d.referencing_id))) + '.' + QUOTENAME(d.referenced_entity_name)) IS NULL
  AND OBJECT_ID(QUOTENAME('dbo') + '.' + QUOTENAME(d.referenced_entity_name)) IS NULL
  AND TYPE_ID(d.referenced_entity_name) IS NULL
  AND NOT EXISTS (SELECT 1 FROM sys.synonyms s WHERE s.name = d.referenced_entity_name)
  AND o.is_ms_shipped = 0
ORDER BY 1, 2;";
                            // Besides unresolved same-database references, the WHERE clause drops
                            // temp tables and variables, names found under the referenced schema,
                            // the referencing object's schema or dbo, type names, any synonym of
                            // that name, and shipped system objects. The timeout counts seconds.
                            command.CommandTimeout = 120;
                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Column 3 is '' when the reference named no schema, so
                                    // dbo.Orders is reported with its schema and a bare Orders
                                    // without one.
                                    var missing = (reader.GetString(3).Length > 0 ? reader.GetString(3) + "." : "") + reader.GetString(4);
                                    var obj = reader.GetString(0) + "." + reader.GetString(1);
                                    // Keeps one finding per object: a further missing reference
                                    // from the same object is appended to its Detail, so
                                    // 'Procedure references missing dbo.A' becomes 'Procedure
                                    // references missing dbo.A, B'. Find scans the whole list, so
                                    // this holds whatever the row order.
                                    var existing = results.Find(f => f.Item == obj);
                                    if (existing != null) existing.Detail += ", " + missing;
                                    else results.Add(new Finding { Item = obj, Detail = TypeName(reader.GetString(2)) + " references missing " + missing });
                                }
                            }
                        }
                        return results;
                    });
                }
                catch (Exception e)
                {
                    // UI calls need the main thread, so the failure path switches before it logs
                    // and shows the notice. GetBaseException supplies the innermost exception's
                    // message.
                    await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                    Log.Error("Find invalid objects", e);
                    FindingsWindow.ShowNotice("Find invalid objects", "Couldn't check " + db + ": " + e.GetBaseException().Message);
                    return;
                }
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

                if (found.Count == 0)
                {
                    FindingsWindow.ShowNotice("Find invalid objects", "No procedures, views, functions or triggers in " + db + " reference objects that don't exist.");
                    return;
                }
                // A double-click splits Item at its first dot only, so 'dbo.Get.Orders' gives
                // schema 'dbo' and name 'Get.Orders'. Both are passed with conn and db to
                // Commands.ScriptObject.
                FindingsWindow.Show("Invalid objects in " + db, found.Count + " object" + (found.Count == 1 ? "" : "s") + " reference something that no longer exists. Double-click one to script it as ALTER.", found,
                    f => { var part = f.Item.Split(new[] { '.' }, 2); Commands.ScriptObject(conn, db, part[0], part[1]); }, false);
                Log.Status("RalteRix Studio: " + found.Count + " invalid object(s) in " + db);
            });
        }

        private static string TypeName(string typeDesc)
        {
            // Maps the type_desc value from sys.objects to a short label; unlisted types are
            // lowercased with spaces, so CHECK_CONSTRAINT reads 'check constraint'.
            switch (typeDesc)
            {
                case "SQL_STORED_PROCEDURE": return "Procedure";
                case "VIEW": return "View";
                case "SQL_TRIGGER": return "Trigger";
                case "SQL_SCALAR_FUNCTION":
                case "SQL_TABLE_VALUED_FUNCTION":
                case "SQL_INLINE_TABLE_VALUED_FUNCTION":
                    return "Function";
                default: return typeDesc.Replace('_', ' ').ToLowerInvariant();
            }
        }

        // ----- Helpers -----

        private static void Navigate(IWpfTextView view, int start, int length)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // A findings window can outlive the view it was built from; a closed view is ignored.
            if (view.IsClosed) return;
            var snapshot = view.TextSnapshot;
            // Offsets come from the text as it was when the command ran, and the buffer may have
            // changed since. With a 100-character snapshot, start 120 length 10 becomes start 100
            // length 0, and start 95 length 10 becomes length 5.
            start = Math.Min(start, snapshot.Length);
            length = Math.Min(length, snapshot.Length - start);
            var span = new Microsoft.VisualStudio.Text.SnapshotSpan(snapshot, start, length);
            view.Selection.Select(span, isReversed: false);
            // The caret moves to the start and the span is centered. Focus then returns from the
            // findings window to the editor, so typing continues there.
            view.Caret.MoveTo(span.Start);
            view.ViewScroller.EnsureSpanVisible(span, EnsureSpanVisibleOptions.AlwaysCenter);
            view.VisualElement.Focus();
        }
    }
}
