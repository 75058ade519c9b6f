using System;
using java.io;

namespace bririlin.unity.util
{
	// A save block: nested blocks, ints, longs, strings and byte arrays, each section preceded by its count.
	// Loading keeps the defaults of entries the data does not hold (older saves).
	public class Property
	{
		public Property[] props;
		public int[] ints;
		public long[] lngs;
		public string[] strs;
		public byte[][] bins;

		public Property(Property[] p, int[] i, long[] l, string[] s, byte[][] b)
		{
			props = new Property[p.Length];
			for (int n = 0; n < p.Length; n++) props[n] = new Property(p[n].props, p[n].ints, p[n].lngs, p[n].strs, p[n].bins);
			ints = (int[])i.Clone();
			lngs = (long[])l.Clone();
			strs = (string[])s.Clone();
			bins = (byte[][])b.Clone();
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream ism = new ByteArrayInputStream(data);
			int n = StreamUtil.ReadInt(ism);
			for (int k = 0; k < n; k++) {
				byte[] b = StreamUtil.Read(ism, true);
				if (k < props.Length) props[k].Load(b);
			}
			n = StreamUtil.ReadInt(ism);
			for (int k = 0; k < n; k++) {
				int v = StreamUtil.ReadInt(ism);
				if (k < ints.Length) ints[k] = v;
			}
			n = StreamUtil.ReadInt(ism);
			for (int k = 0; k < n; k++) {
				long v = StreamUtil.ReadLong(ism);
				if (k < lngs.Length) lngs[k] = v;
			}
			n = StreamUtil.ReadInt(ism);
			for (int k = 0; k < n; k++) {
				string v = StreamUtil.ReadString(ism);
				if (k < strs.Length) strs[k] = v;
			}
			n = StreamUtil.ReadInt(ism);
			for (int k = 0; k < n; k++) {
				byte[] v = StreamUtil.Read(ism, true);
				if (k < bins.Length) bins[k] = v;
			}
		}

		public byte[] ToByteArray()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, props.Length);
			foreach (Property p in props) StreamUtil.Write(os, p.ToByteArray(), true);
			StreamUtil.WriteInt(os, ints.Length);
			foreach (int v in ints) StreamUtil.WriteInt(os, v);
			StreamUtil.WriteInt(os, lngs.Length);
			foreach (long v in lngs) StreamUtil.WriteLong(os, v);
			StreamUtil.WriteInt(os, strs.Length);
			foreach (string v in strs) StreamUtil.WriteString(os, v);
			StreamUtil.WriteInt(os, bins.Length);
			foreach (byte[] v in bins) StreamUtil.Write(os, v, true);
			return os.ToByteArray();
		}

		// Empties the byte arrays once written (as a load leaves them): a save after a save writes them as a load's would.
		public void DisposeBin()
		{
			for (int n = 0; n < bins.Length; n++) bins[n] = new byte[0];
		}
	}
}
