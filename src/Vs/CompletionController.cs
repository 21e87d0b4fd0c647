/*
 * Sits in the query editor's command chain as a filter. Every editor command passes through Exec,
 * which may handle it or change the completion list, and otherwise forwards it to the next target,
 * so the text changes before the list is started or filtered. One session at a time is kept in
 * _session and cleared when that session raises Dismissed. All helpers go through IsActive,
 * Dismiss and StartSession to reach it. A delay timer and the metadata-loaded event can also start
 * or restart the list, always on the UI thread.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using RalteRix.Core;
using RalteRix.Licensing;

namespace RalteRix.Vs
{
    /// <summary>
    /// Controls the completion session for a single query-editor window: auto-popup on
    /// identifier characters, Ctrl+Space for a forced session, filtering as you type, and
    /// committing on tab or enter.
    /// </summary>
    internal sealed class CompletionController : IOleCommandTarget
    {
        /// <summary>
        /// The view whose caret and snapshot every helper reads, and whose buffer receives the
        /// wildcard and ALTER edits.
        /// </summary>
        private readonly IWpfTextView _view;
        private readonly CompletionControllerProvider _provider;
        /// <summary>
        /// The next target in the command chain, set by AddCommandFilter; every command not fully
        /// handled here ends up in its Exec or QueryStatus.
        /// </summary>
        private readonly IOleCommandTarget _next;
        /// <summary>
        /// One per view, reused across sessions; StartSession attaches each new session to it when
        /// the setting is on.
        /// </summary>
        private readonly DefinitionBox _definitionBox;
        /// <summary>
        /// The open list, or null; OnSessionDismissed resets it, so IsActive is the check to use.
        /// </summary>
        private ICompletionSession _session;
        /// <summary>
        /// Set once the command has reached _next in this call; Exec's catch reads it so a key is
        /// never executed twice.
        /// </summary>
        private bool _forwarded;
        /// <summary>
        /// Static, so the not-activated message is shown once for all editor windows, not once per
        /// window.
        /// </summary>
        private static bool _toldUnlicensed;

        // Where the word the list was closed on with Escape begins.  No reopening while the
        // caret is still inside that word.
        private ITrackingPoint _suppressedWordStart;
        
        // Words after which the next word is always a (new) table name - suggestions should
        // open on the first character there, without waiting for typing or a Ctrl+Space press.
        private static readonly string[] SpaceTriggers = { "FROM", "JOIN", "UPDATE", "INTO", "EXEC", "EXECUTE", "USE", "ON", "APPLY", "TABLE", "PROCEDURE", "PROC", "VIEW", "FUNCTION", "EXISTS" };

        /// <summary>
        /// Called once per text view; the controller lives as long as the view, which the Closed
        /// handler below marks.
        /// </summary>
        public CompletionController(IVsTextView adapter, IWpfTextView view, CompletionControllerProvider provider)
        {
            _view = view;
            _provider = provider;
            _definitionBox = new DefinitionBox(view);

            // From here on the shell routes this view's commands through Exec and QueryStatus
            // first; _next is filled in by this call.
            adapter.AddCommandFilter(this, out _next);

            // When metadata finishes loading while a list is open, restart it so it picks up
            // the loaded objects.
            MetadataService.MetadataLoaded += OnMetadataLoaded;
            // MetadataLoaded is static, so without this unsubscribe the event would keep a closed
            // view's controller alive and keep restarting its list.
            view.Closed += (s, e) => MetadataService.MetadataLoaded -= OnMetadataLoaded;
        }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Reset per command, because one controller handles many keystrokes and the flag must
            // only describe the current one.
            _forwarded = false;

            try
            {
                return ExecCore(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            }
            catch (Exception ex)
            {
                // Never let an exception here eat the key: log it, drop the session and pass
                // the command on unless it was already forwarded.
                Log.Error("Completion key handling", ex);
                // Dismiss can throw too; dropping the field still leaves IsActive false so the
                // next key starts clean.
                try { Dismiss(); } catch { _session = null; }
                return _forwarded ? VSConstants.S_OK : _next.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            }
        }

        private int ExecCore(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // Read once per command so every check below sees the same settings.
            var settings = RalteRixSettings.Current;
            if (!settings.Enabled || VsShellUtilities.IsInAutomationFunction(_provider.ServiceProvider))
                return _next.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);

            // Unlicensed: RalteRix does nothing at all - no list, no columns, no definition
            // boxes - just says so in the status bar.  Let go of the keys untouched.
            if (!Licensing.Licensing.IsLicensed || UpdateService.UpdateRequired)
            {
                // Only a typed character triggers the message, so moving the caret or running
                // commands never shows it.
                if (!_toldUnlicensed && pguidCmdGroup == VSConstants.VSStd2K && nCmdID == (uint)VSConstants.VSStd2KCmdID.TYPECHAR)
                {
                    _toldUnlicensed = true;
                    Log.Status("RalteRix Studio is not activated - open the RalteRix Studio menu > Licence to enter your key");
                }
                return _next.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            }

            // The column picker owns the keyboard while it's open.
            if (ColumnPickerPopup.IsOpenFor(_view))
            {
                // A false return means the picker was closed and the key goes on through the
                // normal handling below.
                if (HandlePickerKey(pguidCmdGroup, nCmdID, pvaIn))
                    return VSConstants.S_OK;
            }
            // Stays '\0' for every command that isn't a typed character; the post-forward steps
            // below use it to tell typing from other commands.
            char typed = '\0';

            if (pguidCmdGroup == VSConstants.VSStd2K)
            {
                switch ((VSConstants.VSStd2KCmdID)nCmdID)
                {
                    case VSConstants.VSStd2KCmdID.TYPECHAR:
                        // The typed character arrives as a native VARIANT holding a 16-bit code
                        // unit.
                        typed = (char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn);
                        break;
                    case VSConstants.VSStd2KCmdID.COMPLETEWORD:
                    case VSConstants.VSStd2KCmdID.SHOWMEMBERLIST:
                    case VSConstants.VSStd2KCmdID.AUTOCOMPLETE:
                        // The forced flag lets a single unambiguous match be inserted at once (see
                        // StartSession); the command is swallowed either way.
                        StartSession(forced: true);
                        return VSConstants.S_OK;

                    // Without a selection the command falls through to be forwarded, so the editor
                    // still inserts the newline.
                    case VSConstants.VSStd2KCmdID.RETURN:
                    {
                        if (IsActive)
                        {
                            // Enter commits only when there's a real selection - otherwise it
                            // dismisses and inserts a plain newline.
                            if (_session.SelectedCompletionSet?.SelectionStatus?.Completion != null)
                            {
                                Commit();
                                return VSConstants.S_OK;
                            }
                            Dismiss();
                        }
                        break;
                    }
                    // Same rule as Enter: commit a real selection, else close the list and let Tab
                    // reach the editor or the wildcard expansion.
                    case VSConstants.VSStd2KCmdID.TAB:
                    {
                        if (IsActive)
                        {
                            if (_session.SelectedCompletionSet?.SelectionStatus?.Completion != null)
                            {
                                Commit();
                                return VSConstants.S_OK;
                            }
                            Dismiss();
                        }
                        // Expand a just-typed SELECT * into its columns - only when the caret
                        // sits right after the star.
                        if (_view.Selection.IsEmpty && TryExpandWildcardAtCaret())
                            return VSConstants.S_OK;
                        break;
                    }
                    case VSConstants.VSStd2KCmdID.SCROLLUP:
                    case VSConstants.VSStd2KCmdID.SCROLLDN:
                    {
                        // SwitchTab returns true whenever there are two or more tabs, so the
                        // scroll command is swallowed even when no other tab has items.
                        if (IsActive && SwitchTab(nCmdID == (uint)VSConstants.VSStd2KCmdID.SCROLLDN ? 1 : -1))
                            return VSConstants.S_OK;
                        break;
                    }
                    case VSConstants.VSStd2KCmdID.WORDNEXT_EXT:
                    {
                        // Opens the column picker from the open list; when no columns are
                        // available the command goes on to the editor.
                        if (IsActive && OpenColumnPicker())
                            return VSConstants.S_OK;
                        break;
                    }
                    case VSConstants.VSStd2KCmdID.CANCEL:
                    {
                        if (IsActive)
                        {
                            // Escape also keeps the list closed while typing on in this word -
                            // otherwise the next character typed re-pops the list.
                            var wordStart = CurrentWordStart();
                            // Negative tracking keeps the point before anything later inserted
                            // exactly at the word start, so it keeps marking the same word as
                            // typing continues.
                            _suppressedWordStart = wordStart.HasValue
                                ? _view.TextSnapshot.CreateTrackingPoint(wordStart.Value, PointTrackingMode.Negative)
                                : null;
                            Dismiss();
                            return VSConstants.S_OK;
                        }
                        break;
                    }
                }
            }

            // A non-word character typed while a session is open either commits the
            // selection or dismisses the list.
            if (typed != '\0' && IsActive && !IsWordChar(typed))
            {
                // Commit-on-space: a separator typed after a word that has a committable
                // suggestion selected.
                var committable = _session.SelectedCompletionSet?.SelectionStatus;
                // True only when a highlighted item was chosen from text the user actually typed,
                // not an empty-prefix list opened after '.' or a trigger word.
                bool selectedFromTyping =
                    committable != null &&
                    committable.IsSelected &&
                    committable.Completion != null &&
                    (_session.SelectedCompletionSet as SqlCompletionSet)?.TypedText.Length > 0;

                // Runs before forwarding, so the separator lands after the inserted text. Example:
                // typed "Cust", "Customers" selected, space commits "Customers " ; if "Customers"
                // was already typed in full, the list just closes.
                if (settings.CommitOnSpace && selectedFromTyping && " .,()=;".IndexOf(typed) >= 0 && !IsExactMatch(committable.Completion))
                    Commit();
                else
                    Dismiss();
            }

            // Everything below reacts to the buffer after the editor has applied the command.
            int ret = _next.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            _forwarded = true;
            if (ErrorHandler.Failed(ret))
                return ret;

            // With AutoPopup off, no list is ever opened by typing, only by the completion
            // commands.
            if (typed != '\0')
            {
                if (IsWordChar(typed))
                {
                    if (IsActive)
                        Filter();
                    else if (settings.AutoPopup && (IsFirstCharOfWord() || CanReopenInWord()))
                        AutoStart();
                }
                else if (typed == '.' && settings.AutoPopup)
                {
                    // A dot starts a member list at once, without the auto-popup delay.
                    StartSession(forced: false);
                }
                else if (typed == ' ' && settings.AutoPopup && PreviousWordIsTrigger())
                {
                    // The space is already in the buffer, so PreviousWordIsTrigger trims it and
                    // checks the word before it.
                    StartSession(forced: false);
                }
            }
            else if (pguidCmdGroup == VSConstants.VSStd2K && (nCmdID == (uint)VSConstants.VSStd2KCmdID.BACKSPACE || nCmdID == (uint)VSConstants.VSStd2KCmdID.DELETE))
            {
                if (IsActive)
                {
                    // Backspacing through the word being typed is normal - keep filtering.
                    // Backspacing *into* another word dismisses (the span would cover both).
                    var span = _session?.SelectedCompletionSet?.ApplicableTo.GetSpan(_view.TextSnapshot);
                    int now = _view.Caret.Position.BufferPosition.Position;

                    if (span is null || now < span.Value.Start.Position)
                        Dismiss();
                    else
                        Filter();
                }

                // IsActive is read again because the branch above may have just dismissed; this
                // lets deleting back into an ordinary word reopen the list, unless that is the
                // word closed with Escape.
                if (!IsActive && settings.AutoPopup && CanReopenInWord())
                    AutoStart();
            }

            return ret;
        }

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            // Claims the completion commands only when Exec would act on them; otherwise their
            // state comes from the rest of the chain.
            if (pguidCmdGroup == VSConstants.VSStd2K && RalteRixSettings.Current.Enabled && Licensing.Licensing.IsLicensed && !UpdateService.UpdateRequired)
            {
                for (int i = 0; i < cCmds; i++)
                {
                    var cmd = (VSConstants.VSStd2KCmdID)prgCmds[i].cmdID;
                    if (cmd == VSConstants.VSStd2KCmdID.COMPLETEWORD || cmd == VSConstants.VSStd2KCmdID.SHOWMEMBERLIST || cmd == VSConstants.VSStd2KCmdID.AUTOCOMPLETE)
                    {
                        // Marking them enabled keeps the shell routing Ctrl+Space and its
                        // relatives to Exec.
                        prgCmds[i].cmdf = (uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
                        return VSConstants.S_OK;
                    }
                }
            }

            return _next.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }

        /// <summary>
        /// Returns true when the picker consumed the key; otherwise it has closed the picker and
        /// the caller handles the key as usual.
        /// </summary>
        private bool HandlePickerKey(Guid group, uint id, IntPtr pvaIn)
        {
            if (group == VSConstants.VSStd2K)
            {
                switch ((VSConstants.VSStd2KCmdID)id)
                {
                    case VSConstants.VSStd2KCmdID.UP: ColumnPickerPopup.Move(-1); return true;
                    case VSConstants.VSStd2KCmdID.DOWN: ColumnPickerPopup.Move(+1); return true;
                    case VSConstants.VSStd2KCmdID.PAGEUP: ColumnPickerPopup.Move(-10); return true;
                    case VSConstants.VSStd2KCmdID.PAGEDN: ColumnPickerPopup.Move(+10); return true;
                    case VSConstants.VSStd2KCmdID.RETURN:
                    case VSConstants.VSStd2KCmdID.TAB:
                        ColumnPickerPopup.Insert();
                        return true;
                    case VSConstants.VSStd2KCmdID.CANCEL:
                        ColumnPickerPopup.Close();
                        return true;
                    case VSConstants.VSStd2KCmdID.SELECTALL:
                        ColumnPickerPopup.ToggleAll();
                        return true;
                    case VSConstants.VSStd2KCmdID.TYPECHAR:
                    {
                        // Only Space is taken for toggling; any other character falls through,
                        // closes the picker and is typed normally.
                        char ch = (char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn);
                        if (ch == ' ')
                        {
                            ColumnPickerPopup.Toggle();
                            return true;
                        }
                        break;
                    }
                }
            }
            else if (group == VSConstants.GUID_VSStandardCommandSet97 && id == (uint)VSConstants.VSStd97CmdID.SelectAll)
            {
                ColumnPickerPopup.ToggleAll();
                return true;
            }

            // Anything else typed / moved away from the caret - leave the picker.
            ColumnPickerPopup.Close();
            return false;
        }

        /// <summary>
        /// Checks IsDismissed as well as null, since a session can be dismissed before its
        /// Dismissed handler has cleared the field.
        /// </summary>
        private bool IsActive => _session != null && !_session.IsDismissed;

        /// <summary>
        /// The opening delimiters count as word characters so typing "[" or a double quote filters
        /// or starts the list as if a word began.
        /// </summary>
        private static bool IsWordChar(char c) => SqlLexer.IsIdentChar(c) || c == '[' || c == '"';

        /// <summary>Starts a completion session after the configured delay (0 = immediately).</summary>
        private void AutoStart()
        {
            int delay = RalteRixSettings.Current.AutoPopupDelayMs;

            if (delay <= 0)
                StartSession(forced: false);
            else
            {
                // Created lazily and reused; removing the handler before adding it keeps exactly
                // one subscription however often this runs.
                _delayTimer ??= new System.Windows.Threading.DispatcherTimer();
                _delayTimer.Tick -= OnDelayTick;
                _delayTimer.Tick += OnDelayTick;
                _delayTimer.Interval = TimeSpan.FromMilliseconds(delay);
                // Stop then Start restarts the interval, so steady typing keeps pushing the popup
                // back until a pause of the configured length.
                _delayTimer.Stop();                 // already running - restart, the next word gets a fresh delay
                _delayTimer.Start();
            }
        }

        private void OnDelayTick(object sender, EventArgs e)
        {
            // Stopped first so the timer fires once per pause, not repeatedly.
            _delayTimer.Stop();
            try
            {
                // Only if still typing in this view - not when focus has moved on.
                if (!IsActive && _view.HasAggregateFocus)
                    StartSession(forced: false);
            }
            catch (Exception ex) { Log.Error("Delayed suggestions", ex); }
        }

        private DispatcherTimer _delayTimer;

        /// <summary>
        /// SELECT *<caret> -> expand to the full column list.  False (the common case) when the
        /// caret isn't right after a star.
        /// </summary>
        private bool TryExpandWildcardAtCaret()
        {
            // The caller has already checked for an empty selection; pos is the caret in the
            // view's own buffer.
            var snapshot = _view.TextSnapshot;
            int pos = _view.Caret.Position.BufferPosition.Position;
            // Cheap check first: no metadata work unless the character just before the caret is a
            // star.
            if (pos < 1 || snapshot[pos - 1] != '*')
                return false;

            // The last line of the buffer has no line break, hence the CRLF fallback.
            string lineBreak = snapshot.GetLineFromPosition(pos).GetLineBreakText();
            if (string.IsNullOrEmpty(lineBreak))
                lineBreak = "\r\n";

            var engine = new CompletionEngine(MetadataService.For(SsmsConnection.ForActiveWindow()), RalteRixSettings.Current);
            // The engine receives the whole text and the star's index, and returns null when the
            // star is not an expandable SELECT *.
            var expansion = engine.ExpandWildcard(snapshot.GetText(), pos - 1, lineBreak);
            if (expansion is null)
                return false;

            using (var edit = _view.TextBuffer.CreateEdit())
            {
                edit.Replace(expansion.Start, expansion.Length, expansion.Text);
                edit.Apply();
            }

            // The column count is the number of comma-separated pieces in the inserted text, e.g.
            // "a, b, c" reports 3.
            Log.Status($"RalteRix Studio: expanded * into {expansion.Text.Split(',').Length} columns");
            return true;
        }

        /// <summary>The start of the identifier under the caret, if any.</summary>
        private int? CurrentWordStart()
        {
            // Walks back from the caret over identifier characters only, then adds one opening
            // delimiter if present.
            var snapshot = _view.TextSnapshot;
            int pos = _view.Caret.Position.BufferPosition.Position;

            int start = pos;
            // Example: "SELECT [Cust|" walks back over "Cust", then the '[' before it is included,
            // so the start is the bracket.
            while (start > 0 && SqlLexer.IsIdentChar(snapshot[start - 1]))
                start--;

            if (start == pos)
                return null;                    // caret isn't in a word
            // Only the first character is tested, so "x1" is a word but "12" is not.
            if (char.IsDigit(snapshot[start]))
                return null;                    // a number, nothing to suggest for
            if (start > 0 && (snapshot[start - 1] == '[' || snapshot[start - 1] == '"'))
                start--;                        // include the delimiter

            return start;
        }

        /// <summary>True when the caret is in a word that isn't the one we dismissed with Escape.</summary>
        private bool CanReopenInWord()
        {
            var wordStart = CurrentWordStart();
            if (!wordStart.HasValue)
                return false;

            // Example: Escape in "Cus" starting at 20; typing "t" keeps the start at 20 and the
            // list stays closed, while a new word at 25 clears the suppression.
            if (_suppressedWordStart is not null)
            {
                // The reference check guards against a point from another buffer, whose position
                // would mean nothing in this snapshot.
                if (ReferenceEquals(_suppressedWordStart.TextBuffer, _view.TextBuffer)
                    && _suppressedWordStart.GetPosition(_view.TextSnapshot) == wordStart.Value)
                    return false;
                _suppressedWordStart = null;    // different word now - forget the suppression
            }

            return true;
        }

        /// <summary>The character before the caret starts a word - auto-popup may begin here.</summary>
        private bool IsFirstCharOfWord()
        {
            // Called after the character has been inserted, so the character at pos - 1 is the one
            // just typed.
            int pos = _view.Caret.Position.BufferPosition.Position;
            var snapshot = _view.TextSnapshot;
            if (pos < 1)
                return false;

            char c = snapshot[pos - 1];
            if (char.IsDigit(c))
                return false;               // a number - nothing to suggest

            // The very first character of the buffer always starts a word.
            if (pos < 2)
                return true;

            char prev = snapshot[pos - 2];
            // Lets a list open on the second @ of "@@" even though the first @ is already a word
            // character.
            if (c == '@' && prev == '@')
                return true;                                // @@global - start after the first @, too
            if (c == '[' || c == '"')
                return true;                                // opening delimiter starts the word

            // Example: typing 'a' after a space gives true; typing 'b' right after that 'a' gives
            // false, since the list was already offered at 'a'.
            return !SqlLexer.IsIdentChar(prev) && prev != '[' && prev != '"';
        }

        /// <summary>The word just behind the caret is one that's always followed by a table name.</summary>
        private bool PreviousWordIsTrigger()
        {
            int pos = _view.Caret.Position.BufferPosition.Position;
            var line = _view.TextSnapshot.GetLineFromPosition(pos);
            // Only the current line is examined, and TrimEnd drops the space just typed.
            string before = line.GetText().Substring(0, pos - line.Start.Position).TrimEnd();

            int i = before.Length;
            // Collects trailing letters only, so "FROM2" gives an empty word and no match.
            while (i > 0 && char.IsLetter(before[i - 1]))
                i--;

            string word = before.Substring(i);
            // The word must stand alone: "SELECT * FROM " matches, while "dbo.FROM " fails because
            // a dot precedes it; start of line, '(' and ';' are accepted.
            if (i > 0 && !char.IsWhiteSpace(before[i - 1]) && before[i - 1] != '(' && before[i - 1] != ';')
                return false;

            return SpaceTriggers.Any(t => string.Equals(t, word, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Exact means the typed text already equals the insertion text or the display text,
        /// case-insensitively, so committing would change nothing useful.
        /// </summary>
        private bool IsExactMatch(Completion completion)
        {
            if (!(_session?.SelectedCompletionSet is SqlCompletionSet set))
                return false;
            var typed = set.TypedText;
            return string.Equals(typed, completion.InsertionText, StringComparison.OrdinalIgnoreCase)
                   || (completion is SqlCompletion c && string.Equals(typed, c.Item.Display, StringComparison.OrdinalIgnoreCase));
        }

        // ----- session management ------------------------------------------------------

        private void StartSession(bool forced)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Any previous session is closed first, so there is never more than one and its late
            // Dismissed event cannot clear the new one.
            Dismiss();

            // Maps the caret through the buffer graph to the SQL buffer, taking the character
            // before the caret; projected views may not have the SQL buffer at the top.
            var point = _view.Caret.Position.Point.GetPoint(b => SqlBuffers.IsSql(b), PositionAffinity.Predecessor);
            if (!point.HasValue)
                return;

            // Positive tracking moves the trigger point along with text typed at it.
            var trackingPoint = point.Value.Snapshot.CreateTrackingPoint(point.Value.Position, PointTrackingMode.Positive);
            var session = _provider.CompletionBroker.CreateCompletionSession(_view, trackingPoint, true);

            _session = session;
            // Stored in the session's property bag under the marker type, so code that sees only
            // the session can tell a forced start from an automatic one.
            session.Properties.AddProperty(typeof(RalteRixSessionMarker), new RalteRixSessionMarker { Forced = forced });
            session.Dismissed += OnSessionDismissed;
            session.Start();

            // Start, and later Filter, can each dismiss the session, so every step checks before
            // going on.
            if (session.IsDismissed)
                return;

            if (session.CompletionSets.Count == 0)
            {
                session.Dismiss();
                return;
            }

            session.Filter();
            if (session.IsDismissed)
                return;

            var selectedSet = session.SelectedCompletionSet;
            if (selectedSet is null || selectedSet.Completions.Count == 0)
            {
                session.Dismiss();
                return;
            }

            // Ctrl+Space with exactly one unambiguous match - just insert it.
            if (forced && session.SelectedCompletionSet is SqlCompletionSet set &&
                set.TypedText.Length > 0 && set.Completions.Count == 1)
            {
                Commit();
                return;
            }

            if (RalteRixSettings.Current.ShowDefinitionBox)
            {
                // A failing definition box is logged and ignored so the list itself still opens.
                try { _definitionBox.Attach(session); }
                catch (Exception ex) { Log.Error("Definition box", ex); }
            }
        }

        private void Filter()
        {
            // Copied to a local because dismissing inside the session calls clear the field.
            var session = _session;
            if (session is null || session.IsDismissed)
                return;

            // Filter every other tab too, so switching to one never shows a stale list; the
            // selected set is filtered by the session itself.
            foreach (var set in session.CompletionSets)
                if (!ReferenceEquals(set, session.SelectedCompletionSet))
                    set.Filter();

            session.Filter();
            if (session.IsDismissed)
                return;

            // If the selected tab filtered down to nothing, hand the session to the first tab
            // that still has suggestions; dismiss when none does.
            var best = session.SelectedCompletionSet;
            if (best is null || best.Completions.Count == 0)
            {
                // Example: typing narrows the selected tab to nothing while a later tab still has
                // matches; the session moves to that tab instead of closing.
                var other = session.CompletionSets.FirstOrDefault(s => s.Completions.Count > 0);
                if (other is null)
                {
                    session.Dismiss();
                    return;
                }
                session.SelectedCompletionSet = other;
                other.SelectBestMatch();
            }
        }

        /// <summary>Ctrl+Up / Ctrl+Down jumps to the next tab that has suggestions.</summary>
        private bool SwitchTab(int direction)
        {
            // Only called while IsActive, so the session is not null here.
            var session = _session;
            var sets = session.CompletionSets;
            if (sets.Count < 2)
                return false;

            int start = sets.IndexOf(session.SelectedCompletionSet);
            for (int step = 1; step < sets.Count; step++)
            {
                // C# % keeps the sign, so Count is added back. Example: 3 tabs, start 0, direction
                // -1, step 1: ((-1 % 3) + 3) % 3 = 2, the last tab.
                int idx = ((start + direction * step) % sets.Count + sets.Count) % sets.Count;
                var set = sets[idx];
                set.Filter();   // a tab not displayed since the last keystroke may be stale
                if (set.Completions.Count > 0)
                {
                    session.SelectedCompletionSet = set;
                    set.SelectBestMatch();
                    Log.Status($"RalteRix Studio: {set.DisplayName}  (Ctrl+Up / Ctrl+Down to switch)");
                    return true;
                }
            }

            return true;    // nothing else to show, but the key is ours - don't let an editor handler have it
        }

        private bool OpenColumnPicker()
        {
            // The columns come from the All tab's full item list, not the filtered view of it.
            var columns = _session.CompletionSets.OfType<SqlCompletionSet>().FirstOrDefault(c => c.Tab == CompletionTab.All);
            if (columns is null)
                return false;

            var candidates = ColumnPicker.Candidates(columns.AllItems);
            if (candidates.Count == 0)
                return false;

            // Read before Dismiss so the picker still knows which span its insertion replaces.
            var applicable = columns.ApplicableTo;
            Dismiss();
            ColumnPickerPopup.Show(_view, candidates, applicable);
            return true;
        }

        private void Commit()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var session = _session;
            if (session is null || session.IsDismissed)
                return;

            // What we are about to insert and where it goes - needed afterwards, once the
            // session has been committed and dismissed.
            var set = session.SelectedCompletionSet;
            var selected = set?.SelectionStatus?.Completion as SqlCompletion;
            // -1 marks a missing set; the later steps then do nothing.
            int insertedAt = set?.ApplicableTo.GetStartPoint(_view.TextSnapshot).Position ?? -1;

            // Commit ends the session and clears _session through OnSessionDismissed, which is why
            // the values above were captured first.
            session.Commit();

            // Scripting replaces the inserted header with the full definition.
            if (selected is not null && selected.Item.ScriptDefinitionOnCommit && insertedAt >= 0 && TryScriptDefinition(selected.Item, insertedAt))
                return;

            // Move the caret to the item's caret offset within the inserted text.
            if (selected is not null && selected.Item.CaretOffset >= 0 && insertedAt >= 0)
            {
                var snapshot = _view.TextSnapshot;
                // Example: inserted at 40 with CaretOffset 5 puts the caret at 45; the Min keeps
                // it inside the snapshot.
                int target = Math.Min(insertedAt + selected.Item.CaretOffset, snapshot.Length);
                _view.Caret.MoveTo(new SnapshotPoint(snapshot, target));
            }
        }

        /// <summary>
        /// Look up the committed procedure/view/function over the live connection and replace
        /// the inserted CREATE header with a full ALTER definition.  False -> nothing was
        /// scripted, the plain commit stands.
        /// </summary>
        private bool TryScriptDefinition(CompletionItem item, int nameStart)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var src = item.Source;

            try
            {
                var snapshot = _view.TextSnapshot;
                // After the commit the caret sits at the end of the inserted text, which is where
                // the replacement ends.
                int caretPos = _view.Caret.Position.BufferPosition.Position;
                string text = snapshot.GetText();
                // Searches back from the inserted name for a CREATE header; a negative result
                // means none was found.
                int headerStart = AlterScript.HeaderStart(text, nameStart);
                if (headerStart < 0 || caretPos < nameStart)
                    return false;       // no CREATE header before the name, or the caret is before it

                var ssms = SsmsConnection.ForActiveWindow();
                if (ssms?.Connect is null)
                {
                    Log.Status("RalteRix Studio: connect the query window to script the definition");
                    return false;
                }

                string definition;
                // Connects to the item's own database, which can differ from the window's current
                // one; the connection is disposed once the definition is read.
                using (var con = ssms.Connect(item.SourceDatabase))
                    definition = MetadataReader.LoadDefinition(con, item.SourceDatabase, src.Schema, src.Name, 15);

                if (string.IsNullOrWhiteSpace(definition))
                {
                    Log.Status($"RalteRix Studio: {src.Schema}.{src.Name} has no readable definition (encrypted?)");
                    return false;
                }

                string script = AlterScript.FromDefinition(definition.Trim('\r', '\n'));

                // The definition comes from SQL Server with \n - match the file's line endings.
                var eol = text.Contains("\r\n") || !text.Contains("\n") ? "\r\n" : "\n";
                // Going through LF first keeps CRLF from becoming CR CR LF, e.g. "a\r\nb" to
                // "a\nb" to "a\r\nb".
                script = script.Replace("\r\n", "\n").Replace("\n", eol);

                // Replace from the header up to the caret.
                using (var edit = _view.TextBuffer.CreateEdit())
                {
                    edit.Replace(Microsoft.VisualStudio.Text.Span.FromBounds(headerStart, caretPos), script);
                    edit.Apply();
                }

                // The caret goes to the top of the script and the view scrolls there, since a long
                // definition would leave it off screen.
                _view.Caret.MoveTo(new SnapshotPoint(_view.TextSnapshot, headerStart));
                _view.ViewScroller.EnsureSpanVisible(new Microsoft.VisualStudio.Text.SnapshotSpan(_view.TextSnapshot, headerStart, 0));
                Log.Status($"RalteRix Studio: scripted {src.Schema}.{src.Name} as ALTER");
                return true;
            }
            catch (Exception ex)
            {
                // Any failure leaves the plain committed text in place; the user sees only the
                // status message.
                Log.Error($"Scripting definition of {src?.Name}", ex);
                Log.Status($"RalteRix Studio: couldn't load the definition of {src?.Name}");
                return false;
            }
        }

        /// <summary>
        /// The field is not cleared here; OnSessionDismissed does that when the session raises
        /// Dismissed.
        /// </summary>
        private void Dismiss()
        {
            var session = _session;
            if (session is not null && !session.IsDismissed)
                session.Dismiss();
        }

        private void OnSessionDismissed(object sender, EventArgs e)
        {
            if (sender is ICompletionSession s)
                s.Dismissed -= OnSessionDismissed;
            // Only the current session clears the field, so an older session's dismissal cannot
            // wipe out a newer one.
            if (ReferenceEquals(sender, _session))
                _session = null;
        }

        private void OnMetadataLoaded()
        {
            // Fires from the background load thread - get back on the UI thread before
            // restarting the open list of the focused view.
            ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
            {
                // Everything after this runs on the UI thread, which StartSession requires.
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                try
                {
                    // Only restarts a list already open in the focused view; a window with no list
                    // open gets no new one.
                    if (IsActive && _view.HasAggregateFocus)
                        StartSession(false);
                }
                catch (Exception ex) { Log.Error("Reopening completion list", ex); }
            });
        }
    }
}
