/*
 * Registers every menu command against one command set and wraps each handler in Safe, so a
 * failure is logged and reported on the status bar instead of escaping the menu dispatch. Most
 * handlers check Licensed before doing any work. The editor commands share one pattern: ActiveView
 * finds the focused WPF text view, the selection or the whole snapshot is read, a transform
 * computes replacements, and all replacements go into a single ITextEdit. Register must run first
 * because it stores the package in _package, which CasingOptions, FormatOptions and the uninstall
 * message boxes read. The scripting commands open a new connected query window through reflection
 * and fall back to the clipboard when that fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using RalteRix.Core;

namespace RalteRix.Vs
{
    internal static class Commands
    {
        /// <summary>
        /// Each CommandID below pairs this GUID with one of the ids that follow, and a menu item
        /// reaches its handler only when both values match what the menu declares.
        /// </summary>
        public static readonly Guid CommandSet = new Guid("9a1f6c2e-3b7d-4e58-a6c4-2d8e1f7b5c93");

        /// <summary>
        /// The ids are grouped by feature rather than numeric order, and together they fill every
        /// value from 0x0100 to 0x0119, so a new command needs a value outside that range.
        /// </summary>
        public const int FormatSql          = 0x0100;
        public const int RefreshSuggestions = 0x0101;
        public const int ShowOptions        = 0x0102;
        public const int ToggleSuggestions  = 0x0103;
        public const int LicenceCmd         = 0x0104;
        public const int UninstallCmd       = 0x0105;
        public const int AboutCmd           = 0x0106;

        public const int ExpandWildcardsCmd = 0x0107;
        public const int ScriptAsAlterCmd   = 0x0108;
        public const int AssistantCmd       = 0x0109;

        public const int RenameCmd          = 0x0115;
        public const int UnusedCmd          = 0x0116;
        public const int ExecStatementCmd   = 0x0117;
        public const int OutlineCmd         = 0x0118;
        public const int InvalidObjectsCmd  = 0x0119;

        public const int AskExplainCmd      = 0x0111;
        public const int AskOptimizeCmd     = 0x0112;
        public const int AskBugsCmd         = 0x0113;
        public const int AskErrorsCmd       = 0x0114;

        public const int CasingCmd          = 0x010A;
        public const int SemicolonsCmd      = 0x010B;
        public const int QualifyCmd         = 0x010C;
        public const int RemoveBracketsCmd  = 0x010D;
        public const int AddBracketsCmd     = 0x010E;
        public const int CommasCmd          = 0x010F;
        public const int QuotesCommasCmd    = 0x0110;

        /// <summary>
        /// Set only by Register and null until then, so CasingOptions, FormatOptions and
        /// UninstallRalteRix fail if they run before registration.
        /// </summary>
        private static RalteRixPackage _package;

        /// <summary>Destructive and generative commands require an active licence; vetting and the
        /// toggle stay free. Shows the licence window when unlicensed.</summary>
        internal static bool Licensed(string what)
        {
            // When licensed, this returns true without showing any UI. Otherwise the window
            // message is built from what (for example "Format SQL needs an active RalteRix Studio
            // licence."), and false tells the caller to skip its action.
            if (global::RalteRix.Licensing.Licensing.IsLicensed) return true;
            LicenseWindow.ShowWindow(what + " needs an active RalteRix Studio licence.");
            return false;
        }

        public static void Register(RalteRixPackage package, OleMenuCommandService service)
        {
            _package = package;
            // The first argument to Safe labels failures in the log, and the Licensed argument
            // labels the licence prompt, so the two strings can differ in wording or case.
            service.AddCommand(new MenuCommand((s, e) => Safe("Format SQL", () =>
            {
                if (Licensed("Format SQL")) Format();
            }), new CommandID(CommandSet, FormatSql)));
            service.AddCommand(new MenuCommand((s, e) => Safe("Refresh suggestions", () =>
            {
                if (Licensed("Refresh Suggestions")) Refresh();
            }), new CommandID(CommandSet, RefreshSuggestions)));
            // Licence, Uninstall and About have no licence check, so they stay usable when the
            // licence has expired.
            service.AddCommand(new MenuCommand((s, e) => Safe("Licence", () => LicenseWindow.ShowWindow(null)),
                                               new CommandID(CommandSet, LicenceCmd)));
            service.AddCommand(new MenuCommand((s, e) => Safe("Uninstall", UninstallRalteRix),
                                               new CommandID(CommandSet, UninstallCmd)));
            service.AddCommand(new MenuCommand((s, e) => Safe("About", AboutWindow.ShowWindow),
                                               new CommandID(CommandSet, AboutCmd)));
            service.AddCommand(new MenuCommand((s, e) => Safe("Expand wildcards", () =>
            {
                if (Licensed("Expand Wildcards")) ExpandWildcards();
            }), new CommandID(CommandSet, ExpandWildcardsCmd)));
            service.AddCommand(new MenuCommand((s, e) => Safe("Script object as ALTER", () =>
            {
                if (Licensed("Script Object as ALTER")) ScriptAsAlter();
            }), new CommandID(CommandSet, ScriptAsAlterCmd)));
            service.AddCommand(new MenuCommand((s, e) => package.ShowOptions(), new CommandID(CommandSet, ShowOptions)));

            // In this local helper, one name serves as both the failure label and the licence
            // prompt text.
            void AddLicensed(int id, string name, Action action)
                => service.AddCommand(new MenuCommand((s, e) => Safe(name, () => { if (Licensed(name)) action(); }), new CommandID(CommandSet, id)));
            // The RefactorCommands methods are passed as plain Actions and read the editor state
            // for themselves when they run.
            AddLicensed(RenameCmd,        "Rename alias or variable", RefactorCommands.Rename);
            AddLicensed(UnusedCmd,        "Find unused variables",    RefactorCommands.UnusedVariables);
            AddLicensed(ExecStatementCmd, "Execute current statement", RefactorCommands.ExecuteStatement);
            AddLicensed(OutlineCmd,       "Summarize script",          RefactorCommands.Outline);
            AddLicensed(InvalidObjectsCmd,"Find invalid objects",      RefactorCommands.InvalidObjects);

            /* Query assistant - runs against the working SQL. */
            void Ask(int id, string name, AssistantAction action)
                => service.AddCommand(new MenuCommand((s, e) => Safe(name, () =>
                    { if (Licensed("RalteRix Assistant")) package.ShowAssistant(c => c.RunAction(action)); }), new CommandID(CommandSet, id)));
            // All four assistant commands use the same licence prompt text; their own name only
            // appears in Safe's failure log. The work is handed to package.ShowAssistant with a
            // callback that calls RunAction with the chosen action.
            Ask(AskExplainCmd, "Explain query", AssistantAction.Explain);
            Ask(AskOptimizeCmd, "Optimize query", AssistantAction.Optimize);
            Ask(AskBugsCmd, "Find bugs", AssistantAction.FindBugs);
            Ask(AskErrorsCmd, "Explain errors", AssistantAction.ExplainErrors);

            /* Transforms - run on the selection (or the whole editor pane). */
            void Edit(int id, string name, Func<string, int, int, List<TextChange>> edit)
                => service.AddCommand(new MenuCommand((s, e) => Safe(name, () =>
                    { if (Licensed(name)) RunEdit(name, edit); }), new CommandID(CommandSet, id)));
            // The transforms receive the full buffer text plus the start and end of the range.
            // CasingOptions is read on every run, so an options change takes effect without
            // registering again.
            Edit(CasingCmd,         "Apply Casing",
                (t, a, b) => RalteRix.Core.CodeEdits.ApplyCasing(t, a, b, CasingOptions()));
            Edit(SemicolonsCmd,     "Insert Semicolons", RalteRix.Core.CodeEdits.InsertSemicolons);
            // Metadata for the active window's connection is looked up on each run, not at
            // registration time.
            Edit(QualifyCmd,        "Qualify Object Names",
                (t, a, b) => RalteRix.Core.CodeEdits.QualifyObjectNames(t, a, b,
                    MetadataService.For(SsmsConnection.ForActiveWindow())));
            Edit(RemoveBracketsCmd, "Remove Square Brackets", RalteRix.Core.CodeEdits.RemoveBrackets);
            Edit(AddBracketsCmd,    "Add Square Brackets", RalteRix.Core.CodeEdits.AddBrackets);
            // These two commands use RunBlockEdit because their transforms map text to text rather
            // than returning positioned changes.
            service.AddCommand(new MenuCommand((s, e) => Safe("Add Commas", () =>
            {
                if (Licensed("Add Commas")) RunBlockEdit("Add Commas", RalteRix.Core.CodeEdits.AddCommas);
            }), new CommandID(CommandSet, CommasCmd)));
            service.AddCommand(new MenuCommand((s, e) => Safe("Add Quotes and Commas", () =>
            {
                if (Licensed("Add Quotes and Commas")) RunBlockEdit("Add Quotes and Commas", RalteRix.Core.CodeEdits.AddQuotesAndCommas);
            }), new CommandID(CommandSet, QuotesCommasCmd)));

            service.AddCommand(new MenuCommand(
                (s, e) => Safe("RalteRix Assistant", () =>
                {
                    if (Licensed("RalteRix Assistant")) package.ShowAssistant();
                }),
                new CommandID(CommandSet, AssistantCmd)));

            /* The check state of this command is read off the current settings right before the
               menu is drawn (BeforeQueryStatus), so it always shows the truth. */
            var toggle = new OleMenuCommand((s, e) =>
            {
                // The in-memory setting is flipped first, and the options page is then copied from
                // it, so both hold the same value before SsmsIntelliSense.Sync runs.
                RalteRixSettings.Current.Enabled = !RalteRixSettings.Current.Enabled;
                /* Saving the page itself also keeps the Tools > Options checkbox in sync. */
                var opts = (OptionsPage)package.GetDialogPage(typeof(OptionsPage));
                opts.Enabled = RalteRixSettings.Current.Enabled;
                opts.SaveSettingsToStorage();
                SsmsIntelliSense.Sync();
                Log.Status("RalteRix Studio suggestions " + (RalteRixSettings.Current.Enabled ? "enabled" : "disabled"));
            }, new CommandID(CommandSet, ToggleSuggestions));
            toggle.BeforeQueryStatus += (s, e) => ((OleMenuCommand)s).Checked = RalteRixSettings.Current.Enabled;
            service.AddCommand(toggle);
        }

        /// <summary>Removes RalteRix Studio from SSMS. The installer's Uninstall.exe is the single
        /// source of truth - it lets the user choose whether to keep the licence, and SSMS must be
        /// closed for files under Extensions to be deletable. We close it for them; the uninstaller
        /// then waits for it to exit before removing anything.</summary>
        private static void UninstallRalteRix()
        {
            // Order matters here: find the uninstaller, confirm, launch it elevated, and only then
            // ask the shell to exit. Any early return leaves the program running with nothing
            // removed.
            ThreadHelper.ThrowIfNotOnUIThread();

            string uninstaller = FindUninstaller();
            if (uninstaller == null)
            {
                VsShellUtilities.ShowMessageBox(_package,
                    "RalteRix Studio was not installed with its setup program, so there is "
                  + "no uninstaller on this computer.\n\n"
                  + "Close SSMS and run install.ps1 -Uninstall from the project folder instead.",
                    "Uninstall RalteRix Studio", OLEMSGICON.OLEMSGICON_INFO, OLEMSGBUTTON.OLEMSGBUTTON_OK,
                    OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                return;
            }

            // The default button is the second one (No), so pressing Enter on this prompt does not
            // start an uninstall.
            if (VsShellUtilities.ShowMessageBox(_package,
                    "Uninstall RalteRix Studio from SQL Server Management Studio?\n\n"
                  + "SSMS will close so RalteRix Studio can be removed; you will be asked to "
                  + "save any open queries first. The uninstaller then lets you choose whether "
                  + "to keep your licence key.",
                    "Uninstall RalteRix Studio", OLEMSGICON.OLEMSGICON_QUERY, OLEMSGBUTTON.OLEMSGBUTTON_YESNO,
                    OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_SECOND) != 6 /* IDYES */)
                return;

            try
            {
                // The runas verb is honoured only when UseShellExecute is true. A Win32Exception
                // other than the cancelled elevation propagates to Safe, which logs "Uninstall
                // failed".
                Process.Start(new ProcessStartInfo(uninstaller, "/uninstall")
                {
                    UseShellExecute = true,
                    Verb = "runas",                 /* everything it removes needs elevation */
                });
            }
            catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1223)
            {
                return;                             /* UAC declined - relaunch when ready */
            }
            Log.Write("Uninstaller started: " + uninstaller);

            try
            {
                // If the shell service is unavailable, shell is null, so the uninstaller runs
                // while the program stays open.
                var shell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                Guid cmdSet = VSConstants.GUID_VSStandardCommandSet97;
                object tryToClose = null;
                // PostExecCommand queues the Exit command instead of running it inline, so this
                // handler returns before shutdown begins. The shell's normal exit path is what
                // asks the user to save open queries.
                shell?.PostExecCommand(ref cmdSet, (uint)VSConstants.VSStd97CmdID.Exit, 0, ref tryToClose);
            }
            catch (Exception ex)
            {
                Log.Error("Closing SSMS", ex);
            }
        }

        /// <summary>
        /// The registry is tried first, then the Program Files folder. The result is null only when
        /// neither location has an Uninstall.exe on disk.
        /// </summary>
        private static string FindUninstaller()
        {
            try
            {
                // The 64-bit registry view is opened explicitly, so a 32-bit process reads the
                // native Uninstall key rather than the redirected WOW6432Node copy.
                using (var view = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = view.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\RalteRix"))
                {
                    string loc = key?.GetValue("InstallLocation") as string;
                    // The path is returned only when the file exists, so a stale registry entry
                    // falls through to the folder check below.
                    if (!string.IsNullOrEmpty(loc) && File.Exists(Path.Combine(loc, "Uninstall.exe")))
                        return Path.Combine(loc, "Uninstall.exe");
                }
            }
            catch { /* registry unavailable - fall back to the known folder */ }

            // Under a 32-bit process, ProgramW6432 names the 64-bit Program Files folder.
            // SpecialFolder.ProgramFiles is used only when that variable is absent.
            string guess = Path.Combine(Environment.GetEnvironmentVariable("ProgramW6432")
                                        ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                        "RalteRix", "Uninstall.exe");
            return File.Exists(guess) ? guess : null;
        }

        /// <summary>
        /// Every exception is caught. The full detail goes to the output log, and a short pointer
        /// to that log goes to the status bar.
        /// </summary>
        private static void Safe(string name, Action action)
        {
            try { action(); }
            catch (Exception ex)
            {
                Log.Error(name + " failed", ex);
                Log.Status("RalteRix Studio: " + name + " failed - see Output > RalteRix Studio");
            }
        }

        /// <summary>
        /// This returns null when the text manager service is missing, when GetActiveView returns a
        /// non-zero HRESULT, or when no view comes back. Otherwise the legacy IVsTextView is
        /// converted to its WPF view through the editor adapters.
        /// </summary>
        internal static IWpfTextView ActiveView(bool mustHaveFocus = true)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var textManager = (IVsTextManager)Package.GetGlobalService(typeof(SVsTextManager));
            if (textManager == null || textManager.GetActiveView(mustHaveFocus ? 1 : 0, null, out IVsTextView vsView) != 0
                || vsView == null)
                return null;
            var model = (IComponentModel)Package.GetGlobalService(typeof(SComponentModel));
            return model?.GetService<IVsEditorAdaptersFactoryService>()?.GetWpfTextView(vsView);
        }

        /// <summary>
        /// Keywords and functions share one case, taken from FormatUppercase, while data types
        /// follow their own checkbox. With FormatUppercase off and LowercaseDataTypes off, keywords
        /// become lower case and data types upper case.
        /// </summary>
        private static CasingOptions CasingOptions()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var opts = (OptionsPage)_package.GetDialogPage(typeof(OptionsPage));
            var kw = opts.FormatUppercase ? WordCase.Upper : WordCase.Lower;
            return new CasingOptions
            {
                Keywords = kw,
                Functions = kw,
                /* The toggle's name suggests uppercase by default; the checkbox flips types to lower. */
                DataTypes = opts.LowercaseDataTypes ? WordCase.Lower : WordCase.Upper,
            };
        }

        /// <summary>Runs a text transform over the selection, or the whole pane when nothing is
        /// selected, and applies the resulting edits as one undoable transaction.</summary>
        private static void RunEdit(string name, Func<string, int, int, List<TextChange>> edit)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = ActiveView();
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }

            ITextSnapshot snapshot = view.TextSnapshot;
            ITextSelection sel = view.Selection;
            // An empty selection, or one with several spans such as a box selection, falls back to
            // the whole buffer.
            int start = 0, end = snapshot.Length;
            if (!sel.IsEmpty && sel.SelectedSpans.Count == 1)
            {
                start = sel.SelectedSpans[0].Start;
                end = sel.SelectedSpans[0].End;
            }

            List<TextChange> changes;
            // The transform sees the whole text, not just the selection, so it can use context
            // outside the range, and its change positions are offsets into the whole snapshot.
            // Only InvalidOperationException is handled here; other exceptions reach Safe.
            try { changes = edit(snapshot.GetText(), start, end); }
            catch (InvalidOperationException ex)        /* e.g. a script with parse errors */
            { Log.Status("RalteRix Studio: " + ex.Message); Log.Write(name + ": " + ex.Message); return; }

            if (changes.Count == 0) { Log.Status("RalteRix Studio: " + name + " - nothing to change"); return; }

            // Every change is applied through one ITextEdit whose positions all refer to the
            // snapshot it was created from. Earlier replacements therefore do not shift later
            // ones, and the whole run is a single undo step.
            using (ITextEdit te = view.TextBuffer.CreateEdit())
            {
                foreach (var ch in changes) te.Replace(ch.Start, ch.Length, ch.Text);
                te.Apply();
            }
            // A count of 1 reports "1 change" and a count of 3 reports "3 changes".
            Log.Status("RalteRix Studio: " + name + " - "
                       + changes.Count + " change" + (changes.Count == 1 ? "" : "s"));
        }

        /// <summary>The "blocks" family works a whole block: the selection (widened to the start of
        /// its first line so the code's own line layout survives) or, with nothing selected, the
        /// entire pane.</summary>
        private static void RunBlockEdit(string name, Func<string, string> edit)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = ActiveView();
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }

            ITextSnapshot snapshot = view.TextSnapshot;
            ITextSelection sel = view.Selection;
            // For example, a selection starting at column 8 of a line becomes a span starting at
            // column 0 of that line, so the transform also sees that line's indentation. The end
            // of the selection is kept as it is.
            SnapshotSpan span = (!sel.IsEmpty && sel.SelectedSpans.Count == 1)
                ? new SnapshotSpan(sel.SelectedSpans[0].Start.GetContainingLine().Start,
                                   sel.SelectedSpans[0].End)
                : new SnapshotSpan(snapshot, 0, snapshot.Length);

            string text = span.GetText();
            string replaced = edit(text);
            // When the result equals the input string, no edit is created, so nothing is added to
            // the undo stack.
            if (replaced == text) { Log.Status("RalteRix Studio: " + name + " - nothing to change"); return; }

            using (ITextEdit te = view.TextBuffer.CreateEdit())
            {
                // The whole span is replaced in one piece, so a single undo restores the original
                // block.
                te.Replace(span.Span, replaced);
                te.Apply();
            }
            Log.Status("RalteRix Studio: " + name + " - done");
        }

        private static void ExpandWildcards()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = ActiveView();
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }

            ITextSnapshot snapshot = view.TextSnapshot;
            ITextSelection sel = view.Selection;
            int start = 0, end = snapshot.Length;
            if (!sel.IsEmpty && sel.SelectedSpans.Count == 1)
            {
                start = sel.SelectedSpans[0].Start;
                end = sel.SelectedSpans[0].End;
            }
            /* Each column is rebuilt on its own line - keep the script's own line ending. */
            string newLineText = snapshot.Lines.FirstOrDefault()?.GetLineBreakText();
            if (string.IsNullOrEmpty(newLineText)) newLineText = "\r\n";

            // The engine is built on every run from the active window's metadata and the current
            // settings. The message below treats an empty result as either no SELECT * or table
            // metadata that is still loading.
            var engine = new CompletionEngine(MetadataService.For(SsmsConnection.ForActiveWindow()), RalteRixSettings.Current);
            var edits = engine.ExpandAllWildcards(snapshot.GetText(), start, end, newLineText);
            if (edits.Count == 0) { Log.Status("RalteRix Studio: no SELECT * to expand (or its tables are still loading)"); return; }

            using (ITextEdit te = view.TextBuffer.CreateEdit())
            {
                foreach (var e in edits) te.Replace(e.Start, e.Length, e.Text);
                te.Apply();
            }
            Log.Status("RalteRix Studio: expanded " + edits.Count + " wildcard" + (edits.Count == 1 ? "" : "s"));
        }

        private static void ScriptAsAlter()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = ActiveView();
            // Unlike the other commands, this one returns without any status message when no query
            // window is active.
            if (view == null) return;
            var conn = SsmsConnection.ForActiveWindow();
            IMetadataProvider provider = MetadataService.For(conn);
            if (provider == null) { Log.Status("RalteRix Studio: connect the query window first"); return; }

            // The object is resolved at the caret position within the full text. Null means the
            // caret is not on a name the provider can resolve.
            var hover = ObjectResolver.Resolve(view.TextSnapshot.GetText(), view.Caret.Position.BufferPosition.Position, provider);
            if (hover == null) { Log.Status("RalteRix Studio: put the cursor on a procedure, view, function or table name"); return; }

            DbObject obj = hover.Object.Target;
            string db = hover.Database.Name;

            // A table's DDL is built locally by ScriptBuilder. Every other kind of object has its
            // definition loaded from the server.
            if (obj.Kind == ObjectKind.Table)
            {   /* A table has no CREATE/ALTER - script its current DDL instead. */
                OpenScript(conn, db, obj, "-- Tables can't be altered as a whole; this is the table's current definition.\r\n"
                                          + ScriptBuilder.CreateTable(obj));
                return;
            }
            ScriptObject(conn, db, obj.Schema, obj.Name);
        }

        /// <summary>Script an object's definition as an editable ALTER in a new query window.</summary>
        internal static void ScriptObject(SsmsConnection conn, string db, string schema, string name)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            string def;
            // The connection opens on db, is disposed as soon as the definition has been read, and
            // runs synchronously on the UI thread. A null definition produces a status message and
            // no window.
            using (System.Data.IDbConnection sql = conn.Connect(db))
                def = MetadataReader.LoadDefinition(sql, db, schema, name, 15);
            if (def == null)
            { Log.Status("RalteRix Studio: " + schema + "." + name + " has no readable definition (encrypted?)"); return; }

            // This DbObject carries only the schema and name, which OpenScript uses for its status
            // message.
            OpenScript(conn, db, new DbObject { Schema = schema, Name = name }, AlterScript.FromDefinition(def));
        }

        private static void OpenScript(SsmsConnection conn, string db, DbObject obj, string script)
        {
            // For a database Sales, the text is "USE " plus QuoteIfNeeded("Sales"), then ";", a GO
            // line, a blank line, the script and a closing GO line. Trailing whitespace is trimmed
            // from the script, so exactly one line break comes before the final GO.
            string text = "USE " + SqlLexer.QuoteIfNeeded(db) + ";\r\n" + "GO\r\n\r\n" + script.TrimEnd() + "\r\nGO\r\n";
            if (!OpenQueryWindow(conn, text))
            {
                // When the copy fails too, the error is logged and the status says so.
                try { System.Windows.Clipboard.SetText(text); }
                catch (Exception ex) { Log.Error("Copying the script", ex); Log.Status("RalteRix Studio: couldn't open a new query window or copy the script"); return; }
                Log.Status("RalteRix Studio: couldn't open a new query window; the script is on the clipboard");
                return;
            }
            Log.Status("RalteRix Studio: scripted " + obj.Schema + "." + obj.Name + " as ALTER");
        }

        /// <summary>Opens a new SQL editor window already connected to the active window's server and
        /// primed with <paramref name="text"/> (empty = blank). SSMS's ScriptFactory is internal but
        /// reachable by reflection.</summary>
        internal static bool OpenQueryWindow(SsmsConnection conn, string text)
        {
            // Any exception in this method is logged and turned into false, so callers only ever
            // see success or failure.
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                Type serviceCache = null, scriptTypeType = null;
                // Both types are looked up by full name across the loaded, non-dynamic assemblies,
                // and the ?? keeps the first match for each.
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic) continue;
                    serviceCache = serviceCache ?? asm.GetType("Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache", false);
                    scriptTypeType = scriptTypeType ?? asm.GetType("Microsoft.SqlServer.Management.UI.VSIntegration.Editors.ScriptType", false);
                }
                // ScriptFactory is looked up as a static property, whether public or not.
                object factory = serviceCache?.GetProperty("ScriptFactory",
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                    ?.GetValue(null);
                // If the factory, the ScriptType enum or the connection's UiConnection is missing,
                // this returns false and the caller falls back to the clipboard.
                if (factory == null || scriptTypeType == null || conn?.UiConnection == null) return false;

                object sqlType = Enum.Parse(scriptTypeType, "Sql");
                // The method is searched on the factory's interfaces and on its concrete type. It
                // must be named CreateNewBlankScript, take three parameters, and have a second
                // parameter that accepts this connection object.
                var newScript = factory.GetType().GetInterfaces().Concat(new[] { factory.GetType() })
                    .SelectMany(t => t.GetMethods())
                    .FirstOrDefault(m => m.Name == "CreateNewBlankScript" && m.GetParameters().Length == 3
                                         && m.GetParameters()[1].ParameterType.IsInstanceOfType(conn.UiConnection));
                if (newScript == null) return false;

                // The script type comes first, then the connection, and the third argument is
                // passed as null.
                newScript.Invoke(factory, new object[] { sqlType, conn.UiConnection, null });

                // This relies on the new window being the active view once Invoke returns;
                // otherwise false is returned.
                IWpfTextView v = ActiveView();
                if (v == null) return false;
                using (ITextEdit te = v.TextBuffer.CreateEdit()) { te.Insert(0, text); te.Apply(); }
                // After the text is inserted, the caret is placed at offset 0 of the new buffer.
                v.Caret.MoveTo(new SnapshotPoint(v.TextSnapshot, 0));
                return true;
            }
            catch (Exception ex) { Log.Error("Opening a query window", ex); return false; }
        }

        /// <summary>
        /// With no active connection, the whole metadata cache is cleared. With one, the
        /// server-level data and then the current database are refreshed, each given conn.Connect
        /// for opening its connections.
        /// </summary>
        private static void Refresh()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var conn = SsmsConnection.ForActiveWindow();
            if (conn == null)
            {
                MetadataService.Cache.Clear();
                Log.Status("RalteRix Studio: cache cleared (no active connection)");
                return;
            }
            MetadataService.Cache.RefreshServer(conn.ServerKey, conn.Connect);
            if (conn.CurrentDatabase != null)
            {
                /* Don't show "refresh complete" immediately - the database list and the
                   current database's objects are loaded asynchronously. */
                MetadataService.Cache.Refresh(conn.ServerKey, conn.CurrentDatabase, conn.Connect);
            }
            // The status bar says "refreshing" rather than "done" because the loads above continue
            // in the background.
            Log.Status("RalteRix Studio: refreshing suggestions for " + conn.ServerName + "...");
            Log.Write("Refresh requested for " + conn.ServerName + " / " + conn.CurrentDatabase);
        }

        /// <summary>
        /// The indent size is clamped to at least 1, so a setting of 0 or -2 becomes 1.
        /// </summary>
        internal static SqlFormatOptions FormatOptions()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var opts = (OptionsPage)_package.GetDialogPage(typeof(OptionsPage));
            return new SqlFormatOptions
            {
                IndentSize = Math.Max(1, opts.IndentSize),
                UppercaseKeywords = opts.FormatUppercase,
                ListItemsOnNewLines = opts.FormatMultilineSelect,
                AndOrOnNewLines = opts.FormatAndOrOnNewLines,
            };
        }

        private static void Format()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var view = ActiveView();
            if (view == null) { Log.Status("RalteRix Studio: open a query window to format"); return; }

            ITextSelection sel = view.Selection;
            // An empty or multi-span selection formats the whole buffer. Otherwise the single
            // selected span is used exactly as selected, with no widening.
            SnapshotSpan span = (sel.IsEmpty || sel.SelectedSpans.Count != 1)
                ? new SnapshotSpan(view.TextSnapshot, 0, view.TextSnapshot.Length)
                : sel.SelectedSpans[0];
            string text = span.GetText();
            // Whitespace-only text returns silently, without a status message.
            if (string.IsNullOrWhiteSpace(text)) return;

            SqlFormatOptions opts = FormatOptions();
            /* A selection with only whitespace before it on its line is treated as a block: the code
               is formatted from column 0 and the block's own indentation is put back afterwards. */
            string indent = "";
            // Example with the line "    SELECT a FROM t": a selection starting at column 4 gives
            // before "    " and indent "    ". A selection starting at column 0 gives before ""
            // plus the selection's own leading "    ". Any non-whitespace before the selection
            // leaves indent empty.
            if (!sel.IsEmpty)
            {
                ITextSnapshotLine firstLine = span.Start.GetContainingLine();
                string before = view.TextSnapshot.GetText(firstLine.Start, span.Start - firstLine.Start);
                if (before.Trim().Length == 0)
                    indent = before + text.Substring(0, text.Length - text.TrimStart(' ', '\t').Length);
            }

            string formatted;
            try
            {
                /* An unformattable script is left as it is and the status bar says so. */
                formatted = SqlLayoutFormatter.Format(text.TrimStart(' ', '\t'), opts);
            }
            catch (Exception ex)
            {
                Log.Status("RalteRix Studio: " + ex.Message);
                Log.Write("Format SQL: " + ex.Message);
                return;
            }

            if (indent.Length > 0)
            {
                // The formatter's output decides the line ending: any CRLF in it means the text is
                // split on CRLF, otherwise on LF.
                string nl = formatted.Contains("\r\n") ? "\r\n" : "\n";
                string[] lines = formatted.Split(new[] { nl }, StringSplitOptions.None);
                /* Every line but the first gets the block's indentation added. */
                formatted = string.Join(nl, lines.Select((l, i) => i == 0 || l.Length == 0 ? l : indent + l));
                // When the selection began at column 0, its own leading whitespace was stripped
                // and is about to be replaced, so the first line needs the indent too. Otherwise
                // the whitespace before the selection stays in the buffer.
                if (span.Start.GetContainingLine().Start == span.Start) formatted = indent + formatted;
            }
            /* A selection that didn't end in a line break doesn't get one added. */
            if (!sel.IsEmpty && !text.EndsWith("\n") && formatted.EndsWith("\n"))
                formatted = formatted.TrimEnd('\r', '\n');

            // The comparison is made after the indentation and line-break adjustments, so
            // unchanged text is never written back.
            if (formatted == text) { Log.Status("RalteRix Studio: already formatted"); return; }

            using (ITextEdit te = view.TextBuffer.CreateEdit())
            {
                // The span is replaced in one edit, which a single undo restores.
                te.Replace(span.Span, formatted);
                te.Apply();
            }
            Log.Status("RalteRix Studio: formatted");
        }
    }
}
