// The listening loop of the TCP stand-ins: each connection is served on its own thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Hosts
{
    public abstract class TcpHost
    {
        private readonly TcpListener listener;

        protected TcpHost(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        protected abstract void serve(TcpClient client);
    }
}
