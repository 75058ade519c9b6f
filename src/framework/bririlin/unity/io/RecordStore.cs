using System;
using System.IO;
using System.Linq;

namespace bririlin.unity.io
{
	// Numbered stores of numbered records. Record r of store s is the file rs/<s><r as 3 digits>
	// (store 0 record 1 is rs/0001, store 1 record 22 is rs/1022). Records are written under
	// Application.persistentDataPath; a record not written there is read from what the game ships
	// under Application.streamingAssetsPath (the resource store, store 1).
	public class RecordStore
	{
		const string DIR = "rs";

		int store_;

		RecordStore(int store)
		{
			store_ = store;
		}

		static string WritePath(int store, int record)
		{
			return Path.Combine(PathKit.GetDataPath(), DIR, store + record.ToString("D3"));
		}

		static string ReadPath(int store, int record)
		{
			string path = WritePath(store, record);
			return File.Exists(path) ? path : Path.Combine(PathKit.GetStreamingPath(), DIR, store + record.ToString("D3"));
		}

		public static void CreateRecordStore()
		{
			Directory.CreateDirectory(Path.Combine(PathKit.GetDataPath(), DIR));
		}

		public static RecordStore OpenRecordStore(int store)
		{
			return new RecordStore(store);
		}

		public void CloseRecordStore() { }

		// Bytes a record costs beyond its data: none, a record is a file of its own.
		public static int GetRecordInfoSize() { return 0; }

		public int GetSizeAvailable()
		{
			CreateRecordStore();
			long free = new DriveInfo(Path.GetFullPath(PathKit.GetDataPath())).AvailableFreeSpace;
			return (int)Math.Min(free, int.MaxValue);
		}

		// Adds an empty record after the last one; size is the room the caller means to use.
		public int AddRecord(int size)
		{
			int record = GetNumRecords();
			CreateRecordStore();
			File.WriteAllBytes(WritePath(store_, record), new byte[0]);
			return record;
		}

		public int GetNumRecords()
		{
			string prefix = store_.ToString();
			int n = 0;
			foreach (string dir in new[] { PathKit.GetDataPath(), PathKit.GetStreamingPath() })
			{
				string d = Path.Combine(dir, DIR);
				if (!Directory.Exists(d)) continue;
				foreach (string f in Directory.GetFiles(d).Select(Path.GetFileName))
				{
					if (f.Length == prefix.Length + 3 && f.StartsWith(prefix) && int.TryParse(f.Substring(prefix.Length), out int r)) n = Math.Max(n, r + 1);
				}
			}
			return n;
		}

		public int GetRecordSize(int record) { return (int)new FileInfo(ReadPath(store_, record)).Length; }

		public byte[] ReadRecord(int record) { return ReadRecord(store_, record); }

		public static byte[] ReadRecord(int store, int record) { return File.ReadAllBytes(ReadPath(store, record)); }

		// The parts are written one after another as the record's data.
		public void WriteRecord(int record, params byte[][] parts) { WriteRecord(store_, record, parts); }

		public static void WriteRecord(int store, int record, params byte[][] parts)
		{
			CreateRecordStore();
			using (FileStream fs = new FileStream(WritePath(store, record), FileMode.Create))
			{
				foreach (byte[] p in parts) fs.Write(p, 0, p.Length);
			}
		}
	}
}
