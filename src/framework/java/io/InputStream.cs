namespace java.io
{
	public abstract class InputStream
	{
		// Next byte 0..255, or -1 at the end.
		public abstract int Read();

		public virtual int Read(byte[] b, int off, int len)
		{
			if (len == 0) return 0;
			int n = 0;
			for (; n < len; n++) {
				int c = Read();
				if (c < 0) break;
				b[off + n] = (byte)c;
			}
			return n == 0 ? -1 : n;
		}

		public virtual long Skip(long n)
		{
			long skipped = 0;
			while (skipped < n && Read() >= 0) skipped++;
			return skipped;
		}

		public virtual int Available()
		{
			return 0;
		}

		public virtual void Close() {}
	}
}
