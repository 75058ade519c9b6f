public static class TypeConvertUtil
{
	public static byte[] intToBytes(int value, bool littleEndian)
	{
		byte[] b = new byte[4];
		for (int i = 0; i < 4; i++)
		{
			b[littleEndian ? i : 3 - i] = (byte)(value >> (8 * i));
		}
		return b;
	}

	public static byte[] shortToBytes(short value, bool littleEndian)
	{
		byte[] b = new byte[2];
		b[littleEndian ? 0 : 1] = (byte)value;
		b[littleEndian ? 1 : 0] = (byte)(value >> 8);
		return b;
	}
}
