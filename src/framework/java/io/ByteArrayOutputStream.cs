using System.IO;

namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		readonly MemoryStream buf_ = new MemoryStream();

		public override void Write(int b)
		{
			buf_.WriteByte((byte)b);
		}

		public override void Write(byte[] b, int off, int len)
		{
			buf_.Write(b, off, len);
		}

		public void Reset()
		{
			buf_.SetLength(0);
		}

		public byte[] ToByteArray()
		{
			return buf_.ToArray();
		}
	}
}
