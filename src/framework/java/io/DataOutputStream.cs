namespace java.io
{
	public class DataOutputStream : OutputStream
	{
		readonly OutputStream out_;

		public DataOutputStream(OutputStream output)
		{
			out_ = output;
		}

		public override void Write(int b)
		{
			out_.Write(b);
		}

		public override void Write(byte[] b, int off, int len)
		{
			out_.Write(b, off, len);
		}

		public override void Flush()
		{
			out_.Flush();
		}

		public override void Close()
		{
			Flush();
			out_.Close();
		}
	}
}
