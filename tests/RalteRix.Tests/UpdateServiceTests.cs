using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace RalteRix.Tests
{
    /// <summary>The update check against a manifest served from 127.0.0.1, pointed at by RALTERIX_UPDATE_URL.</summary>
    public class UpdateServiceTests
    {
        static async Task<UpdateService.UpdateInfo> CheckAgainst(string manifest)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                server.GetContextAsync().ContinueWith(t =>
                {
                    byte[] body = Encoding.UTF8.GetBytes(manifest);
                    t.Result.Response.ContentType = "application/json";
                    t.Result.Response.OutputStream.Write(body, 0, body.Length);
                    t.Result.Response.Close();
                }, TaskContinuationOptions.OnlyOnRanToCompletion);
                Environment.SetEnvironmentVariable("RALTERIX_UPDATE_URL", url + "latest.json");
                try { return await UpdateService.CheckAsync(); }
                finally { Environment.SetEnvironmentVariable("RALTERIX_UPDATE_URL", null); }
            }
        }

        [Fact]
        public async Task NewerVersionIsReportedWithItsNotesAndUrl()
        {
            var info = await CheckAgainst("{\"latest\": \"100.44.1-beta\", \"minRequired\": \"100.40.0\", \"url\": \"https://example.test/get\", \"notes\": \"Faster lists.\"}");

            Assert.True(info.IsNewer);
            Assert.False(info.IsRequired);
            Assert.Equal("100.44.1-beta", info.LatestVersion);
            Assert.Equal("Faster lists.", info.Notes);
            Assert.Equal("https://example.test/get", info.DownloadUrl);
        }

        [Fact]
        public async Task MinRequiredAboveTheRunningVersionMakesItRequired()
        {
            var info = await CheckAgainst("{\"latest\": \"101.0.0\", \"minRequired\": \"100.43.1\"}");

            Assert.True(info.IsRequired);
            Assert.Equal(UpdateService.ProductPage, info.DownloadUrl);
        }

        [Fact]
        public async Task RunningVersionIsNeitherNewerNorRequired()
        {
            Assert.Equal("100.43.0", ProductInfo.Version);
            var info = await CheckAgainst("{\"latest\": \"100.43.0\", \"minRequired\": \"100.43.0\"}");

            Assert.False(info.IsNewer);
            Assert.False(info.IsRequired);
        }
    }
}
