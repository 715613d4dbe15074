/*
 * Runs a TCP server on SocketAsyncEventArgs, reusing one accept args for every accept. Each
 * accepted socket gets receive args (pooled or newly made), a Token and an entry in
 * SABITLER._sockets keyed by a fresh GUID. Received bytes go to the Token, which processes them
 * once the socket has nothing waiting. Zero bytes, a socket error or an exception close the
 * connection: the registry entry is removed under the same lock used to add it, the Token is
 * disposed and the args go back to the pool.
 */
using System;
using System.Net;
using System.Net.Sockets;
using SocketAsyncServer.dormelia;

namespace SocketAsyncServer
{
    /// <summary>
    /// Accepts device connections and receives their data with SocketAsyncEventArgs. Each
    /// connection has a Token and an entry in SABITLER._sockets until it is closed.
    /// </summary>
    internal sealed class SocketListener
    {
        private Socket listenSocket;
        private int bufferSize;
        private MesajYonetimi mesajYonetimi;
        // Receive args are made as connections come and are reused after a close.
        private SocketAsyncEventArgsPool readWritePool;

        /// <summary>
        /// numConnections only sizes the pool. When Pop gives null, ProcessAccept makes new args,
        /// so connections are not refused.
        /// </summary>
        internal SocketListener(int numConnections, int bufferSize, MesajYonetimi mesajYonetimi)
        {
            this.bufferSize = bufferSize;
            this.mesajYonetimi = mesajYonetimi;
            this.readWritePool = new SocketAsyncEventArgsPool(numConnections);
        }

        internal void Start(string address, int port)
        {
            IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Parse(address), port);
            listenSocket = new Socket(localEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            listenSocket.Bind(localEndPoint);
            listenSocket.Listen(100);
            StartAccept(null);
        }

        private void StartAccept(SocketAsyncEventArgs acceptEventArg)
        {
            if (acceptEventArg == null)
            {
                acceptEventArg = new SocketAsyncEventArgs();
                acceptEventArg.Completed += OnIOCompleted;
            }
            else
            {
                // A reused args still holds the last accepted, connected socket, which AcceptAsync
                // does not accept.
                acceptEventArg.AcceptSocket = null;
            }
            // False means the accept finished at once and Completed will not fire, so the result
            // is processed here.
            if (!listenSocket.AcceptAsync(acceptEventArg))
            {
                ProcessAccept(acceptEventArg);
            }
        }

        private void OnIOCompleted(object sender, SocketAsyncEventArgs e)
        {
            ProcessData islem;
            // Accept and receive args share this handler; every completion that is not an accept
            // is treated as a receive.
            if (e.LastOperation == SocketAsyncOperation.Accept)
                islem = ProcessAccept;
            else
                islem = ProcessReceive;
            islem(e);
        }

        private void ProcessAccept(SocketAsyncEventArgs e)
        {
            Socket s = e.AcceptSocket;
            if (e.SocketError == SocketError.Success)
            {
                try
                {
                    SocketAsyncEventArgs readEventArgs = readWritePool.Pop();
                    if (readEventArgs == null)
                    {
                        readEventArgs = new SocketAsyncEventArgs();
                        // New args get their own buffer and handler once; pooled args keep both
                        // from when they were made.
                        readEventArgs.SetBuffer(new byte[bufferSize], 0, bufferSize);
                        readEventArgs.Completed += OnIOCompleted;
                    }
                    // The GID links the Token to its registry entry; CloseClientSocket removes the
                    // entry by it.
                    string gid = Guid.NewGuid().ToString();
                    readEventArgs.UserToken = new Token(s, bufferSize, gid, mesajYonetimi);
                    lock (SABITLER._sockets)
                    {
                        SABITLER._sockets.Add(new GelenSocketInfo
                        {
                            GID = gid,
                            SOCKET = s,
                            SOCKET_IP = SABITLER.onlyGetIPString(s.RemoteEndPoint.ToString()),
                            ENDPOINT = s.RemoteEndPoint,
                            OLUSTURULMA_TARIHI = DateTime.Now,
                            _SocketAsyncEventArgs = readEventArgs
                        });
                    }
                    if (!s.ReceiveAsync(readEventArgs))
                    {
                        ProcessReceive(readEventArgs);
                    }
                }
                catch (Exception ex)
                {
                    logYonetimi.logYaz("Baglanti kabul edilemedi: " + ex.Message);
                }
            }
            StartAccept(e);
        }

        /// <summary>
        /// Collects the received bytes; when nothing more waits on the socket the message is
        /// complete and the token processes it.
        /// </summary>
        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            Token token = e.UserToken as Token;
            try
            {
                // The loop handles receives that complete at once. A null token, a socket error or
                // zero bytes (the peer closed) leaves the loop and closes the connection below.
                while (token != null && e.BytesTransferred > 0 && e.SocketError == SocketError.Success)
                {
                    token.SetData(e);
                    // The message counts as complete when Available reads zero at this moment;
                    // bytes already waiting are appended on the next turn first.
                    if (token.Connection.Available == 0)
                    {
                        token.ProcessData(e);
                    }
                    // True means Completed will call ProcessReceive later, so this call returns
                    // without closing.
                    if (token.Connection.ReceiveAsync(e))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // The token closed the socket (unknown device) or the peer went away.
            }
            CloseClientSocket(e);
        }

        private void CloseClientSocket(SocketAsyncEventArgs e)
        {
            Token token = e.UserToken as Token;
            // A null token means these args were already closed; returning here keeps them from
            // being pushed to the pool twice.
            if (token == null)
            {
                return;
            }
            // Cleared first so a later call for the same args stops at the null check.
            e.UserToken = null;
            lock (SABITLER._sockets)
            {
                SABITLER._sockets.RemoveAll(x => x.GID == token.Gid);
            }
            token.Dispose();
            readWritePool.Push(e);
        }
    }
}
