/*
 * Runs a single, shared multi-select column picker anchored under the caret of one text view. Show
 * clears any earlier picker, builds a row of non-focusable checkboxes per column and opens the
 * popup. The editor keeps focus, so the keyboard reaches the picker only through Move, Toggle,
 * ToggleAll and Insert, while mouse clicks are handled on each row. Insert joins the ticked
 * columns, or the highlighted one when none are ticked, into the text under a tracked span. Close
 * unhooks the view events and clears every static field, so state is valid only between Show and
 * Close.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using RalteRix.Core;

namespace RalteRix.Vs {
  /// <summary>
  /// An anchored multi-select card: ticked columns go in as "a, b, c" (the circled item an SSMS list box
  /// only gets once it's focused), with Ctrl+A / Space / double-click, and Enter inserts what's ticked - or
  /// just the highlighted one when nothing is.
  /// </summary>
  internal static class ColumnPickerPopup {
    private static Popup _popup;
    private static ListBox _list;
    /// <summary>
    /// Each entry here sits at the same index as its row in _list.Items, so SelectedIndex picks the
    /// matching checkbox and column.
    /// </summary>
    private static List<KeyValuePair<CheckBox, CompletionItem>> _boxes;
    private static IWpfTextView _view;
    private static ITrackingSpan _replace;

    /// <summary>
    /// True only while the popup is open and was opened for this same view.
    /// </summary>
    public static bool IsOpenFor(IWpfTextView view) => _popup != null && _popup.IsOpen && ReferenceEquals(view, _view);

    public static void Show(IWpfTextView view, IList<CompletionItem> columns, ITrackingSpan replace) {
      ThreadHelper.ThrowIfNotOnUIThread();
      // Closing first drops the earlier picker's view handlers. An empty column list therefore
      // leaves no picker open and no state behind.
      Close();
      if (columns.Count == 0)
        return;
      _view = view;
      _replace = replace;

      // Neither the list nor its items can take focus, so typing stays with the editor.
      var list = new ListBox {
        MaxHeight = 330, MinWidth = 300, BorderThickness = new Thickness(0), Background = Brushes.Transparent, Focusable = false,
        FontFamily = new FontFamily("Segoe UI Variable Text, Segoe UI"), FontSize = 13
      };
      ScrollViewer.SetHorizontalScrollBarVisibility(list, ScrollBarVisibility.Disabled);

      var boxes = new List<KeyValuePair<CheckBox, CompletionItem>>();
      foreach (CompletionItem column in columns) {
        var row = new StackPanel { Orientation = Orientation.Horizontal };
        // With an owner the row reads as owner and column joined by a dot: Owner "o" and
        // FilterText "Id" show as "o.Id".
        row.Children.Add(new TextBlock { Text = string.IsNullOrEmpty(column.Owner) ? column.FilterText : column.Owner + "." + column.FilterText, Foreground = Brushes.Black });
        if (!string.IsNullOrEmpty(column.SourceColumn?.TypeName))
          row.Children.Add(new TextBlock { Text = "   " + column.SourceColumn.TypeName, Foreground = Brushes.Gray, FontSize = 12 });
        var check = new CheckBox { Content = row, Focusable = false, Margin = new Thickness(2, 3, 2, 3), VerticalContentAlignment = VerticalAlignment.Center };
        boxes.Add(new KeyValuePair<CheckBox, CompletionItem>(check, column));
        list.Items.Add(new ListBoxItem { Content = check, Focusable = false });
      }
      // Highlighting the first row means Enter with nothing ticked inserts the first column.
      list.SelectedIndex = 0;
      _list = list;
      _boxes = boxes;

      var hint = new TextBlock {
        Text = "↑↓ move   ·   Space tick   ·   Ctrl+A all   ·   Enter insert   ·   Esc cancel",
        FontSize = 11.5, Foreground = Brushes.Gray, Margin = new Thickness(0, 8, 0, 0),
        FontFamily = list.FontFamily
      };
      var title = new TextBlock {
        Text = "Pick columns", FontSize = 14, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6),
        FontFamily = list.FontFamily
      };
      var body = new StackPanel();
      body.Children.Add(title);
      body.Children.Add(list);
      body.Children.Add(hint);
      var card = new Border {
        // The column list has no column header to match up with, so it gets a little more breathing room.
        Padding = new Thickness(14, 12, 14, 10), CornerRadius = new CornerRadius(10), BorderThickness = new Thickness(1),
        Background = Brushes.White, BorderBrush = new SolidColorBrush(Color.FromRgb(0xCF, 0xCB, 0xC0)), Child = body
      };
      var shade = new Border {
        Padding = new Thickness(4, 4, 12, 14),
        Child = card,
        Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 18, ShadowDepth = 3, Opacity = 0.16, Direction = 270 }
      };

      for (int i = 0; i < boxes.Count; i++) {
        // A per-iteration copy, so each handler selects its own row rather than the loop's final
        // value.
        int index = i;
        ((ListBoxItem)list.Items[i]).PreviewMouseLeftButtonDown += (s, e) => {
          list.SelectedIndex = index;
          // The first click of a double-click has already toggled the row by the time the second
          // click inserts.
          if (e.ClickCount >= 2)
            Insert();
          else
            Toggle();
          // Marking the click handled stops the checkbox from toggling itself a second time.
          e.Handled = true;
        };
      }

      ITextCaret caret = view.Caret;
      _popup = new Popup {
        Child = shade, AllowsTransparency = true, StaysOpen = true, Focusable = false,
        PlacementTarget = view.VisualElement, Placement = PlacementMode.Relative,
        HorizontalOffset = caret.Left - view.ViewportLeft,
        VerticalOffset = caret.Bottom - view.ViewportTop + 2
      };
      // Losing focus or closing the view closes the picker; Close removes both handlers again.
      view.LostAggregateFocus += OnLostFocus;
      view.Closed += OnViewClosed;
      _popup.IsOpen = true;
    }

    private static void OnLostFocus(object sender, System.EventArgs e) => Close();

    private static void OnViewClosed(object sender, System.EventArgs e) => Close();

    public static void Move(int delta) {
      if (_list == null || _list.Items.Count == 0)
        return;
      // The new index is clamped to the list. With 5 rows, index 4 plus 1 stays at 4, and index 0
      // minus 3 stays at 0.
      _list.SelectedIndex = System.Math.Max(0, System.Math.Min(_list.Items.Count - 1, _list.SelectedIndex + delta));
      _list.ScrollIntoView(_list.SelectedItem);
    }

    public static void Toggle() {
      if (_list == null || _list.SelectedIndex < 0)
        return;
      CheckBox box = _boxes[_list.SelectedIndex].Key;
      // An unset checkbox counts as unticked, so the first toggle ticks it.
      box.IsChecked = !box.IsChecked.GetValueOrDefault();
    }

    public static void ToggleAll() {
      if (_boxes == null)
        return;
      // One turns them all on; once they're all on they all turn off. Saves a separate "invert".
      bool allOn = _boxes.Any(b => !b.Key.IsChecked.GetValueOrDefault());
      foreach (KeyValuePair<CheckBox, CompletionItem> box in _boxes)
        box.Key.IsChecked = allOn;
    }

    public static void Insert() {
      ThreadHelper.ThrowIfNotOnUIThread();
      if (_boxes == null)
        return;
      // Copied before Close, which nulls these fields.
      IWpfTextView view = _view;
      ITrackingSpan replace = _replace;
      var picked = _boxes.Where(b => b.Key.IsChecked.GetValueOrDefault()).Select(b => b.Value).ToList();
      // When nothing is ticked, the highlighted row is inserted on its own.
      if (picked.Count == 0 && _list.SelectedIndex >= 0)
        picked.Add(_boxes[_list.SelectedIndex].Value);
      Close();
      if (picked.Count == 0 || view == null)
        return;
      try {
        bool qualify = RalteRixSettings.Current.QualifyColumnsWithAlias;
        string text = ColumnPicker.Join(picked, qualify, ", ");
        // The tracking span is mapped to the current snapshot, so edits made since Show shift it
        // correctly.
        SnapshotSpan span = replace.GetSpan(view.TextSnapshot);
        using (ITextEdit edit = view.TextBuffer.CreateEdit()) {
          edit.Replace(span, text);
          edit.Apply();
        }
        // The caret lands just after the inserted text. With a span starting at 40 and "a, b"
        // inserted, it moves to 44, clamped to the snapshot length.
        view.Caret.MoveTo(new SnapshotPoint(view.TextSnapshot, System.Math.Min(span.Start.Position + text.Length, view.TextSnapshot.Length)));
        Log.Status("RalteRix Studio: inserted " + picked.Count + " column" + (picked.Count == 1 ? "" : "s"));
      } catch (System.Exception ex) {
        // Failures are only logged; the picker is already closed by this point.
        Log.Error("Column picker insert", ex);
      }
    }

    /// <summary>
    /// Can be called repeatedly. Handlers are removed before _view is cleared, because after that
    /// they could no longer be found.
    /// </summary>
    public static void Close() {
      if (_view != null) {
        _view.LostAggregateFocus -= OnLostFocus;
        _view.Closed -= OnViewClosed;
      }
      if (_popup != null)
        _popup.IsOpen = false;
      _popup = null;
      _list = null;
      _boxes = null;
      _view = null;
      _replace = null;
    }
  }
}
