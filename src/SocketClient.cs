using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class SocketClient
{
	private const int CMD_GAME_DATA = 1039;
	private const int HEAD_BASE_LEN = 11;
	private const int MAX_READ = 8192;

	private TcpClient client;

	private NetworkStream outStream;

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
		MessageCenter.Post("Socket", new object[]
		{
			this,
			cmd,
			buffer
		});
	}

	private void OnConnect(IAsyncResult asr)
	{
		// Closed here while connecting: there is nothing to report.
		if (this.client == null)
		{
			return;
		}
		this.memStream.SetLength(0L);
		try
		{
			this.client.EndConnect(asr);
			this.outStream = this.client.GetStream();
			this.client.GetStream().BeginRead(this.byteBuffer, 0, 8192, new AsyncCallback(this.OnRead), null);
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
		int num;
		// Closed here: Close ended the read, and there is nothing to report.
		if (this.client == null)
		{
			return;
		}
		try
		{
			lock (this.client.GetStream())
			{
				num = this.client.GetStream().EndRead(asr);
			}
			if (num < 1)
			{
				this.OnDisconnected(Protocal.Disconnect, "bytesRead < 1");
			}
			else
			{
				this.OnReceive(this.byteBuffer, num);
				lock (this.client.GetStream())
				{
					Array.Clear(this.byteBuffer, 0, this.byteBuffer.Length);
					this.client.GetStream().BeginRead(this.byteBuffer, 0, 8192, new AsyncCallback(this.OnRead), null);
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
		this.memStream.Seek(0L, SeekOrigin.End);
		this.memStream.Write(bytes, 0, length);
		this.memStream.Seek(0L, SeekOrigin.Begin);
		while (this.RemainingBytes() >= 4L)
		{
			uint num = this.reader.ReadUInt32();
			if (num > (uint)int.MaxValue)
			{
				throw new InvalidDataException("Invalid message length: " + num);
			}
			if (this.RemainingBytes() < (long)num)
			{
				this.memStream.Position -= 4L;
				break;
			}
			MemoryStream memoryStream = new MemoryStream();
			BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
			binaryWriter.Write(this.reader.ReadBytes((int)num));
			memoryStream.Seek(0L, SeekOrigin.Begin);
			this.OnReceivedMessage(memoryStream);
		}
		byte[] array = this.reader.ReadBytes((int)this.RemainingBytes());
		this.memStream.SetLength(0L);
		this.memStream.Write(array, 0, array.Length);
	}

	private long RemainingBytes()
	{
		return this.memStream.Length - this.memStream.Position;
	}

	private void OnReceivedMessage(MemoryStream ms)
	{
		if (ms.Length >= 11L)
		{
			BinaryReader binaryReader = new BinaryReader(ms);
			binaryReader.ReadByte();
			binaryReader.ReadUInt32();
			binaryReader.ReadUInt32();
			int num = (int)binaryReader.ReadUInt16();
			if (num == CMD_GAME_DATA)
			{
				num = binaryReader.ReadInt32();
			}
			LuaInterface.LuaByteBuffer buffer = new LuaInterface.LuaByteBuffer(binaryReader.ReadBytes((int)(ms.Length - ms.Position)));
			PostMessage(num, buffer);
		}
	}

	public void Close()
	{
		if (this.client != null)
		{
			TcpClient tcpClient = this.client;
			this.client = null;
			tcpClient.Close();
		}
	}

	public void Send(ushort nCommand, LuaInterface.LuaByteBuffer msg, byte nTargetType, int nServerID = 0)
	{
		byte[] array;

		if (nTargetType == 39)
		{
			LuaFramework.ByteBuffer byteBuffer = new LuaFramework.ByteBuffer();
			byteBuffer.WriteByte(4);
			byteBuffer.WriteInt(nServerID);
			byteBuffer.WriteInt(0);
			byteBuffer.WriteShort(CMD_GAME_DATA);
			byteBuffer.WriteInt((int)nCommand);
			array = byteBuffer.ToBytes();
		}
		else
		{
			LuaFramework.ByteBuffer byteBuffer2 = new LuaFramework.ByteBuffer();
			byteBuffer2.WriteByte(nTargetType);
			byteBuffer2.WriteShort((ushort)nServerID);
			byteBuffer2.WriteShort(0);
			byteBuffer2.WriteInt(0);
			byteBuffer2.WriteShort(nCommand);
			array = byteBuffer2.ToBytes();
		}

		byte[] lengthBytes = BitConverter.GetBytes(array.Length + msg.buffer.Length);
		byte[] array2 = System.Linq.Enumerable.ToArray<byte>(System.Linq.Enumerable.Concat<byte>(System.Linq.Enumerable.Concat<byte>(lengthBytes, array), msg.buffer));
		this.WriteMessage(array2);
	}
}
