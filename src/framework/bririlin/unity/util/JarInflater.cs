using System.IO;
using System.IO.Compression;

namespace bririlin.unity.util
{
	public class JarInflater
	{
		private ZipArchive zip_;

		public JarInflater(byte[] data)
		{
			zip_ = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read);
		}

		public void Close()
		{
			zip_.Dispose();
		}

		public int GetSize(string name)
		{
			ZipArchiveEntry e = zip_.GetEntry(name);
			return e == null ? -1 : (int)e.Length;
		}

		public byte[] GetData(string name)
		{
			ZipArchiveEntry e = zip_.GetEntry(name);
			if (e == null) return null;
			using (Stream s = e.Open()) {
				MemoryStream ms = new MemoryStream((int)e.Length);
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}
	}
}
