// Stand-in for the label scales, which are devices and are not rebuilt here. It listens on
// 127.0.0.1 only, prints what arrives and acknowledges it: CAS on TCP 20304, TM-x on TCP 4001,
// Shtrih-M on UDP 1111. It decodes nothing and holds no PLU data.
using System.Net;
using System.Net.Sockets;

var cas = new TcpListener(IPAddress.Loopback, 20304);
var tm = new TcpListener(IPAddress.Loopback, 4001);
var shtrih = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1111));
cas.Start();
tm.Start();
Console.WriteLine("Scale stand-in on 127.0.0.1: CAS tcp 20304, TM-x tcp 4001, Shtrih-M udp 1111");
_ = Task.Run(() => Serve(cas, Cas));
_ = Task.Run(() => Serve(tm, Tm));
while (true)
{
    var sender = new IPEndPoint(IPAddress.Any, 0);
    var datagram = shtrih.Receive(ref sender);
    Console.WriteLine($"SHTRIH {datagram.Length} {Convert.ToHexString(datagram)}");
    shtrih.Send(new byte[] { 0x06 }, 1, sender);
}

static void Serve(TcpListener listener, Action<NetworkStream> handle)
{
    while (true)
    {
        using var client = listener.AcceptTcpClient();
        try { handle(client.GetStream()); } catch (IOException) { }
    }
}

static void Cas(NetworkStream stream)
{
    var buffer = new byte[4096];
    int count;
    while ((count = stream.Read(buffer)) > 0)
    {
        Console.WriteLine($"CAS {count} {Convert.ToHexString(buffer, 0, count)}");
        stream.Write(new byte[] { 0x06 });
    }
}

static void Tm(NetworkStream stream)
{
    using var reader = new StreamReader(stream, System.Text.Encoding.ASCII);
    string record;
    while ((record = reader.ReadLine()) != null)
        Console.WriteLine($"TM {record}");
}
