using System;

namespace bririlin.unity.util
{
	// The value is held XOR-ed with a per-instance random key.
	public class SecureInt
	{
		private readonly int key_ = Random.Shared.Next();
		private readonly int value_;

		public SecureInt() : this(0)
		{
		}

		public SecureInt(int value)
		{
			value_ = value ^ key_;
		}

		public int Get()
		{
			return value_ ^ key_;
		}

		public override string ToString()
		{
			return Get().ToString();
		}

		public static implicit operator SecureInt(int value) { return new SecureInt(value); }
		public static implicit operator int(SecureInt s) { return s.Get(); }
		public static SecureInt operator ++(SecureInt s) { return new SecureInt(s.Get() + 1); }
	}
}
