/*
 * Shows a small clickable chip under a table or column name when the mouse rests on it in a query
 * editor, and opens the details popup when the chip is clicked. The constructor wires the editor
 * events. A hover resolves the name against the window's connection metadata and calls ShowChip.
 * Mouse moves and leaving the view or the chip only start a short close timer, which re-checks the
 * mouse when it fires. Key presses, scrolling and closing the view close the chip at once. _chip
 * and _chipSpan are shared state that CloseChip always clears together, so each view has at most
 * one chip.
 */
using System;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using RalteRix.Core;
using RalteRix.Licensing;
using Shell = Microsoft.VisualStudio.Shell;

namespace RalteRix.Vs
{
    /// <summary>
    /// Per query window: shows the object/column chip when the mouse rests
    /// on a name, and opens the object details popup when the chip is clicked.
    /// </summary>
    internal sealed class HoverController
    {
        private readonly Microsoft.VisualStudio.Text.Editor.IWpfTextView _view;
        private readonly IGlyphService _glyphs;
        /// <summary>
        /// Set together with _chipSpan in ShowChip and cleared together in CloseChip; non-null
        /// means a chip is open.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _chip;
        private SnapshotSpan? _chipSpan;
        private readonly System.Windows.Threading.DispatcherTimer _closeTimer;

        public HoverController(Microsoft.VisualStudio.Text.Editor.IWpfTextView view, IGlyphService glyphs)
        {
            _view = view;
            _glyphs = glyphs;

            // Moving from the word down onto the chip crosses text that is not the word, so
            // closing waits 350 ms and then re-checks on Tick instead of closing on the first
            // stray move.
            _closeTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(350)
            };
            _closeTimer.Tick += (s, e) =>
            {
                // Stopping first makes each start fire once; the chip closes only if the mouse is
                // still off both the word and the chip at that moment.
                _closeTimer.Stop();
                if (!IsMouseOverChipOrWord()) CloseChip();
            };

            view.MouseHover += OnMouseHover;
            view.VisualElement.MouseMove += (s, e) =>
            {
                // Starts the timer without closing, so returning to the word or the chip before
                // Tick keeps the chip open.
                if (_chip != null && !IsMouseOverChipOrWord()) _closeTimer.Start();
            };
            view.VisualElement.MouseLeave += (s, e) => { if (_chip != null) _closeTimer.Start(); };
            // Any key closes the chip at once, because typing can change the text its span points
            // at.
            view.VisualElement.PreviewKeyDown += (s, e) => CloseChip();
            view.LayoutChanged += (s, e) =>
            {
                // The popup sits at fixed offsets worked out when it opened, so a scroll would
                // leave it off its word; it closes instead.
                if (e.VerticalTranslation || e.HorizontalTranslation) CloseChip();
            };
            view.Closed += (s, e) =>
            {
                CloseChip();
                // Only the hover handler is detached here; CloseChip stops the timer so it cannot
                // fire for a closed view.
                view.MouseHover -= OnMouseHover;
            };
        }

        private void OnMouseHover(object sender, MouseHoverEventArgs e)
        {
            try
            {
                // Checked on every hover, so turning the feature, hover info or the license off
                // takes effect without reopening the window.
                if (!RalteRixSettings.Current.Enabled || !RalteRixSettings.Current.HoverInfo || !Licensing.Licensing.IsLicensed) return;
                // Avoids stacking a chip on top of an open details popup.
                if (ObjectDetailsPopup.IsOpen) return;

                ITextSnapshot snapshot = _view.TextSnapshot;
                // Rejects positions outside the buffer, including the position just past the last
                // character.
                if (e.Position < 0 || e.Position >= snapshot.Length) return;

                // A hover inside the word the open chip already covers does nothing; a span from
                // an older snapshot never matches, so after an edit the name is resolved again.
                if (_chipSpan.HasValue && _chip != null &&
                    _chipSpan.Value.Snapshot == snapshot && _chipSpan.Value.Contains(e.Position)) return;

                // The connection is read again on each hover, so a changed database or connection
                // in the window is picked up; For returns null when there is no connection.
                SsmsConnection conn = SsmsConnection.ForActiveWindow();
                IMetadataProvider provider = MetadataService.For(conn);
                if (provider == null) { Log.Trace("Hover: no active connection"); return; }

                // Resolve gets the whole text and the hover offset; the target's Start and Length
                // become the chip's span.
                HoverTarget target = ObjectResolver.Resolve(snapshot.GetText(), e.Position, provider);
                if (target == null) { Log.Trace("Hover at " + e.Position + ": nothing resolved (db " + provider.CurrentDatabase + ")"); return; }

                Log.Trace("Hover: " + target.Object + (target.Column != null ? "." + target.Column.Name : ""));
                ShowChip(new SnapshotSpan(snapshot, target.Start, target.Length), target, conn);
            }
            catch (Exception ex)
            {
                // Every failure is logged here, so none reaches the editor's hover event.
                Log.Error("Hover", ex);
            }
        }

        private void ShowChip(SnapshotSpan span, HoverTarget target, SsmsConnection conn)
        {
            // Closes any previous chip first, so only one popup exists and its close timer is
            // stopped.
            CloseChip();

            // There is no chip when the lines are not laid out or the span's start is not in a
            // formatted line.
            var line = _view.TextViewLines?.GetTextViewLineContainingBufferPosition(span.Start);
            if (line == null) return;
            var bounds = line.GetCharacterBounds(span.Start);

            // With no glyph service the icon is null and the chip is built without one.
            var icon = _glyphs?.GetGlyph(GlyphFor(target.Object.Target.Kind), StandardGlyphItem.GlyphItemPublic);
            // The click closes the chip before opening the details popup, and OnMouseHover then
            // ignores hovers while that popup is open.
            var chip = HoverChip.Create(target, icon, () =>
            {
                CloseChip();
                ObjectDetailsPopup.Show(_view, target, conn, icon);
            });

            // Offsets turn text-layout coordinates into positions on the view element. For
            // example, a character at Left 480 with ViewportLeft 100 gives HorizontalOffset 380,
            // and TextBottom 220 with ViewportTop 200 puts the chip 23 px down, 3 px below the
            // line. StaysOpen keeps clicks elsewhere from closing it, so only this class closes
            // it.
            _chip = new System.Windows.Controls.Primitives.Popup
            {
                Child = chip,
                PlacementTarget = _view.VisualElement,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Relative,
                HorizontalOffset = bounds.Left - _view.ViewportLeft,
                VerticalOffset = line.TextBottom - _view.ViewportTop + 3,
                StaysOpen = true,
                AllowsTransparency = true,
                PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade
            };
            // Leaving the chip starts the same delayed close as leaving the word.
            chip.MouseLeave += (s, e) => _closeTimer.Start();
            _chipSpan = span;
            _chip.IsOpen = true;

        }

        /// <summary>True when the mouse is over the chip or still over the word it belongs to.</summary>
        private bool IsMouseOverChipOrWord()
        {
            // The chip is tested first because it lies below the line, away from the word.
            if (_chip?.Child != null && _chip.Child.IsMouseOver) return true;
            if (!_chipSpan.HasValue || _view.IsClosed) return false;
            var pos = System.Windows.Input.Mouse.GetPosition(_view.VisualElement);
            // The mouse position is relative to the view element; adding the viewport origin turns
            // it back into text-layout coordinates, the inverse of the offsets used in ShowChip.
            var line = _view.TextViewLines?.GetTextViewLineContainingYCoordinate(pos.Y + _view.ViewportTop);
            if (line == null) return false;
            var buf = line.GetBufferPositionFromXCoordinate(pos.X + _view.ViewportLeft);
            var span = _chipSpan.Value;
            // The end is inclusive, so the boundary just after the last character still counts. A
            // position from another snapshot never matches.
            return buf.HasValue && buf.Value.Snapshot == span.Snapshot
                   && buf.Value.Position >= span.Start && buf.Value.Position <= span.End;
        }

        private void CloseChip()
        {
            // Can be called with no chip open; it then only stops the timer and clears the fields.
            _closeTimer.Stop();
            if (_chip != null) _chip.IsOpen = false;
            _chip = null;
            _chipSpan = null;
        }

        private static StandardGlyphGroup GlyphFor(ObjectKind kind)
        {
            // Tables and any kind not listed here fall to the default class glyph.
            switch (kind)
            {
                case ObjectKind.View: return StandardGlyphGroup.GlyphGroupInterface;
                case ObjectKind.Procedure: return StandardGlyphGroup.GlyphGroupDelegate;
                case ObjectKind.ScalarFunction:
                case ObjectKind.TableFunction: return StandardGlyphGroup.GlyphGroupMethod;
                case ObjectKind.Synonym: return StandardGlyphGroup.GlyphReference;
                default: return StandardGlyphGroup.GlyphGroupClass;
            }
        }
    }
}
