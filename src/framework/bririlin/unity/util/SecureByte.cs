using System;

namespace bririlin.unity.util
{
	// The value is held XOR-ed with a per-instance random key.
	public class SecureByte
	{
		private readonly sbyte key_ = (sbyte)Random.Shared.Next(256);
		private readonly sbyte value_;

		public SecureByte(sbyte value)
		{
			value_ = (sbyte)(value ^ key_);
		}

		public sbyte Get()
		{
			return (sbyte)(value_ ^ key_);
		}

		public static implicit operator SecureByte(sbyte value) { return new SecureByte(value); }
		public static implicit operator sbyte(SecureByte s) { return s.Get(); }
	}
}
