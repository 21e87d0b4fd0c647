/*
 * Registers the extension package with the host IDE and runs its startup sequence on the main
 * thread. Each startup step goes through SafeRun or SafeRunAsync, so a step that throws is logged
 * and the remaining steps still run. The package is published as a static instance before any step
 * starts. The license check and the update check each end in a fire-and-forget joinable task that
 * waits a few seconds and then shows a prompt on the main thread. ProductInfo holds the brand
 * strings and reads the version from the executing assembly.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using System.Windows;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using RalteRix.Vs;
using Task = System.Threading.Tasks.Task;

namespace RalteRix
{
    // ---------------------------------------------------------------------
    // RalteRixPackage - VSIX Package entry point
    // ---------------------------------------------------------------------
    // Entry point for the RalteRix Studio extension. It auto-loads in the
    // background, initializes logging, the Pro assembly resolver, options,
    // commands and watchers, checks the license and runs the update check.
    // =====================================================================
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [InstalledProductRegistration(ProductInfo.Name,
        ProductInfo.Tagline + ". " + ProductInfo.Credit,
        "100.43.0")]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideOptionPage(typeof(Vs.OptionsPage), ProductInfo.Name, "General", 0, 0, true)]
    [ProvideToolWindow(typeof(Vs.AssistantToolWindow),
        Style = VsDockStyle.Tabbed,
        Window = "eefa5220-e298-11d0-8f78-00a0c9110057",
        Orientation = ToolWindowOrientation.Right)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}", PackageAutoLoadFlags.BackgroundLoad)]
    [ProvideAutoLoad("{F1536EF8-92EC-443C-9ED7-FDADF150DA82}", PackageAutoLoadFlags.BackgroundLoad)]
    [Guid(PackageGuidString)]
    public sealed class RalteRixPackage : AsyncPackage
    {
        /// <summary>
        /// Referenced by the Guid attribute on the class, so this value is the package's identity
        /// in registration.
        /// </summary>
        public const string PackageGuidString = "5b6e2a3c-8d41-4f7e-9c2a-1e7d3b9f4a61";

        /// <summary>
        /// Set once at the start of InitializeAsync and read through Instance; it is null until the
        /// host begins initializing the package.
        /// </summary>
        private static RalteRixPackage instance;

        public static RalteRixPackage Instance
        {
            get { return instance; }
            private set { instance = value; }
        }

        /// <summary>
        /// RalteRix Studio package initialization.
        /// </summary>
        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            // Switching first means every synchronous step below runs on the UI thread, and
            // Instance is published before any of them starts.
            await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
            Instance = this;

            // Logging starts first, because every later step reports its failure through
            // Log.Error.
            SafeRun("Log init", InitializeLog);
            // Hooked before options, commands and watchers are set up; the handler answers only
            // for RalteRix.Pro and returns null for every other name, so other handlers can still
            // resolve those.
            SafeRun("Assembly resolver registration", () =>
            {
                AppDomain.CurrentDomain.AssemblyResolve += PackageAssemblyResolve;
            });
            SafeRun("Options initialization", ApplyOptionsToSettings);

            // The only awaited step, since the menu command service is fetched asynchronously; its
            // exceptions are caught by SafeRunAsync just like those of the synchronous steps.
            await SafeRunAsync("Command initialization", InitializeCommandsAsync);

            // Each of the following steps runs even if an earlier one threw.
            SafeRun("Execution watcher start", StartExecutionWatcher);
            SafeRun("Initial license status check", CheckLicenseAndNotify);
            SafeRun("Update check start", StartUpdateCheck);
            SafeRun("Column IntelliSense watcher start", StartSsmsColumnIntelliSense);
        }

        /// <summary>
        /// Pushes the options page's values into settings at startup, so they take effect before
        /// the user ever opens the page.
        /// </summary>
        private void ApplyOptionsToSettings()
        {
            ((OptionsPage)GetDialogPage(typeof(OptionsPage))).ApplyToSettings();
        }

        private async Task InitializeCommandsAsync()
        {
            // When the service is missing or is not an OleMenuCommandService, the as-cast yields
            // null and commands are skipped without any log entry.
            var mcs = await GetServiceAsync(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (mcs != null)
            {
                Commands.Register(this, mcs);
            }
        }

        private void InitializeLog()
        {
            Log.Initialize(this);
        }

        private void StartExecutionWatcher()
        {
            ExecutionWatcher.Start(this);
        }

        private void StartSsmsColumnIntelliSense()
        {
            SsmsIntelliSense.Start(this);
        }

        /// <summary>
        /// Loads the license, logs its status and prompts when it is not valid.
        /// </summary>
        private void CheckLicenseAndNotify()
        {
            // The status summary and the host version are logged on every load, and the prompt
            // appears only when info.Valid is false.
            Licensing.LicenseInfo info = Licensing.Licensing.Load();
            Log.Write("License status (" + CurrentProcessName() + "): " + info.Summary);
            if (!info.Valid)
            {
                ShowLicenseNotice(info);
            }
        }

        private void StartUpdateCheck()
        {
            // Not awaited: InitializeAsync finishes without waiting for the update check, which
            // runs alongside the rest of startup.
            JoinableTaskFactory.RunAsync(CheckForUpdatesAsync);
        }

        private async Task CheckForUpdatesAsync()
        {
            // A short delay so the update prompts never pop up the instant the IDE loads.
            await Task.Delay(TimeSpan.FromSeconds(6));
            // Any exception from the check or from the prompts ends here in the log and is not
            // rethrown into the IDE.
            try
            {
                UpdateService.UpdateInfo update = await UpdateService.CheckAsync();
                if (update != null)
                {
                    // CheckAsync may resume off the main thread, and both prompts call
                    // ThrowIfNotOnUIThread, so this switch must come first.
                    await JoinableTaskFactory.SwitchToMainThreadAsync();
                    // A required update always prompts and sets UpdateRequired; an optional one
                    // prompts only when ShouldAutoCheck allows it, with StampChecked called just
                    // before the prompt.
                    if (update.IsRequired)
                    {
                        UpdateService.UpdateRequired = true;
                        Log.Write($"Update required: {update.LatestVersion}.");
                        ShowRequiredUpdate(update);
                    }
                    else if (update.IsNewer && UpdateService.ShouldAutoCheck())
                    {
                        UpdateService.StampChecked();
                        Log.Write($"Update available: {update.LatestVersion}.");
                        ShowUpdate(update);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Update check failed.", ex);
            }
        }

        /// <summary>
        /// Shows the RalteRix Studio options page.
        /// </summary>
        public void ShowOptions()
        {
            ShowOptionPage(typeof(OptionsPage));
        }

        /// <summary>
        /// Shows the RalteRix Studio assistant tool window.
        /// </summary>
        public void ShowAssistant()
        {
            // Same as passing no configure action: the window is only shown.
            ShowAssistant(null);
        }

        /// <summary>
        /// Shows the assistant tool window and runs the optional configure()
        /// once the control exists.
        /// </summary>
        internal void ShowAssistant(Action<Vs.AssistantControl> configure)
        {
            // Fire-and-forget: the caller returns at once, and configure runs only after the
            // window is shown and only when AssistantControl.Current is set; otherwise it is
            // skipped silently.
            _ = JoinableTaskFactory.RunAsync(async delegate
            {
                try
                {
                    // The 0 is the tool window instance id, and true asks for the window to be
                    // created if it does not exist yet.
                    ToolWindowPane pane = await ShowToolWindowAsync(typeof(Vs.AssistantToolWindow), 0, true, DisposalToken);
                    IVsWindowFrame frame = pane == null ? null : pane.Frame as IVsWindowFrame;
                    if (frame != null)
                    {
                        frame.Show();
                    }
                    if (configure != null && Vs.AssistantControl.Current != null)
                    {
                        configure(Vs.AssistantControl.Current);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Could not show the RalteRix Studio Assistant.", ex);
                }
            });
        }

        /// <summary>
        /// Shows the license prompt when no valid license is present.
        /// </summary>
        private void ShowLicenseNotice(Licensing.LicenseInfo info)
        {
            // Returns immediately, then waits four seconds before switching to the main thread to
            // show the window.
            _ = JoinableTaskFactory.RunAsync(async delegate
            {
                await Task.Delay(TimeSpan.FromSeconds(4));
                await JoinableTaskFactory.SwitchToMainThreadAsync();
                try
                {
                    // With a key file present, the message gives info.Problem and points to the
                    // options page; with none, a fixed no-license message is shown.
                    Vs.LicenseWindow.ShowWindow(Licensing.Licensing.HasAnyKeyFile
                        ? info.Problem + "\n\n" + "Go to Tools Options RalteRix Studio > General for more details."
                        : "No valid RalteRix Studio license was found.");
                }
                catch (Exception ex)
                {
                    Log.Error("Could not show license window.", ex);
                }
            });
        }

        /// <summary>
        /// Resolves RalteRix.Pro from a folder below the host application's
        /// directory when not already loaded.
        /// </summary>
        private static Assembly PackageAssemblyResolve(object sender, ResolveEventArgs e)
        {
            // e.Name is a full display name such as "RalteRix.Pro, Version=..., Culture=neutral",
            // and AssemblyName extracts the simple name compared here.
            AssemblyName name = new AssemblyName(e.Name);
            if (name.Name != "RalteRix.Pro")
            {
                return null;
            }
            // Returning a copy already in the domain avoids a second load of the same assembly,
            // whose types would not match those of the first copy.
            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded.GetName().Name == name.Name)
                {
                    return loaded;
                }
            }
            // The folder is derived from the host executable, e.g. a host at C:\Tools\Host.exe
            // gives C:\Tools\Extensions\Pro\RalteRix.Pro.dll.
            string dir = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string path = System.IO.Path.Combine(dir, "Extensions", "Pro", name.Name + ".dll");
            // Returning null when the file is absent lets the runtime report the assembly as not
            // found, which keeps the add-on optional.
            if (!System.IO.File.Exists(path))
            {
                return null;
            }
            return Assembly.LoadFrom(path);
        }

        /// <summary>
        /// Non-mandatory general-update prompt.
        /// </summary>
        private static void ShowUpdate(UpdateService.UpdateInfo update)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Notes are appended only when they are non-empty; Yes opens DownloadUrl, and No just
            // closes the box.
            string notes = string.IsNullOrEmpty(update.Notes) ? string.Empty : "\n\nWhat's new:\n" + update.Notes;
            MessageBoxResult result = System.Windows.MessageBox.Show(ProductInfo.Name + " " + update.LatestVersion +
                " is available for download." + notes + "\n\nDownload it now from " + ProductInfo.WebsiteText + "?",
                ProductInfo.Name + " - Update available",
                MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                OpenUrl(update.DownloadUrl);
            }
        }

        /// <summary>
        /// Mandatory update prompt.
        /// </summary>
        private static void ShowRequiredUpdate(UpdateService.UpdateInfo update)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            // Differs from ShowUpdate only in wording and the warning icon; declining only closes
            // the box, and UpdateRequired stays set.
            string notes = string.IsNullOrEmpty(update.Notes) ? string.Empty : "\n\nWhat's new:\n" + update.Notes;
            MessageBoxResult result = System.Windows.MessageBox.Show(ProductInfo.Name +
                " " + update.LatestVersion + " is required to keep using this version." +
                notes + "\n\nDownload it now from " + ProductInfo.WebsiteText + "?",
                ProductInfo.Name + " - Update required",
                MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                OpenUrl(update.DownloadUrl);
            }
        }

        private static void OpenUrl(string url)
        {
            try
            {
                // UseShellExecute lets the shell open the URL with its default handler; any
                // failure is logged rather than thrown.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Error("Could not open the download page.", ex);
            }
        }

        /// <summary>
        /// Runs an init step isolated: any failure is logged
        /// and the remaining steps still execute.
        /// </summary>
        private static void SafeRun(string step, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // CurrentProcessName adds the host version and bitness, so failures can be told
                // apart across host installs.
                Log.Error("Init step \"" + step + "\" failed on " + CurrentProcessName(), ex);
            }
        }

        /// <summary>
        /// Async twin of SafeRun: awaiting inside the try makes exceptions thrown after the first
        /// await land in the same catch.
        /// </summary>
        private static async Task SafeRunAsync(string step, Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                Log.Error("Init step \"" + step + "\" failed on " + CurrentProcessName(), ex);
            }
        }

        private static string CurrentProcessName()
        {
            try
            {
                // Reads the product version of the host executable; e.g. major 19 and minor 2 in a
                // 64-bit process gives "SSMS 19.2 (x64)".
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                    System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                return "SSMS " + fvi.ProductMajorPart + "." + fvi.ProductMinorPart + " (" +
                    (Environment.Is64BitProcess ? "x64" : "x86") + ")";
            }
            catch
            {
                // Any failure reading the module or its version falls back to the bare name, so
                // logging never throws from here.
                return "SSMS";
            }
        }
    }

    /// <summary>
    /// Single source for the build's version and brand.
    /// </summary>
    public static class ProductInfo
    {
        public const string Name = "RalteRix Studio";
        /// <summary>
        /// Tagline and Credit must stay constants, because the InstalledProductRegistration
        /// attribute on the package concatenates them, and attribute arguments must be compile-time
        /// values.
        /// </summary>
        public const string Tagline = "T-SQL IntelliSense for SQL Server Management Studio";
        public const string Company = "Northwind Labs";
        public const string Website = "https://northwind.example";
        public const string WebsiteText = "northwind.example";
        public const string SupportEmail = "support@northwind.example";
        public const string Credit = "RalteRix Studio by Northwind Labs | northwind.example | support@northwind.example";
        /// <summary>One credit line per line — used wherever the credit is rendered.</summary>
        public const string CreditLines = "A product of Northwind Labs\nnorthwind.example\nsupport@northwind.example";
        public const string Copyright = "© 2026 Northwind Labs. All rights reserved.";

        /// <summary>
        /// Three-component assembly version string.
        /// </summary>
        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(3); }
        }
    }
}
