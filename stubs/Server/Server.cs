// Stand-in for the game's web API server: registrations and logins, friends, gifts, purchases, payment
// records, scores and the lineup, kept in memory (and in a JSON file when one is given).
// A signed request ("<cgi>?uid=..&ver=..&pid=..<queries>&sig=..") is refused with "NG\n<code>\n<text>";
// the plain "regist" and "score" requests with HTTP 400.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class User
	{
		public string Id, Secret, FriendId, Name = "";
		public long Minute;
		public bool Cheater;
		public List<string> Gifts = new List<string>();		// codes used
		public List<string> Pending = new List<string>();	// apply tasks not yet fetched
		public List<string> Payments = new List<string>();
	}

	public class Relation
	{
		public string From, To;
		public bool Friend;
		public long Updated;
	}

	public class State
	{
		public int Pid = 1, MinVersion = 100, LatestVersion = 100, NextId, NextTask, Registrations;
		public List<User> Users = new List<User>();
		public List<Relation> Relations = new List<Relation>();
		public Dictionary<string, List<string>> Gifts = new Dictionary<string, List<string>>();	// code: tasks without their id
		public List<long> Scores = new List<long>();
		public List<string> Lineup = new List<string>();
	}

	public class Server
	{
		class Ng : Exception { public readonly int code_; public Ng(int code, string text) : base(text) { code_ = code; } }
		class BadRequest : Exception { public readonly int status_; public BadRequest(string text, int status = 400) : base(text) { status_ = status; } }

		static readonly string[] SIGNED = { "login.php", "version.php", "gift.php", "billing/purchase.php", "billing/apply.php", "coin/payment.php", "lineup/list.php" };
		static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		readonly HttpListener listener_ = new HttpListener();
		readonly string file_;
		public readonly State state_;

		public Server(string file = null)
		{
			file_ = file;
			state_ = file != null && File.Exists(file) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file), JSON) : new State();
		}

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Environment.GetEnvironmentVariable("PROGRAM_SERVER_PORT") ?? "8080");
			Server server = new Server(args.Length > 1 ? args[1] : null);
			server.Start(port);
			PacketServer packets = new PacketServer(PacketServer.SettingPort());
			packets.Start();
			Console.WriteLine("game server on http://127.0.0.1:" + port + "/, packet server on 127.0.0.1:" + packets.Port + " (Ctrl+C stops)");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			packets.Stop();
			server.Stop();
		}

		public void Start(int port)
		{
			listener_.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener_.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			listener_.Close();
		}

		public User FindFriend(string friendId)
		{
			lock (state_) return state_.Users.Find(u => u.FriendId == friendId);
		}

		async Task Loop()
		{
			while (true) {
				HttpListenerContext c;
				try {
					c = await listener_.GetContextAsync();
				} catch (Exception) {
					return;
				}
				Handle(c);
			}
		}

		void Handle(HttpListenerContext c)
		{
			string body;
			int status = 200;
			try {
				string raw = c.Request.RawUrl.TrimStart('/');
				int q = raw.IndexOf('?');
				byte[] send = new byte[0];
				if (c.Request.HasEntityBody) {
					MemoryStream ms = new MemoryStream();
					c.Request.InputStream.CopyTo(ms);
					send = ms.ToArray();
				}
				lock (state_) {
					body = Answer(q < 0 ? raw : raw.Substring(0, q), q < 0 ? "" : raw.Substring(q + 1), send);
					if (file_ != null) File.WriteAllText(file_, JsonSerializer.Serialize(state_, JSON));
				}
			} catch (Ng e) {
				body = "NG\n" + e.code_ + "\n" + e.Message;
			} catch (BadRequest e) {
				status = e.status_;
				body = e.Message;
			} catch (Exception e) {
				status = 500;
				body = e.Message;
			}
			byte[] b = Encoding.UTF8.GetBytes(body);
			c.Response.StatusCode = status;
			c.Response.ContentLength64 = b.Length;
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}

		// key=value pairs, values URL-decoded; a pair without '=' or a key given twice is a bad query.
		static Dictionary<string, string> Parse(string query)
		{
			Dictionary<string, string> p = new Dictionary<string, string>();
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int e = pair.IndexOf('=');
				if (e <= 0 || p.ContainsKey(pair.Substring(0, e))) throw new Ng(101, "不正なリクエストです");
				p[pair.Substring(0, e)] = WebUtility.UrlDecode(pair.Substring(e + 1));
			}
			return p;
		}

		static string Get(Dictionary<string, string> p, string key)
		{
			string v;
			if (!p.TryGetValue(key, out v)) throw new Ng(101, "不正なリクエストです");
			return v;
		}

		static long Number(string s)
		{
			long n;
			if (!long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n)) throw new Ng(101, "不正なリクエストです");
			return n;
		}

		static string Sign(string query, string secret)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(query + secret))).ToLowerInvariant();
		}

		static string Random(int bytes)
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
		}

		string Answer(string path, string query, byte[] send)
		{
			if (path == "regist" || path == "score") {
				try {
					Dictionary<string, string> pp = Parse(query);
					if (Number(Get(pp, "gm")) != state_.Pid) throw new BadRequest("unknown game");
					return path == "regist" ? Regist(pp) : Score(pp);
				} catch (Ng) {
					throw new BadRequest("bad query");
				}
			}
			if (path == "regist.php") {
				User nu = new User { Id = (++state_.NextId).ToString(), Secret = Random(16), FriendId = Random(4) };
				state_.Users.Add(nu);
				return nu.Id + "\t" + nu.FriendId + "\t" + nu.Secret;
			}
			if (Array.IndexOf(SIGNED, path) < 0 && !path.StartsWith("friend/")) throw new BadRequest("not found", 404);
			int s = query.LastIndexOf("&sig=");
			Dictionary<string, string> p = Parse(query);
			User u = state_.Users.Find(x => x.Id == Get(p, "uid"));
			if (u == null) throw new Ng(102, "ユーザーが登録されていません");
			if (s < 0 || Sign(query.Substring(0, s), u.Secret) != Get(p, "sig") || Number(Get(p, "pid")) != state_.Pid) throw new Ng(101, "不正なリクエストです");
			switch (path) {
			case "login.php":
				if (Number(Get(p, "ver")) < state_.MinVersion) throw new Ng(103, "新しいバージョンをインストールして下さい");
				if (Get(p, "root") == "1") throw new Ng(104, "Root端末ではご利用いただけません");
				return state_.LatestVersion + "\t" + (u.Cheater ? 1 : 0);
			case "version.php":
				return state_.LatestVersion.ToString();
			case "gift.php":
				return Gift(u, Get(p, "code"));
			case "billing/purchase.php":
				return Purchase();
			case "billing/apply.php":
				string tasks = string.Join("\n", u.Pending);
				u.Pending.Clear();
				return tasks;
			case "coin/payment.php":
				foreach (string r in Encoding.UTF8.GetString(send).Split('\n')) {
					string[] f = r.Split('\t');
					if (f.Length != 3) throw new Ng(101, "不正なリクエストです");
					Number(f[0]);
					Number(f[1]);
				}
				u.Payments.AddRange(Encoding.UTF8.GetString(send).Split('\n'));
				return "";
			case "lineup/list.php":
				Number(Get(p, "type"));
				return string.Join("\n", state_.Lineup);
			}
			return Friend(u, path.Substring(7), p);
		}

		string Regist(Dictionary<string, string> p)
		{
			long id = Number(Get(p, "id"));
			Number(Get(p, "ver"));
			if (id == -1) id = ++state_.Registrations;
			else if (id < 1 || id > state_.Registrations) throw new BadRequest("unknown id");
			return "OK\n" + id;
		}

		string Score(Dictionary<string, string> p)
		{
			List<string> scores = new List<string>();
			foreach (string slot in Get(p, "p").Split(',')) {
				long i = Number(slot);
				if (i < 0) throw new BadRequest("bad slot");
				scores.Add((i < state_.Scores.Count ? state_.Scores[(int)i] : 0).ToString());
			}
			return "OK\n" + string.Join(",", scores);
		}

		string Gift(User u, string code)
		{
			List<string> tasks;
			if (!state_.Gifts.TryGetValue(code, out tasks)) throw new Ng(210, "このコードは無効です");
			if (u.Gifts.Contains(code)) throw new Ng(210, "このコードは使用済みです");
			u.Gifts.Add(code);
			return string.Join("\n", tasks.Select(t => (++state_.NextTask) + "\t" + t));
		}

		// A purchase is registered only with the store's signature checked, and no stand-in holds the store's key: none is paid.
		string Purchase()
		{
			throw new Ng(202, "購入の登録に失敗しました");
		}

		// The state of the relation as `viewer` sees it: 1 applied to, 2 applying, 3 friends, 0 none.
		int StateOf(string viewer, string other)
		{
			Relation r = state_.Relations.Find(x => (x.From == viewer && x.To == other) || (x.From == other && x.To == viewer));
			return r == null ? 0 : r.Friend ? 3 : r.To == viewer ? 1 : 2;
		}

		string Line(User viewer, User o)
		{
			Relation r = state_.Relations.Find(x => (x.From == viewer.Id && x.To == o.Id) || (x.From == o.Id && x.To == viewer.Id));
			return o.FriendId + "|" + WebUtility.UrlEncode(o.Name) + "|" + StateOf(viewer.Id, o.Id) + "|" + o.Minute + "|" + (r == null ? 0 : r.Updated);
		}

		int FriendCount(User u)
		{
			return state_.Relations.Count(r => r.Friend && (r.From == u.Id || r.To == u.Id));
		}

		string Friend(User u, string cgi, Dictionary<string, string> p)
		{
			if (cgi == "regist_friend.php") {
				string name = Get(p, "name");
				if (name.Trim().Length == 0) throw new Ng(101, "不正なリクエストです");
				u.Name = name;
				if (Get(p, "m").Length > 0) u.Minute = Number(Get(p, "m"));
				return "";
			}
			if (u.Name.Length == 0) throw new Ng(300, "名前が登録されていません");
			if (cgi == "friend_get.php") {
				return string.Join(",", state_.Users.Where(o => o != u && StateOf(u.Id, o.Id) != 0).Select(o => Line(u, o)));
			}
			if (cgi == "friend_random.php") {
				List<User> others = state_.Users.FindAll(o => o != u && o.Name.Length > 0 && StateOf(u.Id, o.Id) == 0);
				return others.Count == 0 ? "" : Line(u, others[System.Random.Shared.Next(others.Count)]);
			}
			User t = state_.Users.Find(o => o.FriendId == Get(p, "friendid"));
			if (cgi == "friend_search.php") return t == null || t == u ? "" : Line(u, t);
			if (t == null || t == u) throw new Ng(301, "ユーザーが見つかりません");
			Relation r = state_.Relations.Find(x => (x.From == u.Id && x.To == t.Id) || (x.From == t.Id && x.To == u.Id));
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			switch (cgi) {
			case "friend_apply.php":
				if (r != null && (r.Friend || r.From == u.Id)) throw new Ng(303, "申請済みです");
				if (FriendCount(u) >= Number(Get(p, "max"))) throw new Ng(304, "フレンドの数が上限です");
				if (r != null) r.Friend = true;
				else state_.Relations.Add(r = new Relation { From = u.Id, To = t.Id });
				r.Updated = now;
				break;
			case "friend_approve.php":
				if (r == null || r.Friend || r.To != u.Id) throw new Ng(305, "申請がありません");
				if (FriendCount(u) >= Number(Get(p, "max"))) throw new Ng(304, "フレンドの数が上限です");
				r.Friend = true;
				r.Updated = now;
				break;
			case "friend_refuse.php":
				if (r == null || r.Friend || r.To != u.Id) throw new Ng(305, "申請がありません");
				state_.Relations.Remove(r);
				break;
			default:
				throw new BadRequest("not found", 404);
			}
			return "";
		}
	}
}
