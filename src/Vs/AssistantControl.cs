/*
 * Stores one assistant API key per provider as files under the user's local application data
 * folder, encrypted with DPAPI in current-user scope, and declares the tool window pane that hosts
 * the assistant control. Load turns a missing, empty or undecryptable file into null, and HasKey
 * builds on it. Save and Delete work on the same per-provider path. AssistantControl is the
 * window's content: it joins the conversation, the HTTP client, the key store, the active query
 * window's connection and metadata, the SQL runner and the saved chats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using RalteRix.Core;
using RalteRix.Ui;

namespace RalteRix.Vs
{
    /// <summary>
    /// Persists the Assistant API key with DPAPI for the current Windows user, under the local
    /// application data folder.
    /// </summary>
    internal static class AssistantKeyStore
    {
        /// <summary>
        /// Protect and Unprotect must be given the same entropy bytes. Files written with different
        /// bytes fail to decrypt, and Load then logs the error and returns null.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("RalteRix Studio Assistant");

        // Each provider keeps its own key file, so switching provider never overwrites the other one's.
        private static string FilePath(AssistantProvider p) => System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "RalteRix",
            p == AssistantProvider.OpenAI ? "assistant-openai.key" : "assistant.key");

        /// <summary>
        /// True only when Load yields a non-empty trimmed key, so a corrupt file or one written by
        /// another Windows user counts as no key.
        /// </summary>
        public static bool HasKey(AssistantProvider p) => !String.IsNullOrEmpty(Load(p));

        public static string Load(AssistantProvider p)
        {
            try
            {
                var path = FilePath(p);
                if (!File.Exists(path)) return null;
                // CurrentUser scope ties the blob to the Windows account that wrote it. Decrypting
                // under another account throws, and the catch below handles it.
                var plain = ProtectedData.Unprotect(File.ReadAllBytes(path), Entropy, DataProtectionScope.CurrentUser);
                var key = Encoding.UTF8.GetString(plain).Trim();
                return key.Length == 0 ? null : key;
            }
            catch (Exception ex)
            {
                Log.Error("Reading the Assistant API key", ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike Load and Delete, Save catches nothing, so I/O and encryption errors reach the
        /// caller. The key is trimmed before encryption, matching the trim in Load.
        /// </summary>
        public static void Save(AssistantProvider p, string key)
        {
            var path = FilePath(p);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var blob = ProtectedData.Protect(Encoding.UTF8.GetBytes(key.Trim()), Entropy, DataProtectionScope.CurrentUser);
            File.WriteAllBytes(path, blob);
        }

        public static void Delete(AssistantProvider p)
        {
            try { var path = FilePath(p); if (File.Exists(path)) File.Delete(path); }
            catch (Exception ex) { Log.Error("Removing the Assistant API key", ex); }
        }

        /// <summary>
        /// Keys of 12 characters or fewer show only a fixed mask. Longer keys keep the first 7 and
        /// last 4 characters, so a 20-character key shows 11 of them around an ellipsis. The length
        /// check also keeps both Substring calls in range.
        /// </summary>
        public static string Masked(string key)
        {
            if (String.IsNullOrEmpty(key)) return "";
            if (key.Length <= 12) return "••••";
            return key.Substring(0, 7) + "…" + key.Substring(key.Length - 4);
        }
    }

    /// <summary>Tool window hosting the assistant pane.</summary>
    [Guid("6f2c9e14-5a7b-4d38-b1e6-3c8a0d4f7e29")]
    public sealed class AssistantToolWindow : ToolWindowPane
    {
        /// <summary>
        /// The Guid attribute identifies this pane type to the shell when the tool window is
        /// created.
        /// </summary>
        public AssistantToolWindow() : base(null)
        {
            Caption = "RalteRix Assistant";
            Content = new AssistantControl();
        }
    }

    /// <summary>
    /// Content of the Assistant tool window: the API key, a transcript, a question box with Send
    /// and Stop, saved chats and export. Each question goes to AssistantConversation over
    /// AssistantHttp with the active query window's connection, metadata and editor text; SQL the
    /// Assistant or the user runs passes a permission card first and runs through QueryRunner.
    /// </summary>
    public sealed class AssistantControl : UserControl
    {
        /// <summary>The control of the open Assistant window, null until one is created.</summary>
        public static AssistantControl Current { get; private set; }

        private const string You = "You", Answer = "ralterix", Result = "Result";

        /// <summary>%LocalAppData%\RalteRix\Chats, beside the extension's other files.</summary>
        private static readonly string ChatsFolder = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalteRix", "Chats");

        private readonly AssistantConversation _conversation = new AssistantConversation();
        private ChatRecord _chat = new ChatRecord();
        /// <summary>Set while a question or a run is in progress; Stop cancels it.</summary>
        private CancellationTokenSource _cts;
        /// <summary>The query window (its text view) whose non-destructive runs no longer ask.</summary>
        private object _allowedView;
        private bool _listingChats;

        private readonly StackPanel _transcript = new StackPanel { Margin = new Thickness(14, 10, 14, 10) };
        private readonly ScrollViewer _scroll;
        private readonly ContentControl _keyArea = new ContentControl();
        private readonly ComboBox _chats = new ComboBox { MinWidth = 160 };
        private readonly TextBox _question = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, MinHeight = 54,
                                                           MaxHeight = 160, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly Button _send, _stop;
        private readonly TextBlock _activity = U.Muted("", 11.5);
        private readonly TextBlock _usage = U.Muted("", 11.5);

        public AssistantControl()
        {
            Current = this;
            Theme.Load(Resources);
            SetResourceReference(BackgroundProperty, "Bg");
            SetResourceReference(FontFamilyProperty, "UiFont");

            _send = U.Btn("Send", "PrimaryButton", Send, G.Play);
            _stop = U.Btn("Stop", "SecondaryButton", () => _cts?.Cancel(), G.Cancel);
            _stop.IsEnabled = false;
            // Ctrl+Enter sends; Enter alone starts a new line.
            _question.KeyDown += (s, e) => { if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.Control) { e.Handled = true; Send(); } };
            _chats.SelectionChanged += (s, e) =>
            {
                if (!_listingChats && (_chats.SelectedItem as ComboBoxItem)?.Tag is ChatRecord c) Open(c);
            };

            var root = new DockPanel();
            var head = new DockPanel { Margin = new Thickness(14, 10, 14, 6) };
            var tools = U.H(6, _chats, U.Btn("New chat", "GhostButton", NewChat, G.Doc), U.Btn("Export", "GhostButton", Export, G.Export));
            DockPanel.SetDock(tools, Dock.Right);
            head.Children.Add(tools);
            head.Children.Add(U.H(8, U.Icon(G.Sparkle, 16, "Accent"), U.H3("RalteRix Assistant")));
            DockPanel.SetDock(head, Dock.Top);
            root.Children.Add(head);
            _keyArea.Margin = new Thickness(14, 0, 14, 6);
            DockPanel.SetDock(_keyArea, Dock.Top);
            root.Children.Add(_keyArea);

            var bottom = U.V(6, _question, U.H(8, _send, _stop, _activity), _usage);
            bottom.Margin = new Thickness(14, 6, 14, 12);
            DockPanel.SetDock(bottom, Dock.Bottom);
            root.Children.Add(bottom);
            _scroll = U.Scroll(_transcript);
            root.Children.Add(_scroll);
            Content = root;

            ShowKey();
            ListChats();
        }

        private static OptionsPage Options => (OptionsPage)RalteRixPackage.Instance.GetDialogPage(typeof(OptionsPage));

        /// <summary>"Rows shown per result", at least one.</summary>
        private static int MaxRows => Math.Max(1, Options.AssistantMaxRows);

        // ----- API key -----

        /// <summary>Shows the chosen provider's key masked with Remove, or a box to enter and save one.</summary>
        private void ShowKey()
        {
            AssistantProvider p = Options.AssistantProvider;
            string key = AssistantKeyStore.Load(p);
            if (key != null)
            {
                _keyArea.Content = U.H(8, U.Muted(p + " API key " + AssistantKeyStore.Masked(key)),
                    U.Btn("Remove", "GhostButton", () => { AssistantKeyStore.Delete(p); ShowKey(); }, G.Trash));
                return;
            }
            var box = new PasswordBox { MinWidth = 260 };
            var save = U.Btn("Save key", "PrimaryButton", () =>
            {
                if (box.Password.Trim().Length == 0) return;
                try { AssistantKeyStore.Save(p, box.Password); }
                catch (Exception ex) { Log.Error("Saving the Assistant API key", ex); }
                ShowKey();
            }, G.Key);
            _keyArea.Content = U.Field("Your " + p + " API key", U.H(8, box, save),
                "Claude keys come from console.anthropic.com, OpenAI keys from platform.openai.com. The key is kept encrypted for your Windows account.");
        }

        // ----- Asking -----

        private void Send()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            string question = _question.Text.Trim();
            if (question.Length == 0 || _cts != null || !Commands.Licensed("RalteRix Assistant")) return;
            _question.Text = "";
            _ = AskAsync(question, null);
        }

        /// <summary>Asks the action's question about the editor's selection, or its whole text.</summary>
        internal void RunAction(AssistantAction action)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_cts != null || !Commands.Licensed("RalteRix Assistant")) return;
            string question = action == AssistantAction.Explain ? "Explain what this query does."
                : action == AssistantAction.Optimize ? "How can this query be made faster? Use the estimated plan below."
                : action == AssistantAction.FindBugs ? "Find the bugs in this query."
                : "Explain the errors below and how to fix them.";
            _ = AskAsync(question, action);
        }

        private async Task AskAsync(string question, AssistantAction? action)
        {
            OptionsPage o = Options;
            string key = AssistantKeyStore.Load(o.AssistantProvider);
            if (key == null)
            {
                // The provider may have changed in the options since the key area was drawn.
                ShowKey();
                _transcript.Children.Add(U.Notice(G.Key, "Enter your " + o.AssistantProvider + " API key above first.", "Warning"));
                return;
            }
            // A provider change clears the conversation; the chat on screen is seeded back into it.
            if (_conversation.Provider != o.AssistantProvider) { _conversation.Provider = o.AssistantProvider; _conversation.Seed(_chat.Entries); }
            _conversation.Model = o.AssistantProvider == AssistantProvider.OpenAI ? o.AssistantOpenAIModel : o.AssistantModel;
            _conversation.ReasoningEffort = o.AssistantSpeed == AssistantSpeed.Fast ? "low" : o.AssistantSpeed == AssistantSpeed.Thorough ? "high" : "medium";

            _cts = new CancellationTokenSource();
            CancellationToken ct = _cts.Token;
            Busy(true);
            bool asked = false;
            try
            {
                IWpfTextView view = Commands.ActiveView(false);
                SsmsConnection conn = SsmsConnection.ForActiveWindow();
                AssistantContext ctx = Context(o, view, conn, action != null || o.AssistantIncludeEditor);
                if (action != null && string.IsNullOrWhiteSpace(ctx.EditorText)) { Log.Status("RalteRix Studio: open a query window with SQL first"); return; }

                if (_chat.Title == null) { _chat.Title = ChatHistory.TitleFrom(question); _chat.Server = ctx.Server; _chat.Database = ctx.Database; }
                AddEntry(new ChatEntry { Role = You, Text = action != null ? question + "\n\n" + ctx.EditorText : question });
                asked = true;
                var streamed = U.Txt("", 13);
                _transcript.Children.Add(streamed);
                if (conn != null && (action == AssistantAction.ExplainErrors || action == AssistantAction.Optimize))
                {
                    string sql = ctx.EditorText, db = ctx.Database;
                    ctx.Attachment = await Task.Run(() => Inspect(action.Value, conn, db, sql), ct);
                }
                string reply;
                using (var http = new AssistantHttp(o.AssistantProvider, key))
                    reply = await _conversation.SendAsync(question, ctx, http.PostAsync,
                        text => Dispatcher.BeginInvoke(new Action(() => _activity.Text = text)), ct, http.StreamAsync,
                        chunk => Dispatcher.BeginInvoke(new Action(() => { streamed.Text += chunk; _scroll.ScrollToEnd(); })));
                _transcript.Children.Remove(streamed);
                AddEntry(new ChatEntry { Role = Answer, Text = reply });
                _chat.InputTokens += _conversation.LastInputTokens;
                _chat.OutputTokens += _conversation.LastOutputTokens;
            }
            catch (OperationCanceledException) { _transcript.Children.Add(U.Notice(G.Cancel, "Stopped.", "Info")); }
            catch (AssistantException ex) { _transcript.Children.Add(U.Notice(G.Error, ex.Message, "Danger")); }
            catch (Exception ex)
            {
                Log.Error("RalteRix Assistant", ex);
                _transcript.Children.Add(U.Notice(G.Error, ex.GetBaseException().Message, "Danger"));
            }
            finally
            {
                _cts.Dispose();
                _cts = null;
                Busy(false);
            }
            if (!asked) return;
            _chat.Provider = o.AssistantProvider.ToString();
            _chat.Model = _conversation.Model;
            _usage.Text = UsageMeter.Format(_chat.Model, _chat.InputTokens, _chat.OutputTokens);
            try { ChatHistory.Save(ChatsFolder, _chat); ListChats(); }
            catch (Exception ex) { Log.Error("Saving the chat", ex); }
        }

        /// <summary>The compile errors or the estimated plan of the editor's SQL, for Explain errors and Optimize.</summary>
        private static string Inspect(AssistantAction action, SsmsConnection conn, string database, string sql)
        {
            using (System.Data.IDbConnection c = conn.Connect(database))
            {
                if (action == AssistantAction.Optimize)
                    return "Estimated plan:\n" + PlanSummary.Summarize(QueryInspector.EstimatedPlan(c, sql));
                List<CompileError> errors = QueryInspector.Compile(c, sql);
                return "Errors:\n" + (errors.Count == 0 ? "(none reported)" : string.Join("\n", errors));
            }
        }

        /// <summary>What the Assistant gets to know of the active query window.</summary>
        private AssistantContext Context(OptionsPage o, IWpfTextView view, SsmsConnection conn, bool includeEditor)
        {
            var ctx = new AssistantContext();
            if (includeEditor && view != null)
            {
                ITextSelection sel = view.Selection;
                ctx.EditorIsSelection = !sel.IsEmpty && sel.SelectedSpans.Count == 1;
                ctx.EditorText = ctx.EditorIsSelection ? sel.SelectedSpans[0].GetText() : view.TextSnapshot.GetText();
            }
            if (conn == null) return ctx;
            IMetadataProvider meta = MetadataService.For(conn);
            ctx.Server = conn.ServerName;
            ctx.Database = meta.CurrentDatabase;
            ctx.Db = meta.GetDatabase(meta.CurrentDatabase);
            ctx.LoadDefinition = (database, name) =>
            {
                int dot = name.IndexOf('.');
                using (System.Data.IDbConnection c = conn.Connect(database))
                    return MetadataReader.LoadDefinition(c, database, dot < 0 ? null : name.Substring(0, dot), name.Substring(dot + 1));
            };
            if (o.AssistantCanRunSql)
                ctx.RunSql = async (database, sql, ct) =>
                {
                    await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(ct);
                    QueryResult r = await RunAsync(conn, view, string.IsNullOrEmpty(database) ? ctx.Database : database, sql, ct);
                    if (r == null) return "The user refused to run this SQL.";
                    _activity.Text = r.Summary;
                    return o.AssistantShareResults ? r.ToText(MaxRows) : r.Summary;
                };
            return ctx;
        }

        private void Busy(bool busy)
        {
            _send.IsEnabled = !busy;
            _stop.IsEnabled = busy;
            if (!busy) _activity.Text = "";
        }

        // ----- Running SQL -----

        private enum Permission { Cancel, Once, Allow, Rollback }

        /// <summary>
        /// Runs SQL on the window's connection once the user allows it, keeping "Rows shown per
        /// result" rows of each result; null when refused. Destructive SQL always asks.
        /// </summary>
        private async Task<QueryResult> RunAsync(SsmsConnection conn, object view, string database, string sql, CancellationToken ct)
        {
            SqlRisk risk = SqlRisk.Analyze(sql);
            bool destructive = risk.Level != SqlRiskLevel.ReadOnly;
            bool rollback = false;
            if (destructive || view == null || _allowedView != view)
            {
                Permission choice = await AskPermission(sql, risk, !destructive && view != null, ct);
                if (choice == Permission.Cancel) return null;
                if (choice == Permission.Allow) _allowedView = view;
                rollback = choice == Permission.Rollback;
            }
            int maxRows = MaxRows;
            return await Task.Run(() =>
            {
                using (System.Data.IDbConnection c = conn.Connect(database))
                    return QueryRunner.Run(c, sql, maxRows, 60, rollback, ct);
            }, ct);
        }

        /// <summary>A permission card in the transcript with what the SQL does; completes on the user's choice.</summary>
        private Task<Permission> AskPermission(string sql, SqlRisk risk, bool canAllow, CancellationToken ct)
        {
            var done = new TaskCompletionSource<Permission>();
            var card = U.V(8, U.H(8, U.Icon(G.Shield, 15, "Warning"), U.H3("Run this SQL?")),
                           U.Txt(risk.LevelText, 12.5, "Muted", FontWeights.SemiBold));
            foreach (string line in risk.Statements) card.Children.Add(U.Txt(line, 12.5));
            foreach (string warning in risk.Warnings) card.Children.Add(U.Notice(G.Warning, warning, "Warning"));
            card.Children.Add(Code(sql));
            var buttons = U.H(8, U.Btn("Run once", "PrimaryButton", () => done.TrySetResult(Permission.Once), G.Play));
            if (canAllow) buttons.Children.Add(U.M(U.Btn("Allow for this window", "SecondaryButton", () => done.TrySetResult(Permission.Allow)), 8, 0, 0, 0));
            if (risk.Level != SqlRiskLevel.ReadOnly)
                buttons.Children.Add(U.M(U.Btn("Run and roll back", "SecondaryButton", () => done.TrySetResult(Permission.Rollback)), 8, 0, 0, 0));
            buttons.Children.Add(U.M(U.Btn("Cancel", "GhostButton", () => done.TrySetResult(Permission.Cancel)), 8, 0, 0, 0));
            card.Children.Add(buttons);
            _transcript.Children.Add(U.Card(card, 14));
            _scroll.ScrollToEnd();
            ct.Register(() => done.TrySetResult(Permission.Cancel));
            return done.Task.ContinueWith(t => { buttons.IsEnabled = false; return t.Result; }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>Run button of an answer's SQL block: the same permission card, the result in the transcript.</summary>
        private async void RunBlock(string sql)
        {
            if (_cts != null || !Commands.Licensed("RalteRix Assistant")) return;
            SsmsConnection conn = SsmsConnection.ForActiveWindow();
            if (conn == null) { Log.Status("RalteRix Studio: open a query window first"); return; }
            _cts = new CancellationTokenSource();
            Busy(true);
            try
            {
                QueryResult r = await RunAsync(conn, Commands.ActiveView(false), conn.CurrentDatabase, sql, _cts.Token);
                if (r != null) AddEntry(new ChatEntry { Role = Result, Text = r.ToText(MaxRows), Note = conn.CurrentDatabase });
            }
            catch (OperationCanceledException) { }
            catch (Exception ex) { _transcript.Children.Add(U.Notice(G.Error, ex.GetBaseException().Message, "Danger")); }
            finally { _cts.Dispose(); _cts = null; Busy(false); }
        }

        /// <summary>Inserts SQL into the editor, formatted as Format SQL does, over the selection or at the caret.</summary>
        private static void Insert(string sql)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            IWpfTextView view = Commands.ActiveView(false);
            if (view == null) { Log.Status("RalteRix Studio: open a query window first"); return; }
            string text = sql;
            try { text = SqlLayoutFormatter.Format(sql, Commands.FormatOptions()); }
            catch (Exception ex) { Log.Status("RalteRix Studio: " + ex.Message); }
            ITextSelection sel = view.Selection;
            using (ITextEdit te = view.TextBuffer.CreateEdit())
            {
                if (!sel.IsEmpty && sel.SelectedSpans.Count == 1) te.Replace(sel.SelectedSpans[0], text);
                else te.Insert(view.Caret.Position.BufferPosition, text);
                te.Apply();
            }
        }

        // ----- Transcript -----

        private void AddEntry(ChatEntry e)
        {
            _chat.Entries.Add(e);
            Show(e);
        }

        private void Show(ChatEntry e)
        {
            UIElement body;
            if (e.Role == You) body = U.Tint(U.Txt(e.Text, 13), "AccentSoft", 10);
            else if (e.Role == Answer)
            {
                StackPanel parts = U.V(8);
                foreach (AnswerPart part in AnswerParser.Split(e.Text))
                {
                    if (!part.IsCode) { parts.Children.Add(U.M(U.Txt(part.Text, 13), 0, 8, 0, 0)); continue; }
                    string code = part.Text;
                    var block = U.V(6, Code(code));
                    if (AnswerParser.IsSql(part))
                        block.Children.Add(U.H(8, U.Btn("Insert", "SecondaryButton", () => Insert(code), G.Download),
                                                  U.Btn("Run", "SecondaryButton", () => RunBlock(code), G.Play)));
                    parts.Children.Add(U.M(block, 0, 8, 0, 0));
                }
                body = parts;
            }
            else body = U.V(4, U.Muted(e.Role + (e.Note != null ? " (" + e.Note + ")" : "")), Code(e.Text));
            _transcript.Children.Add(U.M((FrameworkElement)body, 0, 6, 0, 6));
            _scroll.ScrollToEnd();
        }

        private static TextBox Code(string text)
        {
            var box = new TextBox { Text = text.TrimEnd(), IsReadOnly = true, FontFamily = new FontFamily("Consolas"), FontSize = 12,
                                    TextWrapping = TextWrapping.NoWrap, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                                    Padding = new Thickness(6), BorderThickness = new Thickness(1) };
            box.SetResourceReference(TextBox.BackgroundProperty, "Surface2");
            box.SetResourceReference(TextBox.BorderBrushProperty, "Border");
            return box;
        }

        // ----- Chats -----

        private void NewChat()
        {
            if (_cts != null) return;
            _chat = new ChatRecord();
            _conversation.Clear();
            _transcript.Children.Clear();
            _usage.Text = "";
            ListChats();
        }

        /// <summary>Reopens a saved chat and seeds the conversation with it, so the next question continues it.</summary>
        private void Open(ChatRecord saved)
        {
            if (_cts != null) return;
            try { _chat = ChatHistory.Load(saved.Path); }
            catch (Exception ex) { Log.Error("Opening a saved chat", ex); return; }
            _transcript.Children.Clear();
            foreach (ChatEntry e in _chat.Entries) Show(e);
            _conversation.Seed(_chat.Entries);
            _usage.Text = UsageMeter.Format(_chat.Model, _chat.InputTokens, _chat.OutputTokens);
        }

        private void ListChats()
        {
            _listingChats = true;
            _chats.Items.Clear();
            _chats.Items.Add(new ComboBoxItem { Content = "Past chats", IsEnabled = false });
            foreach (ChatRecord c in ChatHistory.List(ChatsFolder))
                _chats.Items.Add(new ComboBoxItem { Content = c.Title ?? "(untitled)", Tag = c, ToolTip = c.Updated.ToString("g") });
            _chats.SelectedIndex = 0;
            _listingChats = false;
        }

        private void Export()
        {
            if (_chat.Entries.Count == 0) return;
            var dlg = new Microsoft.Win32.SaveFileDialog { FileName = "RalteRix chat", Filter = "Markdown|*.md|HTML|*.html|Text|*.txt" };
            if (dlg.ShowDialog() != true) return;
            string title = _chat.Title ?? "RalteRix chat";
            string text = dlg.FilterIndex == 2 ? ChatExport.ToHtml(_chat.Entries, title)
                        : dlg.FilterIndex == 3 ? ChatExport.ToText(_chat.Entries, title)
                        : ChatExport.ToMarkdown(_chat.Entries, title);
            try { File.WriteAllText(dlg.FileName, text, new UTF8Encoding(false)); }
            catch (Exception ex) { Log.Error("Exporting the chat", ex); _transcript.Children.Add(U.Notice(G.Error, ex.Message, "Danger")); }
        }
    }
}
