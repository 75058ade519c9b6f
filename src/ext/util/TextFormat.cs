namespace ext.util
{
	// A text layout format "size,dx,dy" (MyFormBase.LF) as a value: Graphics reads its string form.
	public class TextFormat
	{
		private readonly string format_;

		public TextFormat(string format)
		{
			format_ = format;
		}

		public static implicit operator TextFormat(string format)
		{
			return format == null ? null : new TextFormat(format);
		}

		public static implicit operator string(TextFormat format)
		{
			return format == null ? null : format.format_;
		}

		public override string ToString()
		{
			return format_;
		}
	}
}
