using System.Text;
using bririlin.unity.util;
using java.io;
using java.lang;

namespace bririlin.unity.system.lineup.ui
{
	// The lineup: the maker's other applications as the server lists them (one line each: id, name, url),
	// fetched in the background by Start and kept in the service data so it can be shown offline.
	public class LineupManager
	{
		protected static LineupManager instance_;

		volatile string[] apps_ = new string[0];

		public void Init()
		{
			apps_ = new string[0];
		}

		public void Start(int type)
		{
			new JThread(delegate() {
				try {
					string res = Encoding.UTF8.GetString(BririlinBase.Connect("lineup/list.php" + BririlinBase.MakeQuery("type", JString.ValueOf(type))));
					apps_ = res.Length == 0 ? new string[0] : res.Split('\n');
				} catch (System.Exception e) {
					Log.Info("lineup: " + e.Message);
				}
			}).Start();
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream bis = new ByteArrayInputStream(data);
			string[] apps = new string[StreamUtil.ReadInt(bis)];
			for (int i = 0; i < apps.Length; i++) apps[i] = StreamUtil.ReadString(bis);
			apps_ = apps;
		}

		public byte[] Write()
		{
			string[] apps = apps_;
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bos, apps.Length);
			foreach (string a in apps) StreamUtil.WriteString(bos, a);
			return bos.ToByteArray();
		}
	}
}
