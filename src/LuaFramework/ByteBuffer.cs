using System.IO;

namespace LuaFramework
{
    /// <summary>
    /// Builds a message header; little-endian, as SocketClient reads and writes the rest of the frame.
    /// </summary>
    public class ByteBuffer
    {
        private MemoryStream stream = new MemoryStream();
        private BinaryWriter writer;

        public ByteBuffer()
        {
            writer = new BinaryWriter(stream);
        }

        public void WriteByte(byte v)
        {
            writer.Write(v);
        }

        public void WriteShort(ushort v)
        {
            writer.Write(v);
        }

        public void WriteInt(int v)
        {
            writer.Write(v);
        }

        public byte[] ToBytes()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }
}
