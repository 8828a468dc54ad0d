/*
 * Opens a TCP connection asynchronously, frames each outgoing message as a length prefix, a header
 * and a payload, and splits the incoming byte stream back into messages. Each parsed message is
 * posted to MessageCenter as "Socket" with this client, the command and a LuaByteBuffer payload.
 * Reads run on callback threads: OnRead hands the received bytes to OnReceive, which appends them
 * to memStream and extracts every complete frame before the next read starts. Any failure closes
 * the client and posts an Exception or Disconnect code.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class SocketClient
{
	private const int CMD_GAME_DATA = 1039;
	/// <summary>
	/// Smallest body OnReceivedMessage accepts: a byte, two uint32 values and a ushort command,
	/// 1+4+4+2 = 11 bytes.
	/// </summary>
	private const int HEAD_BASE_LEN = 11;
	private const int MAX_READ = 8192;

	private TcpClient client;

	private NetworkStream outStream;

	/// <summary>
	/// Holds received bytes that do not yet form a full frame; reader reads from it.
	/// </summary>
	private MemoryStream memStream;

	private BinaryReader reader;

	public string iSocketAddress;

	public int iSocketPort;

	private byte[] byteBuffer = new byte[MAX_READ];

	public SocketClient()
	{
		this.iSocketAddress = string.Empty;
		this.memStream = new MemoryStream();
		this.reader = new BinaryReader(this.memStream);
	}

	~SocketClient()
	{
		this.Close();
		this.reader.Close();
		this.memStream.Close();
	}

	public void Connect(string addr, int port)
	{
		this.iSocketAddress = addr;
		this.iSocketPort = port;
		this.ReConnect();
	}

	/// <summary>
	/// Builds a new TcpClient from the stored address and port; a failed host parse only logs and
	/// posts no event.
	/// </summary>
	public void ReConnect()
	{
		try
		{
			IPAddress addr;
			if (!LuaFramework.Util.ParseIpFromHost(this.iSocketAddress, out addr))
			{
				LuaFramework.Util.LogError(string.Format("Parse ip from {0} failed", this.iSocketAddress));
				return;
			}
			this.client = new TcpClient(addr.AddressFamily)
			{
				SendTimeout = 10000,
				ReceiveTimeout = 10000,
				NoDelay = true
			};
			this.client.BeginConnect(addr, this.iSocketPort, new AsyncCallback(this.OnConnect), null);
		}
		catch (Exception ex)
		{
			this.OnDisconnected(Protocal.Exception, ex.Message);
		}
	}

	protected void PostMessage(int cmd, object buffer = null)
	{
		MessageCenter.Post("Socket", this, cmd, buffer);
	}

	private void OnConnect(IAsyncResult asr)
	{
		// Closed here while connecting: there is nothing to report.
		if (this.client == null)
		{
			return;
		}
		// Drops bytes left over from an earlier connection so framing starts fresh.
		this.memStream.SetLength(0L);
		try
		{
			this.client.EndConnect(asr);
			this.outStream = this.client.GetStream();
			this.client.GetStream().BeginRead(this.byteBuffer, 0, MAX_READ, new AsyncCallback(this.OnRead), null);
			this.PostMessage(Protocal.Connect, null);
		}
		catch (Exception ex)
		{
			this.OnDisconnected(Protocal.Exception, ex.Message);
		}
	}

	private void WriteMessage(byte[] message)
	{
		try
		{
			this.outStream.BeginWrite(message, 0, message.Length, new AsyncCallback(this.OnWrite), null);
		}
		catch (Exception ex)
		{
			this.OnDisconnected(Protocal.Exception, ex.Message);
		}
	}

	private void OnRead(IAsyncResult asr)
	{
		int bytesRead;
		// Closed here: Close ended the read, and there is nothing to report.
		if (this.client == null)
		{
			return;
		}
		try
		{
			lock (this.client.GetStream())
			{
				bytesRead = this.client.GetStream().EndRead(asr);
			}
			// EndRead returning 0 means the peer closed the connection.
			if (bytesRead < 1)
			{
				this.OnDisconnected(Protocal.Disconnect, "bytesRead < 1");
			}
			else
			{
				this.OnReceive(this.byteBuffer, bytesRead);
				lock (this.client.GetStream())
				{
					Array.Clear(this.byteBuffer, 0, this.byteBuffer.Length);
					this.client.GetStream().BeginRead(this.byteBuffer, 0, MAX_READ, new AsyncCallback(this.OnRead), null);
				}
			}
		}
		catch (Exception ex)
		{
			this.OnDisconnected(Protocal.Exception, ex.Message);
		}
	}

	private void OnDisconnected(int protocal, string msg)
	{
		// Closing first makes later OnConnect and OnRead callbacks see client as null and return
		// early.
		this.Close();
		this.PostMessage(protocal, null);
		LuaFramework.Util.LogError(msg);
	}

	private void OnWrite(IAsyncResult r)
	{
		try
		{
			this.outStream.EndWrite(r);
		}
		catch (Exception ex)
		{
			this.OnDisconnected(Protocal.Exception, ex.Message);
		}
	}

	private void OnReceive(byte[] bytes, int length)
	{
		// New bytes go after any partial frame kept from the last call; parsing then restarts from
		// the front.
		this.memStream.Seek(0L, SeekOrigin.End);
		this.memStream.Write(bytes, 0, length);
		this.memStream.Seek(0L, SeekOrigin.Begin);
		while (this.RemainingBytes() >= 4L)
		{
			// The length counts only the body, not these 4 prefix bytes.
			uint messageLength = this.reader.ReadUInt32();
			if (messageLength > (uint)int.MaxValue)
			{
				throw new InvalidDataException("Invalid message length: " + messageLength);
			}
			// Example: a prefix of 20 with 12 bytes after it rewinds the prefix, and all 16 bytes
			// wait for more data.
			if (this.RemainingBytes() < messageLength)
			{
				this.memStream.Position -= 4L;
				break;
			}
			MemoryStream memoryStream = new MemoryStream();
			BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
			binaryWriter.Write(this.reader.ReadBytes((int)messageLength));
			memoryStream.Seek(0L, SeekOrigin.Begin);
			this.OnReceivedMessage(memoryStream);
		}
		// Whatever follows the last complete frame, even a partial prefix, moves to the front of
		// memStream.
		byte[] rest = this.reader.ReadBytes((int)this.RemainingBytes());
		this.memStream.SetLength(0L);
		this.memStream.Write(rest, 0, rest.Length);
	}

	private long RemainingBytes()
	{
		return this.memStream.Length - this.memStream.Position;
	}

	private void OnReceivedMessage(MemoryStream ms)
	{
		// Shorter bodies are dropped without posting anything.
		if (ms.Length >= HEAD_BASE_LEN)
		{
			BinaryReader binaryReader = new BinaryReader(ms);
			// The first three header fields are skipped; only the command is used.
			binaryReader.ReadByte();
			binaryReader.ReadUInt32();
			binaryReader.ReadUInt32();
			int command = binaryReader.ReadUInt16();
			// For game data the real command follows as an int32, making the header 15 bytes.
			if (command == CMD_GAME_DATA)
			{
				command = binaryReader.ReadInt32();
			}
			LuaInterface.LuaByteBuffer buffer = new LuaInterface.LuaByteBuffer(binaryReader.ReadBytes((int)(ms.Length - ms.Position)));
			PostMessage(command, buffer);
		}
	}

	public void Close()
	{
		if (this.client != null)
		{
			// Clearing the field before closing lets in-flight callbacks detect the close.
			TcpClient tcpClient = this.client;
			this.client = null;
			tcpClient.Close();
		}
	}

	public void Send(ushort nCommand, LuaInterface.LuaByteBuffer msg, byte nTargetType, int nServerID = 0)
	{
		byte[] header;

		// Game-data form: target byte fixed at 4, int32 server id, zero, CMD_GAME_DATA, then the
		// real command as int32, 15 bytes, matching what OnReceivedMessage parses.
		if (nTargetType == (byte)NODE_TYPE.NODE_TYPE_GD)
		{
			LuaFramework.ByteBuffer byteBuffer = new LuaFramework.ByteBuffer();
			byteBuffer.WriteByte(4);
			byteBuffer.WriteInt(nServerID);
			byteBuffer.WriteInt(0);
			byteBuffer.WriteShort(CMD_GAME_DATA);
			byteBuffer.WriteInt(nCommand);
			header = byteBuffer.ToBytes();
		}
		else
		{
			// Plain form: target byte, server id cut to ushort, zeros and the ushort command, 11
			// bytes.
			LuaFramework.ByteBuffer byteBuffer = new LuaFramework.ByteBuffer();
			byteBuffer.WriteByte(nTargetType);
			byteBuffer.WriteShort((ushort)nServerID);
			byteBuffer.WriteShort(0);
			byteBuffer.WriteInt(0);
			byteBuffer.WriteShort(nCommand);
			header = byteBuffer.ToBytes();
		}

		// The prefix counts header plus payload, e.g. a 20-byte payload in plain form gives 31.
		byte[] lengthBytes = BitConverter.GetBytes(header.Length + msg.buffer.Length);
		// Prefix, header and payload go out as one buffer in a single write.
		this.WriteMessage(lengthBytes.Concat(header).Concat(msg.buffer).ToArray());
	}
}
