using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace RalteRix.Tests
{
    /// <summary>The notes of SSMS's own IntelliSense setting, and putting it back, in Mono's registry and files.</summary>
    public class SsmsIntelliSenseBackupTests : IDisposable
    {
        const string Key = @"Software\RalteRixTests\SQL Editor";
        readonly string _dir = Path.Combine(Path.GetTempPath(), "ralterix-tests-" + Guid.NewGuid().ToString("N"));

        public SsmsIntelliSenseBackupTests()
        {
            File.Delete(SsmsIntelliSenseBackup.UserFile);
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            File.Delete(SsmsIntelliSenseBackup.UserFile);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\RalteRixTests", false);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void RegistryNoteIsFoundAndKeepsTheFirstValueUntilForgotten()
        {
            SsmsIntelliSenseBackup.Remember("reg", Key, true);
            SsmsIntelliSenseBackup.Remember("reg", Key.ToUpperInvariant(), false);

            var note = SsmsIntelliSenseBackup.Find("reg", Key);
            Assert.NotNull(note);
            Assert.True(note.Original);

            SsmsIntelliSenseBackup.Forget("reg", Key);
            Assert.Null(SsmsIntelliSenseBackup.Find("reg", Key));
        }

        [Fact]
        public void RegistryValueReadsBackAsWritten()
        {
            Assert.Null(SsmsIntelliSenseBackup.ReadRegistry(Registry.CurrentUser, Key));
            SsmsIntelliSenseBackup.WriteRegistry(Registry.CurrentUser, Key, false);
            Assert.False(SsmsIntelliSenseBackup.ReadRegistry(Registry.CurrentUser, Key));
            SsmsIntelliSenseBackup.WriteRegistry(Registry.CurrentUser, Key, true);
            Assert.True(SsmsIntelliSenseBackup.ReadRegistry(Registry.CurrentUser, Key));
        }

        [Fact]
        public void RestoreAllPutsBackRegistryAndSettingsNotesAndKeepsWhatItCouldNot()
        {
            SsmsIntelliSenseBackup.WriteRegistry(Registry.CurrentUser, Key, false);
            SsmsIntelliSenseBackup.Remember("reg", Key, true);
            string settings = Path.Combine(_dir, "settings.json");
            File.WriteAllText(settings, "{\n  \"correctnessAnalysis.liveErrors\": true,\n  \"" + SsmsIntelliSenseBackup.Moniker + "\": false,\n  \"environment.theme\": \"dark\"\n}\n");
            SsmsIntelliSenseBackup.Remember("json", settings, true);
            // Another user's note, which can't be restored from here: it is kept.
            string otherNotes = Path.Combine(_dir, "other", "AppData", "Local", "RalteRix", "ssms-intellisense.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(otherNotes));
            File.WriteAllText(otherNotes, "reg|S-1-5-21-1-2-3-1001|" + Key + "|1\n");

            int restored = SsmsIntelliSenseBackup.RestoreAll(_dir);

            Assert.Equal(2, restored);
            Assert.True(SsmsIntelliSenseBackup.ReadRegistry(Registry.CurrentUser, Key));
            string json = File.ReadAllText(settings);
            string restoredLine = "\"" + SsmsIntelliSenseBackup.Moniker + "\": true";
            Assert.Equal(json.IndexOf(restoredLine), json.LastIndexOf(restoredLine));
            Assert.Contains(restoredLine + ",", json);
            Assert.DoesNotContain(": false", json);
            Assert.Contains("{\n  \"correctnessAnalysis.liveErrors\": true,\n", json);
            Assert.Contains("\n  \"environment.theme\": \"dark\"\n}", json);
            Assert.False(File.Exists(SsmsIntelliSenseBackup.UserFile));
            Assert.Single(SsmsIntelliSenseBackup.Read(otherNotes));
        }
    }
}
