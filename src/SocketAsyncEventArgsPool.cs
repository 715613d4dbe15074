/*
 * Keeps reusable SocketAsyncEventArgs objects on a stack so callers can take one with Pop and give
 * it back with Push. Both methods lock the same stack, so several threads can call them at once.
 */
using System;
using System.Net.Sockets;


namespace SocketAsyncServer
{
    internal sealed class SocketAsyncEventArgsPool
    {
        System.Collections.Generic.Stack<System.Net.Sockets.SocketAsyncEventArgs> pool;
        internal SocketAsyncEventArgsPool(int capacity)
        {
            this.pool = new System.Collections.Generic.Stack<System.Net.Sockets.SocketAsyncEventArgs>(capacity);
        }
        internal SocketAsyncEventArgs Pop()
        {
            lock (this.pool)
            {
                // An empty pool returns null instead of throwing, so callers must check the result
                // before using it.
                if (this.pool.Count > 0)
                    return this.pool.Pop();
                else
                    return null;
            }
        }
        internal void Push(SocketAsyncEventArgs item)
        {
            if (item == null)
                throw new System.ArgumentNullException("Items added to a SocketAsyncEventArgsPool cannot be null");

            lock (this.pool)
                this.pool.Push(item);
        }
    }
}
