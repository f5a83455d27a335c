/*
 * Defines a disposable pipe message channel: callers subscribe to message and connection events,
 * start it asynchronously, send wrapped messages or await a typed reply, and stop it synchronously
 * or asynchronously.
 */
using System;
using System.Threading.Tasks;
using System.IO.Pipes;
using Cat.Desktop.SDK.Enums;

namespace Cat.Desktop.SDK.Services
{
    public interface IPipeCommunicationService : IDisposable
    {
        event Action<MessageWrapper> MessageReceived;
        event Action Connected;
        event Action Disconnected;
#pragma warning disable CA1716 // Идентификаторы не должны совпадать с ключевыми словами
        Task StartAsync();
#pragma warning restore CA1716 // Идентификаторы не должны совпадать с ключевыми словами
        Task SendMessageAsync(MessageWrapper message);
        /// <summary>
        /// TResponse must derive from BaseMessage, and the timeout bounds how long the reply is
        /// awaited.
        /// </summary>
        Task<TResponse> SendMessageAndWaitForResponseAsync<TResponse>(BaseMessage message, TimeSpan timeout) where TResponse : BaseMessage;
#pragma warning disable CA1716 // Идентификаторы не должны совпадать с ключевыми словами
        void Stop();
#pragma warning restore CA1716 // Идентификаторы не должны совпадать с ключевыми словами
        Task StopAsync();
        /// <summary>
        /// Reports whether a server is running for the given mode, such as STS or DALRETRO.
        /// </summary>
        bool IsServerRunning(CommunicationMode communicationMode);
    }

}
