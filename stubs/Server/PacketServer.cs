// Stand-in for the game's packet servers (login server and game server on one listener at 127.0.0.1): the framing and
// header crypt of the client's NetManager, with players and mail (a welcome mail for each new player) kept in memory. Nothing is ever paid; no save is kept.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Cryptography;
using ProtoBuf;
using sg;

namespace GameServer
{
	public class PacketServer
	{
		class Player
		{
			public long id_;
			public string name_;
			public int level_ = 1;
			public List<Mail_Proto> mails_ = new List<Mail_Proto>();
		}

		class Connection
		{
			public Socket socket_;
			public PacketCrypt crypt_;
			public string account_;
			public byte[] challenge_;
			public bool proved_;
			public Player player_;
		}

		const int MAX_PACKET_SIZE = 1024 * 100;
		const int PORT_ID = 1;

		readonly TcpListener listener_;
		readonly object lock_ = new object();
		readonly Dictionary<string, Player> players_ = new Dictionary<string, Player>();
		readonly Dictionary<string, string> platformSessions_ = new Dictionary<string, string>();
		readonly Dictionary<string, string> sessionKeys_ = new Dictionary<string, string>();
		readonly List<Connection> connections_ = new List<Connection>();
		long nextPlayerId_ = 10001;
		long nextMailId_ = 1;

		public string Version { get; set; } = "1.0.0";

		public PacketServer(int port)
		{
			listener_ = new TcpListener(IPAddress.Loopback, port);
		}

		// The port of the setting the game reads (PROGRAM_PACKET_SERVER, "host:port").
		public static int SettingPort()
		{
			string s = Environment.GetEnvironmentVariable("PROGRAM_PACKET_SERVER") ?? "127.0.0.1:9100";
			return int.Parse(s.Substring(s.LastIndexOf(':') + 1));
		}

		public int Port { get { return ((IPEndPoint)listener_.LocalEndpoint).Port; } }

		public void Start()
		{
			listener_.Start();
			new Thread(() => {
				try {
					while (true) {
						Connection c = new Connection { socket_ = listener_.AcceptSocket() };
						lock (lock_) connections_.Add(c);
						new Thread(() => Serve(c)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener_.Stop();
			lock (lock_) foreach (Connection c in connections_) c.socket_.Close();
		}

		void Serve(Connection c)
		{
			try {
				byte[] header = new byte[6];
				while (ReadFull(c.socket_, header)) {
					if (c.crypt_ != null) c.crypt_.Decrypt(header, 0, 6);
					int size = BinaryPrimitives.ReadInt32LittleEndian(header) & 0x7FFFFFFF;
					PacketOpcode op = (PacketOpcode)BinaryPrimitives.ReadUInt16LittleEndian(header.AsSpan(4));
					if (size < 6 || size > MAX_PACKET_SIZE) break;
					byte[] body = new byte[size - 6];
					if (!ReadFull(c.socket_, body)) break;
					lock (lock_) Handle(c, op, new MemoryStream(body));
				}
			}
			catch (Exception) {
				// A closed socket or a malformed packet ends the connection.
			}
			finally {
				lock (lock_) connections_.Remove(c);
				c.socket_.Close();
			}
		}

		static bool ReadFull(Socket s, byte[] buf)
		{
			int pos = 0;
			while (pos < buf.Length) {
				int n = s.Receive(buf, pos, buf.Length - pos, SocketFlags.None);
				if (n <= 0) return false;
				pos += n;
			}
			return true;
		}

		// Size (header included) and opcode, little-endian; the header encrypted once the connection has entered the game.
		static void Send(Connection c, PacketOpcode op, object msg)
		{
			MemoryStream ms = new MemoryStream();
			ms.SetLength(6);
			ms.Position = 6;
			Serializer.NonGeneric.Serialize(ms, msg);
			byte[] frame = ms.ToArray();
			BinaryPrimitives.WriteInt32LittleEndian(frame, frame.Length);
			BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(4), (ushort)op);
			if (c.crypt_ != null) c.crypt_.Encrypt(frame, 0, 6);
			c.socket_.Send(frame);
		}

		static T Read<T>(Stream body) { return Serializer.Deserialize<T>(body); }

		static int Code(bool ok, ErrorCode error) { return (int)(ok ? ErrorCode.SUCCESS : error); }

		static Player_Role Role(Player p) { return new Player_Role { playerId = p.id_, portId = PORT_ID, name = p.name_, level = p.level_ }; }

		string SessionAccount(byte[] sessionKey)
		{
			string account;
			return sessionKey != null && sessionKeys_.TryGetValue(Convert.ToHexString(sessionKey), out account) ? account : null;
		}

		void Handle(Connection c, PacketOpcode op, Stream body)
		{
			switch (op) {
			case PacketOpcode.CHANNEL_AND_VERSION_REQ:
				Send(c, op, new LS2C_Channel_And_Version_Res { errorCode = Code(Read<C2LS_Channel_And_Version_Req>(body).version == Version, ErrorCode.ERR_UNLAWFUL) });
				return;
			case PacketOpcode.VERIFY_SESSION_REQ: {
				C2LS_Verify_Session_Req q = Read<C2LS_Verify_Session_Req>(body);
				bool ok = !string.IsNullOrEmpty(q.account) && !string.IsNullOrEmpty(q.session);
				if (ok) {
					platformSessions_[q.account] = q.session;
					c.account_ = q.account;
				}
				Send(c, op, new LS2C_Verify_Session_Res { errorCode = Code(ok, ErrorCode.PASSWARD_ERROR) });
				return;
			}
			case PacketOpcode.LOGIN_CHALLENGE_REQ: {
				bool ok = c.account_ != null && c.account_ == Read<C2LS_Login_Challenge_Req>(body).account;
				c.challenge_ = ok ? RandomNumberGenerator.GetBytes(16) : null;
				Send(c, op, new LS2C_Login_Challenge_Res { errorCode = Code(ok, ErrorCode.ERR_UNLAWFUL), challenge = c.challenge_ });
				return;
			}
			case PacketOpcode.LOGIN_PROOF_REQ: {
				C2LS_Login_Proof_Req q = Read<C2LS_Login_Proof_Req>(body);
				bool ok = c.challenge_ != null && q.account == c.account_ && q.proof != null
					&& PacketCrypt.LoginProof(platformSessions_[c.account_], c.challenge_).AsSpan().SequenceEqual(q.proof);
				c.challenge_ = null;
				c.proved_ = ok;
				LS2C_Login_Proof_Res res = new LS2C_Login_Proof_Res { errorCode = Code(ok, ErrorCode.PASSWARD_ERROR) };
				if (ok) {
					res.sessionKey = RandomNumberGenerator.GetBytes(20);
					sessionKeys_[Convert.ToHexString(res.sessionKey)] = c.account_;
				}
				Send(c, op, res);
				return;
			}
			case PacketOpcode.ALL_GAME_BULLETIN_BOARD: {
				Send(c, op, new LS2C_Login_Game_Notify_Res { errorCode = Code(c.proved_, ErrorCode.ERR_UNLAWFUL) });
				return;
			}
			case PacketOpcode.CONFORM_SERVER_REQ: {
				bool ok = c.proved_ && Read<C2LS_Confirm_Server_Req>(body).activeCode == "-1";
				Send(c, op, new LS2C_Confirm_Server_Res { errorCode = Code(ok, ErrorCode.ERR_UNLAWFUL), host = "127.0.0.1", port = Port });
				return;
			}
			case PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ: {
				C2GS_Enter_Game_Req q = Read<C2GS_Enter_Game_Req>(body);
				string account = SessionAccount(q.sessionKey);
				bool ok = account != null && account == q.account;
				GS2C_Enter_Game_Res res = new GS2C_Enter_Game_Res { errorCode = Code(ok, ErrorCode.RECONNET_SESSION_NOT_EXIST) };
				if (ok) {
					Player p;
					res.isFirst = !players_.TryGetValue(account, out p);
					if (res.isFirst) {
						p = new Player { id_ = nextPlayerId_++ };
						p.name_ = "player" + p.id_;
						p.mails_.Add(new Mail_Proto { mailId = nextMailId_++, mailType = 2, title = "Welcome", context = "Welcome to the resort!", sendtime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
						players_[account] = p;
					}
					Enter(c, p);
					res.playerRole = Role(p);
				}
				Send(c, op, res);
				if (ok) c.crypt_ = new PacketCrypt(q.sessionKey, true);
				return;
			}
			case PacketOpcode.C2GS_RECONNECT_REQ: {
				C2GS_Reconnection_Req q = Read<C2GS_Reconnection_Req>(body);
				string account = SessionAccount(q.sessionKey);
				bool ok = account != null && account == q.account && players_.ContainsKey(account);
				if (ok) Enter(c, players_[account]);
				Send(c, op, new GS2C_Reconnection_Res { errorCode = Code(ok, ErrorCode.RECONNET_SESSION_NOT_EXIST) });
				if (ok) c.crypt_ = new PacketCrypt(q.sessionKey, true);
				return;
			}
			}
			if (c.player_ == null) {
				Send(c, PacketOpcode.GS2C_MANAGER_KICK_OUT, new GS2C_Manager_Kick_Out_Res { errorCode = (int)ErrorCode.ERR_UNLAWFUL });
				c.socket_.Shutdown(SocketShutdown.Both);
				return;
			}
			HandleGame(c, c.player_, op, body);
		}

		// A player is on one connection at a time: an older one is told and closed.
		void Enter(Connection c, Player p)
		{
			foreach (Connection o in connections_.Where(o => o != c && o.player_ == p).ToList()) {
				Send(o, PacketOpcode.GS2C_MULTIPLE_LOGIN, new GS2C_Multiple_Login_Res { errorCode = (int)ErrorCode.SUCCESS });
				o.player_ = null;
				o.socket_.Shutdown(SocketShutdown.Both);
			}
			c.player_ = p;
		}

		void HandleGame(Connection c, Player me, PacketOpcode op, Stream body)
		{
			int ok = (int)ErrorCode.SUCCESS;
			switch (op) {
			case PacketOpcode.C2GS_HEARTBEAT_REQ:
				Send(c, op, new GS2C_Heartbeat_Res { errorCode = ok });
				break;
			case PacketOpcode.C2GS_CREATE_ROLE_REQ: {
				string name = Read<C2GS_Create_Role_Req>(body).name;
				bool free = !string.IsNullOrEmpty(name) && !players_.Values.Any(p => p != me && p.name_ == name);
				if (free) me.name_ = name;
				Send(c, op, new GS2C_Create_Player_Res { errorCode = Code(free, ErrorCode.ERR_UNLAWFUL), playerRole = free ? Role(me) : null });
				break;
			}
			case PacketOpcode.C2GS_Mail_List_Req: {
				C2GS_Mail_List_Req q = Read<C2GS_Mail_List_Req>(body);
				GS2C_Mail_List_Res res = new GS2C_Mail_List_Res { errorCode = ok, totalMailNum = me.mails_.Count };
				res.mail.AddRange(me.mails_.Skip(q.start).Take(q.end - q.start));
				Send(c, op, res);
				break;
			}
			case PacketOpcode.C2GS_Mail_Send_Req: {
				C2GS_Mail_Send_Req q = Read<C2GS_Mail_Send_Req>(body);
				Player to = players_.Values.FirstOrDefault(p => p.name_ == q.receiverName);
				if (to != null) {
					Mail_Proto m = new Mail_Proto { mailId = nextMailId_++, mailType = 1, title = q.title, context = q.context, sendtime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
					to.mails_.Insert(0, m);
					foreach (Connection o in connections_.Where(o => o.player_ == to).ToList())
						Send(o, PacketOpcode.GS2C_Mail_Recv_Res, new GS2C_Mail_Recv_Res { errorCode = ok, mail = m });
				}
				Send(c, op, new GS2C_Mail_Send_Res { errorCode = Code(to != null, ErrorCode.NAME_NOT_EXIST) });
				break;
			}
			case PacketOpcode.C2GS_Get_Player_Pay_Info_Req:
				Send(c, op, new GS2C_Get_Player_Pay_Info_Res { errorcode = ok });
				break;
			case PacketOpcode.C2GS_PAY_IS_BUY_REQ:
				Send(c, op, new GS2C_Pay_Is_Buy_Res { errorCode = ok, isBuy = false });
				break;
			case PacketOpcode.C2GS_OSS_GET_BUCKET_REQ:
				Send(c, op, new GS2C_OSS_Get_Bucket_Res { errorCode = ok });
				break;
			}
		}
	}
}
