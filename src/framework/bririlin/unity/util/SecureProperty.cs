using System;

namespace bririlin.unity.util
{
	// A Property whose values are held obscured in memory; its bytes are those of a Property.
	public class SecureProperty
	{
		public SecureProperty[] props;
		public SecureInt[] ints;
		public SecureLong[] lngs;
		public SecureString[] strs;
		public byte[][] bins;

		public SecureProperty(SecureProperty[] p, int[] i, long[] l, string[] s, byte[][] b)
		{
			Set(new Property(Array.ConvertAll(p, x => x.ToProperty()), i, l, s, b));
		}

		private void Set(Property p)
		{
			props = Array.ConvertAll(p.props, x => new SecureProperty(x));
			ints = Array.ConvertAll(p.ints, v => new SecureInt(v));
			lngs = Array.ConvertAll(p.lngs, v => new SecureLong(v));
			strs = Array.ConvertAll(p.strs, v => SecureString.ValueOf(v));
			bins = p.bins;
		}

		private SecureProperty(Property p)
		{
			Set(p);
		}

		private Property ToProperty()
		{
			return new Property(Array.ConvertAll(props, x => x.ToProperty()), Array.ConvertAll(ints, v => v.Get()),
				Array.ConvertAll(lngs, v => v.Get()), Array.ConvertAll(strs, v => SecureString.ToString(v)), bins);
		}

		public void Load(byte[] data)
		{
			Property p = ToProperty();
			p.Load(data);
			Set(p);
		}

		public byte[] ToByteArray()
		{
			return ToProperty().ToByteArray();
		}
	}
}
