using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.util;
using java.io;
using java.net;

namespace bririlin.unity.system
{
	// The game's connection to its own web API (Config's server) and the service data kept in the system save.
	// A request is "<cgi>?uid=..&ver=..&pid=..<queries>&sig=..", the queries made by MakeQuery and the signature
	// the SHA-256 of the rest with the user's secret. The server answers the data, or "NG\n<code>\n<text>".
	public abstract class BririlinBase
	{
		// Files whose presence marks a rooted device.
		static readonly string[] ROOT_FILES = {
			"/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su",
			"/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su"
		};

		protected static BririlinBase instance_;

		protected int appliVersion_;
		protected bool login_;
		protected bool start_;

		string userId_ = "";
		string secret_ = "";
		string friendId_ = "";
		int flags_;
		int latestVersion_;
		bool cheater_;
		bool inited_;
		volatile bool reserveSave_;
		bool reserveSaveEnable_ = true;

		public static BririlinBase GetInstance() { return instance_; }

		// The hosts are those of the maker's servers; requests go to Config's server instead. data is the
		// service data Write gave (empty at the first start), flags the flags to set.
		public void Init(int appliVersion, string testHost, string host, byte[] data, int flags, bool test)
		{
			appliVersion_ = appliVersion;
			OnInit();
			inited_ = true;
			if (data != null && data.Length > 0) {
				ByteArrayInputStream bis = new ByteArrayInputStream(data);
				userId_ = StreamUtil.ReadString(bis);
				secret_ = StreamUtil.ReadString(bis);
				friendId_ = StreamUtil.ReadString(bis);
				flags_ = StreamUtil.ReadInt(bis);
				OnLoad(bis);
			}
			flags_ |= flags;
		}

		// Before Init (the first boot saves before the service starts) there is no service data: Init takes empty data as a first start.
		public byte[] Write()
		{
			if (!inited_) return new byte[0];
			ByteArrayOutputStream parts = new ByteArrayOutputStream();
			OnWrite(parts);	// the parts first: their flags tell what they wrote
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteString(bos, userId_);
			StreamUtil.WriteString(bos, secret_);
			StreamUtil.WriteString(bos, friendId_);
			StreamUtil.WriteInt(bos, flags_);
			bos.Write(parts.ToByteArray());
			return bos.ToByteArray();
		}

		// Registers the user at the first start, then logs in (the server refuses an old version or a rooted device).
		public void Start()
		{
			if (userId_.Length == 0) {
				string[] reg = Text(Connect("regist.php")).Split('\t');
				userId_ = reg[0];
				friendId_ = reg[1];
				secret_ = reg[2];
				reserveSave_ = true;
			}
			string[] res = Text(Connect("login.php" + MakeQuery("root", CheckRoot() ? "1" : "0"))).Split('\t');
			latestVersion_ = int.Parse(res[0]);
			cheater_ = res[1] == "1";
			login_ = true;
			OnStart();
			start_ = true;
		}

		public static string MakeQuery(string key, string value)
		{
			return "&" + key + "=" + URLEncoder.Encode(value, "UTF-8");
		}

		public static byte[] Connect(string cgi)
		{
			return Connect(cgi, null, false);
		}

		public static byte[] Connect(string cgi, byte[] send, bool split)
		{
			return instance_.Request(cgi, send, split);
		}

		byte[] Request(string cgi, byte[] send, bool split)
		{
			int q = cgi.IndexOf('&');
			string query = "uid=" + URLEncoder.Encode(userId_, "UTF-8") + "&ver=" + appliVersion_ + "&pid=" + Config.PID + (q < 0 ? "" : cgi.Substring(q));
			string url = Config.URL_SITE + (q < 0 ? cgi : cgi.Substring(0, q)) + "?" + query + "&sig=" + Sign(query, secret_);
			byte[] res = Http.Connect(url, send, split);
			if (res.Length >= 3 && res[0] == 'N' && res[1] == 'G' && res[2] == '\n') {
				string[] ng = Text(res).Split('\n');
				throw Http.SetError(int.Parse(ng[1]), ng.Length > 2 ? ng[2] : null, url);
			}
			Connected(cgi, send, split);
			return res;
		}

		static string Sign(string query, string secret)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(query + secret))).ToLowerInvariant();
		}

		static string Text(byte[] b) { return Encoding.UTF8.GetString(b); }

		// After each answered request (cgi as given to Connect).
		protected virtual void Connected(string cgi, byte[] send, bool split) { }

		public void ConnectVersion()
		{
			latestVersion_ = int.Parse(Text(Connect("version.php")));
		}

		public int GetLatestVersion() { return latestVersion_; }

		// The apply tasks a gift code stands for, one line each.
		public string[] ConnectGift(string password)
		{
			string res = Text(Connect("gift.php" + MakeQuery("code", password)));
			return res.Length == 0 ? new string[0] : res.Split('\n');
		}

		public string GetFriendId() { return friendId_; }

		public bool IsCheater() { return cheater_; }

		public bool CheckRoot()
		{
			foreach (string f in ROOT_FILES) {
				if (File.Exists(f)) return true;
			}
			return false;
		}

		public bool Check(int flag) { return (flags_ & flag) != 0; }

		public void On(int flag) { flags_ |= flag; }

		public void SetReserveSaveEnable(bool enable) { reserveSaveEnable_ = enable; }

		// Each frame: a save the connection reserved (a new registration) is made once saving is allowed.
		public virtual void Update()
		{
			if (reserveSave_ && reserveSaveEnable_ && start_) {
				reserveSave_ = false;
				Save();
			}
		}

		public virtual void Finish()
		{
			if (reserveSave_) {
				reserveSave_ = false;
				Save();
			}
			login_ = false;
		}

		public void NewGame(bool take) { OnNewGame(take); }

		public void LoadGame(byte[] data) { OnLoadGame(new ByteArrayInputStream(data)); }

		public byte[] WriteGame()
		{
			OnSaveGameBegin();
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			OnWriteGame(bos);
			return bos.ToByteArray();
		}

		protected abstract void OnInit();
		public abstract void OnStart();
		protected abstract void OnLoad(InputStream stream);
		protected abstract void OnWrite(OutputStream os);
		protected abstract void OnNewGame(bool take);
		protected abstract void OnLoadGame(InputStream stream);
		protected abstract void OnWriteGame(OutputStream os);
		public abstract void OnSaveGameBegin();
		public abstract void Save();
		public abstract void SaveAll();
	}
}
