/*
 * Builds a borderless modal About dialog in code: a draggable header band, a licence card, a
 * product card and a footer, laid out in one DockPanel. ShowWindow must run on the UI thread; it
 * parents the dialog to the shell's dialog owner window when it can get one, then shows it
 * modally. The licence card reads the licence state once, when the dialog is built, and its button
 * closes the dialog before opening the licence window. The product card's buttons open the licence
 * agreement as a child modal window, start an update check that reports back through message boxes
 * on the UI thread, or open the log folder in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using RalteRix.Core;
using RalteRix.Licensing;
using RalteRix.Ui;

namespace RalteRix.Vs
{
    /// <summary>Modal window showing product details, the licence, the machine identifier and version.</summary>
    internal sealed class AboutWindow : Window
    {
        public static void ShowWindow()
        {
            // Creating a WPF window and querying a shell service both need the UI thread, so calls
            // from other threads fail here.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ShowWindow));
            var win = new AboutWindow();
            try
            {
                // Setting the owner from the shell's HWND keeps the dialog above the shell and
                // gives CenterOwner a window to center on; any failure is swallowed so the dialog
                // still opens without an owner.
                var ui = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                if (ui != null && ui.GetDialogOwnerHwnd(out IntPtr hwnd) == VSConstants.S_OK)
                    new System.Windows.Interop.WindowInteropHelper(win).Owner = hwnd;
            }
            catch { }
            win.ShowDialog();
        }

        private AboutWindow()
        {
            // The Bg and UiFont references below are dynamic, so they resolve against whatever
            // Theme.Load puts into this window's Resources.
            Theme.Load(Resources);
            Title = "About RalteRix Studio";
            Width = 600;
            // Width is fixed, and height follows the content, so adding rows to either card grows
            // the window.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SetResourceReference(BackgroundProperty, "Bg");
            SetResourceReference(FontFamilyProperty, "UiFont");
            System.Windows.Media.TextOptions.SetTextFormattingMode(this, System.Windows.Media.TextFormattingMode.Display);
            UseLayoutRounding = true;
            // A zero caption height and zero borders remove the system title bar and resize frame;
            // the header's drag handler, its close button and the Escape handler replace them.
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 0,
                ResizeBorderThickness = new Thickness(0),
                GlassFrameThickness = new Thickness(0),
            });
            PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };

            var root = new DockPanel();

            // Header.
            var header = new Border { Padding = new Thickness(26, 22, 16, 22), Background = Theme.BandBrush(20) };
            // DragMove throws when the left button is no longer down by the time it runs, so the
            // exception is swallowed.
            header.MouseLeftButtonDown += (s, e) => { try { DragMove(); } catch { } };
            var headerRow = new DockPanel();
            var close = U.Btn("", "TitleBarButton", Close, G.Close);
            // White keeps the close glyph readable on the coloured header band.
            close.Foreground = System.Windows.Media.Brushes.White;
            close.VerticalAlignment = VerticalAlignment.Top;
            DockPanel.SetDock(close, Dock.Right);
            headerRow.Children.Add(close);
            var logoBox = new Border
            {
                Width = 58, Height = 58, CornerRadius = new CornerRadius(14),
                Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(46, 255, 255, 255)),
                Child = Theme.Logo(28, System.Windows.Media.Brushes.White),
                Margin = new Thickness(0, 0, 16, 0),
            };
            DockPanel.SetDock(logoBox, Dock.Left);
            headerRow.Children.Add(logoBox);
            var titles = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            titles.Children.Add(new TextBlock
            {
                Text = "RalteRix Studio", FontSize = 24, FontWeight = FontWeights.SemiBold,
                Foreground = System.Windows.Media.Brushes.White,
            });
            titles.Children.Add(new TextBlock
            {
                Text = "Version " + ProductInfo.Version + "  ·  T-SQL IntelliSense for SQL Server Management Studio",
                FontSize = 12.5, TextWrapping = TextWrapping.Wrap,
                Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(220, 255, 255, 255)),
                Margin = new Thickness(0, 4, 0, 0),
            });
            titles.Children.Add(new TextBlock
            {
                Text = "A product of Example Software Ltd  ·  www.ralterix.example",
                FontSize = 12,
                Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(190, 255, 255, 255)),
                Margin = new Thickness(0, 3, 0, 0),
            });
            headerRow.Children.Add(titles);
            header.Child = headerRow;
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);

            // Footer with the close button.
            var footer = new DockPanel { Margin = new Thickness(26, 4, 26, 20) };
            var closeButton = U.Btn("Close", "PrimaryButton", Close);
            DockPanel.SetDock(closeButton, Dock.Right);
            footer.Children.Add(closeButton);
            var copyright = U.Txt("© 2026 Example Software Ltd. All rights reserved.", 11.5, "Faint");
            copyright.VerticalAlignment = VerticalAlignment.Center;
            footer.Children.Add(copyright);
            DockPanel.SetDock(footer, Dock.Bottom);
            root.Children.Add(footer);

            var content = new StackPanel { Margin = new Thickness(26, 20, 26, 14) };
            content.Children.Add(U.Txt("Context-aware suggestions for tables, columns and joins, INSERT and EXEC templates, a hover card with each "
                + "object's script and columns, and SQL formatting inside SSMS 20.", 13, "Muted"));
            content.Children.Add(U.M(LicenceCard(), 0, 16, 0, 0));
            content.Children.Add(U.M(ProductCard(), 0, 12, 0, 0));
            root.Children.Add(content);

            Content = root;
            U.FadeIn(content);
        }

        private Border LicenceCard()
        {
            // Licence state is read once here; it does not refresh while the dialog stays open.
            var li = Licensing.Licensing.Load();
            // A valid licence gets a secondary "Manage licence" button; otherwise the call to
            // action is a primary "Activate" button. The About dialog closes first, so the licence
            // window never opens on top of this modal dialog.
            var manage = U.Btn(li.Valid ? "Manage licence" : "Activate",
                               li.Valid ? "SecondaryButton" : "PrimaryButton",
                               () => { Close(); LicenseWindow.ShowWindow(); }, G.Certificate);
            manage.VerticalAlignment = VerticalAlignment.Center;
            // A valid licence shows edition, holder, expiry text and licence id; otherwise a
            // warning line and a prompt to activate are shown.
            var status = li.Valid
                ? U.V(3,
                    U.H(8, U.Icon(G.Certificate, 15, "Success"),
                           U.Txt(li.Edition + " licence", 14, "Success", FontWeights.SemiBold)),
                    U.Txt(li.Holder + "  ·  " + li.ExpiryText, 12.5),
                    U.Txt("Licence id " + li.KeyId, 11.5, "Faint"))
                : U.V(3,
                    U.H(8, U.Icon(G.Lock, 15, "Warning"),
                           U.Txt("Not activated", 14, "Warning", FontWeights.SemiBold)),
                    U.Txt("Activate a licence key to start using RalteRix Studio.", 12.5));
            var row = new DockPanel();
            DockPanel.SetDock(manage, Dock.Right);
            row.Children.Add(manage);
            row.Children.Add(status);
            return U.Card(row);
        }

        private Border ProductCard()
        {
            // The folder of this assembly's file is what the "Installed in" row displays.
            string dir = Path.GetDirectoryName(typeof(AboutWindow).Assembly.Location);
            var machine = U.Txt(Licensing.Licensing.MachineId(), 12.5);
            machine.FontFamily = new System.Windows.Media.FontFamily("Cascadia Mono, Consolas");
            var grid = new System.Windows.Controls.Grid();
            // Each call appends one Auto-height row and places the label in column 0 and the value
            // in column 1 of row r. So calls must run in order with r equal to the current row
            // count; for example, the fourth call, Row(3, ...), fills the fourth row, index 3. The
            // value's margin is set only when it is a FrameworkElement.
            void Row(int r, string label, UIElement value)
            {
                grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = GridLength.Auto });
                var l = U.Txt(label, 12.5, "Muted");
                l.Margin = new Thickness(0, 3, 0, 3);
                System.Windows.Controls.Grid.SetRow(l, r);
                grid.Children.Add(l);
                if (value is FrameworkElement fe) fe.Margin = new Thickness(0, 3, 0, 3);
                System.Windows.Controls.Grid.SetRow(value, r);
                System.Windows.Controls.Grid.SetColumn(value, 1);
                grid.Children.Add(value);
            }
            // The label column is a fixed 96 pixels, and the value column takes the rest of the
            // card's width.
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(96) });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            Row(0, "Version", U.Txt(ProductInfo.Version + " for SSMS 20", 12.5));
            Row(1, "Machine id", machine);
            Row(2, "Installed in", U.Txt(dir, 12, "Faint"));
            Row(3, "Support", SupportEmail());

            var eula = U.Btn("Licence agreement", "SecondaryButton", ShowEula, G.Doc);
            var updates = U.Btn("Check for updates", "SecondaryButton", CheckForUpdates, G.Refresh);
            var logs = U.Btn("Open log folder", "GhostButton", () =>
            {
                try
                {
                    // The folder is created first so Explorer opens an existing folder even before
                    // any log has been written; the path is quoted to survive spaces, and failures
                    // are swallowed.
                    Directory.CreateDirectory(Path.GetDirectoryName(Log.FilePath));
                    Process.Start("explorer.exe", "\"" + Path.GetDirectoryName(Log.FilePath) + "\"");
                }
                catch { }
            }, G.Folder);
            return U.Card(U.V(10,
                U.H(8, U.Icon(G.Info, 14, "Accent"), U.H3("Product")),
                grid,
                U.M(U.H(10, eula, updates, logs), 0, 4, 0, 0)));
        }

        private static UIElement SupportEmail()
        {
            // The subject is escaped so the spaces in the product name and version become %20 and
            // keep the mailto URI valid.
            var link = new Hyperlink(new Run("support@ralterix.example"))
            {
                NavigateUri = new Uri("mailto:support@ralterix.example?subject=" +
                    Uri.EscapeDataString("RalteRix Studio " + ProductInfo.Version)),
            };
            link.SetResourceReference(TextElement.ForegroundProperty, "Accent");
            // A Hyperlink in a plain Window does not navigate by itself, so the handler passes the
            // URI to the shell, which opens the default mail handler, and marks the event handled.
            link.RequestNavigate += (s, e) =>
            {
                try { Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true }); } catch { }
                e.Handled = true;
            };
            var tb = new TextBlock(link) { FontSize = 12.5, VerticalAlignment = VerticalAlignment.Center };
            var copy = U.Btn("", "GhostButton", () =>
            {
                // Clipboard access can throw when another process holds the clipboard; the copy
                // then does nothing.
                try { System.Windows.Clipboard.SetText("support@ralterix.example"); } catch { }
            }, G.Copy);
            copy.ToolTip = "Copy support email";
            copy.Padding = new Thickness(6, 0, 6, 0);
            return U.H(4, tb, copy);
        }

        private void CheckForUpdates()
        {
            // RunAsync returns at once; the result is shown after switching back to the UI thread.
            ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
            {
                UpdateService.UpdateInfo res;
                // Any exception from the check becomes null, so network and parse failures all end
                // in the same "could not check" message.
                try { res = await UpdateService.CheckAsync(); }
                catch { res = null; }
                // The message boxes below are owned by this window and must be shown from the UI
                // thread.
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                try
                {
                    if (res == null)
                    {
                        MessageBox.Show(this, "Could not check for updates right now. Please check your connection and try again.",
                            "RalteRix Studio", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else if (res.IsRequired)
                    {
                        // The required case is tested before IsNewer, so a required update gets
                        // the stronger message. The static flag is set before the prompt and stays
                        // set even if the user answers No.
                        UpdateService.UpdateRequired = true;
                        if (MessageBox.Show(this,
                                "A required update to RalteRix Studio " + res.LatestVersion + " must be installed to keep using it."
                                + (string.IsNullOrEmpty(res.Notes) ? "" : "\n\n" + res.Notes)
                                + "\n\nOpen the download page now?",
                                "RalteRix Studio - update required", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            OpenPage(res.DownloadUrl);
                    }
                    else if (res.IsNewer)
                    {
                        if (MessageBox.Show(this,
                                "A newer version of RalteRix Studio (" + res.LatestVersion + ") is available."
                                + (string.IsNullOrEmpty(res.Notes) ? "" : "\n\n" + res.Notes)
                                + "\n\nOpen the download page?",
                                "RalteRix Studio - update available", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            OpenPage(res.DownloadUrl);
                    }
                    else
                    {
                        MessageBox.Show(this, "RalteRix Studio " + ProductInfo.Version + " is up to date.",
                            "RalteRix Studio", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (Exception ex) { Log.Error("Manual update check", ex); }
            });
        }

        /// <summary>
        /// With UseShellExecute the URL goes to the shell, which opens it in the default handler;
        /// failures are logged.
        /// </summary>
        private static void OpenPage(string url)
        {
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Exception ex) { Log.Error("Opening the update page", ex); }
        }

        private void ShowEula()
        {
            // The agreement window is owned by this dialog and centered on it, and it blocks this
            // dialog until it is closed.
            var win = BuildEulaWindow();
            win.Owner = this;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowDialog();
        }

        /// <summary>
        /// Static and internal, so the agreement window can be built without an About dialog.
        /// Manifest resource names carry a namespace and folder prefix, so the first name ending in
        /// Eula.txt, compared case-insensitively, is taken.
        /// </summary>
        internal static Window BuildEulaWindow()
        {
            string text;
            var asm = typeof(AboutWindow).Assembly;
            string res = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("Eula.txt", StringComparison.OrdinalIgnoreCase));
            // A using over a null stream is legal and skips disposal; a missing resource gives the
            // fixed fallback text instead of throwing.
            using (var stream = res != null ? asm.GetManifestResourceStream(res) : null)
                text = stream == null ? "The licence agreement is not available in this build." : new StreamReader(stream).ReadToEnd();

            var win = new Window
            {
                Title = "RalteRix Studio licence agreement",
                Width = 720, Height = 620, ShowInTaskbar = false,
            };
            Theme.Load(win.Resources);
            win.SetResourceReference(BackgroundProperty, "Bg");
            win.SetResourceReference(FontFamilyProperty, "UiFont");
            System.Windows.Media.TextOptions.SetTextFormattingMode(win, System.Windows.Media.TextFormattingMode.Display);
            // Read-only still lets the user select and copy the text. NaN height with Stretch
            // makes the box fill the card, and the transparent background with no border lets the
            // card's styling show through.
            var box = new TextBox
            {
                Text = text, IsReadOnly = true, AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                FontSize = 13, Height = double.NaN, MinHeight = 0, VerticalAlignment = VerticalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Top, Padding = new Thickness(10, 8, 10, 8),
                BorderThickness = new Thickness(0), Background = System.Windows.Media.Brushes.Transparent,
            };
            var card = U.Card(box, 6);
            card.Margin = new Thickness(20);
            win.Content = card;
            return win;
        }
    }
}
