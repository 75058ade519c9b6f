using System;

namespace bririlin.unity.util
{
	// The characters are held XOR-ed with a per-instance random key.
	public class SecureString
	{
		private readonly char key_ = (char)Random.Shared.Next(1, 0x10000);
		private readonly char[] value_;

		public SecureString(string value)
		{
			value_ = value.ToCharArray();
			for (int i = 0; i < value_.Length; i++) value_[i] ^= key_;
		}

		public static SecureString ValueOf(string value)
		{
			return value == null ? null : new SecureString(value);
		}

		public static string ToString(SecureString s)
		{
			return s == null ? null : s.ToString();
		}

		public override string ToString()
		{
			char[] c = new char[value_.Length];
			for (int i = 0; i < c.Length; i++) c[i] = (char)(value_[i] ^ key_);
			return new string(c);
		}

		public override bool Equals(object o)
		{
			return o is SecureString s && s.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		public int Length()
		{
			return value_.Length;
		}

		public bool EndsWith(string s)
		{
			return ToString().EndsWith(s, StringComparison.Ordinal);
		}

		public static explicit operator string(SecureString s) { return ToString(s); }
	}
}
