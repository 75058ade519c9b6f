using System;
using System.Collections.Generic;
using System.Globalization;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using game.map;
using java.io;
using java.util;

namespace main
{
	// The members of the application's data the other parts use and none holds: its creation,
	// the save defaults and the system save, resource slots, drawing helpers, popups and the Z sort.
	public partial class AppData : SaveRecorder
	{
		public enum SEB_C { BTN_UNDER = RESCOM_SEB_SHORTCUT_ICON }
		public enum EVENT_LIFT_SCRIPT { CUSTOMER = EventData.EVENT_TYPE_FIND_CUSTOMER_GROUP }
		// Kinds of an invention's results (Invention.get_[i][0]), as SubForm.InitInventionComplete gives them.
		public enum REWARD_KIND { GET_SKI = 9, GET_ITEM = 44 }

		private const string NUM_CHARS = "0123456789-+,×.:/";
		private const int POPUP_LIFE = 60;

		private static int[] drawSeb_tmp = new int[4];
		private static int[] getBRectSeb_tmp = new int[4];
		private static int[] transormTopView_tmp = new int[2];
		private static int[] transormIsometricView_tmp = new int[2];
		private static int[] getNearNeighborNode_list = new int[2];
		private static int[] crossPointTmp_ = new int[2];
		private static int[][] crossPoint2Tmp_ = { new int[2], new int[2] };
		private static int[] rotatePoint_tmp = new int[2];
		private static float[] rotatePointF_tmp = new float[2];
		private static int[] rotateCellPoint_tmp = new int[2];
		private static int[] getEvenlyDivisionArea_tmp_ = new int[2];

		public int[] playSeTable_ = new int[N_B];
		public long[] playSeTime_ = new long[N_B];
		private Vector effect_ = new Vector();

		private readonly ResourceManager[] resOther_ = new ResourceManager[RES_END];
		private int season_ = -1;

		private class GameObject
		{
			public int[] p = new int[GOBJP_END];
			public object obj;
			public ChipBase chip;
		}
		private readonly List<GameObject>[] gameObjects_ = { new List<GameObject>(), new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };
		private readonly int[] gameObjectSize_ = new int[ZLIST_END];

		private class Popup
		{
			public string text;
			public List<int[]> gets;
			public int frame;
		}
		private readonly List<Popup> popups_ = new List<Popup>();
		private readonly List<Popup> getPopups_ = new List<Popup>();

		static AppData()
		{
			defSysSaveP_ = new Property[SYSSAVEP_END];
			defSysSaveI_ = new int[SYSSAVEI_END];
			defSysSaveI_[SYSSAVEI_VER] = APPLI_VERSION;
			defSysSaveI_[SYSSAVEI_REGIST_WAIT] = REGIST_WAIT;
			defSysSaveI_[SYSSAVEI_BGM_LEVEL] = 3;
			defSysSaveI_[SYSSAVEI_SE_LEVEL] = 3;
			for (int i = SYSSAVEI_SAVE1_DATE; i <= SYSSAVEI_AUTO2_DATE; i++) defSysSaveI_[i] = -1;
			defSysSaveL_ = new long[SYSSAVEL_END];
			defSysSaveS_ = Strings(SYSSAVES_END);
			foreach (int i in new[] { SYSSAVES_SAVE1_MONEY, SYSSAVES_SAVE2_MONEY, SYSSAVES_AUTO1_MONEY, SYSSAVES_AUTO2_MONEY }) defSysSaveS_[i] = "0";
			defSysSaveB_ = Bins(SYSSAVEB_END);

			defSaveP_ = new Property[SAVEP_END];
			for (int i = 0; i < defSaveP_.Length; i++) defSaveP_[i] = new Property(new Property[0], new int[0], new long[0], new string[0], new byte[0][]);
			defSaveI_ = new int[SAVEI_END];
			defSaveI_[SAVEI_YEAR] = 1;
			defSaveI_[SAVEI_MONTH] = 1;
			defSaveL_ = new long[SAVEL_END];
			defSaveS_ = Strings(SAVES_END);
			defSaveB_ = Bins(SAVEB_END);

			softLabels_ = new string[] { "", "決定", "終了", "戻る", "はい", "いいえ", "確認", "ｾｰﾌﾞ", "ﾒﾆｭｰ", "ﾏｲ", "ﾊｲｽｺｱ", "ｻｲﾄ", "補足", "解除", "詳細", "外す", "改名",
				"回転", "開始", "切替", "ｽｷｯﾌﾟ", "ﾏｯﾌﾟ", "ｽﾃｰﾀｽ", "ﾍﾙﾌﾟ", "ｵｰﾄ", "解除", "設定", "下へ", "上へ", "生産", "合成", "仲間", "追跡", "最大", "褒美",
				"船へ", "牢屋", "職業", "名前", "ﾊﾟｽﾜｰﾄﾞ", "入手", "ｵｽｽﾒ", "閉じる", "行動", "倉庫", "効果", "同意", "規約", "ｼｬｯﾌﾙ", "停止", "履歴", "投入",
				"初期化", "ｽﾄｯﾌﾟ", "完了", "解雇", "ｽｷﾙ", "完了", "ﾊﾟﾝﾌﾟｷﾝ", "撤去", "購入", "売却", "Lv", "ｽﾞｰﾑ", "情報", "全て", "相性", "実績", "ﾗﾝｷﾝｸﾞ",
				"ｽﾎﾟｯﾄ", "棄権", "加工", "復元" };
			COLOR_COMMAND_BG = Graphics.GetColorOfRGB(255, 226, 140);
			COLOR_COMMAND_TEXT = Graphics.GetColorOfRGB(60, 40, 20);
			COLOR_SELECT_BG = Graphics.GetColorOfRGB(255, 226, 140);
			COLOR_SELECT_TEXT = Graphics.GetColorOfRGB(60, 40, 20);
			COLOR_OLD_SELECT_BG = Graphics.GetColorOfRGB(230, 220, 190);
			COLOR_COMMAND_BOLD = Graphics.GetColorOfRGB(20, 20, 255);
			COLOR_FONT_BLACK = Graphics.GetColorOfRGB(30, 30, 30);
			COLOR_FONT_LIGHTBLUE = Graphics.GetColorOfRGB(80, 170, 255);
			COLOR_FONT_GRAY = Graphics.GetColorOfRGB(140, 140, 140);
			COLOR_FONT_BLUE = Graphics.GetColorOfRGB(0, 84, 255);
			COLOR_FONT_RED = Graphics.GetColorOfRGB(230, 30, 30);
			COLOR_FONT_WHITE = Graphics.GetColorOfRGB(255, 255, 255);
			COLOR_FONT_BROWN = Graphics.GetColorOfRGB(113, 60, 29);
			COLOR_RULED_LINE = Graphics.GetColorOfRGB(200, 190, 170);
			DEF_COLOR_BLACK = Graphics.GetColorOfRGB(0, 0, 0);
			SEASON_FLAG = new[] { 1, 2, 4, 8 };
			SEASON_LIST = new[] { "春", "夏", "秋", "冬" };
			SEASONNAME = SEASON_LIST;
			MANAGE_LIST = new[] { new[] { "人気", "人気" }, new[] { "魅力", "魅力" }, new[] { "ﾑｰﾄﾞ", "ﾑｰﾄﾞ" }, new[] { "開拓", "開拓率" } };	// {名前, 施設情報の見出し}
			DIRECT3 = ext.util.Lib.DIR_LIST;
			DIRECT3_DIR = new[] { 0, 1, 2, 3 };
			jumpTable_ = new[] { 3, 4, 5, 5, 4, 2 };
			random = new JRandom();
			BGM = new[] { 0, 1, 2, 3, 4, 5 };
			HISYO_SEB_LIST = new[] { 0 };
			// The command buttons' icons (BuildCommand.TYPE_ICON_LIST), cells of the shortcut sprite's picture, 5 a row.
			string[] icons = { "決定", "閉じる", "開拓", "予約", "戻す", "情報", "移動", "撤去", "補充", "切替", "調整", "強化", "回転", "編集", "戻る" };
			SHORTCUT_ICON = new ShortCutIcon[icons.Length];
			for (int i = 0; i < icons.Length; i++) SHORTCUT_ICON[i] = new ShortCutIcon(icons[i], i % 5, i / 5, ShortCutIcon.FONT_TYPE_BROWN);
			RSFILENAMESS = new string[2][];
			RSFILENAMESS[RS_SYSTEM] = RecordNames(RS_SYSTEM, RSSYS_AUTO2 + 1);
			RSFILENAMESS[RS_RESOURCE] = RecordNames(RS_RESOURCE, RES_END);
			// The data tables in the order of the files scr.inf lists.
			typeList = new[] { typeof(Talk), typeof(EventData), typeof(News), typeof(EvMessage), typeof(Help), typeof(BalloonData), typeof(HideArea),
				typeof(ChipModel), typeof(Name), typeof(Wall), typeof(DevelopChip), typeof(DevelopArea), typeof(LiftModel), typeof(Customer), typeof(Ski),
				typeof(Trick), typeof(ClerkModel), typeof(RaceChipModel), typeof(Harvest), typeof(Invention), typeof(Advert), typeof(Sponsor), typeof(RallyData),
				typeof(RallyEntry), typeof(RallyItem), typeof(RallySkill), typeof(EventChar), typeof(Achieve), typeof(Food), typeof(BuildCombo), typeof(RallyTrick),
				typeof(AnimalModel), typeof(Rank), typeof(WallDoor), typeof(Pumpkin), typeof(Spot), typeof(Ranking), typeof(Billing), typeof(Hisyo), typeof(WairoTicket) };
		}

		private static string[] Strings(int n)
		{
			string[] s = new string[n];
			for (int i = 0; i < n; i++) s[i] = string.Empty;
			return s;
		}

		private static byte[][] Bins(int n)
		{
			byte[][] b = new byte[n][];
			for (int i = 0; i < n; i++) b[i] = new byte[0];
			return b;
		}

		// The file a record ships as: the same name the record store reads it by.
		private static string[] RecordNames(int store, int n)
		{
			string[] s = new string[n];
			for (int i = 0; i < n; i++) s[i] = "rs/" + store + i.ToString("D3");
			return s;
		}

		// The one application data; it makes the boot and title forms (the game form comes with InitGameData).
		public static AppData GetInstance()
		{
			if (apdat_ == null) {
				apdat_ = new AppData();
				apdat_.Init();
			}
			return apdat_;
		}

		private void Init()
		{
			canvas_ = Canvas.GetInstance();
			platform_ = Environment.OSVersion.Platform.ToString();
			popupScriptBuffer_ = new Vector();
			frmBoot_ = new form.BootForm();
			frmTitle_ = new form.TitleForm();
		}

		// ---- system save

		public void InitSystemSaveData()
		{
			sysSave_ = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
		}

		// Reads the system save; false when there is none yet (the first boot).
		public bool LoadSystem()
		{
			InitSystemSaveData();
			byte[] data;
			try {
				data = RecordStore.ReadRecord(SAVE, RSSYS_SYSSAVE);
			} catch (System.IO.IOException) {
				return false;
			}
			if (data.Length == 0) return false;
			sysSave_.Load(data);
			return true;
		}

		public void SaveSystem()
		{
			if (billingSave_) SaveBilling();
			sysSave_.bins[SYSSAVEB_BRIRILIN_SERVICE] = system.BririlinService.GetInstance().Write();
			RecordStore.WriteRecord(SAVE, RSSYS_SYSSAVE, sysSave_.ToByteArray());
		}

		// The shop's items, the secretaries and the wairo tickets, as LoadBilling reads them back (once it has read them).
		private void SaveBilling()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			Billing[] items = Array.FindAll(billingList_, b => b != null);
			StreamUtil.WriteInt(os, items.Length);
			foreach (Billing b in items) {
				StreamUtil.WriteInt(os, b.id_);
				StreamUtil.WriteByte(os, b.new_);
				StreamUtil.WriteInt(os, b.purchased_);
				StreamUtil.WriteInt(os, b.consumNum_);
			}
			sysSave_.bins[SYSSAVEB_BI_BILLING] = os.ToByteArray();
			os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, hisyoList_.Length);
			foreach (Hisyo h in hisyoList_) {
				StreamUtil.WriteByte(os, h.new_);
				StreamUtil.WriteInt(os, h.purchased_);
			}
			sysSave_.bins[SYSSAVEB_BI_HISYO] = os.ToByteArray();
			os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, wairoTicket_.Length);
			foreach (WairoTicket t in wairoTicket_) {
				StreamUtil.WriteInt(os, t.getFlag_);
				StreamUtil.WriteInt(os, t.useFlag_);
			}
			sysSave_.bins[SYSSAVEB_BI_WAIRO_TICKET] = os.ToByteArray();
		}

		// When the save was put in its slot, in seconds since 2020: the title continues from the later of a slot's two saves.
		public static int GetSaveTime(Property p)
		{
			return (int)(java.lang.JSystem.CurrentTimeMillis() / 1000 - 1577836800L);
		}

		public void AddErrorLog(string text)
		{
			sysSave_.strs[SYSSAVES_ERROR] += text;
		}

		public bool IsCheater()
		{
			return system.BririlinService.GetInstance().IsCheater();
		}

		public void AddMedal(int num, object item)
		{
			sysSave_.ints[SYSSAVEI_TAPJOY_POINT] += num;
			system.coin.MyCoin.GetInstance().Add(num, item as system.billing.ui.BillingItem);
			SaveSystem();
		}

		// ---- data of the game

		// Every data table with the save block that keeps it (-1: not saved).
		public object[][] GetDataList()
		{
			return new object[][] {
				new object[] { talkList_, -1 }, new object[] { eventList_, SAVEB_EVENT }, new object[] { newsList_, -1 }, new object[] { evMessageList_, -1 },
				new object[] { helpList_, -1 }, new object[] { fukidashiList_, -1 }, new object[] { hideArea_, SAVEB_HIDE_AREA }, new object[] { chipModelList_, SAVEB_CHIP },
				new object[] { nameList_, -1 }, new object[] { wallList_, -1 }, new object[] { developChip_, -1 }, new object[] { developArea_, -1 },
				new object[] { liftModelList_, SAVEB_LIFT }, new object[] { customerList_, SAVEB_CUSTOMER }, new object[] { skiList_, SAVEB_SKI }, new object[] { trickList_, -1 },
				new object[] { clerkList_, -1 }, new object[] { raceChipList_, -1 }, new object[] { harvestList_, SAVEB_HARVEST }, new object[] { inventionList_, SAVEB_INVENTION },
				new object[] { advertList_, SAVEB_ADVERT }, new object[] { sponsorList_, SAVEB_SPONSOR }, new object[] { rallyDataList_, SAVEB_RALLY }, new object[] { rallyEntryList_, -1 },
				new object[] { rallyItemList_, SAVEB_ITEM }, new object[] { rallySkillList_, -1 }, new object[] { eventCharList_, -1 }, new object[] { achieveList_, SAVEB_ACHIEVE },
				new object[] { foodList_, SAVEB_FOOD }, new object[] { buildComboList_, SAVEB_BUILD_COMBO }, new object[] { rallyTrick_, -1 }, new object[] { animalList_, -1 },
				new object[] { rankList_, SAVEB_RANK }, new object[] { wallDoorList_, SAVEB_WALL_DOOR }, new object[] { pumpkinList_, SAVEB_PUMPKIN }, new object[] { spotList_, SAVEB_SPOT },
				new object[] { rankingList_, SAVEB_RANKING }, new object[] { billingList_, SAVEB_BILLING }, new object[] { hisyoList_, -1 }, new object[] { wairoTicket_, -1 } };
		}

		// What a finished game hands to the next one: what each table keeps of its things found and grown (SaveTakeData).
		private object[][] GetNextGameList()
		{
			return new object[][] { new object[] { customerList_, SYSSAVEB_CUSTOMER }, new object[] { chipModelList_, SYSSAVEB_CHIPMODEL },
				new object[] { skiList_, SYSSAVEB_EQUIP }, new object[] { rallyItemList_, SYSSAVEB_ITEM }, new object[] { harvestList_, SYSSAVEB_HARVEST },
				new object[] { foodList_, SYSSAVEB_FOOD }, new object[] { spotList_, SYSSAVEB_SPOT } };
		}

		public bool IsTakeData()
		{
			return sysSave_.ints[SYSSAVEI_ADD_TAKE_SAVE_DATA] != 0;
		}

		public void SaveNextGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			player_.SaveTakeData(os);
			sysSave_.bins[SYSSAVEB_PLAYER] = os.ToByteArray();
			foreach (object[] e in GetNextGameList()) {
				BaseData[] list = (BaseData[])e[0];
				os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, list.Length);
				foreach (BaseData d in list) {
					StreamUtil.WriteByte(os, (sbyte)(d == null ? 0 : 1));
					if (d is ChipModel) ((ChipModel)d).SaveTakeData(os, player_.map_.buildAll_.FindAll(b => b.GetModel() == d).Count);	// those built are kept too
					else if (d != null) d.SaveTakeData(os);
				}
				sysSave_.bins[(int)e[1]] = os.ToByteArray();
			}
			sysSave_.ints[SYSSAVEI_ADD_TAKE_SAVE_DATA] = 1;
			SaveSystem();
		}

		public void LoadNextGame()
		{
			ByteArrayInputStream ism = new ByteArrayInputStream(sysSave_.bins[SYSSAVEB_PLAYER]);
			player_.LoadTakeData(ism);
			foreach (object[] e in GetNextGameList()) {
				BaseData[] list = (BaseData[])e[0];
				ism = new ByteArrayInputStream(sysSave_.bins[(int)e[1]]);
				int n = StreamUtil.ReadInt(ism);
				for (int i = 0; i < n && i < list.Length; i++) {
					if (StreamUtil.ReadByte(ism) != 0) list[i].LoadTakeData(ism);
				}
			}
		}

		public void SaveGame()
		{
			SaveGame(false);
		}

		public void StartEvent(int id)
		{
			eventList_[id].StartEvent(-99, 0, string.Empty);
		}

		// Steps the first stocked event for the game form; drops it when its script has run through.
		public bool ExeEvent(int formId)
		{
			if (player_.delayEventStock_.Size() <= 0) return false;
			DelayEvent ev = player_.delayEventStock_.ElementAt(0);
			form.SubForm sf = EventData.ExeEvent(ev, true);
			if (eventList_[ev.eventID_].moveScript_.Length <= ev.exeLine_) player_.delayEventStock_.RemoveElementAt(0);
			return sf != null && Push(sf);
		}

		public bool IsHardMode()
		{
			return player_.CheckEventFlag(12);
		}

		public bool IsOpenHighSpeed()
		{
			return sysSave_.ints[SYSSAVEI_OPEN_HIGHSPEED] == 1;
		}

		// True when the chosen picture quality is at least the given one (QUALITY_HI is 0).
		public bool Quality(int quality)
		{
			return save_.ints[SAVEI_QUALITY] <= quality;
		}

		public bool CheckQuality()
		{
			return Quality(QUALITY_MIDDLE);
		}

		public bool IsQualityLow()
		{
			return !Quality(QUALITY_MIDDLE);
		}

		// The simplified Chinese build: a language other than Japanese and English.
		public static bool IsSC()
		{
			return !Language.Japanese() && !Language.English();
		}

		public bool IsWairoWindowMode()
		{
			return wairoWindowMode_;
		}

		private static readonly int[] SHADOW_SNOW = { 90, 100, 140 };
		private static readonly int[] SHADOW_GRASS = { 40, 60, 30 };

		public int[] GetSeasonShadowColor()
		{
			return IsWinter() ? SHADOW_SNOW : SHADOW_GRASS;
		}

		public string Replace(string text, string arg)
		{
			return Language.LT(text, arg);
		}

		// ---- resources

		private ref ResourceManager ResourceSlot(int id)
		{
			switch (id) {
			case RSRES_COM: return ref resCom_;
			case RSRES_SOUND: return ref resSound_;
			case RSRES_GAME: return ref resGame_;
			case RSRES_TITLE: return ref resTitle_;
			case RSRES_WINDOW: return ref resWindow_;
			case RSRES_EFFECT: return ref resEffect_;
			case RSRES_CHIP: return ref resChip_;
			case RSRES_SEASON: return ref resSeason_;
			case RSRES_BALLOON: return ref resBalloon_;
			case RSRES_LIFT: return ref resLift_;
			case RSRES_WALL: return ref resWall_;
			case RSRES_WEAR: return ref resWear_;
			case RSRES_HEAD: return ref resHead_;
			case RSRES_SKI: return ref resSki_;
			case RSRES_BODY: return ref resBody_;
			case RSRES_CLERK: return ref resClerk_;
			case RSRES_VEHICLE: return ref resVehicle_;
			case RSRES_HISYO: return ref resHisyo_;
			case RSRES_RACE: return ref resRace_;
			case RSRES_RACE_PARTS: return ref resRaceParts_;
			case RSRES_THUMBNAIL: return ref resThumbnail_;
			case RSRES_NUDE: return ref resNude_;
			case RSRES_ANIMAL: return ref resAnimal_;
			case RSRES_ENTRANCE: return ref resEntrance_;
			case RSRES_MINI_MAP: return ref resMiniMap_;
			case RSRES_SWIM: return ref resSwim_;
			case RSRES_SHOP: return ref resShop_;
			default: return ref resOther_[id];
			}
		}

		public ResourceManager GetResourceManager(int id)
		{
			return ResourceSlot(id);
		}

		public void SetResourceManager(int id, ResourceManager res)
		{
			ResourceSlot(id) = res;
		}

		// The season's map pack, read again only when the season changes.
		public void LoadSeason(int season)
		{
			if (season == season_ && resSeason_ != null) return;
			ResourceManager res = new ResourceManager();
			res.Load(RecordStore.ReadRecord(RS_RESOURCE, RSRES_SEASON), ResourceManager.LOAD_IMAGE);
			if (resSeason_ != null) resSeason_.Dispose();
			resSeason_ = res;
			season_ = season;
		}

		// ---- server

		public byte[] CgiRegist(string id, string ver)
		{
			return Http.Connect(Config.URL_SITE + "regist?gm=" + Config.PID + "&id=" + id + "&ver=" + ver, null, false);
		}

		public byte[] CgiGetScore(string param)
		{
			return Http.Connect(Config.URL_SITE + "score?gm=" + Config.PID + "&p=" + param, null, false);
		}

		// ---- drawing

		public void DrawNumImage(Graphics g, int seb, long value, float x, float y, int space = 0, int anchor = Graphics.LEFT, int[] rect = null, float scale = 1f)
		{
			DrawNumImage(g, resCom_, seb, value.ToString(CultureInfo.InvariantCulture), x, y, space, anchor, rect, scale);
		}

		public void DrawNumImage(Graphics g, int seb, string text, float x, float y, int space = 0, int anchor = Graphics.LEFT, int[] rect = null, float scale = 1f)
		{
			DrawNumImage(g, resCom_, seb, text, x, y, space, anchor, rect, scale);
		}

		public void DrawNumImage(Graphics g, int seb, string head, long value, string tail, float x, float y, int space, int anchor, int[] rect, float scale)
		{
			DrawNumImage(g, resCom_, seb, head + value.ToString(CultureInfo.InvariantCulture) + tail, x, y, space, anchor, rect, scale);
		}

		// Draws the characters of text (digits and + - , × . : /) with the frames of the number sprite seb,
		// space pixels apart, at the anchor; rect, when given, gets the area drawn.
		public void DrawNumImage(Graphics g, ResourceManager res, int seb, string text, float x, float y, int space, int anchor, int[] rect = null, float scale = 1f)
		{
			Seb s = res.seb[seb];
			int[] sp = s.GetSprite(0, 0);
			int cw = sp[ResourceManager.SEB_SPRITE_WIDTH] + space, ch = sp[ResourceManager.SEB_SPRITE_HIGHT];
			float w = (text.Length * cw - space) * scale, h = ch * scale;
			if ((anchor & Graphics.HCENTER) != 0) x -= w / 2;
			if ((anchor & Graphics.RIGHT) != 0) x -= w;
			if ((anchor & Graphics.VCENTER) != 0) y -= h / 2;
			for (int i = 0; i < text.Length; i++) {	// scale: the caller's matrix scales the characters, not where each goes
				int frame = NUM_CHARS.IndexOf(text[i]);
				if (0 <= frame && frame < s.GetMaxFrame()) res.DrawSeb(g, x + i * cw * scale, y, seb, frame);
			}
			g.RecordPicture(text, x, y, text.Length * cw - space, ch);
			if (rect != null) {
				rect[0] = (int)x;
				rect[1] = (int)y;
				rect[2] = (int)w;
				rect[3] = (int)h;
			}
		}

		public int[] DrawBox(Graphics g, int x, int y, int w, int h)
		{
			return DrawBox(g, x, y, w, h, false, 0, 0, 0, 0);
		}

		public int[] DrawBox(Graphics g, int x, int y, int w, int h, bool dark)
		{
			return DrawBox(g, x, y, w, h, dark, 0, 0, 0, 0);
		}

		// A framed box (dark: the sunken kind); the result is its area less the margins (left, top, right, bottom).
		public int[] DrawBox(Graphics g, int x, int y, int w, int h, bool dark, int left, int top, int right, int bottom)
		{
			g.SetColor(dark ? Graphics.GetColorOfRGB(120, 110, 90) : Graphics.GetColorOfRGB(170, 160, 140));
			g.DrawRect(x, y, w - 1, h - 1);
			g.SetColor(dark ? Graphics.GetColorOfRGB(235, 228, 210) : Graphics.GetColorOfRGB(255, 253, 245));
			g.FillRect(x + 1, y + 1, w - 2, h - 2);
			return new[] { x + left, y + top, w - left - right, h - top - bottom };
		}

		public int[] DrawWindow(Graphics g, int width, int height, int y, string title)
		{
			return DrawWindow(g, width, height, 0, y, title);
		}

		// A window centred on the screen moved by (x, y); drawing goes on in its coordinates.
		public int[] DrawWindow(Graphics g, int width, int height, int x, int y, string title)
		{
			int left = (form.MyFormBase.view_.GetGameWidth() - width) / 2 + x, top = (form.MyFormBase.view_.GetGameHeight() - height) / 2 + y;
			form.MyFormBase.Frame(g, left, top, width, height, Graphics.GetColorOfRGB(40, 60, 140), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(110, 150, 230));
			form.MyFormBase.DrawTitle(g, title, left + width / 2, top);
			g.SetOrigin(g.GetOriginX() + left, g.GetOriginY() + top);
			return new[] { left, top, left + width, top + height };
		}

		// A w x h box standing above (x, y), the point it tells of (BuildCommand keeps it from going above the view).
		public int[] DrawBalloon(Graphics g, int x, int y, int w, int h)
		{
			x -= w / 2;
			y -= h + 5;
			g.SetColor(255, 255, 255);
			g.FillRect(x, y, w, h);
			g.SetColor(COLOR_RULED_LINE);
			g.DrawRect(x, y, w - 1, h - 1);
			return new[] { x, y, w, h };
		}

		public void DrawManageIcon(Graphics g, float x, float y)
		{
			DrawManageIcon(g, x, y, MANAGE_ICON_POPULAR, false);
		}

		public void DrawManageIcon(Graphics g, float x, float y, int icon)
		{
			DrawManageIcon(g, x, y, icon, false);
		}

		// One of the resort's values (MANAGE_ICON_*), on a white plate when back is set.
		public void DrawManageIcon(Graphics g, float x, float y, int icon, bool back)
		{
			if (back) {
				g.SetColor(255, 255, 255);
				g.FillRect(x - 1, y - 1, 18, 18);
			}
			resCom_.DrawSeb(g, x, y, RESCOM_SEB_MANAGE_ICON, icon);
		}

		public void DrawStateIcon(Graphics g, float x, float y, int icon)
		{
			resCom_.DrawSeb(g, x, y, RESCOM_SEB_FEELING_ICON, icon);
		}

		// Draws the seb's frame stretched to w x h (-1: its own size).
		public void DrawSebScale(Graphics g, float x, float y, Seb seb, int frame, float w, float h)
		{
			int[] r = seb.GetBoundingRect();
			float sx = w < 0 || r[2] == 0 ? 1f : w / r[2], sy = h < 0 || r[3] == 0 ? 1f : h / r[3];
			g.PushMatrix(Matrix.Scale(sx, sy));
			seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
			g.PopMatrix();
		}

		// The resources a build costs ({id, num} each) on a bar sliding in at the top.
		public void DrawHarvestCostBar(Graphics g, int width, int y, int[][] cost, int frame)
		{
			int dy = Math.Min(0, frame * 4 - 24);
			g.SetColor(0, 0, 0, 160);
			g.FillRect(0, y + dy, width, 24);
			float x = 4;
			foreach (int[] c in cost) {
				Harvest hv = harvestList_[c[0]];
				hv.DrawIcon(g, x, y + dy + 4);
				g.SetColor(hv.GetNum() < c[1] ? COLOR_FONT_RED : COLOR_FONT_WHITE);
				g.DrawString(hv.GetNum() + "/" + c[1], x + 18, y + dy + 6);
				x += 18 + g.StringWidth(hv.GetNum() + "/" + c[1]) + 8;
			}
		}

		public void DrawRepeat(Graphics g, ResourceManager res, int seb, int frame, int x, int y, int layer, int width, int height)
		{
			int[] r = res.seb[seb].GetBoundingRect();
			if (r[2] <= 0 || r[3] <= 0) return;
			int dy = 0;
			do {
				for (int dx = 0; dx < width; dx += r[2]) res.DrawSeb(g, x + dx, y + dy, seb, frame, layer);
				dy += r[3];
			} while (dy < height);
		}

		// ---- popups

		public void AddPopup(string text)
		{
			AddPopup(text, null);
		}

		// A message shown at the bottom for a while; gets ({harvest id, num} each) are shown beside it.
		public void AddPopup(string text, List<int[]> gets)
		{
			popups_.Add(new Popup { text = text, gets = gets });
		}

		public void RemoveAllPopup()
		{
			popups_.Clear();
		}

		// The resources a finished development gave, shown one after another.
		public void AddDevelopEndPopup(List<int[]> gets)
		{
			foreach (int[] get in gets) getPopups_.Add(new Popup { text = harvestList_[get[0]].name_, gets = new List<int[]> { get } });
		}

		public void UpdataPopup(bool run)
		{
			if (!run || popups_.Count == 0) return;
			if (++popups_[0].frame >= POPUP_LIFE) popups_.RemoveAt(0);
		}

		public void UpdateGetPopup()
		{
			if (getPopups_.Count > 0 && ++getPopups_[0].frame >= POPUP_LIFE) getPopups_.RemoveAt(0);
		}

		public void DrawPopup(Graphics g, int x, int y, bool center)
		{
			if (popups_.Count == 0) return;
			Popup p = popups_[0];
			int w = form.MyFormBase.view_.GetGameWidth();
			g.SetColor(0, 0, 0, 170);
			g.FillRect(x, y, w - x, 22);
			g.SetColor(COLOR_FONT_WHITE);
			g.DrawString(p.text, center ? x + (w - x) / 2 : x + 6, y + 4, center ? Graphics.HCENTER | Graphics.TOP : Graphics.LEFT | Graphics.TOP);
			if (p.gets != null) {
				for (int i = 0; i < p.gets.Count; i++) harvestList_[p.gets[i][0]].DrawIcon(g, w - 20 - i * 20, y + 3);
			}
		}

		// The first of the get popups under y; false when there is none.
		public bool DrawGetPopup(Graphics g, int width, int y)
		{
			if (getPopups_.Count == 0) return false;
			Popup p = getPopups_[0];
			int[] get = p.gets[0];
			int dy = Math.Min(0, p.frame * 4 - 24);
			DrawBalloon(g, width / 2, y + 4 + dy + 24 + 5, 140, 24);
			harvestList_[get[0]].DrawIcon(g, width / 2 - 64, y + 8 + dy);
			g.SetColor(COLOR_FONT_BLACK);
			g.DrawString(p.text + " ×" + get[1], width / 2 - 44, y + 10 + dy);
			return true;
		}

		// ---- Z sort

		public void InsertGameObject(int zlist, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, int alpha, object obj, sbyte light = 1, ChipBase chip = null)
		{
			List<GameObject> list = gameObjects_[zlist];
			int n = gameObjectSize_[zlist]++;
			if (list.Count <= n) list.Add(new GameObject());
			GameObject o = list[n];
			int[] p = o.p;
			p[GOBJP_TYPE] = type;
			p[GOBJP_ID] = id;
			p[GOBJP_DEPTH] = depth;
			p[GOBJP_SEB] = seb;
			p[GOBJP_FRAME] = frame;
			p[GOBJP_X] = x;
			p[GOBJP_Y] = y;
			p[GOBJP_FLAG] = flag;
			p[GOBJP_LAYER] = layer;
			p[GOBJP_ALPHA] = alpha == 0 ? 255 : alpha;	// callers give 0 (Vehicle, money, food) or 255 for an opaque object
			p[GOBJP_INDEX] = n;
			p[GOBJP_LIGHT] = light;
			o.obj = obj;
			o.chip = chip;
		}

		// Orders the list's objects back to front (by depth, then by the order they came); gives their count.
		public int Zsort(int zlist)
		{
			int n = gameObjectSize_[zlist];
			gameObjects_[zlist].Sort(0, n, Comparer<GameObject>.Create((a, b) => a.p[GOBJP_DEPTH] != b.p[GOBJP_DEPTH]
				? a.p[GOBJP_DEPTH].CompareTo(b.p[GOBJP_DEPTH]) : a.p[GOBJP_INDEX].CompareTo(b.p[GOBJP_INDEX])));
			sortCount_ = n;
			return n;
		}

		// Draws the list's objects of the types in typeBits (bit 1 << type) in their order; clear empties the list after.
		public void DrawZSortObjects(Graphics g, int zlist, int typeBits, bool clear, int ofsX, int ofsY)
		{
			List<GameObject> list = gameObjects_[zlist];
			for (int i = 0; i < gameObjectSize_[zlist]; i++) {
				GameObject o = list[i];
				int[] p = o.p;
				int type = p[GOBJP_TYPE];
				if ((typeBits & 1 << type) == 0) continue;
				if (p[GOBJP_ALPHA] < 255) ext.util.Lib.SetAlpha(g, p[GOBJP_ALPHA]);
				DrawGameObject(g, type, p, o.obj);
				if (p[GOBJP_ALPHA] < 255) ext.util.Lib.ClearAlpha(g);
			}
			if (clear) gameObjectSize_[zlist] = 0;
		}

		private void DrawGameObject(Graphics g, int type, int[] p, object obj)
		{
			int x = p[GOBJP_X], y = p[GOBJP_Y], seb = p[GOBJP_SEB], frame = p[GOBJP_FRAME], layer = p[GOBJP_LAYER];
			if (obj is BuildBase) {
				BuildBase b = (BuildBase)obj;
				b.Draw(g, x, y);
				// Its picture, every layer but the door that MapChip.DrawUnder laid under the people.
				Seb s = b.GetSeb();
				int[][] spr = s.GetSprites(b.GetFrame());
				for (int i = 0; i < spr.Length; i++) {
					if (spr[i][ResourceManager.SEB_SPRITE_ID] == -110 && b is Building && GetTimeZone() == 3) {	// a lamp's glow at night, in its colour (as ChipModel.DrawSample)
						g.PushBlendMode(2, Building.LAMP_COLOR[((Building)b).lampColor_]);
						g.PushRenderMode(1, spr[i][ResourceManager.SEB_SPRITE_ANGLE], 255 - spr[i][ResourceManager.SEB_SPRITE_ANGLE]);
						resGame_.DrawSeb(g, x + spr[i][ResourceManager.SEB_SPRITE_SX], y + spr[i][ResourceManager.SEB_SPRITE_SY], 45);
						g.PopRenderMode();
						g.PopBlendMode();
					}
					if (i + 1 >= spr.Length || spr[i + 1][1] != -99) b.parent_.DrawMapChip(g, x + (s.IsFlipHorizontal() ? 60 : 0), y, s, b.GetFrame(), i);
				}
			} else if (obj is LiftSet.Lift) {
				((LiftSet.Lift)obj).Draw(g, x, y);	// x, y: the map's offset
			} else if (obj is HumanBase) {
				((HumanBase)obj).Draw(g, x, y);
			} else if (obj is game.race.Racer) {
				((game.race.Racer)obj).Draw(g, x, y);
			} else if (obj is game.WorkerManager.Worker) {
				((game.WorkerManager.Worker)obj).Draw(g, x, y);
			} else if (obj is Building.Clerk) {
				clerkList_[((Building.Clerk)obj).modelID_].Draw(g, x, y, seb, frame, layer, (Building.Clerk)obj);	// each clerk's own body
			} else if (obj is Building.Chair) {
				((Building.Chair)obj).Draw(g, x, y);
			} else if (obj is Building.Animal) {
				((Building.Animal)obj).Draw(g, x, y, seb, frame);
			} else if (obj is Building.Running) {
				((Building.Running)obj).Draw(g, x, y, seb, frame);
			} else if (obj is Building.Shooting) {
				((Building.Shooting)obj).Draw(g, x, y, seb, frame);
			} else if (obj is Building.EsteBed) {
				((Building.EsteBed)obj).Draw(g, x, y, seb, frame);
			} else if (obj is Food) {
				((Food)obj).DrawIcon(g, x, y);
			} else if (obj is HumanCustomer.FootPrints) {
				HumanCustomer.FootPrints fp = (HumanCustomer.FootPrints)obj;	// fading with its life; seb -1: the ski track to the next one
				ext.util.Lib.SetAlpha(g, 255 * fp.life_ / fp.lifeMax_);
				if (fp.seb_ >= 0) resGame_.DrawSeb(g, x, y, fp.seb_, fp.frame_);
				else { int[] c = GetSeasonShadowColor(); g.SetColor(c[0], c[1], c[2]); g.DrawLine(x, y, fp.nextX_, fp.nextY_, 2); }
				ext.util.Lib.ClearAlpha(g);
			} else if (type == GOBJTYPE_EFFECT) {
				if (seb >= 0) DrawEffect(g, x, y, seb, frame, false, false, -1);
			} else if (type == GOBJTYPE_MONEY) {
				ext.util.Lib.DrawMoney(g, p[GOBJP_FLAG], x, y, Graphics.HCENTER);
			} else if (type == GOBJTYPE_ROOM_BAG || type == GOBJTYPE_LOCKER) {
				resGame_.DrawSeb(g, x, y, type == GOBJTYPE_ROOM_BAG ? RESGAME_SEB_BAG : RESGAME_SEB_KEY, p[GOBJP_ID]);
			} else if (type == GOBJTYPE_ANIME_NUM) {
				DrawNumImage(g, seb, p[GOBJP_FLAG], x, y, 0, Graphics.HCENTER);
			} else if (seb >= 0) {
				ResourceManager res = type == GOBJTYPE_COM ? resCom_ : type == GOBJTYPE_CLERK ? resClerk_ : type == GOBJTYPE_WALL ? resWall_
					: type == GOBJTYPE_BALLOON ? resBalloon_ : type == GOBJTYPE_VEHICLE ? resVehicle_ : resGame_;
				res.DrawSeb(g, x, y, seb, frame, layer);
			}
		}
	}
}
