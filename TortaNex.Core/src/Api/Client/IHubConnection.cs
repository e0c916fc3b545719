using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace TortaNex.Core.Api.Client
{
    /// <summary>
    /// Mirrors the parts of SignalR's HubConnection that the client uses, so an implementation can
    /// forward each member to a real connection or stand in for it. SignalR raises Reconnecting and
    /// Reconnected only when automatic reconnect is configured. Closed is raised when the
    /// connection ends, with a null exception on a normal stop. Reconnected passes the connection
    /// id in use after reconnecting, which may differ from the earlier one, so ids captured before
    /// may no longer match. StartAsync throws unless State is Disconnected. In On, incoming
    /// arguments are converted to parameterTypes in order, and the handler receives them as the
    /// object array.
    /// </summary>
    public interface IHubConnection
    {
        /// <summary>
        /// Together with the Reconnecting event, allows to implement reconnect logic.
        /// </summary>
        event Func<Exception, Task> Closed;

        /// <summary>
        /// Reconnected event.
        /// </summary>
        event Func<string, Task> Reconnected;

        /// <summary>
        /// Reconnecting event.
        /// Reconnection logic is running in the background.
        /// Registered event handlers will be called while the connection is in a
        /// Reconnecting state.
        /// </summary>
        event Func<Exception, Task> Reconnecting;

        /// <summary>
        /// The current state of the connection.
        /// </summary>
        HubConnectionState State { get; }
        
        /// <summary>
        /// Invokes a hub method on the server.
        /// </summary>
        /// <param name="methodName">The name of the server method to invoke.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to cancel the invocation.</param>
        Task InvokeAsync(string methodName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Invokes a hub method on the server. Awaits the returned Task to wait for the server
        /// to acknowledge the invocation.
        /// </summary>
        /// <param name="methodName">The name of the server method to invoke.</param>
        /// <param name="arg1">The first argument.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to cancel the invocation.</param>
        Task InvokeAsync(string methodName, object arg1, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Invokes a hub method on the server. Awaits the returned Task to wait for the server
        /// to acknowledge the invocation.
        /// </summary>
        /// <param name="methodName">The name of the server method to invoke.</param>
        /// <param name="arg1">The first argument.</param>
        /// <param name="arg2">The second argument.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to cancel the invocation.</param>
        Task InvokeAsync(string methodName, object arg1, object arg2, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Starts the connection.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to abort the <see cref="Task"/>.</param>
        /// <returns>A <see cref="Task"/> that represents the connection starts.</returns>
        Task StartAsync(CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Registers a handler that will be invoked when the hub method with the specified method name is invoked.
        /// </summary>
        /// <param name="methodName">The name of the hub methods.</param>
        /// <param name="parameterTypes">The handler will be invoked with the arguments in the array. Can be empty or null if the hub method doesn't take any arguments.</param>
        /// <param name="handler">The handler that will be invoked.</param>
        /// <param name="state">An object representing the state of the handler. If this object is <code>IDisposable</code> it will be disposed if the returned <see cref="IDisposable"/> is disposed.</param>
        /// <returns>An <see cref="IDisposable" /> that can be used to unsubscribe from the hub method.</returns>
        IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task> handler, object state);
        
        /// <summary>
        /// Stops the connection.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used to abort the <see cref="Task"/>.</param>
        /// <returns>A <see cref="Task"/> that represents the connection is stopped.</returns>
        Task StopAsync(CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Asynchronously dispose of the connection.
        /// Stops the connection if it is running.
        /// </summary>
        /// <returns>A <see cref="Task"/> that represents the asynchronous dispose.</returns>
        ValueTask DisposeAsync();
    }
}
