/*
 * Forwards each of its members to one SignalR client HubConnection that is passed in at
 * construction. Event subscriptions attach to that inner connection, and State reads the
 * connection's current value on each access. The InvokeAsync overloads pack their arguments into
 * an object array for InvokeCoreAsync, and the returned task completes when the hub call does,
 * with no return value read. DisposeAsync disposes the wrapped connection.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Options;

namespace TortaNex.Core.Api.Client;

/// <summary>
/// Wrapper for the main service <see cref="HubConnection"/> in order to allow mocking
/// and full unit testing of the client <see cref="ApiClient"/>
/// https://github.com/dotnet/aspnetcore/issues/9480
/// https://docs.microsoft.com/en-us/aspnet/core/test/integration-tests
/// </summary>
internal class HubConnection : IHubConnection
{
    /// <summary>
    /// The wrapper neither creates nor configures this connection, so its URL and settings come
    /// from whoever passes it in.
    /// </summary>
    private readonly Microsoft.AspNetCore.SignalR.Client.HubConnection _hubConnection;

    public event Func<Exception?, Task>? Closed
    {
        // Handlers are added to and removed from the inner connection directly, so removing one
        // needs the same delegate instance that was added.
        add => _hubConnection.Closed += value;
        remove => _hubConnection.Closed -= value;
    }
    public event Func<string?, Task>? Reconnected
    {
        add => _hubConnection.Reconnected += value;
        remove => _hubConnection.Reconnected -= value;
    }
    public event Func<Exception?, Task>? Reconnecting
    {
        add => _hubConnection.Reconnecting += value;
        remove => _hubConnection.Reconnecting -= value;
    }

    public HubConnectionState State => _hubConnection.State;

    public HubConnection(Microsoft.AspNetCore.SignalR.Client.HubConnection hubConnection)
    {
        _hubConnection = hubConnection;
    }

    public Task StartAsync(CancellationToken cancellationToken = default)
    {
        return _hubConnection.StartAsync(cancellationToken);
    }
    

    /// <summary>
    /// Disposing the returned IDisposable unregisters the handler; state is handed back to the
    /// handler as its second argument on each call.
    /// </summary>
    public IDisposable On(string methodName, Type[] parameterTypes, Func<object?[], object?, Task> handler, object? state)
    {
        return _hubConnection.On(methodName, parameterTypes, handler, state);
    }
    

    public Task InvokeAsync(string methodName, CancellationToken cancellationToken = default)
    {
        // InvokeCoreAsync takes its arguments as an array, so the zero-argument form passes an
        // empty one.
        return _hubConnection.InvokeCoreAsync(methodName, Array.Empty<object>(), cancellationToken);
    }

    public Task InvokeAsync(string methodName, object arg1, CancellationToken cancellationToken = default)
    {
        return _hubConnection.InvokeCoreAsync(methodName, new[] { arg1 }, cancellationToken);
    }

    public Task InvokeAsync(string methodName, object arg1, object arg2, CancellationToken cancellationToken = default)
    {
        // new[] { arg1, arg2 } is an object[] because both parameters are typed object, matching
        // InvokeCoreAsync's argument array.
        return _hubConnection.InvokeCoreAsync(methodName, new[] { arg1, arg2 }, cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken = default)
    {
        return _hubConnection.StopAsync(cancellationToken);
    }

    public ValueTask DisposeAsync()
    {
        return _hubConnection.DisposeAsync();
    }
}
