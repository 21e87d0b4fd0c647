/*
 * Shows a floating detail card beside the editor's completion list for whichever SQL completion is
 * highlighted. Attach subscribes to the session and its current completion set. Every selection or
 * set change restarts a short timer, and Update runs once the changes stop. Update either
 * repositions the card already shown or builds a new one. Object candidates with loadable metadata
 * get the object-details layout, and anything with a description gets a simple card. Dismissal, or
 * a missing item or card, clears the session state and hides the single reused popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using RalteRix.Core;

namespace RalteRix.Vs {
  /// <summary>
  /// The floating card on the right of the completion list while the user is browsing it. For an object
  /// candidate that is the usual SSMS object-details layout (type badge, name, export, a column/parameter
  /// table); for keywords, snippets and joins it is the simple description card.
  /// </summary>
  internal sealed class DefinitionBox {
    /// <summary>
    /// These sizes go only to the object-details layout; the simple card sets its own width of 360.
    /// </summary>
    private const double CardWidth = 540, CardHeight = 310;

    private readonly IWpfTextView _view;
    /// <summary>
    /// Debounce: every Schedule restarts this 90 ms timer, so a burst of selection changes produces
    /// a single Update 90 ms after the last one.
    /// </summary>
    private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(90) };
    private Popup _popup;
    private ICompletionSession _session;
    private CompletionSet _set;
    private CompletionItem _shown;

    public DefinitionBox(IWpfTextView view) {
      _view = view;
      // The tick stops the timer first, so each burst fires Update exactly once, and the call runs
      // through Safe.
      _timer.Tick += (s, e) => { _timer.Stop(); Safe(Update); };
    }

    // --- wiring ------------------------------------------------------------------------------

    public void Attach(ICompletionSession session) {
      // Detaching first drops any earlier session's handlers, so events are never handled twice.
      Detach();
      _session = session;
      session.SelectedCompletionSetChanged += OnSetChanged;
      session.Dismissed += OnDismissed;
      // The current set is hooked directly, because SelectedCompletionSetChanged reports only
      // later switches.
      Hook(session.SelectedCompletionSet);
      Schedule();
    }

    private void Detach() {
      if (_session != null) {
        _session.SelectedCompletionSetChanged -= OnSetChanged;
        _session.Dismissed -= OnDismissed;
      }
      Hook(null);
      _session = null;
      _timer.Stop();
      Hide();
    }

    /// <summary>
    /// Only one completion set is listened to at a time: the old one is unsubscribed before the new
    /// one is stored, and null just unhooks.
    /// </summary>
    private void Hook(CompletionSet set) {
      if (_set != null)
        _set.SelectionStatusChanged -= OnSelectionChanged;
      _set = set;
      if (_set != null)
        _set.SelectionStatusChanged += OnSelectionChanged;
    }

    private void OnSetChanged(object sender, ValueChangedEventArgs<CompletionSet> e) {
      Hook(e.NewValue);
      Schedule();
    }

    private void OnSelectionChanged(object sender, ValueChangedEventArgs<CompletionSelectionStatus> e) => Schedule();

    /// <summary>
    /// Dismissal clears the session, stops any pending Update and hides the card.
    /// </summary>
    private void OnDismissed(object sender, EventArgs e) => Detach();

    private void Schedule() {
      _timer.Stop();
      _timer.Start();
    }

    private static void Safe(Action a) {
      // Timer ticks and presenter events outside a try are the quickest way to get VS to disable the whole
      // package - SSMS swears at you the next time the assembly is loaded if that ever happens here.
      try {
        a();
      } catch (Exception ex) {
        Log.Error("Definition box", ex);
      }
    }

    // --- display -----------------------------------------------------------------------------

    private void Update() {
      ThreadHelper.ThrowIfNotOnUIThread();
      if (_session == null || _session.IsDismissed) {
        Hide();
        return;
      }
      // Only SqlCompletion entries carry a CompletionItem; any other completion, or no selection,
      // yields null and hides the card.
      CompletionItem item = (_session.SelectedCompletionSet?.SelectionStatus?.Completion as SqlCompletion)?.Item;
      if (item == null) {
        Hide();
        return;
      }
      // For the same item with the card still open, nothing is rebuilt; only the position is
      // refreshed.
      if (ReferenceEquals(item, _shown) && _popup != null && _popup.IsOpen) {
        Place(_popup);      // The list scrolled or moved; keep us beside it.
        return;
      }
      FrameworkElement card = Build(item);
      // Build returns null when there is neither usable metadata nor a non-blank description.
      if (card == null) {
        Hide();
        return;
      }
      _shown = item;
      // The popup is created once and reused. StaysOpen keeps outside clicks from closing it, and
      // Focusable false leaves the keyboard with the editor.
      if (_popup == null) {
        _popup = new Popup {
          AllowsTransparency = true,
          StaysOpen = true,
          Focusable = false,
          PopupAnimation = PopupAnimation.None
        };
      }
      _popup.Child = card;
      Place(_popup);
      _popup.IsOpen = true;
    }

    private void Hide() {
      // Clearing _shown makes the next Update rebuild the card, even for the same item.
      _shown = null;
      if (_popup != null)
        _popup.IsOpen = false;
    }

    private void Place(Popup popup) {
      // Anchored on the completion list itself; fall back to the caret only when we can't find it, so the
      // card is never left hanging over the middle of the document.
      var presenter = _session?.Presenter as IPopupIntellisensePresenter;
      var surface = presenter?.SurfaceElement as FrameworkElement;
      // The surface must be visible and connected to a presentation source before WPF can place a
      // popup against it.
      if (surface != null && surface.IsVisible && PresentationSource.FromVisual(surface) != null) {
        // Jiggle the offset by a hair so WPF re-measures the popup for the new target.
        popup.PlacementTarget = surface;
        popup.Placement = PlacementMode.Right;
        popup.HorizontalOffset = popup.HorizontalOffset == 2 ? 2.01 : 2;
        // Lifts the card 10 px so its top lines up just above the list's top edge.
        popup.VerticalOffset = -10;
        return;
      }
      ITextCaret caret = _view.Caret;
      popup.PlacementTarget = _view.VisualElement;
      popup.Placement = PlacementMode.Relative;
      // The fallback places the card 380 px right of the caret in view coordinates. With
      // caret.Left 500 and ViewportLeft 100, the offset is 780.
      popup.HorizontalOffset = caret.Left - _view.ViewportLeft + 380;
      popup.VerticalOffset = caret.Bottom - _view.ViewportTop + 2;
    }

    private FrameworkElement Build(CompletionItem item) {
      // The object layout applies when the item has a source and is either a column or one of the
      // object kinds in IsObject.
      if (item.Source != null && (item.SourceColumn != null || IsObject(item.Kind))) {
        SsmsConnection conn = SsmsConnection.ForActiveWindow();
        // db stays null when the active window has no connection, the item has no source database,
        // or no metadata comes back; the item then falls through to the simple card.
        DatabaseMetadata db = conn == null || item.SourceDatabase == null ? null : MetadataService.For(conn)?.GetDatabase(item.SourceDatabase);
        if (db != null)
          return ObjectDetailsPopup.BuildCompact(new HoverTarget { Object = item.Source, Column = item.SourceColumn, Database = db }, conn, CardWidth, CardHeight);
      }
      // A blank description gives null, which makes Update hide the card.
      return string.IsNullOrWhiteSpace(item.Description) ? null : SimpleCard(item);
    }

    private static bool IsObject(ItemKind k) =>
      k == ItemKind.Table || k == ItemKind.View || k == ItemKind.TableFunction || k == ItemKind.Synonym
      || k == ItemKind.Procedure || k == ItemKind.ScalarFunction;

    // --- simple card -------------------------------------------------------------------------

    private static readonly FontFamily Ui = new FontFamily("Segoe UI Variable Text, Segoe UI");
    private static readonly FontFamily Mono = new FontFamily("Cascadia Mono, Consolas");

    private static Brush Hex(string hex) {
      var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
      // A frozen brush is immutable and can be shared by the cached cards.
      b.Freeze();
      return b;
    }

    private static FrameworkElement SimpleCard(CompletionItem item) {
      // Snippets and joins hold code, so they are shown in the monospace font without wrapping.
      bool code = item.Kind == ItemKind.Snippet || item.Kind == ItemKind.Join;
      var body = new StackPanel();

      var header = new DockPanel { Margin = new Thickness(0, 0, 0, 8) };
      var badge = new Border {
        CornerRadius = new CornerRadius(10), Padding = new Thickness(8, 2, 8, 2), Background = Hex("#F7E9E3"),
        VerticalAlignment = VerticalAlignment.Center,
        Child = new TextBlock { Text = KindText(item.Kind).ToUpperInvariant(), FontFamily = Ui, FontSize = 10.5, FontWeight = FontWeights.SemiBold, Foreground = Hex("#8F4127") }
      };
      // The badge is docked right and added before the title, so the title, as the last child,
      // fills the remaining width and is trimmed with an ellipsis.
      DockPanel.SetDock(badge, Dock.Right);
      header.Children.Add(badge);
      header.Children.Add(new TextBlock {
        Text = item.Display, FontFamily = Ui, FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = Hex("#1F1E1D"),
        TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(0, 0, 10, 0)
      });
      body.Children.Add(header);
      // MaxHeight caps long descriptions at 220 px, and trimming marks the cut.
      body.Children.Add(new TextBlock {
        Text = item.Description.Trim(),
        TextWrapping = code ? TextWrapping.NoWrap : TextWrapping.Wrap, FontFamily = code ? Mono : Ui,
        FontSize = code ? 12 : 12.5, Foreground = Hex("#3D3C38"), MaxHeight = 220, TextTrimming = TextTrimming.CharacterEllipsis
      });

      var card = new Border {
        Width = 360, Padding = new Thickness(14, 12, 14, 12), CornerRadius = new CornerRadius(10),
        BorderThickness = new Thickness(1), Background = Brushes.White, BorderBrush = Hex("#E0DDD3"),
        Child = body
      };
      // The outer padding, wider on the right and bottom, leaves room for the downward shadow
      // (Direction 270) so it is not clipped.
      return new Border {
        Padding = new Thickness(4, 4, 12, 14),
        Child = card,
        Effect = new DropShadowEffect { BlurRadius = 18, ShadowDepth = 3, Opacity = 0.14, Direction = 270 }
      };
    }

    private static string KindText(ItemKind k) {
      switch (k) {
        case ItemKind.Function: return "Function";
        case ItemKind.Snippet: return "Snippet";
        case ItemKind.Join: return "Join";
        case ItemKind.Variable: return "Variable";
        case ItemKind.Alias: return "Alias";
        case ItemKind.Cte: return "CTE";
        case ItemKind.LocalTable: return "Temp table";
        case ItemKind.Schema: return "Schema";
        case ItemKind.Database: return "Database";
        case ItemKind.Column: return "Column";
        // Any kind not listed here, object kinds among them, is labelled Keyword.
        default: return "Keyword";
      }
    }
  }
}
