using System.Collections.Concurrent;
using ELRARIO.Attributes.CSSA;
using ELRARIO.Attributes.Data;

namespace ELRARIO.Tests.CSSA
{
    [ELRARIOData]
    public class Note
    {
        [ELRARIOProperty] public int Number;
        [ELRARIOProperty] public string Text { get; set; }
    }

    public delegate void ClientIdHandler(string clientId);
    public delegate void ServerNoteHandler(string clientId, Note note);
    public delegate Note ServerRequestHandler(string clientId, Note note);
    public delegate void NoteHandler(Note note);
    public delegate Note RequestHandler(Note note);
    public delegate void SignalHandler();

    /// <summary>A session server that records what reaches it and answers requests.</summary>
    [ELRARIOServer(ELRARIOServiceName = "Chat", ELRARIOUrl = "tcp://127.0.0.1:9200")]
    public class ChatServer
    {
        [ELRARIOServerClientConnectedEvent] public event ClientIdHandler Connected;
        [ELRARIOServerClientDisconnectedEvent] public event ClientIdHandler Disconnected;
        [ELRARIOServerMessageEvent] public event ServerNoteHandler MessageArrived;
        [ELRARIOServerRequestEvent] public event ServerRequestHandler RequestArrived;
        [ELRARIOServerSendMessageEvent] public event ServerNoteHandler SendMessage;
        [ELRARIOServerSendRequestEvent] public event ServerRequestHandler SendRequest;

        public readonly BlockingCollection<string> Joined = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Left = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();

        public ChatServer()
        {
            Connected += id => Joined.Add(id);
            Disconnected += id => Left.Add(id);
            MessageArrived += (id, note) => Messages.Add(id + ":" + note.Number + ":" + note.Text);
            // The answer is computed from the request.
            RequestArrived += (id, note) => new Note { Number = note.Number * 2, Text = note.Text.ToUpperInvariant() + "@" + id };
        }

        public void Send(string clientId, Note note) { SendMessage(clientId, note); }

        public Note Ask(string clientId, Note note) { return SendRequest(clientId, note); }
    }

    /// <summary>A session client that records what reaches it and answers requests.</summary>
    [ELRARIOClient(ELRARIOServiceName = "Chat", ELRARIOUrl = "tcp://127.0.0.1:9200")]
    public class ChatClient
    {
        [ELRARIOClientConnectionEstablishedEvent] public event SignalHandler Established;
        [ELRARIOClientConnectionLostEvent] public event SignalHandler Lost;
        [ELRARIOClientMessageEvent] public event NoteHandler MessageArrived;
        [ELRARIOClientRequestEvent] public event RequestHandler RequestArrived;
        [ELRARIOClientSendMessageEvent] public event NoteHandler SendMessage;
        [ELRARIOClientSendRequestEvent] public event RequestHandler SendRequest;

        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();

        public ChatClient()
        {
            Established += () => Events.Add("established");
            Lost += () => Events.Add("lost");
            MessageArrived += note => Messages.Add(note.Number + ":" + note.Text);
            RequestArrived += note => new Note { Number = note.Number + 1, Text = "re:" + note.Text };
        }

        public void Send(Note note) { SendMessage(note); }

        public Note Ask(Note note) { return SendRequest(note); }
    }
}
