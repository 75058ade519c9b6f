using System;
using System.IO;
using System.Text;
using java.io;

namespace bririlin.unity.util
{
	public static class StreamUtil
	{
		private static int ReadU8(InputStream ism)
		{
			int b = ism.Read();
			if (b < 0) throw new EndOfStreamException();
			return b;
		}

		private static long ReadBits(InputStream ism, int bytes)
		{
			long v = 0;
			for (int i = 0; i < bytes; i++) v = (v << 8) | (uint)ReadU8(ism);
			return v;
		}

		private static void WriteBits(OutputStream os, long v, int bytes)
		{
			for (int i = bytes - 1; i >= 0; i--) os.Write((int)(v >> (i * 8)) & 0xff);
		}

		public static bool ReadBoolean(InputStream ism) { return ReadU8(ism) != 0; }
		public static sbyte ReadByte(InputStream ism) { return (sbyte)ReadU8(ism); }
		public static short ReadShort(InputStream ism) { return (short)ReadBits(ism, 2); }
		public static int ReadInt(InputStream ism) { return (int)ReadBits(ism, 4); }
		public static long ReadLong(InputStream ism) { return ReadBits(ism, 8); }
		public static float ReadFloat(InputStream ism) { return BitConverter.Int32BitsToSingle(ReadInt(ism)); }

		public static void WriteBoolean(OutputStream os, bool v) { os.Write(v ? 1 : 0); }
		public static void WriteByte(OutputStream os, int v) { os.Write(v & 0xff); }
		public static void WriteShort(OutputStream os, int v) { WriteBits(os, v, 2); }
		public static void WriteInt(OutputStream os, int v) { WriteBits(os, v, 4); }
		public static void WriteLong(OutputStream os, long v) { WriteBits(os, v, 8); }
		public static void WriteFloat(OutputStream os, float v) { WriteInt(os, BitConverter.SingleToInt32Bits(v)); }

		public static string ReadString(InputStream ism)
		{
			byte[] b = Read(ism, true);
			return b == null ? null : Encoding.UTF8.GetString(b);
		}

		public static void WriteString(OutputStream os, string s)
		{
			Write(os, s == null ? null : Encoding.UTF8.GetBytes(s), true);
		}

		// withLength: a length (-1 for null) precedes the bytes; otherwise the rest of the stream is read.
		public static byte[] Read(InputStream ism, bool withLength)
		{
			if (!withLength) {
				MemoryStream ms = new MemoryStream();
				for (int b; (b = ism.Read()) >= 0; ) ms.WriteByte((byte)b);
				return ms.ToArray();
			}
			int len = ReadInt(ism);
			if (len < 0) return null;
			byte[] data = new byte[len];
			for (int pos = 0; pos < len; ) {
				int n = ism.Read(data, pos, len - pos);
				if (n <= 0) throw new EndOfStreamException();
				pos += n;
			}
			return data;
		}

		public static void Write(OutputStream os, byte[] data)
		{
			os.Write(data, 0, data.Length);
		}

		public static void Write(OutputStream os, byte[] data, bool withLength)
		{
			if (withLength) WriteInt(os, data == null ? -1 : data.Length);
			if (data != null) Write(os, data);
		}
	}
}
