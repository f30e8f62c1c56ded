/*
 * Stand-in for the activation server (see README): it always refuses. Every request on
 * http://127.0.0.1:PORT/ (8085 unless given, the address in the program's easettings.xml) is
 * answered "false", so ActivationWindow never activates.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LicenceServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Refusing every activation on http://127.0.0.1:" + port + "/");
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nContent-Length: 5\r\n" +
                "Connection: close\r\n\r\nfalse");
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader request = new StreamReader(stream, Encoding.ASCII);
                    while (!string.IsNullOrEmpty(request.ReadLine())) { }
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }
    }
}
