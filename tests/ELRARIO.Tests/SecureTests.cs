using System;
using System.Collections.Concurrent;
using ELRARIO;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Exceptions;
using Xunit;

namespace ELRARIO.Tests.CSSA
{
    public class SecureTests : IDisposable
    {
        private static ELRARIOManager Manager { get { return ELRARIOManager.Manager; } }

        private static readonly string ClientKey, ServerKey, OtherClientKey;

        static SecureTests()
        {
            string unused;
            ELRARIOManager.GenerateKeys(EncryptionKeySize.e1024bit, out ClientKey, out ServerKey);
            ELRARIOManager.GenerateKeys(EncryptionKeySize.e1024bit, out OtherClientKey, out unused);
        }

        public SecureTests()
        {
            Manager.DefaultServerKey = ServerKey;
            Manager.DefaultClientKey = ClientKey;
        }

        public void Dispose()
        {
            Manager.ModeType = ELRARIOModeType.NonSecure;
        }

        private static string Take(BlockingCollection<string> items)
        {
            return CSSATests.Take(items);
        }

        private static void Exchange(VaultServer server, VaultClient client, string id)
        {
            client.Send(new Note { Number = 1, Text = "secret message" });
            Assert.Equal("1:secret message", Take(server.Messages));
            Note answer = client.Ask(new Note { Number = 21, Text = "question" });
            Assert.Equal(42, answer.Number);
            Assert.Equal("QUESTION", answer.Text);
            server.Send(id, new Note { Number = 5, Text = "to you" });
            Assert.Equal("5:to you", Take(client.Messages));
            Note reply = server.Ask(id, new Note { Number = 8, Text = "how" });
            Assert.Equal("re:how", reply.Text);
        }

        [Theory]
        [InlineData(ELRARIOModeType.NonSecureAuthentication)]
        [InlineData(ELRARIOModeType.Secure)]
        [InlineData(ELRARIOModeType.SecureAuthentication)]
        public void AcceptedClientExchangesWithTheServer(ELRARIOModeType mode)
        {
            Manager.ModeType = mode;
            bool authenticates = mode != ELRARIOModeType.Secure;
            VaultServer server = new VaultServer(ServerKey);
            VaultClient client = new VaultClient(ClientKey, "alice", "secret");
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(client);
            try
            {
                string first = Take(client.Events), second = authenticates ? Take(client.Events) : null;
                if (authenticates)
                {
                    Assert.Contains("authenticated:True", new[] { first, second });
                    Assert.Equal("alice/secret", Take(server.Checked));
                    Assert.Equal("alice", Take(server.MetaDataAsked));
                }
                Assert.Contains("established", new[] { first, second });
                Exchange(server, client, Take(server.Joined));
            }
            finally
            {
                Manager.UnregisterSessionClient(client);
                Manager.UnregisterSessionServer(server);
            }
        }

        [Theory]
        [InlineData(ELRARIOModeType.NonSecureAuthentication)]
        [InlineData(ELRARIOModeType.Secure)]
        [InlineData(ELRARIOModeType.SecureAuthentication)]
        public void RefusedClientGetsNoSession(ELRARIOModeType mode)
        {
            Manager.ModeType = mode;
            VaultServer server = new VaultServer(ServerKey);
            // A wrong password where the mode authenticates, else a key of another pair.
            VaultClient client = mode == ELRARIOModeType.NonSecureAuthentication
                ? new VaultClient(ClientKey, "alice", "wrong")
                : mode == ELRARIOModeType.Secure ? new VaultClient(OtherClientKey, "alice", "secret")
                : new VaultClient(ClientKey, "alice", "wrong");
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(client);
            try
            {
                string seen;
                if (mode != ELRARIOModeType.Secure)
                {
                    // The transport comes up, then the server turns the credentials down.
                    Assert.Equal("established", Take(client.Events));
                    Assert.Equal("authenticated:False", Take(client.Events));
                }
                Assert.False(client.Events.TryTake(out seen, 2000), "the client got " + seen);
                Assert.False(server.Joined.TryTake(out seen, 10), "the server took the client");
                Assert.Throws<ELRARIOCommunicationException>(() => client.Send(new Note { Number = 1, Text = "no" }));
            }
            finally
            {
                Manager.UnregisterSessionClient(client);
                Manager.UnregisterSessionServer(server);
            }
        }

        [Fact]
        public void ServerWithoutMetaDataEventAcceptsClients()
        {
            Manager.ModeType = ELRARIOModeType.NonSecureAuthentication;
            GateServer server = new GateServer(ServerKey);
            VaultClient client = new VaultClient(ClientKey, "bob", "any");
            Manager.RegisterSessionServer(server);
            Manager.RegisterSessionClient(client);
            try
            {
                Assert.Equal("established", Take(client.Events));
                Assert.Equal("authenticated:True", Take(client.Events));
                Take(server.Joined);
            }
            finally
            {
                Manager.UnregisterSessionClient(client);
                Manager.UnregisterSessionServer(server);
            }
        }
    }
}
