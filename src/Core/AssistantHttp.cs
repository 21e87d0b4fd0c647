/*
 * Sends a JSON request body to the configured provider's chat endpoint and returns the HTTP
 * status. When the reply is read whole, the status comes with the full body. When it is streamed,
 * each server-sent data payload goes to a callback instead. One HttpClient is created per instance
 * and reused for every call, so the instance must be disposed when finished. Both send methods
 * build a fresh request through createRequest, which picks the URL and auth headers from the
 * provider. Neither method throws on an error status, so callers must check the returned code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RalteRix.Core
{
    public sealed class AssistantHttp : IDisposable
    {
        /// <summary>
        /// Owned by this instance, shared by every call and released only in Dispose.
        /// </summary>
        private readonly HttpClient client;
        private readonly string apiKey;
        private readonly AssistantProvider provider;

        public AssistantHttp(AssistantProvider provider, string apiKey)
        {
            this.provider = provider;
            this.apiKey = apiKey;

            // The five-minute limit applies to every SendAsync made through this client.
            client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
        }

        // Provider-generic request shape: endpoint, auth scheme, and any native versioning header,
        // none of which vary per call site.
        private HttpRequestMessage createRequest()
        {
            // Any provider other than OpenAI takes the second branch: its key goes in its own
            // header, alongside a fixed version header.
            bool openAi = provider == AssistantProvider.OpenAI;
            var request = new HttpRequestMessage(HttpMethod.Post, openAi ? StreamProtocol.OpenAiChatUrl : StreamProtocol.AnthropicMessagesUrl);

            if (openAi)
            {
                request.Headers.Add("Authorization", "Bearer " + apiKey);
            }
            else
            {
                request.Headers.Add("x-api-key", apiKey);
                request.Headers.Add("anthropic-version", "2023-06-01");
            }

            return request;
        }

        /// <summary>
        /// Buffers the whole reply and returns it with the status even for error statuses.
        /// Disposing the request also disposes its content.
        /// </summary>
        public async Task<KeyValuePair<int, string>> PostAsync(string body, CancellationToken ct)
        {
            using (var request = createRequest())
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                using (var response = await client.SendAsync(request, ct).ConfigureAwait(false))
                {
                    return new KeyValuePair<int, string>((int)response.StatusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }

        /// <summary>
        /// A non-2xx reply returns the status with the error body. A successful stream returns the
        /// status with a null body, so a null Value means the data already went to onData.
        /// </summary>
        public async Task<KeyValuePair<int, string>> StreamAsync(string body, Action<string> onData, CancellationToken ct)
        {
            using (var request = createRequest())
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
                // ResponseHeadersRead lets the body be read line by line as it arrives instead of
                // being buffered first.
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false))
                {
                    int statusCode = (int)response.StatusCode;
                    if (statusCode < 200 || statusCode >= 300)
                    {
                        return new KeyValuePair<int, string>(statusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    }

                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    using (var register = ct.Register(() =>
                    {
                        try
                        {
                            stream.Dispose();
                        }
                        catch
                        {
                        }
                    }))
                    {
                        string line;
                        while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                        {
                            ct.ThrowIfCancellationRequested();
                            // Only lines starting with SsePrefix are passed on; blank separators
                            // and other lines are skipped. The prefix and any following
                            // whitespace are removed before the rest goes to onData,
                            // which runs inside this loop, so an exception it throws ends the
                            // stream.
                            if (line.StartsWith(StreamProtocol.SsePrefix, StringComparison.Ordinal))
                            {
                                onData(line.Substring(StreamProtocol.SsePrefix.Length).TrimStart());
                            }
                        }
                    }

                    // A cancellation that ended the loop by closing the stream is reported as
                    // OperationCanceledException rather than as a normal end of stream.
                    ct.ThrowIfCancellationRequested();
                    return new KeyValuePair<int, string>(statusCode, null);
                }
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
