/*
 * Tests the socket client against a loopback listener and reads what it reports through the static
 * message queue. Each message is an args array holding the client, a command and, for data, a byte
 * buffer; Wait pumps the queue until enough messages have come. Frame builds the wire format by
 * hand. It holds a four-byte little-endian length that excludes itself, a one-byte field, two
 * four-byte fields, a two-byte command, an optional four-byte command, and then the body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LuaInterface;
using Xunit;

public class SocketTests : IDisposable
{
    readonly List<object[]> received = new List<object[]>();
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly SocketClient client = new SocketClient();

    public SocketTests()
    {
        MessageCenter.Register("Socket", new MessageFunc(args =>
        {
            // The queue is shared with every test's clients, so only messages from this instance's
            // client are kept.
            if (args[0] == client) received.Add(args);
        }));
        listener.Start();
    }

    public void Dispose()
    {
        client.Close();
        listener.Stop();
    }

    NetworkStream Connect()
    {
        client.Connect("localhost", ((IPEndPoint)listener.LocalEndpoint).Port);
        NetworkStream stream = listener.AcceptTcpClient().GetStream();
        // Takes the Connect notice first, so later waits count it as message 0.
        Wait(1);
        return stream;
    }

    /// <summary>Pumps the queue until count messages have come, and gives each one's command.</summary>
    int[] Wait(int count)
    {
        var clock = Stopwatch.StartNew();
        while (received.Count < count && clock.ElapsedMilliseconds < 5000)
        {
            MessageCenter.DealMessage();
            Thread.Sleep(10);
        }
        return received.Select(m => (int)m[1]).ToArray();
    }

    static byte[] Frame(ushort command, string body, int? realCommand = null)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(0);
        w.Write((byte)1);
        w.Write(0u);
        w.Write(0u);
        w.Write(command);
        if (realCommand.HasValue) w.Write(realCommand.Value);
        w.Write(Encoding.ASCII.GetBytes(body));
        byte[] frame = ms.ToArray();
        // Example: "split" makes a 20-byte frame, so the length field is 16.
        BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
        return frame;
    }

    string Payload(int index)
    {
        return Encoding.ASCII.GetString(((LuaByteBuffer)received[index][2]).buffer);
    }

    [Fact]
    public void FramesSplitOrJoinedGiveOneMessageEachAndTheGameDataCommandIsRemapped()
    {
        NetworkStream server = Connect();
        byte[] first = Frame(7, "split");
        // Six bytes cut the header in two, which checks that the client waits for the rest before
        // framing.
        server.Write(first, 0, 6);
        Thread.Sleep(100);
        server.Write(first, 6, first.Length - 6);
        byte[] joined = Frame(8, "a").Concat(Frame(1039, "real", 42)).ToArray();
        server.Write(joined, 0, joined.Length);
        // The frame with command 1039 and the extra field 42 is reported as command 42.
        Assert.Equal(new[] { Protocal.Connect, 7, 8, 42 }, Wait(4));
        Assert.Equal("split", Payload(1));
        Assert.Equal("real", Payload(3));
    }

    [Fact]
    public void SendWritesBothHeaderForms()
    {
        NetworkStream server = Connect();
        client.Send(7, new LuaByteBuffer(Encoding.ASCII.GetBytes("hi")), 1, 3);
        // With 39 the client writes the longer header: flag byte 4, command 1039, and then the 7
        // as a four-byte field.
        client.Send(7, new LuaByteBuffer(Encoding.ASCII.GetBytes("hi")), 39, 3);
        // 17 bytes for the first frame plus 21 for the second.
        var bytes = new byte[38];
        for (int n = 0; n < bytes.Length;) n += server.Read(bytes, n, bytes.Length - n);
        Assert.Equal("0D-00-00-00-01-03-00-00-00-00-00-00-00-07-00-68-69", BitConverter.ToString(bytes, 0, 17));
        Assert.Equal("11-00-00-00-04-03-00-00-00-00-00-00-00-0F-04-07-00-00-00-68-69", BitConverter.ToString(bytes, 17, 21));
    }

    [Fact]
    public void OversizeLengthGivesExceptionClosingPeerGivesDisconnectAndClosingHereGivesNothing()
    {
        NetworkStream server = Connect();
        server.Write(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0, 4);
        // A length field of 0xFFFFFFFF gives an Exception message after Connect.
        Assert.Equal(new[] { Protocal.Connect, Protocal.Exception }, Wait(2));
        received.Clear();
        server = Connect();
        server.Close();
        Assert.Equal(new[] { Protocal.Connect, Protocal.Disconnect }, Wait(2));
        received.Clear();
        Connect();
        client.Close();
        // Closing from this side posts no Disconnect. The sleep gives one a chance to arrive
        // before the queue is pumped.
        Thread.Sleep(200);
        MessageCenter.DealMessage();
        Assert.Equal(new[] { Protocal.Connect }, received.Select(m => (int)m[1]));
    }

    [Fact]
    public void MessageCenterRunsHandlersCallsAndTheLuaFallback()
    {
        var seen = new List<object>();
        MessageCenter.Register("Probe", new MessageFunc(args => seen.Add(args[0])));
        MessageCenter.Post("Probe", 1);
        MessageCenter.Call(new MessageFunc(args => seen.Add(args[0])), 2);
        // Posted and called messages stay queued until DealMessage runs them in order.
        Assert.Empty(seen);
        MessageCenter.DealMessage();
        Assert.Equal(new object[] { 1, 2 }, seen);

        Game.Lua("function Game.OnLuaProbeMessage(v) print('lua probe', v) end");
        // No C# handler is registered for LuaProbe, so each message goes to
        // Game.OnLuaProbeMessage. Both are queued ahead of Game.Lua's own console message, so they
        // run in its frame after the log is cleared.
        MessageCenter.Post("LuaProbe", 3);
        MessageCenter.Post("LuaProbe", 4);
        Assert.Equal(new[] { "lua probe\t3", "lua probe\t4" }, Game.Lua(""));
    }
}
