// Stand-in for the update server, which is not here: it answers every HTTP request with the
// version text it was given at start. The program reaches it through http_proxy:
// mono UpdateServer.exe "version: 6.4" 8079 & http_proxy=http://127.0.0.1:8079 mono SimpleSerial.exe
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UpdateStandIn
{
    public class UpdateServer
    {
        private readonly TcpListener listener;
        private readonly string versionText;

        public UpdateServer(string versionText, int port)
        {
            this.versionText = versionText;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader request = new StreamReader(stream, Encoding.ASCII);
                        while (request.ReadLine()?.Length > 0)
                        {
                        }
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                            + versionText.Length + "\r\n\r\n" + versionText);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (SocketException)
            {
            }
        }

        static void Main(string[] args)
        {
            new UpdateServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 8079);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
