/*
 * Shows the licence dialog inside Visual Studio: one static instance at a time, owned by the IDE's
 * main window, with a custom-painted title band over a chromeless window. Build fills the body
 * from the licence state that Licensing.Load returns. The trial, activate and remove actions each
 * call Licensing and then run Build again, so the body always matches the stored state after a
 * change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shell;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using RalteRix.Licensing;
using RalteRix.Ui;
using U = RalteRix.Ui.U;

namespace RalteRix.Vs
{
    /// <summary>Activate the RalteRix Studio licence key, or check how much time is left.</summary>
    internal sealed class LicenseWindow : Window
    {
        /// <summary>
        /// The window currently open, or null; it lets ShowWindow reuse the open dialog instead of
        /// stacking a second one.
        /// </summary>
        static LicenseWindow _open;

        public static void ShowWindow(string reason = null)
        {
            ThreadHelper.ThrowIfNotOnUIThread("ShowWindow");
            // A second request while the dialog is open only brings the existing one to the front;
            // the reason text of the new request is ignored.
            if (_open != null) { _open.Activate(); return; }
            LicenseWindow win = new LicenseWindow(reason);
            GiveVsWindowOwner(win);
            // Set before ShowDialog because ShowDialog blocks until the window closes.
            _open = win;
            // Clearing the field on close means the next call builds a fresh window that reads the
            // licence state anew.
            win.Closed += delegate { _open = null; };
            win.ShowDialog();
        }

        /// <summary>Makes the dialog belong to Visual Studio's main window.</summary>
        static void GiveVsWindowOwner(LicenseWindow win)
        {
            try
            {
                IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                IntPtr hwnd;
                // GetDialogOwnerHwnd returns an HRESULT, and 0 is success; only then is the native
                // handle set as the owner, which CenterOwner below positions against.
                if (shell != null && shell.GetDialogOwnerHwnd(out hwnd) == 0)
                    new WindowInteropHelper(win).Owner = hwnd;
            }
            catch { /* modal ownership is a nicety; never let it break opening the window */ }
        }

        readonly ContentControl _body = new ContentControl();

        /// <summary>
        /// The reason, when given, replaces the default subtitle in the title band, for example to
        /// say why the dialog was opened.
        /// </summary>
        LicenseWindow(string reason)
        {
            // The Bg and UiFont keys below are set with SetResourceReference, so they are looked
            // up dynamically in this window's resources.
            Theme.Load(Resources);
            Title = "RalteRix Studio licence";
            Width = 640;
            Height = 600;   // tall enough to show both the activate and the start-a-trial options
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            // Chromeless (WindowChrome) so we can paint our own title band.
            SetResourceReference(BackgroundProperty, "Bg");
            SetResourceReference(FontFamilyProperty, "UiFont");
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            UseLayoutRounding = true;
            // With CaptionHeight 0 the system gives no drag area and no title bar, which is why
            // the title band handles dragging and carries its own close button.
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 0,
                ResizeBorderThickness = new Thickness(0),
                GlassFrameThickness = new Thickness(0),
            });

            DockPanel panel = new DockPanel();

            Border title = new Border { Padding = new Thickness(26, 20, 16, 20), Background = Theme.BandBrush(20) };
            // DragMove throws if the left button is no longer down by the time it runs; the empty
            // catch keeps a quick click from surfacing an error.
            title.MouseLeftButtonDown += (s, e) => { try { DragMove(); } catch { } };
            Button close = U.Btn("", "TitleBarButton", Close, G.Close);
            close.Foreground = Brushes.White;
            close.VerticalAlignment = VerticalAlignment.Top;
            DockPanel titleRow = new DockPanel();
            // Children are docked in the order added, and the last child fills what is left, so
            // the close button goes right, the logo tile left and the title text takes the middle.
            DockPanel.SetDock(close, Dock.Right);
            titleRow.Children.Add(close);
            Border tile = new Border
            {
                Width = 44,
                Height = 44,
                CornerRadius = new CornerRadius(11),
                Background = new SolidColorBrush(Color.FromArgb(46, 255, 255, 255)),
                Child = Theme.Logo(21, Brushes.White),
                Margin = new Thickness(0, 0, 14, 0)
            };
            DockPanel.SetDock(tile, Dock.Left);
            titleRow.Children.Add(tile);
            StackPanel titleText = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            titleText.Children.Add(new TextBlock { Text = "RalteRix Studio licence", FontSize = 21, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White });
            titleText.Children.Add(new TextBlock
            {
                Text = reason ?? "Activate RalteRix Studio with the licence key you received.",
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap,
                Foreground = new SolidColorBrush(Color.FromArgb(220, 255, 255, 255)),
                Margin = new Thickness(0, 4, 0, 0)
            });
            titleRow.Children.Add(titleText);
            title.Child = titleRow;
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);

            _body.Margin = new Thickness(26, 20, 26, 10);
            panel.Children.Add(_body);

            Content = panel;
            // Build must run after _body is in the tree; it replaces _body.Content on every call.
            Build();

            // PreviewKeyDown tunnels, so Escape closes the window even while the multi-line key
            // box has focus.
            PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };
        }

        /// <summary>
        /// Rebuilds the whole body from scratch each time, so controls, typed text and messages
        /// from the previous build are discarded.
        /// </summary>
        void Build()
        {
            // Licensing here names the namespace, which hides the class of the same name, hence
            // the doubled qualifier.
            LicenseInfo info = Licensing.Licensing.Load();
            StackPanel body = new StackPanel();

            // A valid trial is also Valid, so the trial check must come first. For a full licence
            // the detail line appends " (12 days left)" when DaysLeft is 12, and nothing when
            // NeverExpires. The id line adds the bound-to-this-computer note only when MachineId
            // is non-empty.
            if (info.Valid && info.IsTrial)
                body.Children.Add(U.Tint(U.V(4,
                    U.H(8, U.Icon(G.Sparkle, 15, "Accent"), U.Txt("Free trial active", 15, "Accent", FontWeights.SemiBold)),
                    U.Txt(info.TrialText + ".", 12.5, "Accent"),
                    U.Txt("Enter a licence key below any time to switch to the full version.", 12, "Accent")), "AccentSoft", 16, 10));
            else if (info.Valid)
                body.Children.Add(U.Tint(U.V(4,
                    U.H(8, U.Icon(G.Certificate, 15, "Success"), U.Txt(info.Edition + " licence active", 15, "Success", FontWeights.SemiBold)),
                    U.Txt(info.Holder + " · " + info.ExpiryText + (info.NeverExpires ? "" : " (" + info.DaysLeft + " days left)"), 12.5, "Success"),
                    U.Txt("Licence id " + info.KeyId + (string.IsNullOrEmpty(info.MachineId) ? "" : " · bound to this computer"), 12, "Success")),
                    "SuccessSoft", 16, 10));
            else
                body.Children.Add(U.Tint(U.V(4,
                    U.H(8, U.Icon(G.Lock, 15, "Warning"), U.Txt("Not activated", 15, "Warning", FontWeights.SemiBold)),
                    U.Txt(info.Problem + " RalteRix Studio suggestions, hover info and formatting work once a key is activated.", 12.5, "Warning")),
                    "WarningSoft", 16, 10));

            // ---------------------------------------------------------------- start a free trial (no key needed)
            if (info.TrialAvailable)
            {
                // Starts empty and gets text only when starting the trial fails.
                TextBlock startMsg = U.Muted("", 12.5);
                Button startTrial = U.Btn("Start " + Licensing.Trial.Days + "-day free trial", "PrimaryButton", () =>
                {
                    LicenseInfo started = Licensing.Licensing.StartTrial();
                    if (started.Valid)
                    {
                        Log.Write("Free trial started: " + started.Summary);
                        Log.Status("RalteRix Studio: free trial started");
                        // On success the body is rebuilt, so the banner shows the new trial state
                        // and this message block is replaced.
                        Build();
                    }
                    else
                    {
                        // On failure the panel stays as it is and the Problem text from the
                        // returned info is shown in the Danger colour.
                        startMsg.Text = started.Problem;
                        startMsg.SetResourceReference(TextBlock.ForegroundProperty, "Danger");
                    }
                }, G.Sparkle);
                body.Children.Add(U.M(U.Tint(U.V(8,
                    U.Txt("Try RalteRix Studio free for " + Licensing.Trial.Days + " days — no key needed.", 13, "Accent", FontWeights.SemiBold),
                    U.H(10, startTrial),
                    startMsg), "AccentSoft", 16, 10), 0, 14, 0, 0));
            }

            TextBox machineBox = new TextBox { Text = Licensing.Licensing.MachineId(), IsReadOnly = true, Width = 260, FontFamily = new FontFamily("Cascadia Mono, Consolas") };
            Button copy = U.Btn("Copy", "SecondaryButton", () =>
            {
                // Clipboard access can throw while another process holds the clipboard; the copy
                // is then skipped silently.
                try { Clipboard.SetText(machineBox.Text); } catch { }
            }, G.Copy);
            body.Children.Add(U.M(U.Field("This computer's machine id", U.H(8, machineBox, copy),
                "Send it with your order if you want a key bound to this computer."), 0, 18, 0, 0));

            // Multi-line and wrapped so a whole key is visible.
            TextBox key = new TextBox
            {
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                MinHeight = 96,
                MaxHeight = 130,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                FontFamily = new FontFamily("Cascadia Mono, Consolas"),
                FontSize = 12
            };
            TextBlock msg = U.Muted("", 12.5);
            Button activate = U.Btn("Activate", "PrimaryButton", () =>
            {
                // The raw box text, newlines included, is passed on, since the box accepts
                // returns.
                LicenseInfo result = Licensing.Licensing.Activate(key.Text);
                if (result.Valid)
                {
                    Log.Write("Licence activated: " + result.Summary);
                    Log.Status("RalteRix Studio: licence activated");
                    // Rebuilding clears the key box and the message, and the banner now reflects
                    // the activated licence.
                    Build();
                }
                else
                {
                    msg.Text = result.Problem;
                    msg.SetResourceReference(TextBlock.ForegroundProperty, "Danger");
                }
            }, G.Certificate);
            Button remove = U.Btn("Remove licence", "GhostButton", () =>
            {
                // Any answer other than Yes, including closing the box, leaves the licence in
                // place.
                if (MessageBox.Show(this, "Remove the licence from this computer? RalteRix Studio stops working until a key is activated again.",
                        "RalteRix Studio", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
                Licensing.Licensing.Deactivate();
                Build();
            });
            // Shown for any valid state, trial included; there is nothing to remove otherwise.
            remove.Visibility = info.Valid ? Visibility.Visible : Visibility.Collapsed;
            body.Children.Add(U.Field(info.Valid ? "Replace the licence key" : "Licence key", key));
            body.Children.Add(U.H(10, activate, remove));
            body.Children.Add(U.M(msg, 0, 8, 0, 0));

            _body.Content = body;
            // FadeIn runs on every rebuild, so each state change is visibly refreshed.
            U.FadeIn(body);
        }
    }
}
