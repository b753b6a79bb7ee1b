// Stand-in for SuperWebSocket and SuperSocket (not served here): the members SignUSBToken uses, handing
// on to websocket-sharp's server. A text frame raises NewMessageReceived, a binary frame NewDataReceived.
using System;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase
{
    public delegate void SessionHandler<TSession>(TSession session);

    public delegate void SessionHandler<TSession, TValue>(TSession session, TValue value);

    /// <summary>
    /// Only three reasons exist in this stub, and a session only ever closes as ServerClosing or
    /// ClientClosing, while SuperSocket's CloseReason also has others such as ServerShutdown,
    /// TimeOut and SocketError.
    /// </summary>
    public enum CloseReason { Unknown, ClientClosing, ServerClosing }
}

namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>Carries one websocket-sharp connection to its session and the server's events.</summary>
    internal class SessionBehavior : WebSocketSharp.Server.WebSocketBehavior
    {
        internal SuperWebSocket.WebSocketServer Server;
        private SuperWebSocket.WebSocketSession session;
        private bool closing;

        protected override void OnOpen()
        {
            session = new SuperWebSocket.WebSocketSession(this);
            Server.Raise(() => Server.OnConnected(session));
        }

        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            if (e.IsText)
                Server.Raise(() => Server.OnMessage(session, e.Data));
            else if (e.IsBinary)
                Server.Raise(() => Server.OnData(session, e.RawData));
        }

        protected override void OnClose(WebSocketSharp.CloseEventArgs e)
        {
            Server.Raise(() => Server.OnClosed(session, closing ? CloseReason.ServerClosing : CloseReason.ClientClosing));
        }

        internal void SendText(string text) { Send(text); }

        internal void CloseSocket()
        {
            closing = true;
            Context.WebSocket.CloseAsync();
        }
    }
}

namespace SuperWebSocket
{
    public class WebSocketSession
    {
        private readonly SessionBehavior connection;

        internal WebSocketSession(SessionBehavior connection) { this.connection = connection; }

        public void Send(string message) { connection.SendText(message); }

        public void Close() { connection.CloseSocket(); }
    }

    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer server;

        public event SessionHandler<WebSocketSession> NewSessionConnected;
        public event SessionHandler<WebSocketSession, string> NewMessageReceived;
        public event SessionHandler<WebSocketSession, byte[]> NewDataReceived;
        public event SessionHandler<WebSocketSession, CloseReason> SessionClosed;

        public bool Setup(int port)
        {
            server = new WebSocketSharp.Server.WebSocketServer(port);
            server.AddWebSocketService<SessionBehavior>("/", () => new SessionBehavior { Server = this });
            // Setup always gives true in this stub and binds nothing, since the port is first
            // opened in Start, while SuperSocket's Setup returns false when its setup fails.
            return true;
        }

        public bool Start()
        {
            server.Start();
            return server.IsListening;
        }

        internal void OnConnected(WebSocketSession s) { NewSessionConnected?.Invoke(s); }
        internal void OnMessage(WebSocketSession s, string v) { NewMessageReceived?.Invoke(s, v); }
        internal void OnData(WebSocketSession s, byte[] v) { NewDataReceived?.Invoke(s, v); }
        internal void OnClosed(WebSocketSession s, CloseReason r) { SessionClosed?.Invoke(s, r); }

        /// <summary>A handler that throws ends only its own message, as with the real server.</summary>
        internal void Raise(Action handler)
        {
            try { handler(); }
            catch (Exception ex) { Console.Error.WriteLine(ex); }
        }
    }
}
