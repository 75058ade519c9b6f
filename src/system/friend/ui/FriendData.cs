/*
 * Keeps the player's friend state: a server friend list, pending applications, a history of each
 * friend's reported play minutes, and counters that turn friends' play time into bonuses.
 * RefreshFriendList calls CgiGetFriendList, compares the result with friendHistory_, and adds
 * minutes gained since the last refresh to the MINUTE_DIFF and MINUTE_TOTAL ints in friSave_. Load
 * and Write convert friendHistory_ and newFriendList_ to and from the byte slots of friSave_, so
 * those lists persist only through that round trip. UpdatePlayTime counts the player's own minutes
 * and queues the new-friend bonus form. Most server calls require a non-empty saved friend name.
 */
namespace system.friend.ui
{
	using system.form;
	using bririlin.common.cfg;
	using bririlin.unity.system;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using java.io;
	using java.lang;
	using java.net;
	using java.util;
	using native;

	public abstract class FriendData
	{
		/// <summary>
		/// Sent as the max parameter on apply and approve, and used to decide whether pending
		/// applications can still be accepted.
		/// </summary>
		public int FRIEND_MAX = 10;
		protected string yv = BririlinText.LT("フレンド申請 " + cfg.MyConfig.APPLICATION_NAME);
		protected string yw = BririlinText.LT(cfg.MyConfig.APPLICATION_NAME + "for Androidで\nフレンド申請したよ!\n承認してね。");
		protected string yx = BririlinText.LT("フレンド申請 " + cfg.MyConfig.APPLICATION_NAME);
		protected string yy = BririlinText.LT(cfg.MyConfig.APPLICATION_NAME + "for Androidをインストールして\n" + "フレンドで\nID：「<0>」\nを探してね。\n\nDLはこっちだよ\n") + "http://friend-portal.example/friend/?gm=" + bririlin.common.cfg.Config.PID + "&dl=store";
		internal static FriendData instance_;

		public bool requestFlag_;

		/// <summary>
		/// GetPlayBonus gives one bonus per this many accumulated friend minutes, capped at
		/// PLAY_BONUS_MAX; setting either value to 0 disables the bonus.
		/// </summary>
		public int PLAY_BONUS_INTERVAL_MINUTE = 40;

		public int PLAY_BONUS_MAX = 20;

		public int PLAY_NEW_FRIEND_BONUS = 7;

		/// <summary>
		/// Filled by CgiGetFriendList with entries whose state is STATE_FRIEND; applyList_ gets
		/// STATE_APPLY entries, and entries in any other state are dropped.
		/// </summary>
		public Vector friendList_ = new Vector();

		public Vector applyList_ = new Vector();

		/// <summary>
		/// Friends first seen in the friend state during a refresh; persisted in the
		/// FRISAVEB_NEW_FRIEND slot and checked by UpdatePlayTime.
		/// </summary>
		public Vector newFriendList_ = new Vector();

		/// <summary>
		/// Holds every persisted value, indexed by the FRISAVEP/I/L/S/B constants; each *_END
		/// constant is the length of its default array.
		/// </summary>
		public bririlin.unity.util.SecureProperty friSave_;
		public static int FRISAVEP_END = 0;
		public static SecureProperty[] defFriSaveP_ = new SecureProperty[0];
		/// <summary>
		/// Indices into friSave_.ints. MINUTE_DIFF builds up the friend minutes that GetPlayBonus
		/// converts, MINUTE_TOTAL keeps a running sum, and Load copies TOTAL into PREVIOUS.
		/// </summary>
		public static int FRISAVEI_FLAG = 0;
		public static int FRISAVEI_MINUTE_MY = 1;
		public static int FRISAVEI_MINUTE_PREVIOUS = 2;
		public static int FRISAVEI_MINUTE_DIFF = 3;
		public static int FRISAVEI_MINUTE_TOTAL = 4;
		public static int FRISAVEI_SAVE_VERSION = 5;
		public static int FRISAVEI_NEW_FRIEND_COUNT = 6;
		public static int FRISAVEI_END = 7;
		public static int[] defFriSaveI_ = new int[FRISAVEI_END];
		public bririlin.unity.util.SecureInt previousUpdateMinute_ = new bririlin.unity.util.SecureInt(-1);

		/// <summary>
		/// One FriendPlayTimeData per friend ever seen, holding the last minute count reported for
		/// them; the baseline for minute deltas in RefreshFriendList.
		/// </summary>
		private Vector friendHistory_ = new Vector();

		private Friend randomFriend_;

		private bool friendDataUpdated_;

		public bool alreadyCheckPlayTimeBonus_;

		public bool alreadyCheckNewFriendBonus_;

		private long playTimeSec_;

		/// <summary>
		/// -1 means the first UpdatePlayTime call has not yet set the tick baseline.
		/// </summary>
		private long playTimeBegin_ = (long)-1;
		public static int FRISAVE_FLAG_ABOUT_FRIEND = 1;
		public static int FRISAVEL_END = 0;
		public static long[] defFriSaveL_ = new long[0];
		public static int FRISAVES_FRIEND_NAME = 0;
		public static int FRISAVES_END = 1;
		public static string[] defFriSaveS_ = new string[] {
			string.Empty
		};
		/// <summary>
		/// Slots in friSave_.bins; the array is created with FRISAVEB_END entries.
		/// </summary>
		public static int FRISAVEB_FRIEND_HISTORY = 0;
		public static int FRISAVEB_NEW_FRIEND = 1;
		public static int FRISAVEB_END = 2;
		public static byte[][] defFriSaveB_ = JTool.MakeArray<byte[][]>(new int[] {
			FRISAVEB_END,	// 2
			0
		});

		/// <summary>
		/// Returns the static instance_, which stays null until something assigns it.
		/// </summary>
		public static FriendData GetInstance()
		{
			return instance_;
		}

		internal FriendData()
		{
			friSave_ = new bririlin.unity.util.SecureProperty(defFriSaveP_, defFriSaveI_, defFriSaveL_, defFriSaveS_, defFriSaveB_);
		}

		public void Init()
		{
		}

		public void Load(byte[] data)
		{
			// A fresh property is built before loading so values absent from the data fall back to
			// the defaults instead of keeping old state.
			friSave_ = new bririlin.unity.util.SecureProperty(defFriSaveP_, defFriSaveI_, defFriSaveL_, defFriSaveS_, defFriSaveB_);
			friSave_.Load(data);
			UnpackFriendBinalyData();
			// Uses the loaded total as the starting point for this session.
			friSave_.ints[FRISAVEI_MINUTE_PREVIOUS] = new bririlin.unity.util.SecureInt(friSave_.ints[FRISAVEI_MINUTE_TOTAL]);
		}

		public byte[] Write()
		{
			// Must run before serializing so the bins reflect the current history and new-friend
			// lists.
			PackFriendBinalyData();
			return friSave_.ToByteArray();
		}

		public void NewGame(bool take)
		{
			InitializeData();
		}

		public void LoadGame(byte[] data)
		{
			InitializeData();
		}

		public byte[] WriteGame()
		{
			ByteArrayOutputStream baoStream = null;
			byte[] result;
			try
			{
				baoStream = new ByteArrayOutputStream();
				result = baoStream.ToByteArray();
			}
			finally
			{
				if (baoStream != null)
				{
					baoStream.Close();
				}
				baoStream = null;
			}
			return result;
		}

		/// <summary>
		/// Format of each slot: an int count followed by that many serialized records.
		/// UnpackFriendBinalyData reads the same layout back.
		/// </summary>
		private void PackFriendBinalyData()
		{
			ByteArrayOutputStream baoStream = null;
			try
			{
				baoStream = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baoStream, friendHistory_.Size());
				for (int i = 0; i < friendHistory_.Size(); i++)
				{
					FriendPlayTimeData friendPlayTimeData = (FriendPlayTimeData)friendHistory_.ElementAt(i);
					friendPlayTimeData.Serialize(baoStream);
				}
				friSave_.bins[FRISAVEB_FRIEND_HISTORY] = baoStream.ToByteArray();
				// The first stream is closed and replaced here; the finally block closes whichever
				// stream is current.
				baoStream.Close();
				baoStream = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baoStream, newFriendList_.Size());
				for (int j = 0; j < newFriendList_.Size(); j++)
				{
					Friend friend = (Friend)newFriendList_.ElementAt(j);
					friend.Serialize(baoStream);
				}
				friSave_.bins[FRISAVEB_NEW_FRIEND] = baoStream.ToByteArray();
				baoStream.Close();
			}
			finally
			{
				if (baoStream != null)
				{
					baoStream.Close();
				}
				baoStream = null;
			}
		}

		private void UnpackFriendBinalyData()
		{
			ByteArrayInputStream baiStream = null;
			// An empty history slot ends the unpack early, so newFriendList_ also keeps its
			// current contents in that case.
			if (friSave_.bins[FRISAVEB_FRIEND_HISTORY] == null || friSave_.bins[FRISAVEB_FRIEND_HISTORY].Length == 0)
			{
				return;
			}
			try
			{
				friendHistory_.Clear();
				baiStream = new ByteArrayInputStream(friSave_.bins[FRISAVEB_FRIEND_HISTORY]);
				// A present but zero-length slot leaves the matching list cleared rather than
				// failing on the count read.
				if (baiStream.Available() > 0)
				{
					int num = StreamUtil.ReadInt(baiStream);
					for (int i = 0; i < num; i++)
					{
						FriendPlayTimeData friendPlayTimeData = new FriendPlayTimeData();
						friendPlayTimeData.Deserialize(baiStream);
						friendHistory_.AddElement(friendPlayTimeData);
					}
				}
				baiStream.Close();
				newFriendList_.Clear();
				baiStream = new ByteArrayInputStream(friSave_.bins[FRISAVEB_NEW_FRIEND]);
				if (baiStream.Available() > 0)
				{
					int j = StreamUtil.ReadInt(baiStream);
					while (j > 0)
					{
						Friend friend = new Friend();
						friend.Deserialize(baiStream);
						newFriendList_.AddElement(friend);
						j--;
					}
				}
				baiStream.Close();
			}
			finally
			{
			}
		}

		public void CgiRegistFriend(string name, long minute)
		{
			string parameter = BririlinBase.MakeQuery("name", name);
			// A minute of -1 sends an empty m parameter instead of a number.
			string parameter2 = BririlinBase.MakeQuery("m", (minute != (long)-1) ? JString.ValueOf(minute) : string.Empty);
			BririlinBase.Connect("friend/regist_friend.php" + parameter + parameter2);
		}

		/// <summary>
		/// Both lists are cleared first, so a failed or empty response leaves them empty. The
		/// returned value is the friendList_ field itself, not a copy.
		/// </summary>
		public virtual Vector CgiGetFriendList()
		{
			friendList_.RemoveAllElements();
			applyList_.RemoveAllElements();
			Vector result;
			try
			{
				byte[] array = BririlinBase.Connect("friend/friend_get.php");
				if (array.Length == 0)
				{
					result = friendList_;
				}
				else
				{
					// The response is one comma-separated text, and each piece is parsed into a
					// Friend.
					string[] array2 = StringUtil.Split(JString.New(array), ",");
					Friend friend;
					for (int i = 0; i < array2.Length; i++)
					{
						friend = new Friend(array2[i]);
						if (friend.state_.Get() == Friend.STATE_APPLY)
						{
							applyList_.AddElement(friend);
						}
						else if (friend.state_.Get() == Friend.STATE_FRIEND)
						{
							friendList_.AddElement(friend);
						}
					}
					result = friendList_;
				}
			}
			catch (System.Exception e)
			{
				friendList_.RemoveAllElements();
				applyList_.RemoveAllElements();
				// Rethrown after clearing, so callers such as RefreshFriendList never see
				// half-filled lists.
				throw e;
			}
			return result;
		}

		public Friend CgiSearchFriend(string friendId)
		{
			// Search, apply, approve and refuse all throw when no friend name is registered;
			// CgiRandomFriend returns null instead.
			if (!CheckRegistFriend())
			{
				throw new System.Exception();
			}
			// Only search trims the id; apply, approve and refuse send it as given.
			string parameter = BririlinBase.MakeQuery("friendid", friendId.Trim());
			byte[] array = BririlinBase.Connect("friend/friend_search.php" + parameter);
			Friend result;
			if (array.Length == 0)
			{
				result = null;
			}
			else
			{
				result = new Friend(array);
			}
			return result;
		}

		public void CgiApplyFriend(string friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new System.Exception();
			}
			string parameter = BririlinBase.MakeQuery("friendid", friendId);
			string parameter2 = BririlinBase.MakeQuery("max", JString.ValueOf(FRIEND_MAX));
			BririlinBase.Connect("friend/friend_apply.php" + parameter + parameter2);
		}

		public void CgiApproveFriend(string friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new System.Exception();
			}
			string parameter = BririlinBase.MakeQuery("friendid", friendId);
			string parameter2 = BririlinBase.MakeQuery("max", JString.ValueOf(FRIEND_MAX));
			BririlinBase.Connect("friend/friend_approve.php" + parameter + parameter2);
		}

		public void CgiRefuseFriend(string friendId)
		{
			if (!CheckRegistFriend())
			{
				throw new System.Exception();
			}
			string parameter = BririlinBase.MakeQuery("friendid", friendId);
			BririlinBase.Connect("friend/friend_refuse.php" + parameter);
		}

		public Friend CgiRandomFriend()
		{
			if (!CheckRegistFriend())
			{
				return null;
			}
			byte[] array = BririlinBase.Connect("friend/friend_random.php");
			Friend result;
			if (array.Length == 0)
			{
				result = null;
			}
			else
			{
				result = new Friend(array);
			}
			return result;
		}

		public string GetFriendName()
		{
			return SecureString.ToString(friSave_.strs[FRISAVES_FRIEND_NAME]);
		}

		public string GetFriendID()
		{
			BririlinBase bririlinBase = BririlinBase.GetInstance();
			if (bririlinBase == null)
			{
				return string.Empty;
			}
			return bririlinBase.GetFriendId();
		}

		public void SetFriendName(string name)
		{
			friSave_.strs[FRISAVES_FRIEND_NAME] = bririlin.unity.util.SecureString.ValueOf(name);
		}

		/// <summary>
		/// Registration is judged only by a non-empty saved friend name.
		/// </summary>
		public bool CheckRegistFriend()
		{
			return friSave_.strs[FRISAVES_FRIEND_NAME] != null && friSave_.strs[FRISAVES_FRIEND_NAME].Length() > 0;
		}

		public int GetPlayBonus()
		{
			if (PLAY_BONUS_MAX == 0 || PLAY_BONUS_INTERVAL_MINUTE == 0)
			{
				return 0;
			}
			// Example: MINUTE_DIFF 130 with interval 40 gives 3; a diff of 1000 gives 25, which is
			// capped to 20.
			int num = friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() / PLAY_BONUS_INTERVAL_MINUTE;
			if (num > PLAY_BONUS_MAX)
			{
				num = PLAY_BONUS_MAX;
			}
			return num;
		}

		/// <summary>
		/// Returns at once when no name is registered. Otherwise it adds up friend minutes gained
		/// since the last refresh, records unseen friends, marks friends who left, sets
		/// requestFlag_, and saves through BririlinBase.
		/// </summary>
		public void RefreshFriendList()
		{
			if (!CheckRegistFriend())
			{
				return;
			}
			try
			{
				// Reset first so that a failed refresh never reports an update.
				friendDataUpdated_ = false;
				CgiGetFriendList();
				int num = 0;
				// Friends and applicants are checked in one pass, so a known applicant also gets
				// its stored state updated.
				Vector vector2 = new Vector();
				for (int i = 0; i < friendList_.Size(); i++)
				{
					vector2.AddElement(friendList_.ElementAt(i));
				}
				for (int j = 0; j < applyList_.Size(); j++)
				{
					vector2.AddElement(applyList_.ElementAt(j));
				}
				for (int k = 0; k < vector2.Size(); k++)
				{
					Friend friend = (Friend)vector2.ElementAt(k);
					bool flag = false;
					for (int l = 0; l < friendHistory_.Size(); l++)
					{
						FriendPlayTimeData friendPlayTimeData = (FriendPlayTimeData)friendHistory_.ElementAt(l);
						if (friend.friendId_.Equals(friendPlayTimeData.friendId_))
						{
							flag = true;
							if (friend.state_.Get() == Friend.STATE_FRIEND)
							{
								// Only positive gains count. Example: stored 50 and reported 65
								// adds 15, while a reported 40 adds nothing but still becomes the
								// new baseline.
								int num2 = friend.minute_.Get() - friendPlayTimeData.minute_.Get();
								if (num2 > 0)
								{
									num += num2;
								}
								friendPlayTimeData.minute_ = new bririlin.unity.util.SecureInt(friend.minute_);
							}
							friendPlayTimeData.state_ = new bririlin.unity.util.SecureInt(friend.state_);
							break;
						}
					}
					// An unseen friend contributes all of its reported minutes, e.g. 30. An unseen
					// applicant is not stored in history, so it sets friendDataUpdated_ again on
					// each refresh while it stays pending.
					if (!flag)
					{
						if (friend.state_.Get() == Friend.STATE_FRIEND)
						{
							FriendPlayTimeData obj = new FriendPlayTimeData(SecureString.ToString(friend.friendId_), friend.minute_.Get(), friend.state_.Get());
							friendHistory_.AddElement(obj);
							num += friend.minute_.Get();
							newFriendList_.AddElement(friend);
						}
						friendDataUpdated_ = true;
					}
				}
				// Continuing the example, 15 + 30 = 45 is added to both DIFF and TOTAL.
				friSave_.ints[FRISAVEI_MINUTE_DIFF] = new bririlin.unity.util.SecureInt(friSave_.ints[FRISAVEI_MINUTE_DIFF].Get() + num);
				friSave_.ints[FRISAVEI_MINUTE_TOTAL] = new bririlin.unity.util.SecureInt(friSave_.ints[FRISAVEI_MINUTE_TOTAL].Get() + num);
				// History friends missing from the new friend list get state -1, so they stop
				// counting as friends but keep their minute baseline.
				for (int m = 0; m < friendHistory_.Size(); m++)
				{
					FriendPlayTimeData friendPlayTimeData2 = (FriendPlayTimeData)friendHistory_.ElementAt(m);
					if (friendPlayTimeData2.state_.Get() == Friend.STATE_FRIEND)
					{
						bool flag2 = false;
						for (int n = 0; n < friendList_.Size(); n++)
						{
							Friend friend2 = (Friend)friendList_.ElementAt(n);
							if (friendPlayTimeData2.friendId_.Equals(friend2.friendId_))
							{
								flag2 = true;
								break;
							}
						}
						if (!flag2)
						{
							friendPlayTimeData2.state_ = new bririlin.unity.util.SecureInt(-1);
						}
					}
				}
				requestFlag_ = false;
				// Set only when someone is waiting and there is still room below FRIEND_MAX.
				if (applyList_.Size() > 0 && friendList_.Size() < FRIEND_MAX)
				{
					requestFlag_ = true;
				}
				BririlinBase instance_ = BririlinBase.GetInstance();
				instance_.Save();
			}
			catch (System.Exception e)
			{
				if (Config.PRINT)
				{
					Log.Info(e);
				}
				friendDataUpdated_ = false;
				throw e;
			}
		}

		public bool UpdateRandomFriend()
		{
			Friend friend = null;
			try
			{
				// Failures are logged and treated as no result, so a failed call clears
				// randomFriend_.
				friend = CgiRandomFriend();
			}
			catch (System.Exception e)
			{
				if (Config.PRINT)
				{
					Log.Info(e);
				}
			}
			randomFriend_ = friend;
			return randomFriend_ != null;
		}

		public bool ExistRandomFriend()
		{
			return randomFriend_ != null;
		}

		public Friend GetRandomFriend()
		{
			return randomFriend_;
		}

		/// <summary>
		/// Fills the area in 4-pixel bands and moves each colour channel by (end - start) / (h / 4
		/// + 1) per band. Example: h = 20, sr = 0, dr = 60 gives a step of 10. With sy = 6 the
		/// first band starts one step in, at 10, and is 2 pixels high so later bands line up on
		/// multiples of 4. The last band is cut to fit, and channels are clamped to 0..255.
		/// </summary>
		private static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
		{
			if (w <= 0 || h <= 0)
			{
				return;
			}
			int num = dx;
			int i = dy;
			int num3 = dy + h;
			double num4 = (double)(dr - sr) / (double)(h / 4 + 1);
			double num5 = (double)(dg - sg) / (double)(h / 4 + 1);
			double num6 = (double)(db - sb) / (double)(h / 4 + 1);
			double num7 = (double)sr + (double)(sy / 4) * num4;
			double num8 = (double)sg + (double)(sy / 4) * num5;
			double num9 = (double)sb + (double)(sy / 4) * num6;
			int num10;
			while (i < num3)
			{
				num7 = ((num7 <= 255.0) ? num7 : 255.0);
				num7 = ((num7 >= 0.0) ? num7 : 0.0);
				num8 = ((num8 <= 255.0) ? num8 : 255.0);
				num8 = ((num8 >= 0.0) ? num8 : 0.0);
				num9 = ((num9 <= 255.0) ? num9 : 255.0);
				num9 = ((num9 >= 0.0) ? num9 : 0.0);
				g.SetColor(Graphics.GetColorOfRGB((int)num7, (int)num8, (int)num9));
				if (i == dy && sy % 4 != 0)
				{
					num10 = sy % 4;
				}
				else if (i + 4 > num3)
				{
					num10 = num3 - i;
				}
				else
				{
					num10 = 4;
				}
				g.FillRect(num, i, w, num10);
				i += num10;
				num7 += num4;
				num8 += num5;
				num9 += num6;
			}
		}

		public static void ActionSendMail(string subject, string text)
		{
			AppPlugin.LaunchMailer(subject, text);
		}

		public bool IsFriendDataUpdated()
		{
			return friendDataUpdated_;
		}

		/// <summary>
		/// Clears the once-per-game check flags; both NewGame and LoadGame call it.
		/// </summary>
		public void InitializeData()
		{
			alreadyCheckPlayTimeBonus_ = false;
			alreadyCheckNewFriendBonus_ = false;
		}

		public static bool IsEffectiveRegistName(string name)
		{
			return FriendData.IsEffectiveRegistName(name, -1);
		}

		/// <summary>
		/// A max of -1 means no length limit. Names that are null, empty, whitespace-only or too
		/// long are rejected, and so are names that fail UTF-8 URL encoding.
		/// </summary>
		public static bool IsEffectiveRegistName(string name, int max)
		{
			if (name == null)
			{
				return false;
			}
			if (name.Length == 0)
			{
				return false;
			}
			if (name.Trim().Length == 0)
			{
				return false;
			}
			if (max != -1 && name.Length > max)
			{
				return false;
			}
			try
			{
				string text = URLEncoder.Encode(name, "UTF-8");
				if (text == null)
				{
					return false;
				}
				if (text.Length == 0)
				{
					return false;
				}
				if (text.Trim().Length == 0)
				{
					return false;
				}
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		public FriendForm GetCurrentForm()
		{
			return GetCurrentForm(null);
		}

		/// <summary>
		/// An unregistered player always gets the name-input form, and it keeps the friend so it
		/// can continue afterwards. A registered player gets the list when friend is null,
		/// otherwise the apply form for that friend.
		/// </summary>
		public FriendForm GetCurrentForm(Friend friend)
		{
			if (!CheckRegistFriend())
			{
				FriendForm result = new FriendForm(FriendForm.TYPE_INPUT_NAME);
				result.friend_ = friend;
				return result;
			}
			if (friend == null)
			{
				return new FriendForm(FriendForm.TYPE_FRIEND_LIST);
			}
			FriendForm friendForm = new FriendForm(FriendForm.TYPE_APPLY);
			friendForm.friend_ = friend;
			return friendForm;
		}

		public void UpdatePlayTime()
		{
			long num = JSystem.CurrentTimeMillis();
			// The first call starts the baseline without counting any time.
			if (playTimeBegin_ == (long)-1)
			{
				playTimeSec_ = 0L;
				playTimeBegin_ = num;
			}
			long num2 = num - playTimeBegin_;
			// Adds at most one second per call and resets the baseline, so a gap of several
			// seconds between calls still counts as one second.
			if (num2 > 1000L)
			{
				playTimeSec_ += 1L;
				playTimeBegin_ = num;
			}
			// Every 60 counted seconds adds one minute to MINUTE_MY.
			if (playTimeSec_ >= 60L)
			{
				friSave_.ints[FRISAVEI_MINUTE_MY] = new bririlin.unity.util.SecureInt(friSave_.ints[FRISAVEI_MINUTE_MY].Get() + 1);
				playTimeSec_ = 0L;
			}
			global::form.FormManager instance_ = global::form.FormManager.GetInstance();
			// Each push raises the persisted NEW_FRIEND_COUNT, so after 10 pushes no more bonus
			// forms are queued, regardless of the list.
			if (!alreadyCheckNewFriendBonus_ && newFriendList_.Size() > 0 && PLAY_NEW_FRIEND_BONUS > 0 && friSave_.ints[FRISAVEI_NEW_FRIEND_COUNT].Get() < 10)
			{
				friSave_.ints[FRISAVEI_NEW_FRIEND_COUNT] = new bririlin.unity.util.SecureInt(friSave_.ints[FRISAVEI_NEW_FRIEND_COUNT].Get() + 1);
				instance_.Push(new FriendForm(FriendForm.TYPE_NEW_FRIEND_BONUS1));
			}
		}

		public abstract void PlayBonus(int value);
	}
}
