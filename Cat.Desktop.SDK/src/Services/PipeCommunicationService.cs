/*
 * Initialize registers callbacks and starts one background listener loop. That loop accepts each
 * companion connection and reads it on its own task, one line at a time. Dispatch deserializes
 * each line and either completes a waiting SendAndWaitForResponse call, matched by correlation id,
 * or passes it to every registered message handler. Outgoing messages go through SendWrapper,
 * which reuses one client connection and reconnects when needed. _lock guards the handler lists
 * and the listener token, and _sendLock serializes writers. Stop cancels the listener and closes
 * the client once both handler lists are empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Named-pipe messaging between DALRETRO and its companion application. This process listens on
    /// PipeNames.ToDALRETRO and sends to PipeNames.ToSTS. Each message is one line of JSON written by
    /// MessageSerializer; a message that is not a MessageWrapper is wrapped before sending. The
    /// companion keeps its connection open; when it closes, the disconnect handlers run.
    /// </summary>
    public static class PipeCommunicationService
    {
        /// <summary>
        /// Both values are fixed: 1000 ms to reach the companion's pipe, and 5 s to wait for a
        /// reply.
        /// </summary>
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Guards both handler lists and _serverCts; handlers themselves are called outside it.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly List<Action<MessageWrapper>> _messageHandlers = new List<Action<MessageWrapper>>();
        private static readonly List<Action> _disconnectedHandlers = new List<Action>();
        /// <summary>
        /// Maps correlation id to the waiting request. It is touched by senders and reader tasks
        /// without _lock, hence the concurrent dictionary.
        /// </summary>
        private static readonly ConcurrentDictionary<string, TaskCompletionSource<BaseMessage>> _pending = new ConcurrentDictionary<string, TaskCompletionSource<BaseMessage>>();
        /// <summary>
        /// Only one send at a time may use or replace _client, so lines from parallel sends cannot
        /// interleave.
        /// </summary>
        private static readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Non-null while a listener runs; this is what makes Initialize start the loop only once.
        /// </summary>
        private static CancellationTokenSource _serverCts;
        /// <summary>
        /// The outgoing connection kept between sends; it is replaced only inside SendWrapper and
        /// cleared by CloseClient.
        /// </summary>
        private static NamedPipeClientStream _client;
        private static StreamWriter _clientWriter;

        /// <summary>
        /// Registers the handlers and starts listening, once per process.
        /// </summary>
        public static void Initialize(Action<MessageWrapper> onMessageReceived, Action onDisconnected)
        {
            lock (_lock)
            {
                if (onMessageReceived != null)
                    _messageHandlers.Add(onMessageReceived);
                if (onDisconnected != null)
                    _disconnectedHandlers.Add(onDisconnected);

                if (_serverCts == null)
                {
                    _serverCts = new CancellationTokenSource();
                    var token = _serverCts.Token;
                    Task.Run(() => ListenAsync(token));
                }
            }
        }

        /// <summary>
        /// Removes the handlers given to Initialize. With no handlers left the server and the
        /// outgoing connection are closed.
        /// </summary>
        public static void Stop(Action<MessageWrapper> onMessageReceived, Action onDisconnected)
        {
            lock (_lock)
            {
                _messageHandlers.Remove(onMessageReceived);
                _disconnectedHandlers.Remove(onDisconnected);

                // Removal is by delegate equality. For example, with two callers registered, the
                // first Stop leaves the other's handlers and the listener keeps running.
                if (_messageHandlers.Count == 0 && _disconnectedHandlers.Count == 0 && _serverCts != null)
                {
                    _serverCts.Cancel();
                    // Clearing the field lets a later Initialize start a fresh listener.
                    _serverCts = null;
                    CloseClient();
                }
            }
        }

        /// <summary>
        /// Sends the message to the companion. When it is not running the message is dropped.
        /// </summary>
        public static async Task Send(BaseMessage message)
        {
            // The success flag from SendWrapper is discarded, so a dropped message raises nothing
            // here.
            var wrapper = message as MessageWrapper ?? new MessageWrapper { Message = message };
            await SendWrapper(wrapper).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a request and waits for the response with the same correlation id. Returns null
        /// when the companion is not running, does not answer in time or answers with another type.
        /// </summary>
        public static async Task<TResponse> SendAndWaitForResponse<TResponse>(BaseMessage message) where TResponse : BaseMessage
        {
            // The "N" format gives 32 hex digits with no hyphens.
            var wrapper = new MessageWrapper { CorrelationId = Guid.NewGuid().ToString("N"), Message = message };
            // Asynchronous continuations keep the caller's code from running on the reader task
            // inside TrySetResult, which would stall reading further lines.
            var tcs = new TaskCompletionSource<BaseMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Registered before sending, so even an immediate reply finds its entry.
            _pending[wrapper.CorrelationId] = tcs;
            try
            {
                if (!await SendWrapper(wrapper).ConfigureAwait(false))
                    return null;

                var completed = await Task.WhenAny(tcs.Task, Task.Delay(ResponseTimeout)).ConfigureAwait(false);
                // A reply of another type becomes null through the as cast.
                return completed == tcs.Task ? tcs.Task.Result as TResponse : null;
            }
            finally
            {
                // Once removed, a reply that arrives after the timeout no longer matches and goes
                // to the message handlers instead.
                _pending.TryRemove(wrapper.CorrelationId, out _);
            }
        }

        private static async Task<bool> SendWrapper(MessageWrapper wrapper)
        {
            var line = MessageSerializer.Serialize(wrapper);
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // One retry: the kept connection may have been closed by the companion since the
                // last message.
                for (var attempt = 0; attempt < 2; attempt++)
                {
                    try
                    {
                        // IsConnected turns false after the companion closes its end, which
                        // triggers a reconnect.
                        if (_client == null || !_client.IsConnected)
                        {
                            CloseClient();
                            var client = new NamedPipeClientStream(".", PipeNames.ToSTS, PipeDirection.Out, PipeOptions.Asynchronous);
                            // A TimeoutException here means the companion is not listening; the
                            // catch below drops the message without a second attempt.
                            client.Connect((int)ConnectTimeout.TotalMilliseconds);
                            _client = client;
                            // No BOM is written, so the first line the companion reads is plain
                            // JSON; AutoFlush pushes each line into the pipe at once.
                            _clientWriter = new StreamWriter(client, new UTF8Encoding(false)) { AutoFlush = true };
                        }
                        await _clientWriter.WriteLineAsync(line).ConfigureAwait(false);
                        return true;
                    }
                    catch (TimeoutException)
                    {
                        CloseClient();
                        return false;
                    }
                    catch (IOException)
                    {
                        // A broken pipe falls through to the second attempt with a fresh
                        // connection; if that also fails, the method returns false.
                        CloseClient();
                    }
                    catch (Exception ex) when (ex is UnauthorizedAccessException || ex is PlatformNotSupportedException || ex is ObjectDisposedException)
                    {
                        CloseClient();
                        return false;
                    }
                }
                // Reached only after two IOExceptions.
                return false;
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private static void CloseClient()
        {
            try
            {
                // The writer owns the stream, so disposing it also closes the pipe. Its flush may
                // throw on a broken pipe, which is why IOException is caught and the fields are
                // cleared regardless.
                _clientWriter?.Dispose();
                _client?.Dispose();
            }
            catch (IOException)
            {
            }
            _clientWriter = null;
            _client = null;
        }

        private static async Task ListenAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                NamedPipeServerStream server;
                try
                {
                    // Allowing the maximum number of instances lets a new one wait while earlier
                    // connections are still being read.
                    server = new NamedPipeServerStream(PipeNames.ToDALRETRO, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                }
                catch (Exception ex) when (ex is IOException || ex is PlatformNotSupportedException || ex is UnauthorizedAccessException)
                {
                    // If the pipe cannot be created, the loop ends.
                    return;
                }

                try
                {
                    // Cancelling the token from Stop ends the wait and, with it, the loop.
                    await server.WaitForConnectionAsync(token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    server.Dispose();
                    return;
                }
                catch (IOException)
                {
                    // This instance is discarded and the loop creates a new one.
                    server.Dispose();
                    continue;
                }

                // Each companion connection is read on its own; the loop goes back to waiting at once.
                _ = Task.Run(() => ReadConnectionAsync(server, token));
            }
        }

        private static async Task ReadConnectionAsync(NamedPipeServerStream server, CancellationToken token)
        {
            using (server)
            using (var reader = new StreamReader(server, Encoding.UTF8))
            {
                try
                {
                    string line;
                    // ReadLineAsync returns null when the companion closes its end. The token is
                    // checked only between lines and does not interrupt a pending read.
                    while (!token.IsCancellationRequested && (line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                    {
                        // Blank lines are skipped, not handed to the deserializer.
                        if (line.Length == 0)
                            continue;
                        Dispatch(line);
                    }
                }
                catch (IOException)
                {
                }
            }

            // Disconnect handlers run after each connection ends, unless Stop has cancelled.
            if (!token.IsCancellationRequested)
            {
                Action[] handlers;
                lock (_lock)
                {
                    // A snapshot is taken so handlers may call Initialize or Stop without the list
                    // changing under the loop.
                    handlers = _disconnectedHandlers.ToArray();
                }
                foreach (var handler in handlers)
                    handler();
            }
        }

        private static void Dispatch(string line)
        {
            BaseMessage message;
            try
            {
                // Only JSON errors are swallowed, so a malformed line is silently ignored.
                message = MessageSerializer.Deserialize(line);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return;
            }

            // Wrapping bare messages means handlers always receive a MessageWrapper.
            var wrapper = message as MessageWrapper ?? new MessageWrapper { Message = message };
            // A reply counts only if IsResponse is set and its id is still pending; anything else
            // goes to the handlers.
            if (wrapper.IsResponse && wrapper.CorrelationId != null && _pending.TryGetValue(wrapper.CorrelationId, out var tcs))
            {
                // TrySetResult keeps the first reply; a duplicate with the same id is ignored.
                tcs.TrySetResult(wrapper.Message);
                return;
            }

            Action<MessageWrapper>[] handlers;
            lock (_lock)
            {
                handlers = _messageHandlers.ToArray();
            }
            foreach (var handler in handlers)
                handler(wrapper);
        }
    }
}
