using System;

namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		readonly byte[] buf_;
		int pos_;

		public ByteArrayInputStream(byte[] buf)
		{
			buf_ = buf;
		}

		public override int Read()
		{
			return pos_ < buf_.Length ? buf_[pos_++] : -1;
		}

		public override int Read(byte[] b, int off, int len)
		{
			if (pos_ >= buf_.Length) return -1;
			int n = Math.Min(len, buf_.Length - pos_);
			Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

		public override long Skip(long n)
		{
			long k = Math.Max(0L, Math.Min(n, buf_.Length - pos_));
			pos_ += (int)k;
			return k;
		}

		public override int Available()
		{
			return buf_.Length - pos_;
		}
	}
}
