/*
 * A WebClient that gives every request a 1,200,000 ms (20-minute) timeout instead of the default.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SocketAsyncServer
{
    public class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            w.Timeout = 1200000;
            return w;
        }
    }
}
