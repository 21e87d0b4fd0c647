using System;
using System.IO;
using RalteRix.Core;
using RalteRix.Vs;
using Xunit;

namespace RalteRix.Tests
{
    public class AssistantKeyStoreTests : IDisposable
    {
        public AssistantKeyStoreTests() { Dispose(); }

        public void Dispose()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalteRix");
            foreach (string name in new[] { "assistant.key", "assistant-openai.key" })
                File.Delete(Path.Combine(dir, name));
        }

        [Fact]
        public void KeepsOneKeyPerProvider()
        {
            Assert.False(AssistantKeyStore.HasKey(AssistantProvider.Claude));

            AssistantKeyStore.Save(AssistantProvider.Claude, "  sk-ant-claude-0123456789  ");
            AssistantKeyStore.Save(AssistantProvider.OpenAI, "sk-openai-abcdefghij");

            Assert.Equal("sk-ant-claude-0123456789", AssistantKeyStore.Load(AssistantProvider.Claude));
            Assert.Equal("sk-openai-abcdefghij", AssistantKeyStore.Load(AssistantProvider.OpenAI));
            AssistantKeyStore.Delete(AssistantProvider.Claude);
            Assert.False(AssistantKeyStore.HasKey(AssistantProvider.Claude));
            Assert.Null(AssistantKeyStore.Load(AssistantProvider.Claude));
            Assert.True(AssistantKeyStore.HasKey(AssistantProvider.OpenAI));
        }

        [Fact]
        public void MaskedShowsTheEndsOfALongKeyOnly()
        {
            Assert.Equal("sk-ant-…6789", AssistantKeyStore.Masked("sk-ant-claude-0123456789"));
            Assert.Equal("••••", AssistantKeyStore.Masked("short-key123"));
            Assert.Equal("", AssistantKeyStore.Masked(null));
        }
    }
}
