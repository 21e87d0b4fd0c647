using System;
using System.IO;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace RalteRix.Vs
{
    /// <summary>Pane in Visual Studio's Output window, the status bar, and a log file for support.</summary>
    internal static class Log
    {
        /// <summary>Fixed id so the pane keeps its place in the Output dropdown across restarts.</summary>
        private static readonly Guid PaneGuid = new Guid("c3d7e9f1-2a4b-4c6d-8e0f-1a2b3c4d5e6f");

        /// <summary>%LocalAppData%\RalteRix\ralterix.log</summary>
        public static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalteRix", "ralterix.log");

        static readonly object FileLock = new object();

        static IVsOutputWindowPane _pane;
        static IVsStatusbar _statusBar;

        /// <summary>Call once on the UI thread.</summary>
        public static void Initialize(IServiceProvider services)
        {
            ThreadHelper.ThrowIfNotOnUIThread("Initialize");

            if (services.GetService(typeof(SVsOutputWindow)) is IVsOutputWindow output)
            {
                Guid paneGuid = PaneGuid;
                output.CreatePane(ref paneGuid, "RalteRix Studio", 1, 1);
                output.GetPane(ref paneGuid, out _pane);
            }
            _statusBar = services.GetService(typeof(SVsStatusbar)) as IVsStatusbar;
        }

        public static void Write(string message)
        {
            string line = DateTime.Now.ToString("HH:mm:ss") + "  " + message + Environment.NewLine;
            WriteFile(line);
            OnUi(() => _pane?.OutputStringThreadSafe(line));
        }

        public static void Error(string what, Exception ex)
        {
            Write(what + ": " + (ex?.GetBaseException().Message ?? "unknown error"));
            if (ex != null) WriteFile(ex + Environment.NewLine);
        }

        public static void Status(string message)
        {
            OnUi(() =>
            {
                if (_statusBar == null) return;
                _statusBar.IsFrozen(out int frozen);
                if (frozen == 0) _statusBar.SetText(message);
            });
        }

        static void WriteFile(string line)
        {
            try
            {
                lock (FileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    FileInfo info = new FileInfo(FilePath);
                    if (info.Exists && info.Length > 2 * 1024 * 1024) info.Delete();   // keep it small
                    File.AppendAllText(FilePath, DateTime.Now.ToString("yyyy-MM-dd ") + line);
                }
            }
            catch { /* a log that can't be written must never break the extension */ }
        }
        public static void Trace(string message) { WriteFile(DateTime.Now.ToString("HH:mm:ss") + "  [trace] " + message + Environment.NewLine); }

        /// <summary>Runs an action on the UI thread, fire-and-forget; failures are swallowed.</summary>
        static void OnUi(Action action)
        {
            ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
            {
                await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                try { action.Invoke(); }
                catch { /* best effort; never break the editor */ }
            });
        }
    }
}
