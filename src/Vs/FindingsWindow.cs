/*
 * Builds two small themed WPF windows for the studio shell: a modeless list of findings and a
 * modal rename prompt. Both load the shared theme into their own resources and pick colours and
 * fonts by resource key. Both also try to take the shell's dialog owner window so that CenterOwner
 * places them over it; if that lookup fails they still show, just unowned. The findings window
 * passes the selected row to a callback the caller supplies. The rename prompt reruns a validator
 * until it returns null, then returns the typed text, or null when dismissed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using RalteRix.Core;
using RalteRix.Ui;

namespace RalteRix.Vs
{
    internal sealed class FindingsWindow : Window
    {
        /// <summary>
        /// Must run on the UI thread; the window is modeless, so this returns at once and the open
        /// callback can fire later, after the caller has moved on.
        /// </summary>
        public static void Show(string title, string subtitle, List<Finding> items, Action<Finding> open, bool showLine = true)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var w = new FindingsWindow(title, subtitle, items, open, showLine);
            Own(w);
            w.Show();
        }

        public static void ShowNotice(string title, string message)
        {
            Show(title, message, new List<Finding>(), null, false);
        }

        /// <summary>
        /// Sets the shell's dialog owner handle as the Win32 owner of the WPF window; any exception
        /// is swallowed and the window stays unowned.
        /// </summary>
        private static void Own(Window w)
        {
            try
            {
                var shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                IntPtr hwnd;
                if (shell != null && shell.GetDialogOwnerHwnd(out hwnd) == VSConstants.S_OK)
                    new System.Windows.Interop.WindowInteropHelper(w).Owner = hwnd;
            }
            catch { }
        }

        private FindingsWindow(string title, string subtitle, List<Finding> items, Action<Finding> open, bool showLine)
        {
            Theme.Load(Resources);
            Title = "RalteRix Studio - " + title;
            Width = 720;
            // Height is a 190-pixel base plus 30 per row, capped at 560: 5 items give 340, 20
            // items would give 790 and are clamped to 560; an empty list uses a fixed 220.
            Height = items.Count == 0 ? 220 : Math.Min(560, 190 + items.Count * 30);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SetResourceReference(BackgroundProperty, "Bg");
            SetResourceReference(FontFamilyProperty, "UiFont");
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            // PreviewKeyDown is used so Escape still closes the window when the focused list would
            // otherwise handle the key.
            PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };

            // The header is docked Top and the button bar Bottom before the list is added, so the
            // list, as the panel's last child, fills the space left between them.
            var root = new DockPanel { Margin = new Thickness(18, 14, 18, 14) };
            var head = U.V(4, U.H2(title), U.Muted(subtitle, 12.5));
            DockPanel.SetDock(head, Dock.Top);
            root.Children.Add(head);

            var bar = new StackPanel { Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            if (items.Count > 0)
            {
                var copy = U.Btn("Copy list", "SecondaryButton", () =>
                {
                    try
                    {
                        // Each row becomes tab-separated fields, with the line number first only
                        // when showLine is set, joined by the platform newline; clipboard
                        // exceptions are ignored.
                        Clipboard.SetText(string.Join(Environment.NewLine,
                            items.Select(i => (showLine ? "Line " + i.Line + "\t" : "") + i.Item + "\t" + i.Detail)));
                    }
                    catch { }
                }, G.Copy);
                copy.Margin = new Thickness(0, 0, 8, 0);
                bar.Children.Add(copy);
            }
            bar.Children.Add(U.Btn("Close", "PrimaryButton", Close));
            DockPanel.SetDock(bar, Dock.Bottom);
            root.Children.Add(bar);

            if (items.Count > 0)
            {
                var list = new ListView { Margin = new Thickness(0, 12, 0, 0),
                    BorderThickness = new Thickness(1) };
                list.SetResourceReference(BorderBrushProperty, "Border");
                var view = new GridView();
                if (showLine)
                    view.Columns.Add(new GridViewColumn { Header = "Line", Width = 60,
                        DisplayMemberBinding = new Binding("Line") });
                view.Columns.Add(new GridViewColumn { Header = showLine ? "Item" : "Object", Width = showLine ? 210 : 260,
                    DisplayMemberBinding = new Binding("Item") });
                view.Columns.Add(new GridViewColumn { Header = "Detail", Width = 400,
                    DisplayMemberBinding = new Binding("Detail") });
                list.View = view;
                list.ItemsSource = items;
                if (open != null)
                {
                    // Shared by double-click and Enter; it acts only when a Finding is selected,
                    // and an exception from the callback is logged instead of escaping the WPF
                    // event handler.
                    Action go = () =>
                    {
                        var f = list.SelectedItem as Finding;
                        if (f != null) try { open(f); } catch (Exception ex) { Log.Error("Findings", ex); }
                    };
                    list.MouseDoubleClick += (s, e) => go();
                    list.KeyDown += (s, e) => { if (e.Key == Key.Return) { go(); e.Handled = true; } };
                }
                root.Children.Add(list);
                // Selecting the first row and focusing the list on load lets Enter open it right
                // away.
                Loaded += (s, e) => { Activate(); list.SelectedIndex = 0; list.Focus(); };
            }
            else Loaded += (s, e) => Activate();

            Content = root;
        }
    }

    // A small modal text prompt for inline rename
    internal sealed class RenameDialog : Window
    {
        /// <summary>
        /// Stays null unless the validator accepts, so Escape, Cancel or closing the frame all make
        /// Ask return null.
        /// </summary>
        private string _result;

        public static string Ask(string title, string hint, string current, Func<string, string> validate)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            var w = new RenameDialog(title, hint, current, validate);
            try
            {
                var shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                IntPtr hwnd;
                if (shell != null && shell.GetDialogOwnerHwnd(out hwnd) == VSConstants.S_OK)
                    new System.Windows.Interop.WindowInteropHelper(w).Owner = hwnd;
            }
            catch { }
            w.ShowDialog();
            return w._result;
        }

        private RenameDialog(string title, string hint, string current, Func<string, string> validate)
        {
            Theme.Load(Resources);
            Title = "RalteRix Studio - Rename";
            Width = 460;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            SetResourceReference(BackgroundProperty, "Bg");
            SetResourceReference(FontFamilyProperty, "UiFont");

            var box = new TextBox { Text = current };
            var error = U.Txt("", 12, "Danger");

            // Shared by Enter in the box and the Rename button; a non-null message from validate
            // is shown under the box and keeps the dialog open, otherwise the text is stored
            // before Close.
            Action ok = () =>
            {
                var msg = validate(box.Text);
                if (msg != null) { error.Text = msg; return; }
                _result = box.Text;
                Close();
            };
            box.KeyDown += (s, e) => { if (e.Key == Key.Return) { ok(); e.Handled = true; } };
            PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };

            var buttons = U.H(8, U.Btn("Cancel", "GhostButton", Close),
                U.Btn("Rename", "PrimaryButton", () => ok(), G.Check));
            buttons.HorizontalAlignment = HorizontalAlignment.Right;

            Content = U.M(U.V(10, U.H3(title), U.Muted(hint, 12.5), box, error, buttons), 18, 16, 18, 16);
            // Selecting the whole current name lets typing replace it outright.
            Loaded += (s, e) => { box.Focus(); box.SelectAll(); };
        }
    }
}
