/*
 * Turns a streamed chat reply into a StructuredStreamResult, with one decoder per request style.
 * Each decoder is fed one data payload at a time and parses it as JSON. It adds text, token counts
 * and stop reason to its ResultBuffer as they arrive and forwards each text piece to onText
 * straight away. Tool calls are assembled from fragments spread over many events and parsed only
 * at the end, either at a block's stop event or in ToResult. ToResult is called after the stream
 * ends to build the assistant message envelope and finish the tool-call list. An error payload
 * raises AssistantException from inside the feed call. StreamProtocol, AnthropicJson and
 * OpenAiJson hold the wire names and fixed texts the decoders use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalteRix.Core
{
    /// <summary>
    /// Each ToolCalls entry holds the call id, then the name paired with the parsed argument
    /// object; that object is null when the arguments failed to parse. ResponseEnvelope stays null
    /// until ToResult fills it.
    /// </summary>
    internal sealed class StructuredStreamResult
    {
        public object ResponseEnvelope;
        public int InputTokens;
        public int OutputTokens;
        public string StopReason;
        public readonly StringBuilder Text = new StringBuilder();
        public readonly List<KeyValuePair<string, KeyValuePair<string, object>>> ToolCalls = new List<KeyValuePair<string, KeyValuePair<string, object>>>();
    }

    internal sealed class AnthropicStreamDecoder
    {
        private readonly Action<string> onText;
        /// <summary>
        /// Content blocks keyed by stream index, kept so the final envelope can replay text,
        /// thinking and signature in order.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, object>> blocks = new Dictionary<int, Dictionary<string, object>>();
        /// <summary>
        /// Partial argument JSON per index; only blocks that started as tool use get an entry.
        /// </summary>
        private readonly Dictionary<int, StringBuilder> jsonParts = new Dictionary<int, StringBuilder>();
        public readonly StructuredStreamResult ResultBuffer = new StructuredStreamResult();

        public AnthropicStreamDecoder(Action<string> onText)
        {
            this.onText = onText;
        }

        /// <summary>
        /// Takes one event's data payload. Events of unlisted types are ignored, and an error event
        /// throws AssistantException.
        /// </summary>
        public void AcceptEvent(string data)
        {
            var evt = Json.Parse(data);
            string type = Json.Str(evt, AnthropicJson.EvType);

            if (type == StreamProtocol.AnthropicTypeMessageStart)
            {
                var usage = Json.Get(Json.Get(evt, StreamProtocol.AnthropicKeyMessage), StreamProtocol.AnthropicKeyMessageUsage);
                var usageInput = Json.Get(usage, AnthropicJson.InputTokens);
                // Token counts arrive as double, and a missing or non-numeric value is skipped.
                // The start event's counts are added rather than assigned.
                if (usageInput is double inputTokens)
                {
                    ResultBuffer.InputTokens += (int)inputTokens;
                }

                var usageOutput = Json.Get(usage, AnthropicJson.OutputTokens);
                if (!(usageOutput is double outputTokens))
                {
                    return;
                }

                ResultBuffer.OutputTokens += (int)outputTokens;
                return;
            }

            if (type == StreamProtocol.AnthropicTypeContentBlockStart)
            {
                int index = (int)(double)Json.Get(evt, StreamProtocol.AnthropicKeyIndex);
                // The block is copied so later deltas can append to it without altering the parsed
                // event.
                var block = new Dictionary<string, object>(Json.Obj(Json.Get(evt, StreamProtocol.AnthropicKeyContentBlock)) ?? new Dictionary<string, object>());
                blocks[index] = block;
                if (Json.Str(block, AnthropicJson.Type) != StreamProtocol.AnthropicKeyToolUse)
                {
                    return;
                }
                jsonParts[index] = new StringBuilder();
                return;
            }

            if (type == StreamProtocol.AnthropicTypeContentBlockDelta)
            {
                int index = (int)(double)Json.Get(evt, StreamProtocol.AnthropicKeyIndex);
                if (!blocks.TryGetValue(index, out Dictionary<string, object> block))
                {
                    return;
                }
                var delta = Json.Get(evt, StreamProtocol.AnthropicKeyDelta);
                string deltaType = Json.Str(delta, AnthropicJson.Type);
                // Thinking and signature pieces are concatenated onto the block so they reach the
                // envelope. Argument fragments go to the index's JSON buffer, which exists only
                // for tool-use blocks.
                if (deltaType != StreamProtocol.AnthropicTypeTextDelta)
                {
                    if (deltaType == StreamProtocol.AnthropicTypeThinkingDelta)
                    {
                        block[AnthropicJson.Thinking] = Json.Str(block, AnthropicJson.Thinking) + Json.Str(delta, AnthropicJson.Thinking);
                        return;
                    }
                    if (deltaType == StreamProtocol.AnthropicTypeSignatureDelta)
                    {
                        block[AnthropicJson.Signature] = Json.Str(block, AnthropicJson.Signature) + Json.Str(delta, AnthropicJson.Signature);
                        return;
                    }
                    if (deltaType != StreamProtocol.AnthropicTypeInputJsonDelta)
                    {
                        return;
                    }
                    jsonParts[index].Append(Json.Str(delta, AnthropicJson.EvPartialJson));
                    return;
                }

                // Each text piece goes three ways: onto the block for the envelope, into the
                // overall reply text, and out to onText as soon as it arrives.
                string chunk = Json.Str(delta, AnthropicJson.Text) ?? StreamProtocol.EmptyString;
                block[AnthropicJson.Text] = Json.Str(block, AnthropicJson.Text) + chunk;
                ResultBuffer.Text.Append(chunk);
                onText?.Invoke(chunk);
                return;
            }

            if (type == StreamProtocol.AnthropicTypeContentBlockStop)
            {
                int index = (int)(double)Json.Get(evt, StreamProtocol.AnthropicKeyIndex);
                // Only tool-use blocks have a JSON buffer, so only they become tool calls here.
                // Fragments are parsed once after being joined: for example, pieces {"a": and 1}
                // become {"a":1}.
                if (!blocks.TryGetValue(index, out Dictionary<string, object> block) || !jsonParts.TryGetValue(index, out StringBuilder json))
                {
                    return;
                }

                string raw = json.ToString();
                object input;
                try
                {
                    // No fragments means the tool takes no arguments, which gives an empty object.
                    // On a parse failure the envelope block still gets an empty object, while the
                    // tool call records null input.
                    input = raw.Length == 0 ? Json.O(System.Array.Empty<object>()) : Json.Parse(raw);
                }
                catch
                {
                    input = null;
                }

                block[AnthropicJson.Input] = input ?? Json.O(System.Array.Empty<object>());
                ResultBuffer.ToolCalls.Add(
                    new KeyValuePair<string, KeyValuePair<string, object>>(Json.Str(block, AnthropicJson.EvId), new KeyValuePair<string, object>(Json.Str(block, AnthropicJson.EvName), input)));
                return;
            }

            if (type == StreamProtocol.AnthropicTypeMessageDelta)
            {
                // The stop reason is replaced only when this event carries one.
                ResultBuffer.StopReason = Json.Str(Json.Get(evt, StreamProtocol.AnthropicKeyDelta), AnthropicJson.StopReason) ?? ResultBuffer.StopReason;
                var usage = Json.Get(evt, StreamProtocol.AnthropicKeyUsage);
                var outputTokens = Json.Get(usage, AnthropicJson.OutputTokens);
                if (!(outputTokens is double tokenCount))
                {
                    return;
                }
                // Takes the maximum rather than adding. If the start event gave 1 output token and
                // this event reports 57, the total becomes 57, not 58.
                ResultBuffer.OutputTokens = Math.Max(ResultBuffer.OutputTokens, (int)tokenCount);
                return;
            }

            if (type != StreamProtocol.AnthropicTypeError)
            {
                return;
            }
            // Uses the error's message when present, otherwise the whole raw payload.
            throw new AssistantException(StreamProtocol.AssistantErrorPrefix + (Json.Str(Json.Get(evt, StreamProtocol.AnthropicKeyError), AnthropicJson.EvMessage) ?? data));
        }

        /// <summary>
        /// Call after the stream ends. Blocks are listed in index order. Tool calls are dropped
        /// unless the stop reason equals AnthropicJson.ToolUse, so a reply that stopped for another
        /// reason never returns calls.
        /// </summary>
        public StructuredStreamResult ToResult()
        {
            ResultBuffer.ResponseEnvelope = Json.O(new object[]
            {
                AnthropicJson.Role, AnthropicJson.Assistant,
                AnthropicJson.EvContent, blocks.OrderBy(e => e.Key).Select(e => (object)e.Value).ToList()
            });
            if (ResultBuffer.StopReason != AnthropicJson.ToolUse)
            {
                ResultBuffer.ToolCalls.Clear();
            }
            return ResultBuffer;
        }
    }

    internal sealed class OpenAiStreamDecoder
    {
        private readonly Action<string> onText;
        /// <summary>
        /// Tool-call slots keyed by index, each holding id, name and argument text. The sorted keys
        /// keep the calls in index order in the result.
        /// </summary>
        private readonly SortedDictionary<int, string[]> calls = new SortedDictionary<int, string[]>();
        public readonly StructuredStreamResult ResultBuffer = new StructuredStreamResult();

        public OpenAiStreamDecoder(Action<string> onText)
        {
            this.onText = onText;
        }

        /// <summary>
        /// Takes one chunk's data payload; the done sentinel is skipped before any parsing happens.
        /// </summary>
        public void Accept(string data)
        {
            if (data == StreamProtocol.OpenAiDoneSentinel)
            {
                return;
            }
            var evt = Json.Parse(data);
            if (Json.Get(evt, StreamProtocol.AnthropicKeyError) != null)
            {
                throw new AssistantException(StreamProtocol.OpenAiErrorPrefix + (Json.Str(Json.Get(evt, StreamProtocol.AnthropicKeyError), AnthropicJson.EvMessage) ?? data));
            }
            // Usage counts are assigned, not added, so the last chunk that reports them wins.
            object usage = Json.Get(evt, OpenAiJson.EnvelopeUsage);
            var usageInput = Json.Get(usage, AnthropicJson.EvPromptTokens);
            if (usageInput is double promptTokens)
            {
                ResultBuffer.InputTokens = (int)promptTokens;
            }
            var usageOutput = Json.Get(usage, AnthropicJson.EvCompletionTokens);
            if (usageOutput is double completionTokens)
            {
                ResultBuffer.OutputTokens = (int)completionTokens;
            }

            // Only the first choice is read, and a chunk with no choices ends here after its usage
            // is taken.
            object choice = Json.Arr(Json.Get(evt, OpenAiJson.EnvelopeChoices)).FirstOrDefault();
            if (choice == null)
            {
                return;
            }
            ResultBuffer.StopReason = Json.Str(choice, AnthropicJson.EvFinishReason) ?? ResultBuffer.StopReason;
            object delta = Json.Get(choice, AnthropicJson.EvDelta);
            string text = Json.Str(delta, AnthropicJson.EvContent);
            if (!string.IsNullOrEmpty(text))
            {
                ResultBuffer.Text.Append(text);
                onText?.Invoke(text);
            }

            foreach (object call in Json.Arr(Json.Get(delta, StreamProtocol.JsonToolCalls)))
            {
                object rawIndex = Json.Get(call, StreamProtocol.AnthropicKeyIndex);
                int index;
                // A call without a numeric index is treated as index 0.
                if (rawIndex is double d)
                {
                    index = (int)d;
                }
                else
                {
                    index = 0;
                }
                if (!calls.TryGetValue(index, out string[] slot))
                {
                    slot = new[] { StreamProtocol.EmptyString, StreamProtocol.EmptyString, StreamProtocol.EmptyString };
                    calls[index] = slot;
                }
                // The id is replaced whenever present, but name and argument text are appended
                // across chunks. For example, a chunk with id c1, name run and arguments {"x"
                // followed by a chunk with arguments :1} leaves the slot as c1, run, {"x":1}.
                if (Json.Str(call, AnthropicJson.EvId) != null)
                {
                    slot[0] = Json.Str(call, AnthropicJson.EvId);
                }
                object function = Json.Get(call, StreamProtocol.JsonFunction);
                if (Json.Str(function, AnthropicJson.EvName) != null)
                {
                    slot[1] += Json.Str(function, AnthropicJson.EvName);
                }
                if (Json.Str(function, AnthropicJson.EvArguments) != null)
                {
                    slot[2] += Json.Str(function, AnthropicJson.EvArguments);
                }
            }
        }

        /// <summary>
        /// Call this only once, after the stream ends, because every call appends all slots to
        /// ToolCalls again. Unlike the other decoder, tool calls are kept whatever the stop reason.
        /// </summary>
        public StructuredStreamResult ToResult()
        {
            // Each envelope entry keeps the arguments as raw text inside a function object, with
            // JsonFunction used as both the type value and the key.
            var blocks = calls.Values.Select(c => (object)Json.O(new object[] { AnthropicJson.EvId, c[0], AnthropicJson.Type, StreamProtocol.JsonFunction, StreamProtocol.JsonFunction, Json.O(new object[] { AnthropicJson.EvName, c[1], AnthropicJson.EvArguments, c[2] }) })).ToList();
            // Content is null rather than empty when no text arrived, and the tool-call list is
            // attached only when at least one call was seen.
            var envelope = Json.O(new object[]
            {
                AnthropicJson.Role, AnthropicJson.Assistant,
                AnthropicJson.EvContent, ResultBuffer.Text.Length > 0 ? ResultBuffer.Text.ToString() : null
            });
            if (blocks.Count > 0)
            {
                envelope[StreamProtocol.JsonToolCalls] = blocks;
            }
            ResultBuffer.ResponseEnvelope = envelope;
            foreach (string[] call in calls.Values)
            {
                object input;
                try
                {
                    // Empty arguments parse as EmptyJsonObject. Text that fails to parse gives
                    // null input, while the envelope keeps the raw text.
                    input = Json.Parse(string.IsNullOrEmpty(call[2]) ? StreamProtocol.EmptyJsonObject : call[2]);
                }
                catch
                {
                    input = null;
                }
                ResultBuffer.ToolCalls.Add(new KeyValuePair<string, KeyValuePair<string, object>>(call[0], new KeyValuePair<string, object>(call[1], input)));
            }
            return ResultBuffer;
        }
    }

    /// <summary>
    /// Wire names of the two streaming protocols (Anthropic Messages and OpenAI Chat Completions
    /// server-sent events), the endpoints, and the fixed texts the decoders and CompileError use.
    /// </summary>
    internal static class StreamProtocol
    {
        public const string AnthropicMessagesUrl = AssistantConversation.ApiUrl;
        public const string OpenAiChatUrl = AssistantConversation.OpenAIUrl;
        public const string SsePrefix = "data:";
        public const string OpenAiDoneSentinel = "[DONE]";
        public const string EmptyString = "";
        public const string EmptyJsonObject = "{}";
        public const string AssistantErrorPrefix = "Claude API error: ";
        public const string OpenAiErrorPrefix = "OpenAI API error: ";

        public const string AnthropicTypeMessageStart = "message_start";
        public const string AnthropicTypeContentBlockStart = "content_block_start";
        public const string AnthropicTypeContentBlockDelta = "content_block_delta";
        public const string AnthropicTypeContentBlockStop = "content_block_stop";
        public const string AnthropicTypeMessageDelta = "message_delta";
        public const string AnthropicTypeError = "error";
        public const string AnthropicTypeTextDelta = "text_delta";
        public const string AnthropicTypeThinkingDelta = "thinking_delta";
        public const string AnthropicTypeSignatureDelta = "signature_delta";
        public const string AnthropicTypeInputJsonDelta = "input_json_delta";

        public const string AnthropicKeyMessage = "message";
        public const string AnthropicKeyMessageUsage = "usage";
        public const string AnthropicKeyIndex = "index";
        public const string AnthropicKeyContentBlock = "content_block";
        public const string AnthropicKeyToolUse = "tool_use";
        public const string AnthropicKeyDelta = "delta";
        public const string AnthropicKeyUsage = "usage";
        public const string AnthropicKeyError = "error";
        public const string JsonToolCalls = "tool_calls";
        public const string JsonFunction = "function";

        public const string ErrorLinePrefix = "Line ";
        public const string ErrorLineSuffix = ": ";
        public const string ErrorNumberPrefix = " (error ";
        public const string ErrorNumberSuffix = ")";
    }

    /// <summary>JSON key names of the streamed events and of the envelope the decoders build.</summary>
    internal static class AnthropicJson
    {
        public const string EvType = "type";
        public const string Type = "type";
        public const string EvId = "id";
        public const string EvName = "name";
        public const string EvMessage = "message";
        public const string EvContent = "content";
        public const string EvDelta = "delta";
        public const string EvPartialJson = "partial_json";
        public const string EvArguments = "arguments";
        public const string EvFinishReason = "finish_reason";
        public const string EvPromptTokens = "prompt_tokens";
        public const string EvCompletionTokens = "completion_tokens";
        public const string InputTokens = "input_tokens";
        public const string OutputTokens = "output_tokens";
        public const string StopReason = "stop_reason";
        public const string ToolUse = "tool_use";
        public const string Input = "input";
        public const string Text = "text";
        public const string Thinking = "thinking";
        public const string Signature = "signature";
        public const string Role = "role";
        public const string Assistant = "assistant";
    }

    /// <summary>Top-level keys of an OpenAI streamed chunk.</summary>
    internal static class OpenAiJson
    {
        public const string EnvelopeUsage = "usage";
        public const string EnvelopeChoices = "choices";
    }
}
