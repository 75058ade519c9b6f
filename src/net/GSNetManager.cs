using System.Collections.Generic;
using sg;

// The game's connection. Login server: channel and version, the platform session, challenge and proof (which gives
// the session key), bulletins, then the game server's address. Game server: enter with the session key, after which
// the headers are encrypted and the inbox is listed; heartbeats; after a lost connection, a reconnect with the same key.
public class GSNetManager : NetManager
{
	public static readonly float HEARTBEAT_INTERVAL = 30f;
	public static readonly int MAX_MISSED_HEARTBEATS = 3;

	public string Account { get; private set; }
	private HashSet<int> netWaits_ = new HashSet<int>();
	private bool inGame_ = false;
	private float heartbeatTime_ = 0f;
	private int missedHeartbeats_ = 0;

	// As UnityEngine.Object: true while the object lives.
	public static implicit operator bool(GSNetManager m)
	{
		return m != null;
	}

	public bool IsNetWaiting
	{
		get { return netWaits_.Count > 0; }
	}

	void Start()
	{
		ConnectLoginServer();
	}

	public void ConnectLoginServer()
	{
		Account = ThirdPartyPlatform.Uid;
		inGame_ = false;
		string[] hostPort = GameDefines.LOGIN_SERVER.Split(':');
		BeginConnect(hostPort[0], int.Parse(hostPort[1]), (state) =>
		{
			if (state == ConnectionState.Connected)
			{
				C2LS_Channel_And_Version_Req req = new C2LS_Channel_And_Version_Req();
				req.channel = GameDefines.CHANNEL;
				req.version = GameDefines.VERSION;
				Send(new Packet(PacketOpcode.CHANNEL_AND_VERSION_REQ, req));
			}
		});
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (inGame_ && Connected)
		{
			heartbeatTime_ += UnityEngine.Time.deltaTime;
			if (heartbeatTime_ >= HEARTBEAT_INTERVAL)
			{
				heartbeatTime_ = 0f;
				if (++missedHeartbeats_ > MAX_MISSED_HEARTBEATS)
				{
					missedHeartbeats_ = 0;
					ReconnectServer();
					return;
				}
				Send(new Packet(PacketOpcode.C2GS_HEARTBEAT_REQ, null));
			}
		}
	}

	public void ShowNetWait(int id)
	{
		netWaits_.Add(id);
	}

	public void HideNetWait(int id)
	{
		netWaits_.Remove(id);
	}

	public void ReceiveHeartBeat()
	{
		missedHeartbeats_ = 0;
	}

	public void ReceiveCheckChannelAndVersion(Packet pak)
	{
		if (((LS2C_Channel_And_Version_Res)pak.m_object).errorCode == (int)ErrorCode.SUCCESS)
		{
			C2LS_Verify_Session_Req req = new C2LS_Verify_Session_Req();
			req.account = Account;
			req.session = ThirdPartyPlatform.Session;
			Send(new Packet(PacketOpcode.VERIFY_SESSION_REQ, req));
		}
	}

	public void ReceiveTh3PlatformVerifySession(Packet pak)
	{
		if (((LS2C_Verify_Session_Res)pak.m_object).errorCode == (int)ErrorCode.SUCCESS)
		{
			C2LS_Login_Challenge_Req req = new C2LS_Login_Challenge_Req();
			req.account = Account;
			Send(new Packet(PacketOpcode.LOGIN_CHALLENGE_REQ, req));
		}
	}

	public void ReceiveLoginChallenge(Packet pak)
	{
		LS2C_Login_Challenge_Res res = (LS2C_Login_Challenge_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			C2LS_Login_Proof_Req req = new C2LS_Login_Proof_Req();
			req.account = Account;
			req.proof = Cryptography.PacketCrypt.LoginProof(ThirdPartyPlatform.Session, res.challenge);
			Send(new Packet(PacketOpcode.LOGIN_PROOF_REQ, req));
		}
	}

	public void ReceiveLoginProof(Packet pak)
	{
		LS2C_Login_Proof_Res res = (LS2C_Login_Proof_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			sessionKey = res.sessionKey;
			Send(new Packet(PacketOpcode.ALL_GAME_BULLETIN_BOARD, null));
		}
	}

	public void RequestEnterLoginServer(string activeCode)
	{
		C2LS_Confirm_Server_Req req = new C2LS_Confirm_Server_Req();
		req.activeCode = activeCode;
		Send(new Packet(PacketOpcode.CONFORM_SERVER_REQ, req));
	}

	public void ReceiveLoginConfirmGameServer(Packet pak)
	{
		LS2C_Confirm_Server_Res res = (LS2C_Confirm_Server_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			Disconnect();
			BeginConnect(res.host, res.port, (state) =>
			{
				if (state == ConnectionState.Connected)
				{
					C2GS_Enter_Game_Req req = new C2GS_Enter_Game_Req();
					req.account = Account;
					req.sessionKey = sessionKey;
					Send(new Packet(PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ, req));
				}
			});
		}
	}

	public void StartCrypt()
	{
		packetCrypt = new Cryptography.PacketCrypt(sessionKey, false);
		isEncryptProtol = true;
		inGame_ = true;
		missedHeartbeats_ = 0;
		NetSender.Instance.GetMailList(0, 30);
	}

	protected override void ReconnectDoneProc(ConnectionState state)
	{
		if (state == ConnectionState.Connected && inGame_)
		{
			C2GS_Reconnection_Req req = new C2GS_Reconnection_Req();
			req.account = Account;
			req.sessionKey = sessionKey;
			Send(new Packet(PacketOpcode.C2GS_RECONNECT_REQ, req));
		}
	}

	public override void OnEncrypt(byte[] data)
	{
		if (isEncryptProtol)
		{
			packetCrypt.Encrypt(data, 0, 6);
		}
	}

	public override void OnDecrypt(byte[] data)
	{
		if (isEncryptProtol)
		{
			packetCrypt.Decrypt(data, 0, 6);
		}
	}

	public override bool BeCanGetNextMessage()
	{
		return !Globals.Instance.Is_NextFlagRestart;
	}
}
