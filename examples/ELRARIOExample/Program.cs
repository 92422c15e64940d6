using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ELRARIO;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Attributes.Data;
using ELRARIO.Attributes.SOA;

namespace ELRARIOExample
{
    [ELRARIOData]
    public class Item
    {
        [ELRARIOProperty]
        public int Number;

        [ELRARIOProperty]
        public string Text { get; set; }
    }

    public delegate void ItemHandler(Item item);

    [ELRARIOProvider(ELRARIOServiceName = "Items", ELRARIOUrl = "tcp://127.0.0.1:9000")]
    public class ItemProvider
    {
        [ELRARIOEvent(ELRARIOTopicName = "Example")]
        public event ItemHandler Publish;

        public void Send(Item item)
        {
            Publish(item);
        }
    }

    [ELRARIOConsumer(ELRARIOServiceName = "Items", ELRARIOUrl = "tcp://127.0.0.1:9000")]
    public class ItemConsumer
    {
        [ELRARIOEvent(ELRARIOTopicName = "Example")]
        public event ItemHandler Received;

        public ItemConsumer(ItemHandler handler)
        {
            Received += handler;
        }
    }

    public delegate void ClientIdHandler(string clientId);
    public delegate void ServerItemHandler(string clientId, Item item);
    public delegate Item ServerRequestHandler(string clientId, Item item);
    public delegate Item RequestHandler(Item item);
    public delegate void SignalHandler();
    public delegate bool CredentialsHandler(string clientId, string username, string password);
    public delegate void AuthenticatedHandler(string message, bool success);

    [ELRARIOServer(ELRARIOServiceName = "Session", ELRARIOUrl = "tcp://127.0.0.1:9001", ELRARIOServerDecryptKey = null)]
    public class ExampleServer
    {
        [ELRARIOServerDecriptKey] public string DecryptKey { get; set; }
        [ELRARIOServerAuthenticateEvent] public event CredentialsHandler Authenticate;
        [ELRARIOServerClientConnectedEvent] public event ClientIdHandler Connected;
        [ELRARIOServerClientDisconnectedEvent] public event ClientIdHandler Disconnected;
        [ELRARIOServerMessageEvent] public event ServerItemHandler MessageArrived;
        [ELRARIOServerRequestEvent] public event ServerRequestHandler RequestArrived;
        [ELRARIOServerSendMessageEvent] public event ServerItemHandler SendMessage;

        public readonly ManualResetEvent ClientJoined = new ManualResetEvent(false);
        public string ClientId;

        public ExampleServer(string decryptKey)
        {
            DecryptKey = decryptKey;
            Authenticate += (id, user, password) =>
            {
                Console.WriteLine("server checks the credentials of " + user);
                return user == "example" && password == "pass";
            };
            Connected += id => { Console.WriteLine("server: client " + id + " connected"); ClientId = id; ClientJoined.Set(); };
            Disconnected += id => Console.WriteLine("server: client " + id + " disconnected");
            MessageArrived += (id, item) => Console.WriteLine("server received message #" + item.Number + ": " + item.Text);
            RequestArrived += (id, item) =>
            {
                Console.WriteLine("server received request #" + item.Number + ": " + item.Text);
                return new Item { Number = item.Number, Text = item.Text.ToUpperInvariant() };
            };
        }

        public void Send(Item item) { SendMessage(ClientId, item); }
    }

    [ELRARIOClient(ELRARIOServiceName = "Session", ELRARIOUrl = "tcp://127.0.0.1:9001", ELRARIOClientEncryptKey = null)]
    public class ExampleClient
    {
        [ELRARIOClientEncryptKey] public string EncryptKey { get; set; }
        [ELRARIOClientUsername] public string Username = "example";
        [ELRARIOClientPassword] public string Password = "pass";
        [ELRARIOClientAuthenticatedEvent] public event AuthenticatedHandler Authenticated;
        [ELRARIOClientConnectionEstablishedEvent] public event SignalHandler Established;
        [ELRARIOClientConnectionLostEvent] public event SignalHandler Lost;
        [ELRARIOClientMessageEvent] public event ItemHandler MessageArrived;
        [ELRARIOClientSendMessageEvent] public event ItemHandler SendMessage;
        [ELRARIOClientSendRequestEvent] public event RequestHandler SendRequest;

        public readonly ManualResetEvent Ready = new ManualResetEvent(false);
        public readonly ManualResetEvent Answered = new ManualResetEvent(false);

        public ExampleClient(string encryptKey, bool authenticates)
        {
            EncryptKey = encryptKey;
            // Where the client authenticates, it may send once the server accepted it.
            Established += () => { Console.WriteLine("client: connection established"); if (!authenticates) Ready.Set(); };
            Authenticated += (message, success) => { Console.WriteLine("client: authenticated " + success); if (success) Ready.Set(); };
            Lost += () => Console.WriteLine("client: connection lost");
            MessageArrived += item => { Console.WriteLine("client received message #" + item.Number + ": " + item.Text); Answered.Set(); };
        }

        public void Send(Item item) { SendMessage(item); }

        public Item Ask(Item item) { return SendRequest(item); }
    }

    /// <summary>
    /// A service provider publishes the items given on the command line; a consumer of the same
    /// service prints what it receives. Then a session client sends the items to a session server
    /// as messages and all of them as one request, and the server answers with a message; the
    /// session runs in the mode given with --mode, with keys made by GenerateKeys.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ELRARIOModeType mode = ELRARIOModeType.NonSecure;
            if (args.Length >= 2 && args[0] == "--mode")
            {
                mode = (ELRARIOModeType)Enum.Parse(typeof(ELRARIOModeType), args[1]);
                args = args.Skip(2).ToArray();
            }
            ELRARIOManager manager = ELRARIOManager.Manager;
            manager.FeedAdapterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuaneRiaFeedAdapters.dll");

            int expected = args.Length;
            CountdownEvent received = new CountdownEvent(Math.Max(expected, 1));
            ItemConsumer consumer = new ItemConsumer(item =>
            {
                Console.WriteLine("consumer received #" + item.Number + ": " + item.Text);
                received.Signal();
            });
            ItemProvider provider = new ItemProvider();
            manager.RegisterServiceConsumer(consumer);
            manager.RegisterServiceProvider(provider);
            Thread.Sleep(500);

            for (int i = 0; i < args.Length; i++)
            {
                Console.WriteLine("provider publishes #" + (i + 1) + ": " + args[i]);
                provider.Send(new Item { Number = i + 1, Text = args[i] });
            }
            bool all = expected == 0 || received.Wait(10000);

            manager.UnregisterServiceConsumer(consumer);
            manager.UnregisterServiceProvider(provider);
            Console.WriteLine(all ? "All items received." : "Not every item arrived.");
            return all && Session(manager, mode, args) ? 0 : 1;
        }

        private static bool Session(ELRARIOManager manager, ELRARIOModeType mode, string[] args)
        {
            string clientKey, serverKey;
            ELRARIOManager.GenerateKeys(EncryptionKeySize.e1024bit, out clientKey, out serverKey);
            manager.DefaultClientKey = clientKey;
            manager.DefaultServerKey = serverKey;
            manager.ModeType = mode;
            Console.WriteLine("session mode: " + mode);
            ExampleServer server = new ExampleServer(serverKey);
            ExampleClient client = new ExampleClient(clientKey, mode == ELRARIOModeType.NonSecureAuthentication || mode == ELRARIOModeType.SecureAuthentication);
            manager.RegisterSessionServer(server);
            manager.RegisterSessionClient(client);
            bool ready = client.Ready.WaitOne(30000) && server.ClientJoined.WaitOne(30000);
            if (ready)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    Console.WriteLine("client sends message #" + (i + 1) + ": " + args[i]);
                    client.Send(new Item { Number = i + 1, Text = args[i] });
                }
                Item answer = client.Ask(new Item { Number = args.Length, Text = string.Join(" ", args) });
                Console.WriteLine("client got the answer #" + answer.Number + ": " + answer.Text);
                server.Send(new Item { Number = 0, Text = "thanks, " + args.Length + " items" });
                ready = client.Answered.WaitOne(10000);
            }
            manager.UnregisterSessionClient(client);
            manager.UnregisterSessionServer(server);
            Console.WriteLine(ready ? "Session done." : "The session did not come up.");
            return ready;
        }
    }
}
