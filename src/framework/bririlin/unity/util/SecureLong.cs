using System;

namespace bririlin.unity.util
{
	// The value is held XOR-ed with a per-instance random key.
	public class SecureLong
	{
		private readonly long key_ = Random.Shared.NextInt64();
		private readonly long value_;

		public SecureLong(long value)
		{
			value_ = value ^ key_;
		}

		public long Get()
		{
			return value_ ^ key_;
		}

		public static implicit operator SecureLong(long value) { return new SecureLong(value); }
		public static implicit operator long(SecureLong s) { return s.Get(); }
	}
}
