// Stand-in for the game's server: listens on 127.0.0.1:PORT and sends every byte it receives back
// to the client that sent it. Usage: dotnet run --project stubs/GameServer -- PORT
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("GameServer stand-in listening on 127.0.0.1:" + args[0]);
while (true)
{
    TcpClient client = listener.AcceptTcpClient();
    _ = Task.Run(() =>
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            stream.CopyTo(stream);
        }
    });
}
