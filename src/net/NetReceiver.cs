/*
 * Turns server responses into client state. GetReceiverData deserializes a stream into a
 * protobuf-net response object, choosing the type by opcode. Each [PacketHandler] method casts
 * Packet.m_object to the type named in its attribute, then updates shared singletons and static
 * flags in Globals managers, GameDefines, ThirdPartyPlatform, MailManager, MonkeyGameLog and
 * CYReceiver. Several handlers send the next request themselves: login runs version check, session
 * verify, challenge, proof and bulletin board, then RequestEnterLoginServer, and the bucket-key
 * reply requests the bucket list, whose reply requests pay info. Most handlers test errorCode
 * against ErrorCode.SUCCESS before changing state, and mail paging keeps its position in
 * mailNumReceived between list replies.
 */
using System;
using System.Collections.Generic;
using sg;
using Assets.Scripts.data;
using System.IO;

/// <summary>
/// Reached through Singleton&lt;NetReceiver&gt;, so the instance field mailNumReceived is shared by
/// every mail list reply handled through that instance.
/// </summary>
public class NetReceiver : Singleton<NetReceiver>
{
	public Packet PlayerInfoChangePacket;
	private NetReceiverPublisher _mPublisher;
	/// <summary>
	/// One-based page counter for mail list paging. While it is 1 the next successful list reply
	/// clears the inbox first; it goes up by one for each further page requested and goes back to 1
	/// after the last page.
	/// </summary>
	private int mailNumReceived = 1;
	
	#region Constructor

	public NetReceiver()
	{
		// The publisher is created once per receiver instance, when the singleton constructs it.
		_mPublisher = new NetReceiverPublisher();
	}
	#endregion
	#region ClientServer

	#region HeartBeat

	/// <summary>
	/// Each handler's attribute pairs a request opcode with the response type its m_object is cast
	/// to, so the attribute type and the GetReceiverData branch for the same opcode must name the
	/// same class or the cast throws InvalidCastException.
	/// </summary>
	[PacketHandler(PacketOpcode.C2GS_HEARTBEAT_REQ, typeof(GS2C_Heartbeat_Res))]
	public void ReceiveHeartBeat(Packet pak)
	{
		GS2C_Heartbeat_Res res = (GS2C_Heartbeat_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			Debug.Log("Receive the heart beat successful.");
			// The manager is tested before use, so a heartbeat that arrives while it tests false
			// is only logged; failed heartbeats do nothing at all.
			if (Singleton<Globals>.Instance.MGSNetManager)
			{
				Singleton<Globals>.Instance.MGSNetManager.ReceiveHeartBeat();
			}
		}
	}
	#endregion

	#endregion

	#region LoginServer

	#region Check channel and Version

	[PacketHandler(PacketOpcode.CHANNEL_AND_VERSION_REQ, typeof(LS2C_Channel_And_Version_Res))]
	public void ReceiveCheckChannelAndVersion(Packet pak)
	{
		// The event is recorded and the packet forwarded whatever its errorCode, so the manager
		// has to check the result itself.
		TalkingDataGA.CY_Event("checkversionsucess");
		Singleton<Globals>.Instance.MGSNetManager.ReceiveCheckChannelAndVersion(pak);
	}
	#endregion

	#region Verify session
	//验证渠道session
	[PacketHandler(PacketOpcode.VERIFY_SESSION_REQ, typeof(LS2C_Verify_Session_Res))]
	public void ReceiveTh3PlatformVerifySession(Packet pak)
	{
		// Both SUCCESS and ACCOUNT_NOT_SET_PASSWORD pass the same packet to the manager, which
		// tells them apart by errorCode; only SUCCESS records the event, and ACCOUNT_FORBIDDEN,
		// PASSWARD_ERROR and any other code change nothing.
		LS2C_Verify_Session_Res res = (LS2C_Verify_Session_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			TalkingDataGA.CY_Event("reqloginsucess");
			Singleton<Globals>.Instance.MGSNetManager.ReceiveTh3PlatformVerifySession(pak);
		}
		else if (res.errorCode == (int)ErrorCode.ACCOUNT_NOT_SET_PASSWORD)
		{
			//触发提示设置密码的UI
			Singleton<Globals>.Instance.MGSNetManager.ReceiveTh3PlatformVerifySession(pak);
		}
		else if (res.errorCode == (int)ErrorCode.ACCOUNT_FORBIDDEN)
		{
		}
		else if (res.errorCode == (int)ErrorCode.PASSWARD_ERROR)
		{
		}
	}
	#endregion

	#region Login challenge
	//渠道服登录挑战
	[PacketHandler(PacketOpcode.LOGIN_CHALLENGE_REQ, typeof(LS2C_Login_Challenge_Res))]
	public void ReceiveLoginChallenge(Packet pak)
	{
		// Like the proof step, this records its event and forwards the packet without looking at
		// errorCode.
		TalkingDataGA.CY_Event("loginsessionone_sucess");
		Singleton<Globals>.Instance.MGSNetManager.ReceiveLoginChallenge(pak);
	}
	#endregion

	#region Login proof
	//渠道服登录证明
	[PacketHandler(PacketOpcode.LOGIN_PROOF_REQ, typeof(LS2C_Login_Proof_Res))]
	public void ReceiveLoginProof(Packet pak)
	{
		TalkingDataGA.CY_Event("loginsessiontwo_sucess");
		Singleton<Globals>.Instance.MGSNetManager.ReceiveLoginProof(pak);
	}
	#endregion

	#region Login Announcement
	[PacketHandler(PacketOpcode.ALL_GAME_BULLETIN_BOARD, typeof(LS2C_Login_Game_Notify_Res))]
	public void ReceiveLoginAnnouncement(Packet pak)
	{
		// The bulletin reply is the last login-server step before the client asks to enter, so the
		// request at the end is sent even when errorCode is not SUCCESS.
		LS2C_Login_Game_Notify_Res res = (LS2C_Login_Game_Notify_Res)pak.m_object;
		Debug.Log("NoticeInfo____" + res.errorCode);
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// Bulletins are appended to the actor's existing queue without clearing it, so
			// receiving this reply twice leaves each bulletin queued twice.
			Queue<NoticeInfo> tempNoticeQueue = Singleton<Globals>.Instance.MGameDataManager.MActorData.NoticeStr;

			for (int i = 0; i < res.bulletins.Count; i++)
			{
				NoticeInfo nt = new NoticeInfo();
				nt.title = res.bulletins[i].title;
				nt.content = res.bulletins[i].content;
				nt.strLink = res.bulletins[i].linkUrl;
				// linkModelId is cast straight to the enum with no range check, so a number with
				// no named member passes through as an unnamed enum value.
				nt.eType = (NoticeInfo.ELinkType)res.bulletins[i].linkModelId;

				tempNoticeQueue.Enqueue(nt);
			}
			
			ThirdPartyPlatform.NoticeContralLoginServer = true;
		}

		// Three outcomes: activation needed and ForbidActiveCode set sends AllPowerfulActiveCode;
		// activation needed without ForbidActiveCode sends nothing from here; activation not
		// needed sends the literal "-1".
		if (ThirdPartyPlatform.needActivtionCode == true)
		{
			if (ThirdPartyPlatform.ForbidActiveCode == true)
			{
				Singleton<Globals>.Instance.MGSNetManager.RequestEnterLoginServer(ThirdPartyPlatform.AllPowerfulActiveCode);
			}
		}
		else
		{
			Singleton<Globals>.Instance.MGSNetManager.RequestEnterLoginServer("-1");
		}

	}
	#endregion

	#region Confirm login gameserver
	//确认登录游戏Server
	[PacketHandler(PacketOpcode.CONFORM_SERVER_REQ, typeof(LS2C_Confirm_Server_Res))]
	public void ReceiveLoginConfirmGameServer(Packet pak)
	{
		// Forwarded unchecked; the manager reads the result from the packet.
		Singleton<Globals>.Instance.MGSNetManager.ReceiveLoginConfirmGameServer(pak);
	}
	#endregion

	#region User binging

	[PacketHandler(PacketOpcode.USER_BINDING_REQ, typeof(LS2C_Account_Bind_Res))]
	public void ReceiveUserBinding(Packet pak)
	{
		// A failed bind clears the saved login name and password, so nothing stale from the
		// attempt is kept.
		LS2C_Account_Bind_Res res = (LS2C_Account_Bind_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
		}
		else
		{
			GameDefines.Setting_LoginName = string.Empty;
			GameDefines.Setting_LoginPass = string.Empty;
		}
	}
	#endregion

	#region User Unbinging
	[PacketHandler(PacketOpcode.USER_UNBINDING_REQ, typeof(LS2C_Account_Unbind_Res))]
	public void ReceiveUserUnbinding(Packet pak)
	{
		// Only a successful unbind clears the saved credentials; a failed one keeps them.
		LS2C_Account_Unbind_Res res = (LS2C_Account_Unbind_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			GameDefines.Setting_LoginName = string.Empty;
			GameDefines.Setting_LoginPass = string.Empty;
		}
	}
	#endregion

	#endregion

	#region ReconnectGameServer
	//重连接游戏Server
	[PacketHandler(PacketOpcode.C2GS_RECONNECT_REQ, typeof(GS2C_Reconnection_Res))]
	public void ReceiveReConnectGameServer(Packet pak)
	{
		GS2C_Reconnection_Res res = (GS2C_Reconnection_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// StartCrypt is called before SendCacheRequestQueue, so the requests cached while
			// disconnected go out only after crypt has been started for the new connection.
			Singleton<Globals>.Instance.MGSNetManager.StartCrypt();
			Singleton<PacketManager>.Instance.SendCacheRequestQueue();
			Debug.Log("Reconnect the game server successful.");
		}
		else if (res.errorCode == (int)ErrorCode.RECONNET_SESSION_NOT_EXIST)
		{
			// The server no longer has the session, so instead of resuming, the restart flag is
			// raised for whoever polls Is_NextFlagRestart; any other error code leaves state
			// unchanged.
			Singleton<Globals>.Instance.Is_NextFlagRestart = true;
		}
	}
	#endregion
	#region EnterGameServer

	[PacketHandler(PacketOpcode.Check_Player_Name_Res, typeof(GS2C_Check_Player_Name_Res))]
	public void ReceiveCheckPlayerName(Packet pak)
	{
		GS2C_Check_Player_Name_Res res = (GS2C_Check_Player_Name_Res)pak.m_object;
	}

	#region Create Role
	[PacketHandler(PacketOpcode.C2GS_CREATE_ROLE_REQ, typeof(GS2C_Create_Player_Res))]
	public void ReceiverCreatePlayer(Packet pak)
	{
		// On success with no playerRole it returns without updating anything; on any other
		// errorCode it only logs an error.
		GS2C_Create_Player_Res res = (GS2C_Create_Player_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			if (res.playerRole == null)
			{
				return;
			}
			// Actor data is filled from the server before the ID, name and level are read back
			// below, so those reads see the new role.
			Singleton<Globals>.Instance.MGameDataManager.MActorData.UpdateFromServerData(res.playerRole);
			Debug.Log("[NetReceiver]:  Request this player necessary data 0.1");

			long playerID = Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
			Debug.Log("[NetReceiver]:  Request this player necessary data 0.2");

			Debug.Log("[NetReceiver]:  Request this player necessary data 0.3");


			long userId = Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID;
			int areaId = Singleton<Globals>.Instance.MGameDataManager.MActorData.PortID;
			// Adding string.Empty turns the numbers into their decimal text; for example player
			// 10025 at level 1 is reported as "10025" and "1".
			TalkingDataGA.TalkingDataCreatRole(userId + string.Empty, Singleton<Globals>.Instance.MGameDataManager.MActorData.BasicData.Name, Singleton<Globals>.Instance.MGameDataManager.MActorData.BasicData.LevelRole + string.Empty);
		}
		else
		{
			Debug.LogError("reguest error");
		}
	}
	#endregion

	#region EnterGameServer
	//登录游戏Server
	[PacketHandler(PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ, typeof(GS2C_Enter_Game_Res))]
	public void ReceiveEnterGameServer(Packet pak)
	{
		GS2C_Enter_Game_Res res = (GS2C_Enter_Game_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// Crypt is started as soon as the server accepts the login, before any other request
			// in this handler is sent.
			Singleton<Globals>.Instance.MGSNetManager.StartCrypt();

			bool createRole;
			createRole = res.isFirst;

			Debug.Log("[NetReceiver]: Success In ReceiveEnterGameServer");

			// When isFirst is true the actor data is left as it is here; otherwise playerRole must
			// be present.
			if (createRole)
			{
			}
			else
			{
				if (res.playerRole == null)
				{
					// This early return also skips the pay query and leaves
					// GameDefines.loginFinish unset.
					return;
				}
				Singleton<Globals>.Instance.MGameDataManager.MActorData.UpdateFromServerData(res.playerRole);
				Debug.Log("[NetReceiver]:  Request this player necessary data 0.1");
			}

			// The pay-status query goes out only while iBuyGameNextPlayer is 0; its reply is
			// handled by ReceivePayIsBuy, which disconnects afterwards.
			if (ThirdPartyPlatform.iBuyGameNextPlayer == 0)
			{
				NetSender.Instance.SendGetPayIsBuy();

				//查询并保存购买信息
				Singleton<Globals>.Instance.MGameDataManager.MActorData.LoadLocalPayData();
			}
			GameDefines.loginFinish = true;
		}
		else if (res.errorCode == (int)ErrorCode.LOGIN_ACCOUNT_BAN)
		{
			// Only LOGIN_ACCOUNT_BAN is recorded; other failures leave every flag unchanged.
			GameDefines.isBeBanedLogin = true;
		}
	}
	#endregion

	#region MANAGER_KICK_OUT

	[PacketHandler(PacketOpcode.GS2C_MANAGER_KICK_OUT, typeof(GS2C_Manager_Kick_Out_Res))]
	public void ReceiverManagerKickout(Packet pak)
	{
		GS2C_Manager_Kick_Out_Res res = (GS2C_Manager_Kick_Out_Res)pak.m_object;
		// SUCCESS and ERR_UNLAWFUL both raise the same restart flag, while ACCOUNT_BAN raises
		// CYReceiver.RealTimeError instead.
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			Singleton<Globals>.Instance.Is_NextFlagRestart = true;
		}
		else if (res.errorCode == (int)ErrorCode.ERR_UNLAWFUL)
		{
			Singleton<Globals>.Instance.Is_NextFlagRestart = true;
		}
		else if (res.errorCode == (int)ErrorCode.ACCOUNT_BAN)
		{
			CYReceiver.RealTimeError = true;
		}
	}
	#endregion

	#region OSS
	[PacketHandler(PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ, typeof(GS2C_OSS_Get_Bucket_Key_Res))]
	public void ReceiveBucketKey(Packet pak)
	{
		GS2C_OSS_Get_Bucket_Key_Res res = (GS2C_OSS_Get_Bucket_Key_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// The timer is reset before the keys are applied, on every successful key reply.
			Singleton<Globals>.Instance.MOssManager.ResetTimer();
			bool f = false;
			// keyType 2 stores upload credentials and keyType 1 stores download credentials;
			// entries with any other keyType are skipped for credentials.
			foreach (GS2C_OSS_Get_Bucket_Key_Res.UserBucketKey sk in res.userBucketKeys)
			{
				if (sk.keyType == 2)
				{
					Singleton<Globals>.Instance.MOssManager.UpdateUpLoadOssStru(sk.accessKeyId, sk.accessKeySecret, sk.securityToken);
				}
				if (sk.keyType == 1)
				{
					Singleton<Globals>.Instance.MOssManager.UpdateDownLoadOssStru(sk.accessKeyId, sk.accessKeySecret, sk.securityToken);
				}

				// f makes InitOssClient run once per reply, using the endpoint of the first entry
				// whatever its keyType; an empty list never initializes the client but still
				// requests the bucket list.
				if (f == false)
				{
					f = true;
					TalkingDataGA.InitOssClient(sk.endpoint);
				}
			}
			// Requesting the bucket list here is what drives ReceiveGetScord next.
			NetSender.Instance.RequestGetScordList();
		}
	}

	[PacketHandler(PacketOpcode.C2GS_OSS_GET_BUCKET_REQ, typeof(GS2C_OSS_Get_Bucket_Res))]
	public void ReceiveGetScord(Packet pak)
	{
		GS2C_OSS_Get_Bucket_Res res = (GS2C_OSS_Get_Bucket_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			if (res.userBuckets != null && res.userBuckets.Count > 0)
			{
				// Every bucket is stored in the OSS manager's dictionary before the one-time
				// download check below reads that dictionary back.
				foreach (GS2C_OSS_Get_Bucket_Res.UserBucket buc in res.userBuckets)
				{
					TalkingDataGA.CY_Event("ossgetbucket_" + buc.fname + "_" + buc.gold);
					Singleton<Globals>.Instance.MOssManager.UpdateScordDic(buc.operateId, buc.type, buc.objKey, buc.bucket, buc.gold, buc.fname, buc.saveTime, buc.md5);
				}
				// FirstDownloadSys is static, so the automatic download runs only for the first
				// non-empty bucket list in the process.
				if (OssManager.FirstDownloadSys == false)
				{
					OssManager.FirstDownloadSys = true;
					Dictionary<int, OssManager.ScordStru> tempDic = Singleton<Globals>.Instance.MOssManager.GetScordList();
					OssManager.ScordStru ss = null;
					if (tempDic != null && tempDic.Count > 0)
					{
						// The loop keeps overwriting ss, so the entry chosen is the last one with
						// _type 1 in the dictionary's enumeration order.
						foreach (OssManager.ScordStru s in tempDic.Values)
						{
							if (s._type == 1)
							{
								ss = s;
							}
						}
						if (ss != null)
						{
							// The file name is GAME_ID, then "_", the player ID and
							// "_slotNum1001"; for player 42 that ends in "_42_slotNum1001".
							string fn = GameDefines.GAME_ID + "_" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID + "_slotNum" + 1001;
							int id = ss.operatId;
							// The Windows editor or USE_Http_Download_Store downloads by file name
							// through MonkeyData, and every other case downloads by the entry's
							// operatId through the OSS manager.
							if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor || GameDefines.USE_Http_Download_Store)
							{
								string fp = fn;
								Assets.Scripts.data.MonkeyData.DownloadPlayerNetData(fp);
							}
							else
							{
								Singleton<Globals>.Instance.MOssManager.DownLoadFromOss(id);
							}
						}
						else
						{
							// With no _type 1 entry there is nothing to download, so login is
							// marked finished here; when the dictionary is null or empty, or the
							// first download already ran, this handler leaves loginFinish alone.
							GameDefines.loginFinish = true;
						}
					}
				}
			}
			else
			{
				// An empty or null bucket list also counts as login finished.
				GameDefines.loginFinish = true;

			}
			// The pay-info request is sent after every successful bucket reply, whichever branch
			// ran above.
			NetSender.Instance.Get_Player_Pay_Info_Req();
		}
	}

	[PacketHandler(PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ, typeof(GS2C_OSS_Put_Bucket_Res))]
	public void ReceivePutBucket(Packet pak)
	{
		GS2C_OSS_Put_Bucket_Res res = (GS2C_OSS_Put_Bucket_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// The whole response goes to MonkeyData, which reads whatever fields it needs.
			Assets.Scripts.data.MonkeyData.OnOssPutBucketRes(res);
		}
	}


	[PacketHandler(PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ, typeof(GS2C_OSS_Del_Bucket_Res))]
	public void ReceiveDelScordResult(Packet pak)
	{
		GS2C_OSS_Del_Bucket_Res res = (GS2C_OSS_Del_Bucket_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// The record is removed by the operateId the server echoes back.
			Singleton<Globals>.Instance.MOssManager.DelOneScore(res.operateId);
		}
	}

	[PacketHandler(PacketOpcode.C2GS_OSS_NOTIFY_End_REQ, typeof(GS2C_OSS_Notify_End_Res))]
	public void ReceiveSaveCheckResult(Packet pak)
	{
		GS2C_OSS_Notify_End_Res res = (GS2C_OSS_Notify_End_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
		}
	}
	#endregion

	#region 支付
	[PacketHandler(PacketOpcode.C2GS_RECHARGE_ADD_REQ, typeof(Send_Player_Role))]
	public void Receiveplayerrole(Packet pak)
	{
		Send_Player_Role res = (Send_Player_Role)pak.m_object;
	}

	[PacketHandler(PacketOpcode.C2GS_RECHARGE_UPDATE_STATE_REQ, typeof(Send_Player_Wealth))]
	public void Receiveplayerwealth(Packet pak)
	{
		Send_Player_Wealth res = (Send_Player_Wealth)pak.m_object;
	}
	[PacketHandler(PacketOpcode.GS2C_MULTIPLE_LOGIN, typeof(GS2C_Multiple_Login_Res))]
	public void OnMultiplePlayerLogin(Packet pak)
	{
		GS2C_Multiple_Login_Res res = (GS2C_Multiple_Login_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// This only raises the flag; nothing here disconnects or changes the UI.
			GameDefines.isMultiPlayerLogin = true;
		}
	}

	[PacketHandler(PacketOpcode.PAY_ADD_ORDER_REQ, typeof(GS2C_Pay_Add_Order_Res))]
	public void ReceivePayAddOrder(Packet pak)
	{
		GS2C_Pay_Add_Order_Res res = (GS2C_Pay_Add_Order_Res)pak.m_object;

		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			Debug.Log("[GUIVipStore]: ReceivePayAddOrder orderId " + res.orderId);
			//创建支付成功
			Singleton<Globals>.Instance.MCYReceiver.GetPayOrderIDSucess(res.orderId, res.goodsId, res.extra);
		}
		else
		{
			CYReceiver.PayFailed = false;
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Get_Player_Pay_Info_Req, typeof(GS2C_Get_Player_Pay_Info_Res))]
	public void ReceiveGS2C_Get_Player_Pay_Info_Res(Packet pak)
	{
		GS2C_Get_Player_Pay_Info_Res res = (GS2C_Get_Player_Pay_Info_Res)pak.m_object;

		// HandleErrorCode sees every code before the success check, including SUCCESS.
		HandleErrorCode(res.errorcode);

		if (res.errorcode == (int)ErrorCode.SUCCESS)
		{
			MonkeyPlayerData monkeydata = Singleton<Globals>.Instance.MGameDataManager.MActorData;

			// The total is stored first, and the same total is passed with each good, so per-good
			// state is computed against the new count.
			monkeydata.UpdatePlayerTotalBuyNum(res.totalBuyTimes);

			foreach (GS2C_Get_Player_Pay_Info_Res.PayGood good in res.payGoods)
			{
				monkeydata.UpdatePlayerShopState(good.goodRegId, good.buyTimes, res.totalBuyTimes);
			}
		}
	}

	[PacketHandler(PacketOpcode.PAY_ND_SEND_STATUS_RES, typeof(GS2C_Pay_Send_Status_Notify_Res))]
	public void ReceivePaySendStatusNotify(Packet pak)
	{
		GS2C_Pay_Send_Status_Notify_Res res = (GS2C_Pay_Send_Status_Notify_Res)pak.m_object;

		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			Debug.Log("[GUIVipStore]: ReceivePaySendStatusNotify orderId " + res.orderId);

			// Purchase counts are updated only when the notify succeeded and its payStatus is
			// SUCCEED.
			if (res.payStatus == (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.SUCCEED)
			{
				MonkeyPlayerData monkeydata = Singleton<Globals>.Instance.MGameDataManager.MActorData;

				monkeydata.UpdatePlayerTotalBuyNum(res.rechargeTotalTimes);
				monkeydata.UpdatePlayerShopState(res.goodRegId, res.rechargeTimes, res.rechargeTotalTimes);

				string strMoney = string.Empty;
				if (res.rechargeTotalTimes == 1)
				{
					ShopListInfo shopInfo = null;
					foreach (ShopListInfo info in monkeydata.MShopListManager.shopListDictionary.Values)
					{
						shopInfo = info;
						break;
					}

					if (shopInfo != null)
					{
						strMoney += "\n" + shopInfo.game_firstPayReward;
					}
				}
				if (res.rechargeTimes == 1)
				{

					ShopListInfo shopInfo1 = null;
					if (monkeydata.MShopListManager.shopListDictionary.TryGetValue(res.goodRegId, out shopInfo1))
					{
						strMoney += "\n" + shopInfo1.game_firstPayDesc;
					}
				}
			}
		}

		Debug.LogWarning("PAY_ND_SEND_STATUS_RES  get msg");
		// This check does not depend on errorCode, so any notify with status SUCCEED or FAIL
		// closes its order; other statuses leave the order open for a later notify.
		if (res.payStatus == (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.SUCCEED || res.payStatus == (int)GS2C_Pay_Send_Status_Notify_Res.PayStatus.FAIL)
		{
			Singleton<Globals>.Instance.MCYReceiver.FinishPayOrder(res.orderId);

			Debug.LogWarning("PAY_ND_SEND_STATUS_RES  do get msg  " + res.orderId);
		}
	}

	[PacketHandler(PacketOpcode.C2GS_PAY_IS_BUY_REQ, typeof(GS2C_Pay_Is_Buy_Res))]
	public void ReceivePayIsBuy(Packet pak)
	{
		GS2C_Pay_Is_Buy_Res res = (GS2C_Pay_Is_Buy_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// The discount price is stored on every successful reply, whether or not the game was
			// bought.
			MonkeyGameLog.SetofflineDiscountPrice(res.discountPrice);
			if (res.isBuy == true)
			{
				Debug.LogWarning("GS2C_PAY_IS_BUY_RES  do get msg  true");
				ThirdPartyPlatform.IsBuyGameNextPlayer = true;
			}
			else
			{
				// A not-bought answer also sets CYReceiver.PayFailed.
				ThirdPartyPlatform.IsBuyGameNextPlayer = false;
				CYReceiver.PayFailed = true;
				Debug.LogWarning("GS2C_PAY_IS_BUY_RES  do get msg  false");
			}
			ThirdPartyPlatform.IsBuyGameDaZhe = res.isDiscount;
		}
		else
		{
			Debug.LogWarning("GS2C_PAY_IS_BUY_RES  do get msg  error");
		}
		// The connection is dropped after every reply to this query, whether it succeeded, failed
		// or returned an error.
		Singleton<Globals>.Instance.MGSNetManager.Disconnect();
	}

	#endregion

	#region

	[PacketHandler(PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ, typeof(GS2C_Redeem_Code_Exchange_Res))]
	public void ReceiveDuihuanma(Packet pak)
	{
		GS2C_Redeem_Code_Exchange_Res res = (GS2C_Redeem_Code_Exchange_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// Redeemed goods are appended to MonkeyGameLog.DuihuamaData, which is not cleared
			// here, so readers must empty it after use.
			foreach (GS2C_Redeem_Code_Exchange_Res.Exchange_Goods goods in res.exchangeGoods)
			{
				MonkeyGameLog.PlayerDuihuanmaGoods playerDuihuanmaGoods = new MonkeyGameLog.PlayerDuihuanmaGoods();
				playerDuihuanmaGoods.goodsID = goods.goodsId;
				playerDuihuanmaGoods.goodsNum = goods.goodsNum;
				MonkeyGameLog.DuihuamaData.Add(playerDuihuanmaGoods);
			}
			// DuihuanmaGet reports the outcome to the code that polls it: 1 for success, 2 for
			// EXCHANGE_CODE_USERD, 5 for any other error.
			MonkeyGameLog.DuihuanmaGet = 1;
		}
		else if (res.errorCode == ((int)ErrorCode.EXCHANGE_CODE_USERD))
		{
			MonkeyGameLog.DuihuanmaGet = 2;
		}
		else
		{
			MonkeyGameLog.DuihuanmaGet = 5;
		}
	}

	#endregion

	#region 邮件
	[PacketHandler(PacketOpcode.C2GS_Mail_List_Req, typeof(GS2C_Mail_List_Res))]
	public void ReceiveGetMailList(Packet pak)
	{
		GS2C_Mail_List_Res res = (GS2C_Mail_List_Res)pak.m_object;
		// A failed reply leaves mailNumReceived unchanged, so paging resumes from the same counter
		// on the next reply.
		int totalNum = res.totalMailNum;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			if (mailNumReceived == 1)
			{
				// Clearing only on page 1 lets the later pages add to the inbox instead of
				// replacing it.
				Singleton<Globals>.Instance.MMailManager.ClearBoxMail();
			}

			foreach (Mail_Proto mp in res.mail)
			{
				Mail mail = new Mail(mp.mailId);
				mail.MailType = mp.mailType;
				mail.Name = mp.title;
				mail.Avatar = mp.admiralAvatar;
				mail.Text = mp.context;
				mail.SendTime = mp.sendtime;
				mail.IsHaveItem = mp.isHaveItem;
				mail.IsRead = mp.isRead;
				for (int i = 0; i < mp.items.Count; i++)
				{
					Mail.MailAwardItem awardItem = new Mail.MailAwardItem();
					awardItem.nItemAmount = mp.items[i].itemNum;
					awardItem.nLogicID = mp.items[i].itemId;
					mail.MailItemList.Add(awardItem);
				}
				// List pages add mail with false, while pushed mail in RecvMail uses true.
				Singleton<Globals>.Instance.MMailManager.AddInBoxMail(mail, false);

			}
			// Example with 75 mails: page 1 ends with 30 < 75, so mails 30 to 60 are requested and
			// the counter becomes 2; then 60 < 75 requests 60 to 90 and makes it 3; then 90 >= 75
			// resets it to 1.
			if (mailNumReceived * 30 < totalNum)//如果没获得30个邮件，就不再获取
			{
				NetSender.Instance.GetMailList(mailNumReceived * 30, (mailNumReceived + 1) * 30);
				mailNumReceived++;
			}
			else
			{
				mailNumReceived = 1;
			}
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Mail_Read_Req, typeof(GS2C_Mail_Read_Res))]
	public void ReceiveReadMail(Packet pak)
	{
		GS2C_Mail_Read_Res res = (GS2C_Mail_Read_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Mail_Send_Req, typeof(GS2C_Mail_Send_Res))]
	public void ReceiveSendMail(Packet pak)
	{
		GS2C_Mail_Send_Res res = (GS2C_Mail_Send_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
		}
		else if (res.errorCode == (int)ErrorCode.NAME_NOT_EXIST)
		{
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Mail_Delete_Req, typeof(GS2C_Mail_Delete_Res))]
	public void ReceiveDeleteMail(Packet pak)
	{
		GS2C_Mail_Delete_Res res = (GS2C_Mail_Delete_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// The mail is removed by the ID in the response.
			Singleton<Globals>.Instance.MMailManager.RemoveInBoxMail(res.mailId);
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Mail_Get_Item_Req, typeof(GS2C_Mail_Get_Item_Res))]
	public void ReceiveGetMailItem(Packet pak)
	{
		GS2C_Mail_Get_Item_Res res = (GS2C_Mail_Get_Item_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// A successful reply with mailId 0 or below changes nothing, so MailsDataGet keeps its
			// previous value.
			if (res.mailId > 0)
			{
				foreach (RewardItem itm in res.items)
				{
					MailManager.PlayerMailGoods playerMailGoods = new MailManager.PlayerMailGoods();
					playerMailGoods.goodsID = itm.itemId;
					playerMailGoods.goodsNum = itm.itemNum;
					// Items are appended to the static MailManager.MailsData and not cleared here,
					// so readers must empty it after use.
					MailManager.MailsData.Add(playerMailGoods);
				}
				MailManager.MailsDataGet = 1;
				MailManager.GetMailID = res.mailId;
			}
		}
		else
		{
			// MailsDataGet 2 marks a failed claim, while 1 above marks a successful one with
			// GetMailID set.
			MailManager.MailsDataGet = 2;
		}
	}


	[PacketHandler(PacketOpcode.GS2C_Mail_Recv_Res, typeof(GS2C_Mail_Recv_Res))]
	public void RecvMail(Packet pak)
	{
		GS2C_Mail_Recv_Res res = (GS2C_Mail_Recv_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// A pushed mail is built field by field exactly as in ReceiveGetMailList, so both stay
			// in step when Mail gains fields.
			Mail mail = new Mail(res.mail.mailId);
			mail.MailType = res.mail.mailType;
			mail.Name = res.mail.title;
			mail.Avatar = res.mail.admiralAvatar;
			mail.Text = res.mail.context;
			mail.SendTime = res.mail.sendtime;
			mail.IsHaveItem = res.mail.isHaveItem;
			mail.IsRead = res.mail.isRead;
			for (int i = 0; i < res.mail.items.Count; i++)
			{
				Mail.MailAwardItem awardItem = new Mail.MailAwardItem();
				awardItem.nItemAmount = res.mail.items[i].itemNum;
				awardItem.nLogicID = res.mail.items[i].itemId;
				mail.MailItemList.Add(awardItem);
			}
			if (res.mail.mailType == 2)//系统邮件
			{
			}
			else if (res.mail.mailType == 3)
			{
			}

			Singleton<Globals>.Instance.MMailManager.AddInBoxMail(mail, true);
			// The unread count goes up by one for each pushed mail, until GetMailNum overwrites it
			// with the server's number.
			Singleton<Globals>.Instance.MMailManager.NewMailCount++;
		}
	}

	[PacketHandler(PacketOpcode.C2GS_Mail_Get_New_Num_Req, typeof(GS2C_Mail_Get_New_Num_Res))]
	public void GetMailNum(Packet pak)
	{
		GS2C_Mail_Get_New_Num_Res res = (GS2C_Mail_Get_New_Num_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// The count is replaced, not added to, so it overrides any increments from RecvMail.
			Singleton<Globals>.Instance.MMailManager.NewMailCount = res.newMailNum;
		}
	}

	#endregion

	#region 游戏数据校验
	[PacketHandler(PacketOpcode.C2GS_UpdateGameData_REQ, typeof(GS2C_Redeem_Code_Exchange_Res))]
	public void ReceiveGameDataUpdate(Packet pak)
	{
		// This reply is read as GS2C_Redeem_Code_Exchange_Res, matching the type in the
		// GetReceiverData branch for C2GS_UpdateGameData_REQ.
		GS2C_Redeem_Code_Exchange_Res res = (GS2C_Redeem_Code_Exchange_Res)pak.m_object;
		if (res.errorCode == (int)ErrorCode.SUCCESS)
		{
			// Success releases B_GameUpdateWaiting; any other code raises CYReceiver.RealTimeError
			// instead.
			MonkeyMC.B_GameUpdateWaiting = false;
		}
		else
		{
			CYReceiver.RealTimeError = true;
		}
	}

	#endregion

	#region 错误码
	private void HandleErrorCode(int code)
	{
		if (code == (int)ErrorCode.PAY_ORDER_ERROR)
		{

		}
		if (code == (int)ErrorCode.ErrBalance)
		{

		}
		if (code == (int)ErrorCode.ErrBalance)
		{

		}

		if (code == (int)ErrorCode.StoryAccountBeban)
		{

		}
		if (code == (int)ErrorCode.LEVELNOTOPEN)
		{

		}
		if (code == (int)ErrorCode.REACH_BUY_TIMES_LIMIT)
		{

		}
		if (code == (int)ErrorCode.NOT_BUY_TIME)
		{

		}
	}

	#endregion


	#endregion

	/// <summary>
	/// Each branch calls protobuf-net's Deserialize&lt;T&gt; on the stream from its current
	/// position; the type chosen for an opcode must match the type in the handler attribute for
	/// that opcode.
	/// </summary>
	public static object GetReceiverData(Stream ms, PacketOpcode pakOpcode)
	{
		if (pakOpcode == PacketOpcode.LOGIN_CHALLENGE_REQ)
		{
			LS2C_Login_Challenge_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Login_Challenge_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.LOGIN_PROOF_REQ)
		{
			LS2C_Login_Proof_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Login_Proof_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.CONFORM_SERVER_REQ)
		{
			LS2C_Confirm_Server_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Confirm_Server_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.USER_BINDING_REQ)
		{
			LS2C_Account_Bind_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Account_Bind_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.USER_UNBINDING_REQ)
		{
			LS2C_Account_Unbind_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Account_Unbind_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.CHANNEL_AND_VERSION_REQ)
		{
			LS2C_Channel_And_Version_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Channel_And_Version_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.VERIFY_SESSION_REQ)
		{
			LS2C_Verify_Session_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Verify_Session_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.OPEN_GAME_REQ)
		{

		}

		else if (pakOpcode == PacketOpcode.ALL_GAME_BULLETIN_BOARD)
		{
			LS2C_Login_Game_Notify_Res o = ProtoBuf.Serializer.Deserialize<LS2C_Login_Game_Notify_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_HEARTBEAT_REQ)
		{
			GS2C_Heartbeat_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Heartbeat_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.NETWORK_CHECK_CONNECT)
		{

		}
		else if (pakOpcode == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
		{
			GS2C_Enter_Game_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Enter_Game_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_RECONNECT_REQ)
		{
			GS2C_Reconnection_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Reconnection_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.Check_Player_Name_Res)
		{
			GS2C_Check_Player_Name_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Check_Player_Name_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_CREATE_ROLE_REQ)
		{
			GS2C_Create_Player_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Create_Player_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_OSS_GET_BUCKET_KEY_REQ)
		{
			GS2C_OSS_Get_Bucket_Key_Res o = ProtoBuf.Serializer.Deserialize<GS2C_OSS_Get_Bucket_Key_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_OSS_GET_BUCKET_REQ)
		{
			GS2C_OSS_Get_Bucket_Res o = ProtoBuf.Serializer.Deserialize<GS2C_OSS_Get_Bucket_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_OSS_PUT_BUCKET_REQ)
		{
			GS2C_OSS_Put_Bucket_Res o = ProtoBuf.Serializer.Deserialize<GS2C_OSS_Put_Bucket_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_OSS_DEL_BUCKET_REQ)
		{
			GS2C_OSS_Del_Bucket_Res o = ProtoBuf.Serializer.Deserialize<GS2C_OSS_Del_Bucket_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_OSS_NOTIFY_End_REQ)
		{
			GS2C_OSS_Notify_End_Res o = ProtoBuf.Serializer.Deserialize<GS2C_OSS_Notify_End_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.GS2C_MANAGER_KICK_OUT)
		{
			GS2C_Manager_Kick_Out_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Manager_Kick_Out_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_RECHARGE_ADD_REQ)
		{
			Send_Player_Role o = ProtoBuf.Serializer.Deserialize<Send_Player_Role>(ms);
			return o;
		}

		else if (pakOpcode == PacketOpcode.GS2C_MULTIPLE_LOGIN)
		{
			GS2C_Multiple_Login_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Multiple_Login_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_RECHARGE_UPDATE_STATE_REQ)
		{
			Send_Player_Wealth o = ProtoBuf.Serializer.Deserialize<Send_Player_Wealth>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.PAY_ADD_ORDER_REQ)
		{
			GS2C_Pay_Add_Order_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Pay_Add_Order_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.PAY_ND_SEND_STATUS_RES)
		{
			GS2C_Pay_Send_Status_Notify_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Pay_Send_Status_Notify_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Get_Player_Pay_Info_Req)
		{
			GS2C_Get_Player_Pay_Info_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Get_Player_Pay_Info_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ)
		{
			GS2C_Redeem_Code_Exchange_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Redeem_Code_Exchange_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_UpdateGameData_REQ)
		{
			// Same type as the redeem-code branch above, because the game-data handler reads this
			// reply as that class.
			GS2C_Redeem_Code_Exchange_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Redeem_Code_Exchange_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Mail_Send_Req)
		{
			GS2C_Mail_Send_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_Send_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Mail_Delete_Req)
		{
			GS2C_Mail_Delete_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_Delete_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Mail_List_Req)
		{
			GS2C_Mail_List_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_List_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Mail_Read_Req)
		{
			GS2C_Mail_Read_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_Read_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Mail_Get_New_Num_Req)
		{
			GS2C_Mail_Get_New_Num_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_Get_New_Num_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.GS2C_Mail_Recv_Res)
		{
			GS2C_Mail_Recv_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_Recv_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_Mail_Get_Item_Req)
		{
			GS2C_Mail_Get_Item_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Mail_Get_Item_Res>(ms);
			return o;
		}
		else if (pakOpcode == PacketOpcode.C2GS_PAY_IS_BUY_REQ)
		{
			GS2C_Pay_Is_Buy_Res o = ProtoBuf.Serializer.Deserialize<GS2C_Pay_Is_Buy_Res>(ms);
			return o;
		}
		// Any opcode without a branch, including the two empty ones, returns null.
		return null;
	}
}
