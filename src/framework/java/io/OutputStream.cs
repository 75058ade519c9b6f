namespace java.io
{
	public abstract class OutputStream
	{
		// Writes the low 8 bits of b.
		public abstract void Write(int b);

		public virtual void Write(byte[] b)
		{
			Write(b, 0, b.Length);
		}

		public virtual void Write(byte[] b, int off, int len)
		{
			for (int i = 0; i < len; i++) Write(b[off + i]);
		}

		public virtual void Flush() {}

		public virtual void Close() {}
	}
}
