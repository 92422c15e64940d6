using System;
using System.Collections.Concurrent;
using System.Linq;
using ELRARIO.Exceptions;
using ELRARIO;
using ELRARIO.Attributes.CSSA;
using Xunit;

namespace ELRARIO.Tests.CSSA
{
    public class CSSATests : IDisposable
    {
        private static ELRARIOManager Manager { get { return ELRARIOManager.Manager; } }

        public CSSATests()
        {
            Manager.ModeType = ELRARIOModeType.NonSecure;
        }

        public void Dispose()
        {
        }

        internal static string Take(BlockingCollection<string> items)
        {
            string item;
            Assert.True(items.TryTake(out item, 30000), "nothing arrived");
            return item;
        }

        [Fact]
        public void ClientAndServerExchangeMessagesAndRequests()
        {
            ChatServer server = new ChatServer();
            ChatClient client = new ChatClient();
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(client);
            try
            {
                Assert.Equal("established", Take(client.Events));
                string id = Take(server.Joined);
                Assert.False(string.IsNullOrEmpty(id));

                for (int i = 1; i <= 3; i++)
                    client.Send(new Note { Number = i, Text = "m" + i });
                for (int i = 1; i <= 3; i++)
                    Assert.Equal(id + ":" + i + ":m" + i, Take(server.Messages));

                Note answer = client.Ask(new Note { Number = 21, Text = "hello" });
                Assert.Equal(42, answer.Number);
                Assert.Equal("HELLO@" + id, answer.Text);

                server.Send(id, new Note { Number = 7, Text = "push" });
                Assert.Equal("7:push", Take(client.Messages));
                Note reply = server.Ask(id, new Note { Number = 9, Text = "ping" });
                Assert.Equal(10, reply.Number);
                Assert.Equal("re:ping", reply.Text);
            }
            finally
            {
                Manager.UnregisterSessionClient(client);
                Manager.UnregisterSessionServer(server);
            }
        }
    
        [Fact]
        public void LeavingIsSeenOnTheOtherSide()
        {
            ChatServer server = new ChatServer();
            ChatClient client = new ChatClient();
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(client);
            Assert.Equal("established", Take(client.Events));
            string id = Take(server.Joined);

            Manager.UnregisterSessionClient(client);
            Assert.Equal(id, Take(server.Left));

            ChatClient second = new ChatClient();
            Manager.RegisterSessionClient(second);
            Assert.Equal("established", Take(second.Events));
            Take(server.Joined);
            Manager.UnregisterSessionServer(server);
            Assert.Equal("lost", Take(second.Events));
            Manager.UnregisterSessionClient(second);
        }

        [Fact]
        public void TwoClientsGetTheirOwnReplies()
        {
            ChatServer server = new ChatServer();
            ChatClient first = new ChatClient(), second = new ChatClient();
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(first);
            Manager.RegisterSessionClient(second);
            try
            {
                Assert.Equal("established", Take(first.Events));
                Assert.Equal("established", Take(second.Events));
                string a = Take(server.Joined), b = Take(server.Joined);
                Assert.NotEqual(a, b);

                Note one = first.Ask(new Note { Number = 1, Text = "one" });
                Note two = second.Ask(new Note { Number = 2, Text = "two" });
                Assert.Equal(new[] { a, b }.OrderBy(x => x), new[] { one.Text.Split('@')[1], two.Text.Split('@')[1] }.OrderBy(x => x));
                Assert.Equal("ONE", one.Text.Split('@')[0]);
                Assert.Equal(4, two.Number);

                server.Send(a, new Note { Number = 1, Text = "to a" });
                server.Send(b, new Note { Number = 2, Text = "to b" });
                string got;
                BlockingCollection<string> ofA = first.Messages, ofB = second.Messages;
                if (one.Text.EndsWith(b)) { ofA = second.Messages; ofB = first.Messages; }
                Assert.Equal("1:to a", Take(ofA));
                Assert.Equal("2:to b", Take(ofB));
                Assert.False(ofA.TryTake(out got, 300));
            }
            finally
            {
                Manager.UnregisterSessionClient(first);
                Manager.UnregisterSessionClient(second);
                Manager.UnregisterSessionServer(server);
            }
        }

        [Fact]
        public void ARequestToOneClientOutlivesAnotherClientLeaving()
        {
            ChatServer server = new ChatServer();
            ChatClient leaving = new ChatClient(), staying = new ChatClient();
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(leaving);
            Manager.RegisterSessionClient(staying);
            try
            {
                Assert.Equal("established", Take(leaving.Events));
                Assert.Equal("established", Take(staying.Events));
                string a = Take(server.Joined), b = Take(server.Joined);
                string stayingId = staying.Ask(new Note { Number = 0, Text = "who" }).Text.Split('@')[1];
                string leavingId = stayingId == a ? b : a;

                // The staying client answers the server only once the other one has left it.
                string left = null;
                staying.RequestArrived += note =>
                {
                    Manager.UnregisterSessionClient(leaving);
                    server.Left.TryTake(out left, 30000);
                    return null;
                };
                Note reply = server.Ask(stayingId, new Note { Number = 9, Text = "ping" });
                Assert.Equal(leavingId, left);
                Assert.Equal(10, reply.Number);
                Assert.Equal("re:ping", reply.Text);
            }
            finally
            {
                Manager.UnregisterSessionClient(staying);
                Manager.UnregisterSessionServer(server);
            }
        }

        [Fact]
        public void SessionMistakesAreRefused()
        {
            Assert.Throws<ELRARIOValidateException>(() => Manager.RegisterSessionServer(new ChatClient()));
            Assert.Throws<ArgumentNullException>(() => Manager.RegisterSessionClient(null));

            ChatServer server = new ChatServer();
            Manager.RegisterSessionServer(server);
            try
            {
                Assert.Throws<ArgumentException>(() => Manager.RegisterSessionServer(server));
                Assert.Throws<ELRARIOCommunicationException>(() => server.Send("no-such-client", new Note { Number = 1, Text = "lost" }));
            }
            finally
            {
                Manager.UnregisterSessionServer(server);
            }
        }
    }
}
