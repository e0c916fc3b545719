/*
 * Tests of the REST clients and the SignalR clients against a service from StandInFixture, which
 * xUnit shares across all tests in the class. RestClients gives one ApiRestClient and one
 * ApiClient on the same options, so each REST check runs against both. The SignalR tests connect a
 * Core and a Game client and check a status request answered by the Core client, a shot reaching
 * the Game client, retries ending on disconnect, and an answer that arrives before an invoke
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging.Abstractions;
using TortaNex.Core.Api.Client;
using TortaNex.Core.Api.Kit;
using TortaNex.Core.Api.Kit.Config;
using TortaNex.Core.Models;
using Xunit;

namespace LineView.Tests.TortaNex
{
    public class ApiClientTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture _standIn;

        public ApiClientTests(StandInFixture standIn)
        {
            _standIn = standIn;
        }

        private IApiRestClient[] RestClients(string api = "api")
        {
            // Both clients are built from options with the same api path, so an api of "missing"
            // sends every request of both clients to that path.
            return new IApiRestClient[] { new ApiRestClient(_standIn.Options(api: api)), NewApiClient(_standIn.Options(api: api)) };
        }

        private static ApiClient NewApiClient(ApiClientOptions options)
        {
            return new ApiClient(NullLogger<ApiBaseClient>.Instance, NullLogger<ApiClient>.Instance, options);
        }

        [Fact]
        public void RestCallsReturnTheServiceValues()
        {
            foreach (var client in RestClients())
            {
                var config = client.GetSimConfig();
                Assert.Equal(7, config.SimulatorId);
                Assert.Equal(10.0, config.FrameSpacing);
                var games = client.GetGameConfig();
                Assert.Equal(new[] { GameType.Golf, GameType.Baseball }, new[] { games[0].GameType, games[1].GameType });
                Assert.Equal(1.68f, games[0].TrackedObjectSizeInInches);
                Assert.Equal(500, games[1].ShotDetectionTimeoutInMilliseconds);
                Assert.Equal("G3LS", Assert.Single(client.GetKitDevices()).Name);
                Assert.Empty(client.GetGameLicenses());

                client.UpdateKitConfig(new KitConfigUpdateRequestDto { Club = Club.Driver });
                // GetKitConfig is called twice, once per field. Club comes back as the Driver just
                // sent, and Location comes back as Screen.
                Assert.Equal((Location.Screen, Club.Driver), (client.GetKitConfig().Location, client.GetKitConfig().Club));
            }
        }

        [Fact]
        public void NonSuccessStatusGivesNullOrEmpty()
        {
            foreach (var client in RestClients("missing"))
            {
                Assert.Null(client.GetSimConfig());
                Assert.Null(client.GetKitConfig());
                Assert.Null(client.GetGameConfig());
                Assert.Null(client.GetGameLicenses());
                // The four getters above return null on a non-success status, while GetKitDevices
                // returns an empty collection.
                Assert.Empty(client.GetKitDevices());
            }
        }

        [Fact]
        public async Task LicenceIsRefusedAndCommandsThrowBeforeSending()
        {
            // The using declaration disposes the client when the method ends.
            using var client = NewApiClient(_standIn.Options(ClientType.Game));

            Assert.False(await client.AuthenticateAsync("any-key"));
            Assert.False(client.Authenticated);
            // The check throws as the call is made, before anything is sent (this client never connects).
            Assert.IsType<AuthenticationException>(Record.Exception(() => { client.SendTrackingCommand(new TrackingCommandRequestParams()); }));
            Assert.IsType<AuthenticationException>(Record.Exception(() => { client.SendUpdateCommand(UpdateCommand.CheckForUpdates); }));
        }

        [Fact]
        public async Task StatusRequestIsAnsweredByCoreClientAndShotReachesGameGroup()
        {
            using var core = new ApiBaseClient(NullLogger<ApiBaseClient>.Instance, _standIn.Options(ClientType.Core));
            using var game = NewApiClient(_standIn.Options(ClientType.Game));
            // The core handler answers the request's connection id with a distinct pair of flags,
            // so the assertions below can show that this answer is what the Game client got.
            core.GetServerStatusRequestReceived += (_, e) => core.SendGetServerStatusResponse(e.RequestConnectionId, new GetServerStatusResult { ServerConnected = true, TrackingSystemInitialized = false });
            var shot = new TaskCompletionSource<ShotMessage>();
            // TrySetResult keeps a second shot message from throwing on a task that is already
            // completed.
            game.ShotMessageReceived += (_, e) => shot.TrySetResult(e.ShotMessage);
            await core.ConnectAsync();
            await game.ConnectAsync();

            // Both clients are connected before the status request goes out, so the Core client is
            // there to answer it.
            var status = await game.GetServerStatus();
            Assert.True(status.ServerConnected);
            Assert.False(status.TrackingSystemInitialized);

            await core.SendShotMessageAsync(new ShotMessage { ShotID = 3, BallSpeed = 101.5f });
            Assert.Same(shot.Task, await Task.WhenAny(shot.Task, Task.Delay(5000)));
            Assert.Equal(3, (await shot.Task).ShotID);
            Assert.Equal(101.5f, (await shot.Task).BallSpeed);
        }

        [Fact]
        public async Task DisconnectEndsTheConnectRetries()
        {
            var options = _standIn.Options(ClientType.Game);
            // Nothing listens on the new free port, so ConnectAsync keeps retrying. The 500 ms
            // delay lets those retries begin before DisconnectAsync must end them within 5
            // seconds.
            options.Url = $"http://127.0.0.1:{StandInProcess.FreePort()}/core";
            using var client = new ApiBaseClient(NullLogger<ApiBaseClient>.Instance, options);
            Task connecting = client.ConnectAsync();
            await Task.Delay(500);

            await client.DisconnectAsync();
            Assert.Same(connecting, await Task.WhenAny(connecting, Task.Delay(5000)));
        }

        [Fact]
        public async Task AnswerArrivingBeforeTheInvokeReturnsIsKept()
        {
            // The third constructor argument replaces the real hub connection with
            // AnsweringConnection.
            using var client = new ApiBaseClient(NullLogger<ApiBaseClient>.Instance, _standIn.Options(ClientType.Game), new AnsweringConnection());

            Assert.True((await client.GetServerStatus()).ServerConnected);
        }

        /// <summary>
        /// A connection whose server answers a status request before the invoke completes.
        /// </summary>
        private class AnsweringConnection : IHubConnection
        {
            /// <summary>
            /// Handlers are kept by method name, so a later On for the same name replaces the
            /// earlier one.
            /// </summary>
            private readonly Dictionary<string, (Func<object[], object, Task> Handler, object State)> _handlers = new();

            public event Func<Exception, Task> Closed, Reconnecting;
            public event Func<string, Task> Reconnected;

            public HubConnectionState State => HubConnectionState.Connected;

            /// <summary>
            /// The methodName is ignored. The handler registered for GetServerStatusResponse runs
            /// before the returned task is handed back, so the answer arrives while the client is
            /// still inside its invoke. If no such handler is registered, the lookup throws
            /// KeyNotFoundException.
            /// </summary>
            public Task InvokeAsync(string methodName, CancellationToken cancellationToken = default)
            {
                var (handler, state) = _handlers["GetServerStatusResponse"];
                return handler(new object[] { new GetServerStatusResult { ServerConnected = true } }, state);
            }

            /// <summary>
            /// The remaining calls do nothing and complete at once.
            /// </summary>
            public Task InvokeAsync(string methodName, object arg1, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task InvokeAsync(string methodName, object arg1, object arg2, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task StartAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
            public ValueTask DisposeAsync() => default;

            public IDisposable On(string methodName, Type[] parameterTypes, Func<object[], object, Task> handler, object state)
            {
                _handlers[methodName] = (handler, state);
                // A null subscription is returned.
                return null;
            }
        }
    }
}
