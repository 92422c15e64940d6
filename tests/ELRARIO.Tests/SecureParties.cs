using System.Collections.Concurrent;
using ELRARIO.Attributes.CSSA;

namespace ELRARIO.Tests.CSSA
{
    public delegate bool CredentialsHandler(string clientId, string username, string password);
    public delegate string MetaDataHandler(string username);
    public delegate void AuthenticatedHandler(string message, bool success);

    /// <summary>A session server with its key and credential check, for the secure modes.</summary>
    // The attribute's default key is set aside for the key member.
    [ELRARIOServer(ELRARIOServiceName = "Vault", ELRARIOUrl = "tcp://127.0.0.1:9300", ELRARIOServerDecryptKey = null)]
    public class VaultServer
    {
        [ELRARIOServerClientConnectedEvent] public event ClientIdHandler Connected;
        [ELRARIOServerClientDisconnectedEvent] public event ClientIdHandler Disconnected;
        [ELRARIOServerMessageEvent] public event ServerNoteHandler MessageArrived;
        [ELRARIOServerRequestEvent] public event ServerRequestHandler RequestArrived;
        [ELRARIOServerSendMessageEvent] public event ServerNoteHandler SendMessage;
        [ELRARIOServerSendRequestEvent] public event ServerRequestHandler SendRequest;
        [ELRARIOServerAuthenticateEvent] public event CredentialsHandler Authenticate;
        [ELRARIOServerMetaDataEvent] public event MetaDataHandler MetaData;

        [ELRARIOServerDecriptKey] public string DecryptKey { get; set; }

        public readonly BlockingCollection<string> Joined = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Checked = new BlockingCollection<string>();
        public readonly BlockingCollection<string> MetaDataAsked = new BlockingCollection<string>();

        public VaultServer(string decryptKey)
        {
            DecryptKey = decryptKey;
            Connected += id => Joined.Add(id);
            Disconnected += id => { };
            MessageArrived += (id, note) => Messages.Add(note.Number + ":" + note.Text);
            RequestArrived += (id, note) => new Note { Number = note.Number * 2, Text = note.Text.ToUpperInvariant() };
            Authenticate += (id, user, password) => { Checked.Add(user + "/" + password); return user == "alice" && password == "secret"; };
            MetaData += user => { MetaDataAsked.Add(user); return "meta:" + user; };
        }

        public void Send(string clientId, Note note) { SendMessage(clientId, note); }

        public Note Ask(string clientId, Note note) { return SendRequest(clientId, note); }
    }

    /// <summary>A session client with its key and credentials, for the secure modes.</summary>
    [ELRARIOClient(ELRARIOServiceName = "Vault", ELRARIOUrl = "tcp://127.0.0.1:9300", ELRARIOClientEncryptKey = null)]
    public class VaultClient
    {
        [ELRARIOClientConnectionEstablishedEvent] public event SignalHandler Established;
        [ELRARIOClientConnectionLostEvent] public event SignalHandler Lost;
        [ELRARIOClientMessageEvent] public event NoteHandler MessageArrived;
        [ELRARIOClientRequestEvent] public event RequestHandler RequestArrived;
        [ELRARIOClientSendMessageEvent] public event NoteHandler SendMessage;
        [ELRARIOClientSendRequestEvent] public event RequestHandler SendRequest;
        [ELRARIOClientAuthenticatedEvent] public event AuthenticatedHandler Authenticated;

        [ELRARIOClientEncryptKey] public string EncryptKey { get; set; }
        [ELRARIOClientUsername] public string Username { get; set; }
        [ELRARIOClientPassword] public string Password { get; set; }

        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();

        public VaultClient(string encryptKey, string username, string password)
        {
            EncryptKey = encryptKey;
            Username = username;
            Password = password;
            Established += () => Events.Add("established");
            Lost += () => Events.Add("lost");
            Authenticated += (message, success) => Events.Add("authenticated:" + success);
            MessageArrived += note => Messages.Add(note.Number + ":" + note.Text);
            RequestArrived += note => new Note { Number = note.Number + 1, Text = "re:" + note.Text };
        }

        public void Send(Note note) { SendMessage(note); }

        public Note Ask(Note note) { return SendRequest(note); }
    }

    /// <summary>A server of the same service that leaves out the optional meta-data event.</summary>
    [ELRARIOServer(ELRARIOServiceName = "Vault", ELRARIOUrl = "tcp://127.0.0.1:9300", ELRARIOServerDecryptKey = null)]
    public class GateServer
    {
        [ELRARIOServerClientConnectedEvent] public event ClientIdHandler Connected;
        [ELRARIOServerClientDisconnectedEvent] public event ClientIdHandler Disconnected;
        [ELRARIOServerMessageEvent] public event ServerNoteHandler MessageArrived;
        [ELRARIOServerSendMessageEvent] public event ServerNoteHandler SendMessage;
        [ELRARIOServerAuthenticateEvent] public event CredentialsHandler Authenticate;

        [ELRARIOServerDecriptKey] public string DecryptKey { get; set; }

        public readonly BlockingCollection<string> Joined = new BlockingCollection<string>();

        public GateServer(string decryptKey)
        {
            DecryptKey = decryptKey;
            Connected += id => Joined.Add(id);
            Disconnected += id => { };
            MessageArrived += (id, note) => { };
            Authenticate += (id, user, password) => true;
        }
    }
}
