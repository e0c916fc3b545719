/*
 * Extension methods that let callers register strongly typed SignalR hub handlers on an
 * IHubConnection and wait until a connection is up. The one- to three-argument On overloads build
 * the matching Type array and wrap the typed delegate in one that takes an object array. The
 * array-based On then passes that delegate as the state object of an On overload that also takes a
 * state argument, and casts it back when a hub call arrives. The EnsureConnected pair polls State
 * until it reads Connected, for either the interface or the concrete HubConnection.
 */
using System;
using System.Threading.Tasks;
using TortaNex.Core.Api.Client;

namespace Microsoft.AspNetCore.SignalR.Client
{
    public static class HubConnectionExtensions
    {
        /// <summary>
        /// Delay between polls in EnsureConnected. Task.Delay waits at least this long, and in
        /// practice often longer because of timer resolution.
        /// </summary>
        private static readonly int HubConnectionCheckIntervalInMilliseconds = 1;

        /// <summary>
        /// Throws ArgumentNullException before anything is registered. The returned IDisposable is
        /// whatever the underlying registration returns.
        /// </summary>
        public static IDisposable On<T1>(this IHubConnection hubConnection, string methodName, Func<T1, Task> handler)
        {
            if (hubConnection == null)
            {
                throw new ArgumentNullException(nameof(hubConnection));
            }

            return hubConnection.On(
                methodName,
                new Type[] { typeof(T1) },
                args =>
                {
                    // The cast unboxes or converts by position. A mismatched argument type throws
                    // InvalidCastException, and a null sent for a value-type T1 throws
                    // NullReferenceException.
                    return handler((T1)args[0]);
                });
        }

        public static IDisposable On<T1, T2>(this IHubConnection hubConnection, string methodName, Func<T1, T2, Task> handler)
        {
            if (hubConnection == null)
            {
                throw new ArgumentNullException(nameof(hubConnection));
            }

            return hubConnection.On(
                methodName,
                new Type[] { typeof(T1), typeof(T2) },
                args =>
                {
                    return handler((T1)args[0], (T2)args[1]);
                });
        }

        public static IDisposable On<T1, T2, T3>(this IHubConnection hubConnection, string methodName, Func<T1, T2, T3, Task> handler)
        {
            if (hubConnection == null)
            {
                throw new ArgumentNullException(nameof(hubConnection));
            }

            return hubConnection.On(
                methodName,
                new Type[] { typeof(T1), typeof(T2), typeof(T3) },
                args =>
                {
                    return handler((T1)args[0], (T2)args[1], (T3)args[2]);
                });
        }

        /// <summary>
        /// The handler travels as the state argument instead of being captured in the lambda, so
        /// the lambda itself captures nothing. It must be cast back to Func&lt;object[], Task&gt;
        /// before it is invoked.
        /// </summary>
        public static IDisposable On(this IHubConnection hubConnection, string methodName, Type[] parameterTypes, Func<object[], Task> handler)
        {
            return hubConnection.On(
                methodName,
                parameterTypes,
                (parameters, state) =>
                {
                    var func = (Func<object[], Task>)state;
                    return func(parameters);
                },
                handler);
        }

        /// <summary>
        /// No timeout: the returned task completes only once State reads Connected. A null
        /// connection also fails the check, so for null the loop keeps polling.
        /// </summary>
        public static async Task<IHubConnection> EnsureConnected(this IHubConnection hubConnection)
        {
            while (hubConnection?.State != HubConnectionState.Connected)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(HubConnectionCheckIntervalInMilliseconds)).ConfigureAwait(false);
            }

            return hubConnection;
        }

        /// <summary>
        /// Same polling as the IHubConnection overload, for callers that hold the concrete
        /// HubConnection type.
        /// </summary>
        public static async Task<HubConnection> EnsureConnected(this HubConnection hubConnection)
        {
            while (hubConnection?.State != HubConnectionState.Connected)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(HubConnectionCheckIntervalInMilliseconds)).ConfigureAwait(false);
            }

            return hubConnection;
        }
    }
}
