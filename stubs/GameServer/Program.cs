// Plain stand-in for the game's server: listens on the port given as its argument (default 8899)
// on both loopback families and echoes every byte it receives back to that client.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

int port = args.Length > 0 ? int.Parse(args[0]) : 8899;
TcpListener listener = TcpListener.Create(port);
listener.Start();
Console.WriteLine("echo server on port " + port);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    _ = Task.Run(() =>
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            var buffer = new byte[8192];
            int count;
            try
            {
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, count);
                }
            }
            catch (IOException)
            {
            }
        }
    });
}
