using System.Collections.Generic;

namespace Assets.Scripts.prizenormal {
// 書いたバイトを貯め、範囲を切り出せる出力.
public class ByteListOutputStream : java.io.OutputStream {
	private readonly List<byte> buf_ = new List<byte>();

	public override void Write(int b)
	{
		buf_.Add((byte)b);
	}

	public int Size()
	{
		return buf_.Count;
	}

	public byte[] ToByteArray(int offset, int length)
	{
		return buf_.GetRange(offset, length).ToArray();
	}
}
}
