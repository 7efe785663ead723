// Stands in for the program's update server, which can't be had. Started with a port and the lines
// to serve, each in the form type|version|link that MainWindow.CheckForUpdates reads, it answers
// every GET with those lines, one a line, whatever the address: so a request sent to it as to a
// proxy, with the absolute address in the request line, gets them too.
using System.Net.Sockets;
using System.Text;

if (args.Length == 0 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("Usage: UpdateServer <port> [\"type|version|link\" ...]");
    return 1;
}

byte[] body = Encoding.UTF8.GetBytes(string.Concat(args.Skip(1).Select(line => line + "\n")));
TcpListener listener = TcpListener.Create(port);
listener.Start();
Console.WriteLine("Serving " + (args.Length - 1) + " lines on port " + port + ".");

while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Answer(client));
}

/// <summary>
/// Reads the request's head and answers it, then closes the connection.
/// </summary>
async Task Answer (TcpClient client)
{
    using (client)
    {
        NetworkStream stream = client.GetStream();
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string request = await reader.ReadLineAsync();
        if (request == null)
        {
            return;
        }
        while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
        {
        }

        bool get = request.StartsWith("GET ");
        string head = (get ? "HTTP/1.1 200 OK" : "HTTP/1.1 405 Method Not Allowed") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + (get ? body.Length : 0) + "\r\nConnection: close\r\n\r\n";
        await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
        if (get)
        {
            await stream.WriteAsync(body);
        }
        Console.WriteLine(request);
    }
}
