/*
 * Delegate type for a method that takes one SocketAsyncEventArgs and returns nothing.
 */
using System.Net.Sockets;

namespace SocketAsyncServer
{
    internal delegate void ProcessData(SocketAsyncEventArgs args);
}
