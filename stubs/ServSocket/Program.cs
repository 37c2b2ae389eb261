// Stand-in for ServSocket.exe, the server CommonCS's socket client talks to: listens on this
// machine on the port given, writes each message a client sends up to "<EOF>" to the console and
// sends it back followed by "<EOL>".
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class ServSocket
{
    static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("ServSocket listening on {0}", listener.LocalEndpoint);
        while (true)
        {
            Socket client = listener.AcceptSocket();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(Socket client)
    {
        StringBuilder text = new StringBuilder();
        byte[] buffer = new byte[256];
        int read;
        try
        {
            while ((read = client.Receive(buffer)) > 0)
            {
                text.Append(Encoding.ASCII.GetString(buffer, 0, read));
                int end;
                while ((end = text.ToString().IndexOf("<EOF>")) > -1)
                {
                    string message = text.ToString(0, end + 5);
                    text.Remove(0, end + 5);
                    Console.WriteLine(message);
                    client.Send(Encoding.ASCII.GetBytes(message + "<EOL>"));
                }
            }
        }
        catch (SocketException)
        {
        }
        client.Close();
    }
}
