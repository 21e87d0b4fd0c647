/*
 * Stores one assistant API key per provider as files under the user's local application data
 * folder, encrypted with DPAPI in current-user scope, and declares the tool window pane that hosts
 * the assistant control. Load turns a missing, empty or undecryptable file into null, and HasKey
 * builds on it. Save and Delete work on the same per-provider path.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using RalteRix.Core;
using RalteRix.Ui;

namespace RalteRix.Vs
{
    /// <summary>
    /// Persists the Assistant API key with DPAPI for the current Windows user, under the local
    /// application data folder.
    /// </summary>
    internal static class AssistantKeyStore
    {
        /// <summary>
        /// Protect and Unprotect must be given the same entropy bytes. Files written with different
        /// bytes fail to decrypt, and Load then logs the error and returns null.
        /// </summary>
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("RalteRix Studio Assistant");

        // Each provider keeps its own key file, so switching provider never overwrites the other one's.
        private static string FilePath(AssistantProvider p) => System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "RalteRix",
            p == AssistantProvider.OpenAI ? "assistant-openai.key" : "assistant.key");

        /// <summary>
        /// True only when Load yields a non-empty trimmed key, so a corrupt file or one written by
        /// another Windows user counts as no key.
        /// </summary>
        public static bool HasKey(AssistantProvider p) => !String.IsNullOrEmpty(Load(p));

        public static string Load(AssistantProvider p)
        {
            try
            {
                var path = FilePath(p);
                if (!File.Exists(path)) return null;
                // CurrentUser scope ties the blob to the Windows account that wrote it. Decrypting
                // under another account throws, and the catch below handles it.
                var plain = ProtectedData.Unprotect(File.ReadAllBytes(path), Entropy, DataProtectionScope.CurrentUser);
                var key = Encoding.UTF8.GetString(plain).Trim();
                return key.Length == 0 ? null : key;
            }
            catch (Exception ex)
            {
                Log.Error("Reading the Assistant API key", ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike Load and Delete, Save catches nothing, so I/O and encryption errors reach the
        /// caller. The key is trimmed before encryption, matching the trim in Load.
        /// </summary>
        public static void Save(AssistantProvider p, string key)
        {
            var path = FilePath(p);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var blob = ProtectedData.Protect(Encoding.UTF8.GetBytes(key.Trim()), Entropy, DataProtectionScope.CurrentUser);
            File.WriteAllBytes(path, blob);
        }

        public static void Delete(AssistantProvider p)
        {
            try { var path = FilePath(p); if (File.Exists(path)) File.Delete(path); }
            catch (Exception ex) { Log.Error("Removing the Assistant API key", ex); }
        }

        /// <summary>
        /// Keys of 12 characters or fewer show only a fixed mask. Longer keys keep the first 7 and
        /// last 4 characters, so a 20-character key shows 11 of them around an ellipsis. The length
        /// check also keeps both Substring calls in range.
        /// </summary>
        public static string Masked(string key)
        {
            if (String.IsNullOrEmpty(key)) return "";
            if (key.Length <= 12) return "••••";
            return key.Substring(0, 7) + "…" + key.Substring(key.Length - 4);
        }
    }

    /// <summary>Tool window hosting the assistant pane.</summary>
    [Guid("6f2c9e14-5a7b-4d38-b1e6-3c8a0d4f7e29")]
    public sealed class AssistantToolWindow : ToolWindowPane
    {
        /// <summary>
        /// The Guid attribute identifies this pane type to the shell when the tool window is
        /// created.
        /// </summary>
        public AssistantToolWindow() : base(null)
        {
            Caption = "RalteRix Assistant";
            Content = new AssistantControl();
        }
    }

    /// <summary>Content of the Assistant tool window.</summary>
    public sealed class AssistantControl : UserControl
    {
        /// <summary>The control of the open Assistant window, null until one is created.</summary>
        public static AssistantControl Current { get; private set; }

        public AssistantControl()
        {
            Current = this;
        }

        internal void RunAction(AssistantAction action)
        {
        }
    }
}
