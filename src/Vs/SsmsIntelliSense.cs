/*
 * Keeps SSMS's built-in IntelliSense off while this extension's suggestions are enabled and
 * licensed, and puts back the earlier value afterward. Start stores the package and subscribes
 * once to license changes. Each Sync picks the storage Host in use, reads the switch, and compares
 * it with WantSsmsOff. Before switching it off, it records the original value in
 * SsmsIntelliSenseBackup. Once suggestions are off again, it writes that value back and drops the
 * record, so a value never recorded is left alone. Every write also pushes the value into query
 * windows that are already open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using RalteRix.Core;
using RalteRix.Licensing;
using Shell = Microsoft.VisualStudio.Shell;

namespace RalteRix.Vs
{
    /// <summary>
    /// SSMS has its own IntelliSense (Edit > IntelliSense > Enable IntelliSense),
    /// stored per user. While RalteRix suggestions are on it is switched off,
    /// and it is put back to what it was before once they are off again.
    ///
    /// The switch lives in different places:
    /// - SSMS 2017 and 2019 keep a per user VS registry hive, where it is
    ///   HKCU\...\SqlEditor.
    /// - Newer SSMS versions use the Unified Settings service, reached by
    ///   reflection, with its settings.json in the user's local data folder.
    /// </summary>
    internal static class SsmsIntelliSense
    {
        /// <summary>
        /// Null until Start runs; Sync does nothing before then.
        /// </summary>
        private static AsyncPackage _package;
        private static bool _subscribed;

        public static void Start(AsyncPackage package)
        {
            _package = package;
            // Start can run more than once, but the license handler is attached only once.
            if (!_subscribed)
            {
                _subscribed = true;
                // The license event may fire off the main thread, so the handler switches to it
                // because Sync requires it.
                Licensing.Licensing.Changed += () => ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
                {
                    await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                    Sync();
                });
            }
            Sync();
        }

        /// <summary>
        /// All three must hold; turning off any one of them makes Sync restore the recorded value.
        /// </summary>
        private static bool WantSsmsOff =>
            RalteRixSettings.Current.TurnOffSsmsIntelliSense
            && RalteRixSettings.Current.Enabled
            && Licensing.Licensing.IsLicensed;

        public static void Sync()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_package == null) return;
            try
            {
                Host host = Host.Detect(_package);
                if (host == null) return;

                // RegistryHost reads a missing value as on; UnifiedHost asks the settings service.
                bool current = host.Read();
                var entry = SsmsIntelliSenseBackup.Find(host.Kind, host.Location);
                Log.Trace("SSMS IntelliSense: " + host.Kind + " " + host.Location + " is "
                    + (current ? "on" : "off")
                    + (WantSsmsOff ? ", RalteRix wants it off" : ", RalteRix suggestions are off")
                    + (entry != null ? ", original " + entry.Original : ""));

                if (WantSsmsOff)
                {
                    // Already off means nothing is recorded or written. If the user had it off,
                    // there is then no entry to restore, so it stays off.
                    if (!current) return;
                    // Recorded as true because this branch runs only when it was on.
                    SsmsIntelliSenseBackup.Remember(host.Kind, host.Location, true);
                    host.Write(false);
                    Log.Write("Turned off SSMS IntelliSense while RalteRix Studio suggestions are on (" + host.Location + ").");
                }
                else if (entry != null)
                {
                    // Writes only when the value differs, but drops the entry either way, so later
                    // Syncs with suggestions off change nothing.
                    if (current != entry.Original) host.Write(entry.Original);
                    SsmsIntelliSenseBackup.Forget(host.Kind, host.Location);
                    Log.Write("Restored SSMS IntelliSense to " + (entry.Original ? "on" : "off") + " (" + host.Location + ").");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Syncing SSMS IntelliSense", ex);
            }
        }

        /// <summary>The SQL language service package of SSMS.</summary>
        private static readonly Guid RadLangSvcPackage = new Guid("CD5A6B66-0D89-4949-B356-361CF0D74372");

        /// <summary>
        /// Windows opened before the setting was written hold their own copy, so the
        /// language service's sources are updated directly.
        /// </summary>
        private static void UpdateOpenWindows(bool value)
        {
            try
            {
                // Only a language package that is already loaded is touched; when it is not loaded
                // nothing is done.
                object package = LoadedLanguagePackage();
                if (package == null) return;

                object service = package.GetType()
                    .GetProperty("LanguageService", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(package);
                if (service == null) return;

                // Sources without an IntelliSenseEnabled property are skipped by the
                // null-conditional calls.
                if (service.GetType().GetMethod("GetSources", Type.EmptyTypes)?.Invoke(service, null) is IEnumerable sources)
                {
                    foreach (object source in sources)
                        source?.GetType().GetProperty("IntelliSenseEnabled")?.SetValue(source, value);
                }

                // Calls RefreshIntellisense(bool) with false when such a method exists, after the
                // sources are updated.
                service.GetType().GetMethod("RefreshIntellisense",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null)
                    ?.Invoke(service, new object[] { false });
            }
            catch (Exception ex) { Log.Error("Updating open query windows' IntelliSense", ex); }
        }

        private static object LoadedLanguagePackage()
        {
            if (!(Package.GetGlobalService(typeof(Shell.Interop.SVsShell)) is Shell.Interop.IVsShell shell)) return null;
            Guid guid = RadLangSvcPackage;
            // IsPackageLoaded returns 0 when the package is loaded and sets it in the out
            // parameter.
            return shell.IsPackageLoaded(ref guid, out Shell.Interop.IVsPackage package) == 0 ? package : null;
        }

        /// <summary>One way of storing the IntelliSense switch.</summary>
        private abstract class Host
        {
            /// <summary>For the tracing, what is shown is how the value is stored.</summary>
            public abstract string Kind { get; }
            public abstract string Location { get; }
            public abstract bool Read();
            protected abstract void WriteSetting(bool value);

            /// <summary>
            /// Persists the value and then updates open windows; Read only reads the stored value.
            /// </summary>
            public void Write(bool value)
            {
                WriteSetting(value);
                SsmsIntelliSense.UpdateOpenWindows(value);
            }

            public static Host Detect(AsyncPackage package)
            {
                // Unified Settings is chosen whenever its assembly is loaded or present beside the
                // executable. If TryCreate then returns null, no registry fallback is tried.
                if (UnifiedHost.IsAvailable) return UnifiedHost.TryCreate(package);
                using (var hive = package.UserRegistryRoot)
                {
                    // Name is the full key path beginning with the root hive name.
                    string root = hive.Name;
                    int slash = root.IndexOf('\\');
                    // A hive outside HKEY_CURRENT_USER, or one without a subkey, gives no host.
                    if (slash < 0 || !root.StartsWith("HKEY_CURRENT_USER", StringComparison.OrdinalIgnoreCase)) return null;
                    // root is HKEY_CURRENT_USER\Software\Microsoft\VisualStudio\<ver>.0_xxxx, which is
                    // the hive CurrentUser points at
                    return new RegistryHost(root.Substring(slash + 1) + "\\SqlEditor");
                }
            }
        }

        /// <summary>SSMS 2017 and 2019: per user VS registry hive.</summary>
        private sealed class RegistryHost : Host
        {
            private readonly string _key;
            public RegistryHost(string key) { _key = key; }

            public override string Kind => "reg";
            public override string Location => _key;

            // the value missing altogether means intelliSense is enabled
            public override bool Read() => SsmsIntelliSenseBackup.ReadRegistry(Registry.CurrentUser, _key) ?? true;

            protected override void WriteSetting(bool value)
            {
                // Writes the registry value, then sets the loaded package's in-memory preferences,
                // because they would otherwise keep the old value.
                SsmsIntelliSenseBackup.WriteRegistry(Registry.CurrentUser, _key, value);

                // Let the loaded language package's preferences pick the value up too.
                object package = LoadedLanguagePackage();
                // When the package is not loaded, this chain stops at null and only the registry
                // changes.
                object preferences = package?.GetType().GetMethod("GetLanguagePreferences")?.Invoke(package, null);
                preferences?.GetType().GetProperty("EnableIntellisense")?.SetValue(preferences, value);
            }
        }

        /// <summary>
        /// Newer SSMS versions: the Unified Settings service.
        /// </summary>
        private sealed class UnifiedHost : Host
        {
            private const string AsmName = "Microsoft.SqlServer.Management.UnifiedSettings";
            private const string TypeName = "Microsoft.SqlServer.Management.UnifiedSettings.UnifiedSettingsService";

            private readonly Type _service;
            private readonly string _file;

            private UnifiedHost(Type service, string file) { _service = service; _file = file; }

            public override string Kind => "json";
            public override string Location => _file;

            /// <summary>
            /// The assembly file is looked for in the folder of the running executable.
            /// </summary>
            private static string AssemblyFile => Path.Combine(
                Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName),
                AsmName + ".dll");

            private static Assembly Loaded => AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == AsmName);

            public static bool IsAvailable => Loaded != null || File.Exists(AssemblyFile);

            public static UnifiedHost TryCreate(AsyncPackage package)
            {
                // Uses the assembly already loaded when there is one, and otherwise loads it from
                // that file.
                Type service = (Loaded ?? Assembly.LoadFrom(AssemblyFile)).GetType(TypeName, throwOnError: false);
                // The settings.json path is only shown in Location and tracing; Read and
                // WriteSetting go through the service.
                string folder = package.UserLocalDataPath;
                if (service == null || string.IsNullOrEmpty(folder))
                {
                    Log.Trace("SSMS IntelliSense: Unified Settings not usable (type found " + (service != null) + ", folder '" + folder + "')");
                    return null;
                }
                return new UnifiedHost(service, Path.Combine(folder, "settings.json"));
            }

            public override bool Read()
            {
                // First throws when no matching generic overload exists, and Sync's catch logs it.
                var getValue = _service.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .First(m => m.Name == "GetValue" && m.IsGenericMethodDefinition && m.GetParameters().Length == 1);
                return (bool)getValue.MakeGenericMethod(typeof(bool)).Invoke(null, new object[] { "languages.sql.intelliSense.enableIntellisense" });
            }

            protected override void WriteSetting(bool value)
            {
                // Calls the static SetValue(string, object, string) overload with the setting key,
                // the value and this extension's name.
                _service.GetMethod("SetValue", BindingFlags.Public | BindingFlags.Static, null,
                        new[] { typeof(string), typeof(object), typeof(string) }, null)
                    .Invoke(null, new object[] { "languages.sql.intelliSense.enableIntellisense", value, "RalteRix Studio" });
            }
        }
    }
}
