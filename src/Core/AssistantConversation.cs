/*
 * Runs one chat conversation against either of two hosted model APIs. SendAsync builds the
 * outgoing message from editor text, an attachment and the question, and asks BuildRequest for a
 * body in the current provider's shape. It then sends that body as one post, read by Parse or
 * ParseOpenAi through ReadBody, or as a stream that decoders assemble and FromStream converts.
 * Each round's tool calls are run and their replies appended to _history, until a round asks for
 * no tools or the round limit is reached. _history, the cached schema text and the tool-mode latch
 * are shared state that Clear, Seed and a provider change reset, and a failed send rolls _history
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using rs = ma.rs;

namespace RalteRix.Core
{
    /// <summary>
    /// A multi-turn SQL Assistant conversation with Anthropic's Messages API or OpenAI's Chat Completions,
    /// both with tool use. The history is kept as the list of message objects in the current provider's
    /// shape, so switching provider starts a new conversation.
    /// </summary>
    public sealed class AssistantConversation
    {
        public const string DefaultModel = "claude-sonnet-5-5";
        public const string DefaultOpenAIModel = "gpt-5-mini";
        public const string ApiUrl = "https://api.anthropic.com/v1/messages";
        public const string OpenAIUrl = "https://api.openai.com/v1/chat/completions";

        /// <summary>
        /// The loop in SendAsync runs while round &lt;= MaxToolRounds, so one send makes at most
        /// nine model requests (rounds 0 through 8) before giving up.
        /// </summary>
        private const int MaxToolRounds = 8;

        private const string SystemPrompt = "You are RalteRix Assistant, an expert Microsoft SQL Server developer and DBA working inside SQL Server Management Studio\r\nthrough the RalteRix Studio add-in. You help the user write, explain, fix and optimize T-SQL for their connected database.\r\n\r\nRules:\r\n- Ground every answer in the user's actual schema below. Before writing SQL against a table, view, procedure or function\r\n  whose columns or parameters are not listed in full, call get_object (or get_definition for code). Use find_objects to\r\n  search by name. Never invent table, column or parameter names; if something does not exist, say so and suggest the\r\n  closest real object.\r\n- Write T-SQL for SQL Server. Schema-qualify objects (dbo.Table) and use short table aliases.\r\n- Put SQL in ```sql fenced blocks, each one a complete script the user can run. The user can insert a block into the\r\n  editor with one click and RalteRix formats it, so do not spend effort on layout.\r\n- For statements that change data or schema, say what they change, and suggest a transaction or a backup where it matters.\r\n- When you fix or change part of the user's query, first show only the lines that change (briefly), then one complete\r\n  script. Don't repeat the full script more than once.\r\n- Be concise: lead with the answer, then a short explanation. Use plain sentences and short bullet lists.";

        private const string ReadOnlyRules = "\r\n- You cannot run queries and you never see table data. Do not claim results you have not seen. Every SQL block has a\r\n  Run button in RalteRix, so the user can run it with one click after reviewing it.";

        private const string RunSqlRules = "\r\n- You can run SQL in the user's current database with the run_sql tool. The user sees every statement on a permission card\r\n  and approves or refuses it; they may also choose to test it in a transaction that is rolled back. Use run_sql to check\r\n  facts (row counts, whether data exists, a query's result) or when the user asks you to run or apply something. Never\r\n  run statements that change data or schema unless the user asked for that change. Prefer one small, read-only query.\r\n- The tool result tells you whether the run was refused, rolled back, or committed, and includes rows only when the user\r\n  lets results be shared. Don't claim results you were not given.";

        /// <summary>
        /// Holds the message objects in the shape the current provider expects. BuildRequest sends
        /// it whole on every round, and SendAsync appends to it and trims it back on failure.
        /// </summary>
        private readonly List<object> _history = new List<object>();

        /// <summary>Which provider this conversation's <see cref="Model"/>, credentials and request shape belong to.</summary>
        public AssistantProvider Provider
        {
            get { return _provider; }
            set
            {
                // Setting the same provider again is a no-op, so the conversation survives
                // redundant assignments.
                if (value == _provider) return;
                // Reusing the history would send one provider's tool-call ids to the other.
                _provider = value;
                // Clear also drops the cached schema and the tool-mode latch, so the next send
                // rebuilds both for the new provider.
                Clear();
            }
        }

        public string Model = rs.By();
        public int MaxTokens = 8192;
        public string ReasoningEffort = rs.Ci();

        /// <summary>
        /// Whether <paramref name="model"/> is a reasoning model, the only kind the OpenAI request sends a
        /// reasoning effort for.
        /// </summary>
        public static bool IsReasoningModel(string model)
        {
            // A null model is never a reasoning model. Otherwise either a case-insensitive prefix
            // match on rs.Bs() or a case-insensitive regex match on rs.bD() is enough.
            return model != null
                && (model.StartsWith(rs.Bs(), StringComparison.OrdinalIgnoreCase)
                    || Regex.IsMatch(model, rs.bD(), RegexOptions.IgnoreCase));
        }

        /// <summary>Rough size cap (characters) for the schema block.</summary>
        public int SchemaBudgetChars = 40000;

        /// <summary>Messages so far in this conversation.</summary>
        public int MessageCount { get { return _history.Count; } }

        /// <summary>Tool calls the model made on the last <see cref="SendAsync"/>.</summary>
        public int LastToolCalls;

        /// <summary>Input tokens the last <see cref="SendAsync"/> cost, summed over its tool rounds.</summary>
        public int LastInputTokens;

        /// <summary>Output tokens the last <see cref="SendAsync"/> cost, summed over its tool rounds.</summary>
        public int LastOutputTokens;

        /// <summary>Input tokens this conversation has cost overall.</summary>
        public int InputTokens;

        /// <summary>Output tokens this conversation has cost overall.</summary>
        public int OutputTokens;

        /// <summary>The human-readable provider name, for error messages.</summary>
        public string ProviderName { get { return ProviderLabel(_provider); } }

        /// <summary>Display name for a provider, for the UI and for error messages.</summary>
        public static string ProviderLabel(AssistantProvider p)
        {
            // Any provider value other than OpenAI gets the rs.bd() label.
            return p == AssistantProvider.OpenAI ? rs.bE() : rs.bd();
        }

        /// <summary>
        /// Starts at the enum's default value, and the setter compares against it, so assigning
        /// that default first does not clear anything.
        /// </summary>
        private AssistantProvider _provider;
        /// <summary>
        /// Cached schema description, built at most once per conversation except in the OpenAI
        /// refresh case in SendAsync. Null means it has to be built.
        /// </summary>
        private string _schema;
        /// <summary>
        /// True when the cached schema was built from a context with a database, which stops
        /// SendAsync from rebuilding it.
        /// </summary>
        private bool _schemaServerOnly;
        /// <summary>
        /// Null until the first send, which fixes it from whether that context can run SQL. It then
        /// keeps the tool set and system text stable for the rest of the conversation, even if a
        /// later context differs.
        /// </summary>
        private bool? _toolRunning;

        /// <summary>Forgets the conversation and the cached schema description.</summary>
        public void Clear()
        {
            _history.Clear();
            // Only the overall totals are reset here. The Last* counters keep the figures of the
            // most recent send until the next SendAsync zeroes them.
            InputTokens = OutputTokens = 0;
            _schema = null;
            // Resetting to null lets the next SendAsync decide tool mode afresh from its own
            // context.
            _toolRunning = null;
        }

        /// <summary>
        /// Clears the conversation and rebuilds it from the user and assistant turns of a displayed chat, so a
        /// later <see cref="SendAsync"/> continues it. Entries of other roles and empty ones are skipped,
        /// consecutive turns of one role are merged, and a trailing user turn gets a stand-in reply.
        /// </summary>
        public void Seed(IEnumerable<ChatEntry> entries)
        {
            Clear();
            foreach (ChatEntry e in entries)
            {
                // The rs.bF() and rs.bf() roles both map to the rs.bG() wire value and rs.be()
                // maps to rs.bg(). Any other role yields null and the entry is dropped.
                string wire = e.Role == rs.be() ? rs.bg() : e.Role == rs.bF() ? rs.bG() : e.Role == rs.bf() ? rs.bG() : null;
                if (wire == null || string.IsNullOrWhiteSpace(e.Text)) continue;
                // Only rs.bf() entries get the rs.bH() prefix, which keeps them distinguishable
                // after they share a wire value with rs.bF() entries.
                string text = e.Role == rs.bf()
                    ? rs.bH() + e.Text
                    : e.Text;
                // A turn with the same wire value as the previous one is folded into it, joined by
                // rs.F(). For example, two consecutive rs.bF() entries "a" and "b" become one
                // message "a" + rs.F() + "b".
                if (_history.Count > 0 && Json.Str(_history[_history.Count - 1], rs.bh()) == wire)
                {
                    // Merging only happens when the previous content is a string. Seed only ever
                    // adds string content, so this holds for every merge here.
                    string merged = Json.Get(_history[_history.Count - 1], rs.bI()) as string;
                    if (merged != null) { _history[_history.Count - 1] = Json.O(rs.bh(), wire, rs.bI(), merged + rs.F() + text); continue; }
                }
                // Leading rs.bg() turns are dropped until the history has its first rs.bG()
                // message.
                if (_history.Count == 0 && wire == rs.bg()) continue;   // a history can't open with an assistant turn
                _history.Add(Json.O(rs.bh(), wire, rs.bI(), text));
            }
            // When the history ends on rs.bG(), an rs.bg() reply with the rs.bi() text is
            // appended. The rs.bG() message that SendAsync adds next then never directly follows
            // another one.
            if (_history.Count > 0 && Json.Str(_history[_history.Count - 1], rs.bh()) == rs.bG())
                _history.Add(Json.O(rs.bh(), rs.bg(), rs.bI(), rs.bi()));
        }

        /// <summary>
        /// Sends <paramref name="question"/> with the context of <paramref name="ctx"/>; returns the
        /// assistant's reply, <paramref name="progress"/> being told whenever it runs one of its tools.
        /// </summary>
        /// <param name="onText">Text for the turn as it arrives, when <paramref name="stream"/> is given.</param>
        /// <param name="post">
        /// Sends one request body and returns the (status, body) reply; used when <paramref name="stream"/> is null.
        /// </param>
        /// <param name="stream">
        /// Sends one request body, passing each line of the streamed reply to the given callback, and returns
        /// the (status, error body) pair. Used when given.
        /// </param>
        /// <exception cref="AssistantException">Friendly message for HTTP and API failures.</exception>
        public async Task<string> SendAsync(string question, AssistantContext ctx,
            Func<string, CancellationToken, Task<KeyValuePair<int, string>>> post, Action<string> progress,
            CancellationToken ct,
            Func<string, Action<string>, CancellationToken, Task<KeyValuePair<int, string>>> stream = null,
            Action<string> onText = null)
        {
            // Anything the editor prefills rides as a fenced block ahead of the question. The editor text is
            // length-capped here so a giant selection can't blow the context.
            var prefix = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(ctx.EditorText))
            {
                // The selection flag only chooses which heading (rs.lX() or rs.lw()) precedes the
                // text.
                prefix.Append(ctx.EditorIsSelection ? rs.lX() : rs.lw())
                      .Append(rs.lx()).Append(Cap(ctx.EditorText, 30000)).Append(rs.lY());
            }
            if (!string.IsNullOrWhiteSpace(ctx.Attachment))
            {
                // The attachment is trimmed at the end and followed by rs.F(), so the question
                // always starts on its own after it.
                prefix.Append(ctx.Attachment.TrimEnd()).Append(rs.F());
            }
            prefix.Append(question);

            // Roll back on failure so a half-finished tool round doesn't leave an orphaned tool_use/result
            // pair in the history - the next turn would send it and the API rejects dangling calls.
            int historyAt = _history.Count;
            // These are zeroed before any request, so after a failed send they hold only the
            // rounds that completed. The overall totals keep those rounds as well, because the
            // rollback below touches only _history.
            LastToolCalls = LastInputTokens = LastOutputTokens = 0;
            // The combined text is added first so that BuildRequest, which reads _history, sends
            // it on round 0.
            _history.Add(Json.O(rs.bh(), rs.bG(), rs.bI(), prefix.ToString()));
            try
            {
                // The schema is built on the first send after Clear. Under OpenAI it is also
                // rebuilt on each send that has a database until one description was built with a
                // database, and after that it stays fixed.
                if (_schema == null || (!_schemaServerOnly && ctx.Db != null && _provider == AssistantProvider.OpenAI))
                {
                    _schema = SchemaContext.Describe(ctx, SchemaBudgetChars);
                    _schemaServerOnly = ctx.Db != null;
                }
                // Latched only once: later sends keep the tool mode of the first one even if
                // ctx.RunSql changes.
                if (_toolRunning == null) _toolRunning = ctx.RunSql != null;

                for (int round = 0; round <= MaxToolRounds; round++)
                {
                    ct.ThrowIfCancellationRequested();
                    Dictionary<string, object> req = BuildRequest(_schema, ctx);
                    TurnResult body;
                    if (stream != null)
                    {
                        StreamedBody streamed = new StreamedBody();
                        // Stream requests carry rs.ly() set to true, and OpenAI stream requests
                        // also get the rs.lZ() option object built from rs.lz().
                        req[rs.ly()] = true;
                        if (_provider == AssistantProvider.OpenAI) req[rs.lZ()] = Json.O(rs.lz(), true);
                        // From the second round on, rs.F() is pushed to onText first, so each
                        // round's streamed text starts apart from the previous round's text.
                        if (round > 0) onText?.Invoke(rs.F());
                        // A fresh decoder is made for each round, so nothing from an earlier round
                        // leaks into this one.
                        if (_provider == AssistantProvider.Claude)
                            streamed.Anthropic = new AnthropicStreamDecoder(onText);
                        if (_provider == AssistantProvider.OpenAI)
                            streamed.OpenAI = new OpenAiStreamDecoder(onText);
                        // Each streamed line goes to streamed.Line, which feeds whichever decoder
                        // was just created.
                        KeyValuePair<int, string> open = await stream(Json.Write(req), streamed.Line, ct).ConfigureAwait(false);
                        // For any non-2xx status ReadBody always throws, so execution never gets
                        // past this line on a failed open.
                        if (open.Key < 200 || open.Key >= 300) ReadBody(open.Key, open.Value);
                        // The finished stream is read from the Anthropic decoder when one was
                        // made, otherwise from the OpenAI decoder, and FromStream turns it into
                        // the same TurnResult a posted body gives.
                        body = FromStream(streamed.Anthropic != null ? streamed.Anthropic.ToResult() : streamed.OpenAI.ToResult());
                    }
                    else
                    {
                        KeyValuePair<int, string> sent = await post(Json.Write(req), ct).ConfigureAwait(false);
                        body = _provider == AssistantProvider.OpenAI
                            ? ParseOpenAi(sent.Key, sent.Value) : Parse(sent.Key, sent.Value);
                    }

                    // Usage is added to both the running totals and the per-send figures, so a
                    // send with three rounds reports the sum of all three.
                    InputTokens += body.In; OutputTokens += body.Out;
                    LastInputTokens += body.In; LastOutputTokens += body.Out;

                    // The assistant turn must be in the history before the tool results that
                    // answer its calls.
                    _history.Add(body.Turn);
                    // A round with no tool calls ends the send with that round's text. Only this
                    // line returns normally.
                    if (body.Calls.Count == 0) return body.Text;

                    List<object> bundled = new List<object>();
                    LastToolCalls += body.Calls.Count;
                    foreach (CallRequest call in body.Calls)
                    {
                        // progress is told once per call, before that call runs.
                        progress?.Invoke(AssistantTools.Describe(call.Name, call.Input));
                        string reply;
                        bool refused = false;
                        try
                        {
                            // Input is null only when it could not be read, as when ParseOpenAi
                            // fails to parse a call's arguments. The model then gets rs.MA() as
                            // the result instead of a run.
                            if (call.Input == null) reply = rs.MA();
                            else if (call.Name == rs.Cs())
                            {
                                // The tool named rs.Cs() is routed to ctx.RunSql with the rs.cp()
                                // and rs.Cv() inputs, each defaulting to rs.f(). Without a RunSql
                                // delegate the model gets rs.Ma() as the result.
                                if (ctx.RunSql == null) reply = rs.Ma();
                                else reply = await ctx.RunSql(Json.Str(call.Input, rs.cp()) ?? rs.f(),
                                    Json.Str(call.Input, rs.Cv()) ?? rs.f(), ct).ConfigureAwait(false);
                            }
                            else reply = AssistantTools.Run(call.Name, call.Input, ctx);
                        }
                        catch (OperationCanceledException) { throw; }
                        catch (Exception ex)
                        {
                            // Any other failure in a tool becomes its result text, prefixed with
                            // rs.MB(), so the conversation continues. Only cancellation escapes
                            // and ends the send.
                            reply = rs.MB() + ex.Message;
                            refused = true;
                        }

                        // OpenAI takes each tool result as its own history message keyed by the
                        // call id. Anthropic results are collected and sent together after the
                        // loop, and only they carry the refused flag.
                        if (_provider == AssistantProvider.OpenAI)
                            _history.Add(Json.O(rs.bh(), rs.Mb(), rs.MC(),
                                call.Id, rs.bI(), reply));
                        else bundled.Add(Json.O(rs.bP(), rs.Mc(), rs.MD(),
                            call.Id, rs.bI(), reply, rs.Md(), refused));
                    }

                    // OpenAI results are already in the history, so the next round starts
                    // directly.
                    if (_provider == AssistantProvider.OpenAI) continue;
                    // All results of this round go into one message, appended right after the turn
                    // that requested them.
                    _history.Add(Json.O(rs.bh(), rs.bG(), rs.bI(), bundled));
                }
                // Reached only when every allowed round asked for tools. The catch below then
                // removes this send's messages like any other failure.
                throw new AssistantException(rs.ME());
            }
            catch
            {
                // Removes everything this send added, including the question, so the history is
                // the same as before the call and the next send starts from a consistent state.
                _history.RemoveRange(historyAt, _history.Count - historyAt);
                throw;
            }
        }

        /// <summary>Hands each streamed line to whichever provider's decoder this round uses.</summary>
        private sealed class StreamedBody
        {
            public AnthropicStreamDecoder Anthropic;
            public OpenAiStreamDecoder OpenAI;

            public void Line(string line)
            {
                // Lines go to the Anthropic decoder whenever one is set, and otherwise to the
                // OpenAI decoder.
                if (Anthropic != null)
                {
                    Anthropic.AcceptEvent(line);
                    return;
                }
                OpenAI.Accept(line);
            }
        }

        // --- request building -----------------------------------------------------

        private Dictionary<string, object> BuildRequest(string schema, AssistantContext ctx)
        {
            // The latched mode wins. The context is consulted only if no send has latched it yet.
            bool tools = (_toolRunning ?? ctx.RunSql != null);
            // In tool mode, definitions are requested for a context whose RunSql delegate only
            // returns rs.f() and is never called here. Otherwise they are requested for a null
            // context.
            List<object> defs = new List<object>(tools ? AssistantTools.DefinitionsFor(new AssistantContext { RunSql = (_, __, ___) => Task.FromResult(rs.f()) }) : AssistantTools.DefinitionsFor(null));
            // The system text is rs.bk() followed by rs.bl() in tool mode or rs.bL() otherwise.
            string system = rs.bk()
                + (tools ? rs.bl() : rs.bL());

            // The two providers share a tool registry but not a dialect: OpenAI's Chat Completions wants
            // function objects and puts the system prompt and schema in messages instead of a top-level field.
            if (_provider == AssistantProvider.OpenAI)
            {
                List<object> msgs = new List<object>();
                // System text and schema share one leading message, joined by rs.F(), and the
                // history follows it unchanged.
                msgs.Add(Json.O(rs.bh(), rs.bM(), rs.bI(), system + rs.F() + schema));
                msgs.AddRange(_history);
                // Each shared tool definition is rewrapped as an rs.bY() object carrying its
                // rs.BG() and rs.cJ() strings, with its rs.cK() value under rs.lW().
                List<object> oaTools = defs.Select(t => (object)Json.O(
                    rs.bP(), rs.bY(), rs.bY(), Json.O(rs.BG(), Json.Str(t, rs.BG()), rs.cJ(), Json.Str(t, rs.cJ()), rs.lW(), Json.Get(t, rs.cK())))).ToList();
                // The token limit is raised to at least 16000. With the default MaxTokens of 8192,
                // the request carries 16000.
                var req = Json.O(
                    rs.bm(), Model,
                    rs.bN(), msgs,
                    rs.bn(), oaTools,
                    rs.bO(), Math.Max(MaxTokens, 16000));
                // Only reasoning models are sent a reasoning effort.
                if (IsReasoningModel(Model) && !string.IsNullOrEmpty(ReasoningEffort))
                    req[rs.bo()] = ReasoningEffort;
                // The OpenAI request is returned here and never reaches the Anthropic fields
                // below.
                return req;
            }

            List<object> messages = new List<object>();
            // System text and schema go as two separate entries, and only the schema entry also
            // carries the rs.bQ() object built from rs.bq().
            messages.Add(Json.O(rs.bP(), rs.bp(), rs.bp(), system));
            messages.Add(Json.O(rs.bP(), rs.bp(), rs.bp(), schema,
                rs.bQ(), Json.O(rs.bP(), rs.bq())));

            // Unlike the OpenAI shape, MaxTokens goes through unchanged and the history goes under
            // rs.bN() beside the separate rs.bM() entries.
            Dictionary<string, object> global = Json.O(
                rs.bm(), Model,
                rs.bj(), MaxTokens,
                rs.bM(), messages,
                rs.bn(), defs,
                rs.bN(), _history);
            // Here the reasoning effort is sent whenever it is non-empty, wrapped in an rs.br()
            // object, with no check on the model.
            if (!string.IsNullOrEmpty(ReasoningEffort))
                global[rs.bR()] = Json.O(rs.br(), ReasoningEffort);
            return global;
        }

        // --- response handling ------------------------------------------------------

        /// <summary>Everything one provider turn tells the add-in.</summary>
        private sealed class TurnResult
        {
            /// <summary>The assistant message, in this provider's history shape.</summary>
            public object Turn;
            /// <summary>
            /// Token counts of this one round. They stay zero when the reply reports none.
            /// </summary>
            public int In, Out;

            /// <summary>The text of the answer.</summary>
            public string Text = rs.f();

            /// <summary>The tools the model wants run before the next round.</summary>
            public List<CallRequest> Calls = new List<CallRequest>();
        }

        /// <summary>One tool call: its id, the tool's name and its input.</summary>
        private sealed class CallRequest
        {
            public string Id;
            public string Name;
            public object Input;
        }

        /// <summary>Turns a finished streamed reply into a turn, as if it had come in one body.</summary>
        private static TurnResult FromStream(StructuredStreamResult s)
        {
            // Fields of the finished stream are copied across: Text to Text, ResponseEnvelope to
            // Turn, InputTokens to In, OutputTokens to Out, and each ToolCalls entry to a call.
            TurnResult t = new TurnResult();
            t.Text = s.Text.ToString();
            t.Turn = s.ResponseEnvelope;
            t.In = s.InputTokens;
            t.Out = s.OutputTokens;
            foreach (KeyValuePair<string, KeyValuePair<string, object>> call in s.ToolCalls)
                t.Calls.Add(new CallRequest { Id = call.Key, Name = call.Value.Key, Input = call.Value.Value });
            // A stream that produced neither calls nor text and whose StopReason equals rs.bJ() or
            // rs.bj() is turned into an AssistantException instead of an empty answer.
            if (t.Calls.Count == 0 && t.Text.Length == 0 && (s.StopReason == rs.bJ() || s.StopReason == rs.bj()))
                throw new AssistantException(rs.bK());
            return t;
        }

        /// <summary>Reads Anthropic's Messages API reply.</summary>
        private TurnResult Parse(int status, string body)
        {
            // ReadBody throws for anything but a parsed 2xx body, so obj is a parsed object from
            // here on.
            object obj = ReadBody(status, body);
            object usage = Json.Get(obj, rs.bS());
            TurnResult t = new TurnResult();
            // Usage numbers are read as doubles and truncated to int. A missing or non-numeric
            // count leaves that field at zero.
            if (Json.Get(usage, rs.bs()) is double inputTokens) t.In = (int)inputTokens;
            if (Json.Get(usage, rs.bT()) is double outputTokens) t.Out = (int)outputTokens;
            List<object> content = Json.Arr(Json.Get(obj, rs.bI()));
            // The whole content list is kept as the turn, so the history keeps tool requests as
            // well as text.
            t.Turn = Json.O(rs.bh(), rs.bg(), rs.bI(), content);
            // Text is every rs.bp()-typed content part joined by rs.F(). A reply with only tool
            // requests gives an empty string.
            t.Text = string.Join(rs.F(), content.Where(p => Json.Str(p, rs.bP()) == rs.bp())
                .Select(p => Json.Str(p, rs.bp())));
            // Calls are collected only when the reply's rs.bt() value equals rs.bU(). Otherwise
            // any rs.bU() parts are not run.
            if (Json.Str(obj, rs.bt()) == rs.bU())
            {
                // A missing input becomes an empty object, so calls from this path never take the
                // null-input branch in SendAsync.
                foreach (object p in content.Where(p => Json.Str(p, rs.bP()) == rs.bU()))
                    t.Calls.Add(new CallRequest { Id = Json.Str(p, rs.Bf()), Name = Json.Str(p, rs.BG()),
                        Input = Json.Get(p, rs.bu()) ?? Json.O() });
            }
            return t;
        }

        /// <summary>Reads OpenAI's Chat Completions reply.</summary>
        private TurnResult ParseOpenAi(int status, string body)
        {
            object obj = ReadBody(status, body);
            object usage = Json.Get(obj, rs.bS());
            TurnResult t = new TurnResult();
            if (Json.Get(usage, rs.bV()) is double inputTokens) t.In = (int)inputTokens;
            if (Json.Get(usage, rs.bv()) is double outputTokens) t.Out = (int)outputTokens;
            // Only the first choice is read. A reply with no choices has a null message and throws
            // below.
            object choice = Json.Arr(Json.Get(obj, rs.bW())).FirstOrDefault();
            object message = Json.Get(choice, rs.bw());
            if (message == null)
                throw new AssistantException(rs.bX());
            // Text falls back to rs.f(), but the history turn below keeps the raw value, which can
            // be null.
            t.Text = Json.Str(message, rs.bI()) ?? rs.f();
            List<object> toolCalls = Json.Arr(Json.Get(message, rs.bx()));
            Dictionary<string, object> turn = Json.O(rs.bh(), rs.bg(), rs.bI(), Json.Str(message, rs.bI()));
            // The tool call list is put on the turn only when non-empty, so a plain answer is
            // stored without it.
            if (toolCalls.Count > 0) turn[rs.bx()] = toolCalls;
            t.Turn = turn;
            foreach (object call in toolCalls)
            {
                object function = Json.Get(call, rs.bY());
                object input;
                // Arguments arrive as a string and are parsed here. A missing string parses
                // rs.bZ() instead, and a parse failure leaves Input null.
                try { input = Json.Parse(Json.Str(function, rs.by()) ?? rs.bZ()); }
                catch { input = null; }
                t.Calls.Add(new CallRequest { Id = Json.Str(call, rs.Bf()), Name = Json.Str(function, rs.BG()),
                    Input = input });
            }
            // A choice with no calls, no text and an rs.bz() value equal to rs.bJ() becomes an
            // exception with rs.CA().
            if (t.Calls.Count == 0 && t.Text.Length == 0 && Json.Str(choice, rs.bz()) == rs.bJ())
                throw new AssistantException(rs.CA());
            return t;
        }

        /// <summary>Returns the parsed body of a successful reply; throws a friendly error for anything else.</summary>
        private object ReadBody(int status, string body)
        {
            object obj = null;
            // A parse failure is swallowed and leaves obj null, so even a 2xx status with an
            // unreadable or empty body takes the error path below.
            try { obj = string.IsNullOrEmpty(body) ? null : Json.Parse(body); }
            catch { /* handled below */ }

            // Only a 2xx status with a parsed body returns. Every other case ends in one of the
            // throws below.
            if (status >= 200 && status < 300 && obj != null) return obj;

            string name = ProviderName;
            object err = Json.Get(obj, rs.Ca());
            string msg = Json.Str(err, rs.bw());
            // The error's type is taken from rs.CB(), falling back to rs.bP(). It is used only to
            // split the 429 case.
            string type = Json.Str(err, rs.CB()) ?? Json.Str(err, rs.bP());

            switch (status)
            {
                case 401:
                    throw new AssistantException(rs.aQ() + name + rs.Cb());
                case 403:
                    throw new AssistantException(rs.aQ() + name + rs.CC() + msg);
                case 404:
                    // A 404 message names the configured Model, since that is the value the
                    // request sent.
                    throw new AssistantException(rs.Cc() + Model + rs.CD() + name + rs.Cd());
                case 429:
                    // A 429 whose type equals rs.CE() gets the rs.Ce() message. Every other 429
                    // gets the provider name with rs.CF().
                    if (type == rs.CE()) throw new AssistantException(rs.Ce());
                    throw new AssistantException(name + rs.CF());
                case 529:
                    throw new AssistantException(name + rs.Cf());
                default:
                    // Outside the listed statuses, a message containing rs.CG() (any case) gets
                    // the rs.Cg() message.
                    if (msg != null && msg.IndexOf(rs.CG(),
                        StringComparison.OrdinalIgnoreCase) >= 0)
                        throw new AssistantException(rs.Cg());
                    // Otherwise the message names the provider and status and adds the API's own
                    // message, or at most the first 300 characters of the raw body.
                    throw new AssistantException(name + rs.CH() + status + rs.Ch()
                        + (msg ?? Cap(body ?? rs.f(), 300)));
            }
        }

        internal static string Cap(string s, int max)
        {
            // Null and strings up to max come back unchanged. A longer string is cut to max
            // characters and rs.CI() is appended, so for example a 35000-character editor text
            // capped at 30000 becomes its first 30000 characters plus rs.CI().
            return s != null && s.Length > max ? s.Substring(0, max) + rs.CI() : s;
        }
    }
}
