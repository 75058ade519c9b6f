/*
 * Copies a bundled "HighLevelPlayer" save blob from streaming assets into local storage once, and
 * lets the game read the save data back. FirstTimeCopyStorage is a coroutine that reads the blob,
 * using WWW on Android and a FileStream elsewhere. It then passes the bytes to
 * ChangeStreamDownloadToStorge, which unpacks them into RecordStore records, sysSave_ summary
 * fields or ScratchPad arrays. The shared static IsCreateRecordStoreOK flag tells the coroutine
 * whether record-store creation has finished. GetStreamStorge reads a stored record file back for
 * ScratchPad.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.io;
using main;
using java.lang;

namespace Assets.Scripts.data
{
	class MonkeyForBanhao
	{
		/// <summary>
		/// Gates the whole copy in FirstTimeCopyStorage; while false, the coroutine only yields
		/// once and does nothing.
		/// </summary>
		private static bool USEBANHAO = false;
		private static MonkeyForBanhao instance = null;

		/// <summary>
		/// Stored under the PlayerPrefs key "BanHaoStorage1" after a successful copy. The copy runs
		/// again whenever the stored value differs, so changing this number makes every install
		/// copy again.
		/// </summary>
		public static int banhaogaojizhanghaoNum = 3;

		/**
		 * 标识位，用于判断recordStore创建是否成功
		 * 一开始置为false，FirstTimeCopyStorage调用前查看
		 * 直到LocalData.CreateRecordStore()函数返回后置true
		 * 这样下个函数就可以继续往下执行了
		* */
		public static bool IsCreateRecordStoreOK = false;

		public static MonkeyForBanhao GetInstance()
		{
			if(instance == null)
			{
				instance = new MonkeyForBanhao();
			}
			return instance;
		}

		/// <summary>
		/// 从StreamingAsset拷贝出一份下传文件，如果检测到数据已经改了
		/// </summary>
		public IEnumerator FirstTimeCopyStorage()
		{
			if(USEBANHAO && PlayerPrefs.GetInt("BanHaoStorage1") != banhaogaojizhanghaoNum)
			{
				byte[] bytes = null;
				string path = PathKit.GetStreamingPathByExt("HighLevelPlayer", string.Empty);
				WWW www = null;
				if(Application.platform == RuntimePlatform.Android)
				{
					www = new WWW (path);
					yield return www;
					bytes = www.bytes;
				}else if(File.Exists(path))
				{
					FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
					bytes = new byte[fs.Length];
					fs.Read(bytes, 0, (int)fs.Length);
					fs.Close();
				}

				// Yields a single frame while the flag is false and does not check it again
				// afterwards.
				if(!IsCreateRecordStoreOK)
				{
					yield return null;
				}
				if(bytes != null && bytes.Length > 0)
				{
					ChangeStreamDownloadToStorge(bytes);
					// The marker is set only after non-empty bytes were unpacked, so a missing or
					// empty blob is retried on the next launch.
					PlayerPrefs.SetInt("BanHaoStorage1", banhaogaojizhanghaoNum);
				}
			}
			yield return null;
		}

		/**
		 * 由封包流的stream流的方案变量拿出来的原始skin数据进行进行保存
		 * 方法中加一层目录防止崩溃
		* */
		public static void SaveStreamDownloadData(byte[] recv_)
		{
			string path = IApplication.GetCurrentApp().GetDataPath() + "/HighLevelPlayer";
			PathKit.CreateDirIfNotExists(path);
			// FileMode.Create truncates any existing file, so the file ends up holding exactly
			// recv_.
			FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
			BinaryWriter binaryWriter = new BinaryWriter(fileStream);
			binaryWriter.Flush();
			binaryWriter.BaseStream.Seek(0, SeekOrigin.Begin);																//写入指针方位
			binaryWriter.Write(recv_);
			binaryWriter.Close();
		}

		/// <summary>
		/// 仿照客户端evt_sync_blob_res的处理方式
		/// 先创建目录，防止崩溃，然后再写入rs数据
		/// </summary>
		/// <param name="recv_">Recv.</param>
		public static void ChangeStreamDownloadToStorge(byte[] recv_)
		{
			string path1 = IApplication.GetCurrentApp().GetDataPath() + "/";
			PathKit.CreateDirIfNotExists(path1);
			PathKit.CreateDirIfNotExists(IApplication.GetCurrentApp().GetDataPath() + "/rs/");
			AppData app = AppData.GetInstance();

			java.io.ByteArrayInputStream bais = new java.io.ByteArrayInputStream(recv_);
			byte[] readBytes = null;
			// The header is 4 skipped bytes, then one byte each for type, slot and record id.
			// recordId chooses the branch: 0 or more writes one record, -1 writes every record,
			// and -2 writes two ScratchPad arrays.
			bais.Skip(4);
			int type = StreamUtil.ReadByte(bais);
			int slotId = StreamUtil.ReadByte(bais);
			int recordId = StreamUtil.ReadByte(bais);
			if(recordId >= 0)
			{
				readBytes = StreamUtil.Read(bais, true);
				RecordStore.WriteRecord(0, 1, readBytes);

				try
				{
					Property property = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
					property.Load(readBytes);
					// Packs three ints into one value. For example, 2, 5 and 7 give 2*10000 +
					// 5*100 + 7 = 20507.
					app.sysSave_.ints[6] = property.ints[1] * 100 * 100 + property.ints[2] * 100 + property.ints[3];
					app.sysSave_.strs[4] = JString.ValueOf(property.lngs[0]);
					app.sysSave_.strs[2] = property.strs[0];

					app.SaveSystem();
				}
				catch (System.Exception)
				{
				}
			}
			else if(recordId == -1)
			{
				RecordStore rss = null;
				try
				{
					rss = RecordStore.OpenRecordStore(0);
					// The loop count comes from the records already in the store, so the blob must
					// hold that many arrays in order.
					int recordNum = rss.GetNumRecords();											//创建RecordStore，默认创建了3个rs_000*

					for(int i = 0; i < recordNum; i++)
					{
						readBytes = StreamUtil.Read(bais, true);
						rss.WriteRecord(i, readBytes);

						if(i == 0)
							continue;

						// Record 0 is stored but not summarised. A parse failure in one record is
						// swallowed, so the remaining records are still written.
						try
						{
							Property property = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
							property.Load(readBytes);
							// Maps record i to summary slots. i=1 goes to ints[6], strs[4] and
							// strs[2]; i=2 to ints[7], strs[5] and strs[3]; i=3 to ints[8],
							// strs[8] and strs[6]; i=4 to ints[9], strs[9] and strs[7].
							bool normal = (i == 3 || i == 4);
							int id = (i == 3 || i == 1) ? 0 : 1;
							app.sysSave_.ints[(normal ? 8 : 6) + id] = property.ints[1] * 100 * 100 + property.ints[2] * 100 + property.ints[3];
							app.sysSave_.strs[(normal ? 8 : 4) + id] = JString.ValueOf(property.lngs[0]);
							app.sysSave_.strs[(normal ? 6 : 2) + id] = property.strs[0];
						}
						catch (System.Exception)
						{
						}
					}
				}finally
				{
					if(rss != null)
						rss.CloseRecordStore();																	//没有创建时存了一个空的RecordStore
					rss = null;
				}
				
				try 
				{
					app.SaveSystem();
				} 
				catch (System.Exception) 
				{
				}
			}
			else if (recordId == -2)
			{
				readBytes = StreamUtil.Read(bais, true);
				ScratchPad.WriteByteArray(0,0, (readBytes));
				readBytes = StreamUtil.Read(bais, true);
				ScratchPad.WriteByteArray(1,0, (readBytes));
			}
			bais.Close();
		}

		/// <summary>
		/// 读取数据
		/// 主要给scratchPad的中getbytearray调用
		/// 仿照RecordStore的写法
		/// </summary>
		/// <returns>The stream storge.</returns>
		public static byte[] GetStreamStorge()
		{
			try
			{
				// Reads from the streaming path, not the data path that
				// ChangeStreamDownloadToStorge writes to. Returns null when the file is absent or
				// reading throws.
				string loadPath = PathKit.GetStreamingPathByExt("rs/000" + 1, string.Empty);
				if(!File.Exists(loadPath))
				{
					return null;
				}
				FileStream fs = new FileStream (loadPath, FileMode.OpenOrCreate, FileAccess.Read);
				byte[] recvagain = new byte[fs.Length];
				fs.Read(recvagain, 0, (int)fs.Length);
				fs.Close();
				return recvagain;
			}catch(System.Exception e)
			{
				Debug.Log (new object[]{e.Message});
				return null;
			}
		}
	}
}
