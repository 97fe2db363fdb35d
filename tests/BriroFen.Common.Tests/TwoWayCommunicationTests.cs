/*
 * Tests the two-way messaging classes end to end. A TwoWayCommunicationServer registers request
 * handlers under filter names. An async client, a callback client or a channel combining both
 * sends requests and gets a Response with a status, data and an error message. Every filter starts
 * with a per-test Guid so handlers registered by other tests cannot answer. The shared server and
 * async client are disposed after each test; tests needing more build their own inside using
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Communication;
using Common.Communication.TwoWayCommunication;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class TwoWayCommunicationTests : IDisposable
    {
        private readonly string prefix = Guid.NewGuid().ToString("N");
        private readonly TwoWayCommunicationServer server = new TwoWayCommunicationServer();
        /// <summary>
        /// Two seconds bounds each awaited request. Timeout tests lower it to one second to stay
        /// short.
        /// </summary>
        private readonly TwoWayCommunicationAsyncClient asyncClient = new TwoWayCommunicationAsyncClient { TimeoutInSeconds = 2 };

        public void Dispose()
        {
            asyncClient.Dispose();
            server.Dispose();
        }

        [Fact]
        public async Task AsyncClientGetsTheHandlersResultInEachForm()
        {
            // The three handlers cover the overloads: input and output types, output only, and one
            // type used for both.
            server.ListenForRequest<string, int>(prefix + "length", text => text.Length);
            server.ListenForRequest<string>(prefix + "name", _ => "server");
            server.ListenForRequest<string, string>(prefix + "upper", text => text.ToUpperInvariant());

            var length = await asyncClient.SendRequestAsync<string, int>(prefix + "length", "abcd");
            var name = await asyncClient.SendRequestAsync<string>(prefix + "name");
            // Both type arguments are inferred from the string filter and input, so the reply data
            // is a string.
            var upper = await asyncClient.SendRequestAsync(prefix + "upper", "abc");

            Assert.Equal(ResponseStatuses.Ok, length.Status);
            Assert.Equal(4, length.Data);
            Assert.Equal("server", name.Data);
            Assert.Equal("ABC", upper.Data);
        }

        [Fact]
        public async Task AHandlerThatThrowsGivesServerExceptionWithItsMessage()
        {
            // The server catches the handler's exception and answers with ServerException and its
            // message, instead of leaving the client to time out.
            server.ListenForRequest<string, int>(prefix + "fail", _ => throw new InvalidOperationException("broken"));

            var response = await asyncClient.SendRequestAsync<string, int>(prefix + "fail", "x");

            Assert.Equal(ResponseStatuses.ServerException, response.Status);
            Assert.Contains("broken", response.ErrorMessage);
        }

        [Fact]
        public async Task ARequestNobodyAnswersTimesOut()
        {
            // Nothing listens for "nobody", so the request waits out the whole one-second timeout.
            asyncClient.TimeoutInSeconds = 1;

            var response = await asyncClient.SendRequestAsync<string, int>(prefix + "nobody", "x");

            Assert.Equal(ResponseStatuses.Timeout, response.Status);
        }

        /// <summary>
        /// Exposes the protected ReinitializeHandlers so the test can run it as a reconnection
        /// would.
        /// </summary>
        private class ReconnectingServer : TwoWayCommunicationServer
        {
            public Task Reconnected() => ReinitializeHandlers();
        }

        [Fact]
        public async Task AfterAReconnectionEachFilterHasOneReceiver()
        {
            // The stand-in keeps a registration across the reconnection, so a receiver that was
            // left behind shows as a second call of the handler.
            var calls = 0;
            // Interlocked because the handler may run on a thread other than the test's.
            Func<string, int> length = text => { Interlocked.Increment(ref calls); return text.Length; };
            using (var reconnecting = new ReconnectingServer())
            {
                reconnecting.ListenForRequest(prefix + "again", length);
                // After reinitialization the request must reach the handler once. A leftover
                // receiver would call it a second time.
                await reconnecting.Reconnected();
                Assert.Equal(3, (await asyncClient.SendRequestAsync<string, int>(prefix + "again", "abc")).Data);

                // Stopping and listening again checks that the filter can be reused with a single
                // receiver.
                reconnecting.StopListening(prefix + "again");
                reconnecting.ListenForRequest(prefix + "again", length);
                Assert.Equal(3, (await asyncClient.SendRequestAsync<string, int>(prefix + "again", "abc")).Data);
                // The pause gives any duplicate receiver time to run before calls is read.
                Thread.Sleep(300);
            }

            // One call per request sent, so any extra receiver pushes this above 2.
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task StopListeningEndsAListenerAndThrowsForAnUnknownFilter()
        {
            server.ListenForRequest<string, int>(prefix + "a", text => text.Length);
            server.ListenForRequest<string, int>(prefix + "b", text => text.Length);
            asyncClient.TimeoutInSeconds = 1;

            // Stopping "a" leaves "b" served. StopListeningAll then ends "b" too, and an unknown
            // filter throws KeyNotFoundException.
            server.StopListening(prefix + "a");
            Assert.Equal(ResponseStatuses.Timeout, (await asyncClient.SendRequestAsync<string, int>(prefix + "a", "x")).Status);
            Assert.Equal(ResponseStatuses.Ok, (await asyncClient.SendRequestAsync<string, int>(prefix + "b", "x")).Status);

            server.StopListeningAll();
            Assert.Equal(ResponseStatuses.Timeout, (await asyncClient.SendRequestAsync<string, int>(prefix + "b", "x")).Status);
            Assert.Throws<KeyNotFoundException>(() => server.StopListening(prefix + "never"));
        }

        [Fact]
        public void CallbackClientGetsTheReplyInBothForms()
        {
            server.ListenForRequest<string, int>(prefix + "length", text => text.Length);
            server.ListenForRequest<int>(prefix + "answer", _ => 42);
            // Locked because the callbacks can run on other threads at the same time.
            var replies = new List<Response<int>>();

            using (var client = new TwoWayCommunicationClient())
            {
                client.SendRequest<string, int>(prefix + "length", "abc", reply => { lock (replies) replies.Add(reply); });
                client.SendRequest<int>(prefix + "answer", reply => { lock (replies) replies.Add(reply); });

                // Wait.Until polls for up to five seconds.
                Assert.True(Wait.Until(() => replies.Count == 2));
            }

            Assert.All(replies, reply => Assert.Equal(ResponseStatuses.Ok, reply.Status));
            Assert.Contains(replies, reply => reply.Data == 3);
            Assert.Contains(replies, reply => reply.Data == 42);
        }

        [Fact]
        public void CallbackClientReportsATimeoutWhenALaterReplyArrives()
        {
            server.ListenForRequest<string, int>(prefix + "length", text => text.Length);
            Response<int> timedOut = null;
            Response<int> answered = null;

            using (var client = new TwoWayCommunicationClient { TimeoutInSeconds = 1 })
            {
                client.SendRequest<string, int>(prefix + "nobody", "x", reply => timedOut = reply);
                // Sleeping past the one-second timeout shows the timeout callback does not fire on
                // time alone. The test then expects it once the next request's reply comes in.
                Thread.Sleep(1500);
                Assert.Null(timedOut);

                client.SendRequest<string, int>(prefix + "length", "abc", reply => answered = reply);

                Assert.True(Wait.Until(() => timedOut != null && answered != null));
            }

            Assert.Equal(ResponseStatuses.Timeout, timedOut.Status);
            Assert.Equal(3, answered.Data);
        }

        [Fact]
        public async Task ChannelServesAndAsksThroughOneFacade()
        {
            // One object both listens and sends, so its own requests reach its own handler.
            using (var channel = new TwoWayCommunicationChannel { TimeoutInSeconds = 2 })
            {
                channel.ListenForRequest<string, int>(prefix + "length", text => text.Length);
                Response<int> callbackReply = null;

                var reply = await channel.SendRequestAsync<string, int>(prefix + "length", "abcde");
                channel.SendRequest<string, int>(prefix + "length", "ab", r => callbackReply = r);

                Assert.Equal(5, reply.Data);
                Assert.True(Wait.Until(() => callbackReply != null));
                Assert.Equal(2, callbackReply.Data);
            }
        }

        [Fact]
        public void BroadcastReachesListenersOfBothForms()
        {
            string typed = null;
            object untyped = null;
            server.ListenForMessage<string>(prefix + "typed", text => typed = text);
            // One listener is typed and one takes an untyped value, covering both forms of
            // ListenForMessage.
            server.ListenForMessage(prefix + "untyped", value => untyped = value);

            using (var broadcaster = new TwoWayCommunicationServer())
            {
                // The broadcaster is a separate server disposed right after sending. Listeners on
                // the shared server still get both messages.
                broadcaster.BroadcastMessage(prefix + "typed", "hello");
                broadcaster.BroadcastMessage<object>(prefix + "untyped", "world");
            }

            Assert.True(Wait.Until(() => typed != null && untyped != null));
            Assert.Equal("hello", typed);
            Assert.Equal("world", untyped);
        }
    }
}
