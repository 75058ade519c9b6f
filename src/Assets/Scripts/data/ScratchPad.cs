using System.IO;

namespace Assets.Scripts.data {
//================================================================
/**
 * 端末のスクラッチパッド（番号ごとのファイル, Application.persistentDataPath）.
 */
public static class ScratchPad {
	private static string GetPath(int sp)
	{
		return Path.Combine(bririlin.unity.io.PathKit.GetDataPath(), "scratchpad" + sp + ".bin");
	}

	public static int GetSPSize(int sp)
	{
		string path = GetPath(sp);
		return File.Exists(path) ? (int)new FileInfo(path).Length : 0;
	}

	public static byte[] ReadByteArray(int sp, int offset, int size)
	{
		byte[] ret = new byte[size];
		using (FileStream fs = new FileStream(GetPath(sp), FileMode.Open, FileAccess.Read)) {
			fs.Seek(offset, SeekOrigin.Begin);
			int pos = 0;
			int n;
			while (pos < size && (n = fs.Read(ret, pos, size - pos)) > 0)
				pos += n;
		}
		return ret;
	}

	public static void WriteByteArray(int sp, int offset, byte[] data)
	{
		Directory.CreateDirectory(bririlin.unity.io.PathKit.GetDataPath());
		using (FileStream fs = new FileStream(GetPath(sp), FileMode.OpenOrCreate, FileAccess.Write)) {
			fs.Seek(offset, SeekOrigin.Begin);
			fs.Write(data, 0, data.Length);
		}
	}
}
}
