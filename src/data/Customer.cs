/*
 * Models one customer character. DataLoad reads its fixed record, and NewGame or Load then sets
 * the per-game state: level objects, interest, satisfaction, equipment and kirameki. Save, Load
 * and the take-data pair write and read that state in a fixed field order. Parameters, skill,
 * money cap and boost points are computed on demand from this state, and GetParam caches per-type
 * results in paramCache_. The Draw methods build a character from sprite rows of apdat_ resources,
 * picking an image per part type and applying head offsets, flips and equipment overlays, with
 * static arrays shared by all instances.
 */
using System.Collections.Generic;

using java.io;

using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;

using ext.ui;
using ext.util;

namespace data {

/**
 * キャラクター管理クラス.
 */
public class Customer : BaseData {

  /// <summary>
  /// Values of spHeadEquip_, checked by GetGenre and passed as headEquip to DrawWearBody, where
  /// they pick the row of the type-7 head overlay.
  /// </summary>
  public const int HEAD_EQUIP_NONE = -1;
  public const int HEAD_EQUIP_SMALL = 0;
  public const int HEAD_EQUIP_BRIRILIN = 1;

  /// <summary>
  /// Slot indices into EQUIP_LIST; GetEquipType turns each into the ski type whose equip_ entry
  /// holds that slot's item.
  /// </summary>
  public const int EQUIP_STYLE = 0;
  public const int EQUIP_WEAR = 1;
  public const int EQUIP_HEAD = 2;
  public const int EQUIP_FACE = 3;
  public const int EQUIP_EAR = 4;

  public static int[] SHOP_BUY_RATE = new int[] { 120, 200, 280, 360 };
  public static string[] GENDER_LIST = new string[] { "男", "女" };
  public static string[] AGE_LIST = new string[] { "子供", "成人", "中年", "老人" };
  public static string[] EQUIP_LIST = new string[] { "ｽﾀｲﾙ", "体", "頭", "顔", "耳" };

  /// <summary>
  /// Fields from here to explain_ come from the data record in DataLoad; the fields below it are
  /// per-game state.
  /// </summary>
  public string name_;
  public int spHeadEquip_;
  public int spImgHead_;
  public int spImgNude_;
  public int spImgWear_;
  public sbyte noUse_;
  public sbyte firstFind_;
  public sbyte firstVisitor_;
  public int rallySkill_;

  public int gender_;
  public int age_;       // 年齢.
  public int imgHead_;
  public int imgSummerBody_;
  public int imgWinterBody_;
  /// <summary>
  /// One entry per parameter type; GetParam returns a non-negative entry as-is, so a negative entry
  /// forces recomputation.
  /// </summary>
  public int[] paramCache_ = new int[Ski.PARAM_LIST.Length];

  /** 興味の初期値. */
  public int defInterest_;
  /** 興味の上限値. */
  public int maxInterest_;
  /** 能力値の初期値(最小/最大). */
  public int[][] defParam_;
  /** 初期手持ち金. */
  public int defMoney_;
  /// <summary>
  /// Read whole by DataLoad as a three-level int array.
  /// </summary>
  public int [][][] harvest_;
  public string explain_;
  public int interest_;
  public int interestLv_;
  public int entryNum_;
  public int popular_;
  public int satisfaction_;
  public int satisfactionLv_;

  public LvupObject[] lvo_;
  public int kirameki_;

  /** 装備中のIDリスト. */
  public int[] equip_;
  /** スタイル(足元装備の種類). */
  public int style_;
  /// <summary>
  /// Picks the body image for the season apdat_ currently reports; DrawBody makes the same choice
  /// from its winter argument.
  /// </summary>
  public int GetBodyImgID() {
    return (apdat_.IsWinter()) ? imgWinterBody_ : imgSummerBody_;
  }

  private const int KIRAMEKI_MAX = 1000;
  public const int KIRAMEKI_DIV = 500;

  /// <summary>
  /// Older age groups get a higher cap: for age_ 3 (AGE_AGED) the cap is 1000 + 3 * 500 = 2500.
  /// </summary>
  public int GetKiramekiMax() {
    return KIRAMEKI_MAX + (age_ * Customer.KIRAMEKI_DIV);
  }

  /// <summary>
  /// Maps an EQUIP_LIST index to a ski type: 0 gives the current style_, indices 1 to 4 give types
  /// 4 to 7, and anything else falls back to 0.
  /// </summary>
  public int GetEquipType(int value) {
    switch (value) {
    case 0:
      return style_;
    case 1:
      return 4;
    case 2:
      return 5;
    case 3:
      return 6;
    case 4:
      return 7;
    }
    return 0;
  }

  /// <summary>
  /// Reads must stay in exactly this order, because the stream has no field tags; adding or moving
  /// a field shifts every later value.
  /// </summary>
  public override void DataLoad(StringArrayStream sa) {
    id_ = sa.GetInt();
    name_ = sa.GetString();
    spHeadEquip_ = sa.GetInt();
    spImgHead_ = sa.GetInt();
    spImgNude_ = sa.GetInt();
    spImgWear_ = sa.GetInt();
    noUse_ = sa.GetByte();
    firstFind_ = sa.GetByte();
    firstVisitor_ = sa.GetByte();
    rallySkill_ = sa.GetInt();
    gender_ = sa.GetInt();
    age_ = sa.GetInt();
    imgHead_ = sa.GetInt();
    imgSummerBody_ = sa.GetInt();
    imgWinterBody_ = sa.GetInt();
    defInterest_ = sa.GetInt();
    maxInterest_ = sa.GetInt();
    defParam_ = sa.GetDoubleArray();
    defMoney_ = sa.GetInt();
    harvest_ = sa.GetIntTripleArray();
    explain_ = sa.GetString();

    Lib.LT(new string[][] { GENDER_LIST, AGE_LIST, EQUIP_LIST });
  }

  // ゲーム初期化時.
  public override void NewGame() {
    // Customers not found at the start are flagged new (new_ = 1); customers found from the start
    // are not.
    find_ = firstFind_;
    new_ = (sbyte) ((find_ != 0) ? 0 : 1);
    // Each parameter type gets its own level object wired to the shared max-level and experience
    // functions.
    lvo_ = new LvupObject[Ski.PARAM_LIST.Length];
    for (int i = 0; i < lvo_.Length; i++) {
      lvo_[i] = CreateLvupObject(i);
    }
    interest_ = defInterest_;
    interestLv_ = 1;
    satisfaction_ = 0;
    satisfactionLv_ = 1;
    // Sized by ski type rather than by EQUIP_LIST, so every type has its own slot; -1 marks an
    // empty slot for GetEquip and GetColdGuard.
    equip_ = new int[Ski.TYPE_LIST.Length];
    for (int i = 0; i < equip_.Length; i++) {
      equip_[i] = -1;
    }
    style_ = 0;
    kirameki_ = 0;
  }

  /// <summary>
  /// Delegate created on first use and shared by every LvupObject of every customer.
  /// </summary>
  static LvupObject.LvMax lvMaxFunc_ = null;

  private static int GetLvMaxValue() {
    return 99;
  }

  static LvupObject.LvExp lvExpFunc_ = null;

  /// <summary>
  /// Experience needed grows with the square of the level: level 3 needs 3 * 3 * 1000 = 9000, and
  /// level 99 needs 9,801,000. The product is computed as int and then widened to long.
  /// </summary>
  private static long GetLvExpValue(int lv) {
    return lv * lv * 250 * 4;
  }

  /// <summary>
  /// Attaches the two lazily created static delegates; Load and LoadTakeData also create objects
  /// through here before reading them, so loaded objects get the delegates as well.
  /// </summary>
  private LvupObject CreateLvupObject(int type) {
    LvupObject o = new LvupObject();
    if (lvMaxFunc_ == null) {
      lvMaxFunc_ = new LvupObject.LvMax(GetLvMaxValue);
    }
    o.SetLvMax(lvMaxFunc_);
    if (lvExpFunc_ == null) {
      lvExpFunc_ = new LvupObject.LvExp(GetLvExpValue);
    }
    o.SetLvExp(lvExpFunc_);
    return o;
  }

  /**
   * 持っているスキルを返す.
   * @return 持っているスキルがない場合、null.
   */
  public RallySkill GetSkill() {
    // The skill only shows once interest reaches maxInterest_; until then callers get null, and
    // GetSkillValue returns 0.
    if (!IsMaxInterest()) {
      return null;
    }
    return apdat_.rallySkillList_[rallySkill_];
  }

  /** スキルの表示名を生成する. */
  public string GetSkillName() {
    RallySkill sk = GetSkill();
    string ks = Language.LT("ｽｷﾙ:", string.Empty);
    if (sk != null) {
      ks += sk.name_;
    } else {
      ks += Language.LT("？？？？", string.Empty);
    }
    return ks;
  }

  /** スキルの値を獲得する. */
  public int GetSkillValue(int type) {
    RallySkill rs = GetSkill();
    // A skill of a different type counts as no skill, so each caller only sees the value for the
    // type it asks about.
    if ((rs == null) || (rs.type_ != type)) {
      return 0;
    }
    return rs.value_;
  }

  /** 興味の比率を計算 */
  public int GetInterestRatio() {
    return Lib.GetRatio(interest_, maxInterest_);
  }

  public bool IsMaxInterest() {
    // True at or above the cap, so an interest pushed past maxInterest_ still counts as max.
    return maxInterest_ <= interest_;
  }

  /** スキーをする人かどうか */
  public bool PlaySkiInterest() {
    // Callers here treat GetInterestRatio as a percentage, so this holds from half the interest
    // cap upward.
    return 50 <= GetInterestRatio();
  }

  /** 満足度比 */
  public int GetSatisfactionRatio() {
    return Lib.GetRatio(satisfaction_, GetSatisfactionNextExp());
  }
  /** 満足度の次レベルに必要なポイント */
  public int GetSatisfactionNextExp() {
    // Satisfaction level 1 needs 400 points, and level 2 needs 600.
    return (satisfactionLv_ + 1) * 200;
  }

  /// <summary>
  /// Foot parts also switch style_ to their own type. Any item already stored under the same type
  /// is replaced, while foot items of other types stay in equip_.
  /// </summary>
  public void SetEquip(Ski ski) {
    if (ski.IsFootParts()) {
      style_ = ski.type_;
    }
    equip_[ski.type_] = ski.id_;
  }

  /**
   * スタイルの装備を返す.
   * @return 装備していない場合、null.
   */
  public Ski GetStyle() {
    return GetEquip(style_);
  }

  /**
   * アイテムを返す.
   */
  public Ski GetEquip(int type) {
    // Negative types and empty (-1) slots both give null; any other slot value is used directly as
    // an index into apdat_.skiList_.
    if (type < 0) {
      return null;
    }
    if (equip_[type] < 0) {
      return null;
    }
    return apdat_.skiList_[equip_[type]];
  }

  /// <summary>
  /// Sums parameter 0 over every slot in equip_, not only the five slots GetEquipType reports.
  /// </summary>
  public int GetColdGuard() {
    int param = 0;
    for (int i = 0; i < equip_.Length; i++) {
      int id = equip_[i];
      if (id < 0) {
        continue;
      }
      Ski s = apdat_.skiList_[id];
      param += s.GetParam(0);
    }
    return param;
  }

  /**
   * Customerが持っている金額の最大値を返す.
   * @return 最大値.
   */
  public int GetMoneyMax() {
    // Each satisfaction level above 1 adds half of a tenth of defMoney_, with integer division at
    // each step. For example, defMoney_ 1000 at level 3 gives 1000 + 2 * 100 / 2 = 1100.
    int result = defMoney_ + ((satisfactionLv_ - 1) * (defMoney_ / 10) / 2);
    return result;
  }
  /**
   * 能力値のパラメータを返す.
   * @note 返値に装備アイテムは加味されない.
   */
  public int GetParam(int type) {
    // A non-negative cached entry is returned as-is, so changes to level or interest only show
    // after the entry is set back to a negative value.
    if (0 <= paramCache_[type]) {
      return paramCache_[type];
    }
    int param =
      ext.util.Lib.GetLvParam(lvo_[type].lv_,
                              lvo_[type].lvMax_.Invoke(),
                              defParam_[type][0],
                              defParam_[type][1]);
    // Scales the level value by the interest percentage and then clamps it. The upper bound is
    // applied first, then the floor of half the minimum, so the floor wins if the two overlap. For
    // example, param 80 at ratio 50 gives 40; with defParam_ {100, 200} that is raised to 50.
    int result = param * GetInterestRatio() / 100;
    if (defParam_[type][1] < result) {
      result = defParam_[type][1];
    }
    if (result < (defParam_[type][0]) / 2) {
      result = (defParam_[type][0]) / 2;
    }
    paramCache_[type] = result;
    return result;
  }

  /** すべての能力値のパラメータを足した値を返す. */
  public int GetTotalParam() {
    int result = 0;
    // Goes through GetParam, so the total excludes equipment and uses the cached values.
    for (int type = 0; type < Ski.PARAM_LIST.Length; type++) {
      result += GetParam(type);
    }
    return result;
  }
  /**
   * 能力値のパラメータを返す.
   * @note 返値に装備アイテムは加味される.
   */
  public int GetEquipParam(int type, Ski s = null) {
    // When s is given, equipped items that s would replace are skipped: items of the same type, or
    // any foot part when s is also a foot part, unless the equipped item is s itself. s is not
    // added when it is not equipped. The sum is floored at 0.
    int param = GetParam(type);
    for (int i = 0; i < EQUIP_LIST.Length; i++) {
      Ski equip = GetEquip(GetEquipType(i));
      if (equip == null) {
        continue;
      }
      if ((s != null) && ((object) s != (object) equip)) {
        if ((equip.IsFootParts() && s.IsFootParts()) || (equip.type_ == s.type_)) {
          continue;
        }
      }
      param += equip.GetParam(type);
    }
    if (param < 0) {
      param = 0;
    }
    return param;
  }

  /**
   * 能力値のアイコンを描画する.
   */
  public static void DrawParamIcon(Graphics g, int type, float x, float y) {
    // Type 1 uses icon 6, type 2 uses icon 13, and every other type uses icon 5.
    int u2 = 5;
    if (type == 1) {
      u2 = 6;
    }
    if (type == 2) {
      u2 = 13;
    }
    apdat_.DrawStateIcon(g, x, y, u2);
  }

  /**
   * 装備による加算可能なブーストポイントを返す.
   */
  public int GetBoostPoint(Ski s = null) {
    // Starts from a base of 3 and adds each equipped item's boost, leaving out s so a candidate's
    // own boost is not counted. The total is floored at 0.
    int n = 3;
    for (int i = 0; i < EQUIP_LIST.Length; i++) {
      Ski equip = GetEquip(GetEquipType(i));
      if ((equip == null) || ((object) equip == (object) s)) {
        continue;
      }
      n += equip.GetBoostPoint();
    }
    if (n < 0) {
      n = 0;
    }
    return n;
  }

  /**
   * 頭の装備、年齢からジャンルの配列を返す.
   */
  public int[] GetGenre() {
    // Returns the same static two-element array on every call, so a caller that keeps the result
    // must copy it before calling again. Bririlin head gear gives {1, 2}, children get {0, 2}, and
    // all others get {0, 1}.
    if (spHeadEquip_ == HEAD_EQUIP_BRIRILIN) {
      GetGenreTmp_[0] = 1;
      GetGenreTmp_[1] = 2;
      return GetGenreTmp_;
    }
    if (age_ == AGE_CHILD) {
      GetGenreTmp_[0] = 0;
      GetGenreTmp_[1] = 2;
    } else {
      GetGenreTmp_[0] = 0;
      GetGenreTmp_[1] = 1;
    }
    return GetGenreTmp_;
  }
  private static int[] GetGenreTmp_ = new int[2];

  public const int GENDER_MAN = 0;
  public const int GENDER_WOMAN = 1;

  public const int AGE_CHILD = 0;
  public const int AGE_ADULT = 1;
  public const int AGE_MIDDLE = 2;
  public const int AGE_AGED = 3;

  /// <summary>
  /// Row i holds the x and y head offset for head-sheet column i of an aged customer; GetHeadOffset
  /// negates the x value when the sprite is reversed.
  /// </summary>
  private const int AGED_HEAD_Y = 2;

  // 加齢用.
  private static int[][] AGED_HEAD = new int[][] {
    new int[] { 0, AGED_HEAD_Y },
    new int[] { 1, AGED_HEAD_Y },
    new int[] { 2, AGED_HEAD_Y },
    new int[] { 2, AGED_HEAD_Y },
    new int[] { 0, AGED_HEAD_Y },
    new int[] { 2, AGED_HEAD_Y },
    new int[] { 2, AGED_HEAD_Y },
    new int[] { 0, 0 },
    new int[] { 2, AGED_HEAD_Y },
    new int[] { 2, AGED_HEAD_Y },
    new int[] { 0, AGED_HEAD_Y },
    new int[] { 0, AGED_HEAD_Y }
  };

  public static bool wearChildTrick_ = false;

  /**
   * 装備できるかを返す.
   */
  public bool CheckEquip(Ski ski, bool winter) {
    // The decision belongs entirely to the item's UseCheck.
    return ski.UseCheck(this, winter);
  }

  /**
   * 素体の表示.
   */
  public void DrawNude(Graphics g, float x, float y, int seb, int frame, bool inWater) {
    // Each sprite row is read as: [1] part type, [2] and [3] source x and y, [4] and [5] width and
    // height, [6] and [7] draw offset, and [8] and [9] flip flags. A negative part type skips the
    // row.
    int[][] sprite = apdat_.resNude_.seb[seb].GetSprites(frame);
    for (int j = 0; j < sprite.Length; j++) {
      int[] spr = sprite[j];
      if (spr[1] < 0) {
        continue;
      }
      int spt = spr[1];
      Image image = null;
      int sx = spr[2];
      int sy = spr[3];
      int w = spr[4];
      int h = spr[5];
      int xx = 0;
      int yy = 0;
      if (spt == 0) {
        if (spImgNude_ != -1) {
          image = apdat_.resBody_.img[spImgNude_];
        } else {
          // Base body index is gender * 3 plus 0 for a child, 1 for an adult or middle-aged
          // customer, and 2 for an aged one. For example, an aged woman uses 3 + 2 = 5. spImgNude_
          // overrides this when it is not -1.
          int u = (gender_ * 3);
          if (age_ == AGE_ADULT || age_ == AGE_MIDDLE) {
            u++;
          }
          if (age_ == AGE_AGED) {
            u = u + 2;
          }
          image = apdat_.resNude_.img[u];
        }
      } else if (spt == 1) { // 頭
        image = apdat_.resHead_.img[imgHead_];
        GetHeadOffset(ref xx, ref yy, sx, w, spr[8]);
      } else if (spt == 3) {
        image = apdat_.resNude_.img[20];
      }
      if (image == null) {
        continue;
      }
      // Both flip flags are combined into one mode, spr[8] plus twice spr[9], and mode 0 is reset
      // after the draw so later sprites are unaffected.
      int rev = spr[8] + spr[9] * 2;
      if (rev != 0) {
        g.SetFlipMode(rev);
      }
      float dx = x + spr[6] + xx;
      float dy = y + spr[7] + yy;
      g.DrawImage(image, dx, dy, sx, sy, w, h);
      if (spt == 1) {
        if (inWater) { // 水中時は水の画像で上書き.
          image = apdat_.resNude_.img[10];
          // Reuses the head's source rectangle, so the water image covers exactly the head area
          // just drawn.
          g.DrawImage(image, dx, dy, spr[2], spr[3], spr[4], spr[5]);
        }
      }
      if (rev != 0) {
        g.SetFlipMode(0);
      }
    }
  }

  /**
   * 水着の表示.
   */
  public void DrawSwimsuit(Graphics g, float x, float y, int seb, int frame, bool inWater) {
    // Same row layout and body-index rule as DrawNude, but images come from the swimsuit resource,
    // part 20 replaces part 3, and there is no water overlay.
    int[][] sprite = apdat_.resSwim_.seb[seb].GetSprites(frame);
    for (int j = 0; j < sprite.Length; j++) {
      int[] spr = sprite[j];
      if (spr[1] < 0) {
        continue;
      }
      int spt = spr[1];
      Image image = null;
      int sx = spr[2];
      int sy = spr[3];
      int w = spr[4];
      int h = spr[5];
      int xx = 0;
      int yy = 0;
      if (spt == 0) {
        if (spImgNude_ != -1) {
          image = apdat_.resBody_.img[spImgNude_];
        } else {
          int u = (gender_ * 3);
          if (age_ == AGE_ADULT || age_ == AGE_MIDDLE) {
            u++;
          }
          if (age_ == AGE_AGED) {
            u = u + 2;
          }
          image = apdat_.resSwim_.img[u];
        }
      } else if (spt == 1) { // 頭
        image = apdat_.resHead_.img[imgHead_];
        GetHeadOffset(ref xx, ref yy, sx, w, spr[8]);
        // These two sequences lower the head by one more pixel on top of the age offset.
        if (seb == 12 || seb == 13) {
          yy++;
        }
      } else if (spt == 20) {
        image = apdat_.resSwim_.img[20];
      }
      if (image == null) {
        continue;
      }
      int rev = spr[8] + spr[9] * 2;
      if (rev != 0) {
        g.SetFlipMode(rev);
      }
      float dx = x + spr[6] + xx;
      float dy = y + spr[7] + yy;
      g.DrawImage(image, dx, dy, sx, sy, w, h);
      if (rev != 0) {
        g.SetFlipMode(0);
      }
    }
  }

  /// <summary>
  /// Uses this customer's age_ for the static version below.
  /// </summary>
  public void GetHeadOffset(ref int ofsX, ref int ofsY, int u, int w, int reversU) {
    GetHeadOffset(ref ofsX, ref ofsY, u, w, reversU, age_);
  }
  public static void GetHeadOffset(ref int ofsX, ref int ofsY, int u, int w, int reversU, int age) {
    // 顔位置の調整.
    if (age == AGE_AGED) { // 老人→テーブルで補正.
      // The source x divided by the width gives the head-sheet column. For example, u 48 and w 16
      // give row 3, that is offset (2, 2). Columns beyond the 12 table rows leave the offsets
      // unchanged.
      int index = u / w;
      if (index < AGED_HEAD.Length) {
        ofsX = AGED_HEAD[index][0];
        ofsY = AGED_HEAD[index][1];
        if (reversU != 0) {
          ofsX = -ofsX;
        }
      }
    } else if (age == AGE_CHILD) { // 子供→3Pix ずらす.
      // Adds to the caller's value instead of replacing it, unlike the aged branch.
      ofsY += 3;
    }
  }

  /// <summary>
  /// Private copies of fixed sequences, made once on the first DrawBody call; only element [0][0]
  /// of each is read, for its image index and cell size.
  /// </summary>
  private static int[][][] foodSeb_;
  private static int[][][] goodsSeb_;
  private static int[][][] bagSeb_;
  private static int[] bibIndex_ = null;

  /** レイヤー構造のキャラクター描画 */
  public void DrawBody(Graphics g, float x, float y, int seb, int frame, sbyte smile = 1, int bag = -1, Food food = null, List<int> goods = null, int futonColor = -1, int gender = Customer.GENDER_MAN, List<int> harvest = null) {
    // Uses the current season from apdat_; the overload below takes the season explicitly.
    DrawBody(g, x, y, seb, frame, apdat_.IsWinter(), smile, bag, food, goods, futonColor, gender, harvest);
  }
  public void DrawBody(Graphics g, float x, float y, int seb, int frame, bool winter, sbyte smile = 1, int bag = -1, Food food = null, List<int> goods = null, int futonColor = -1, int gender = Customer.GENDER_MAN, List<int> harvest = null) {
    if (foodSeb_ == null) {
      foodSeb_ = Lib.GetCopySeb(apdat_.resCom_.seb[68]);
    }
    if (goodsSeb_ == null) {
      goodsSeb_ = Lib.GetCopySeb(apdat_.resCom_.seb[84]);
    }
    if (bagSeb_ == null) {
      bagSeb_ = Lib.GetCopySeb(apdat_.resBody_.seb[62]);
    }
    int[][] sprite = apdat_.resBody_.seb[seb].GetSprites(frame);
    for (int j = 0; j < sprite.Length; j++) {
      int[] spr = sprite[j];
      if (spr == null) {
        continue;
      }
      if (spr[1] < 0) {
        continue;
      }
      int spt = spr[1];
      Image image = null;
      int sx = spr[2];
      int sy = spr[3];
      int w = spr[4];
      int h = spr[5];
      int xx = 0;
      int yy = 0;
      bool isShadow = false;
      if (spt == 0) { // 体.
        image = apdat_.resBody_.img[(winter) ? imgWinterBody_ : imgSummerBody_];
      } else if (spt == 1) { // 頭.
        image = apdat_.resHead_.img[imgHead_];
        if (smile == 0) {
          // smile 0 switches the head to the ninth cell (width * 8) of the sheet before the age
          // offset is looked up.
          sx = w * 8;
        }
        GetHeadOffset(ref xx, ref yy, sx, w, spr[8]);
      } else if (spt == 2) {
      } else if (spt == 3) { // 布団.
        if (futonColor != -1) {
          image = apdat_.resChip_.img[futonColor];
        } else {
          image = apdat_.resBody_.img[201];
        }
      } else if (spt == 4) { // 影.
        image = apdat_.resBody_.img[200];
        isShadow = true;
      } else if (spt == 5) { // リュック.
        image = apdat_.resBody_.img[202];
        if (bag < 0) {
          continue;
        }
        // The bag index selects a cell by width: with a cell width of 16, bag 2 reads from x 32.
        int[] v = bagSeb_[0][0];
        sx = v[4] * bag;
      } else if (spt == 6) { // 食材 / 荷物.
        if (food != null) {
          int[] iv = foodSeb_[0][0];
          image = apdat_.resCom_.img[iv[1]];
          sx = iv[4] * food.iconU_;
        } else if (goods != null) {
          int[] iv = goodsSeb_[0][0];
          image = apdat_.resCom_.img[iv[1]];
          // Goods are drawn here, each one 10 pixels above the previous one, with the flip set
          // around the whole stack; the continue skips the shared draw below.
          int rev = spr[8] + spr[9] * 2;
          if (!(isShadow) && rev != 0) {
            g.SetFlipMode(rev);
          }
          for (int gIndex = 0; gIndex < goods.Count; gIndex++) {
            Food gf = apdat_.foodList_[goods[gIndex]];
            sx = iv[4] * gf.iconU_;
            sy = iv[5] * gf.iconV_;
            g.DrawImage(image, x + spr[6] + xx, y + spr[7] + yy - gIndex * 10, sx, sy, w, h);
          }
          if (!(isShadow) && rev != 0) {
            g.SetFlipMode(0);
          }
          continue;
        }
      } else if (spt == 7) {
      } else if (spt == 8) {
        image = apdat_.resBody_.img[(gender == Customer.GENDER_MAN) ? 204 : 205];
      } else if (spt == 10 && harvest != null) {
        int dx = spr[6];
        int dy = spr[7];
        for(int h_no=0; h_no<harvest.Count; h_no++)
        {
          Harvest hv = apdat_.harvestList_[harvest[h_no]];
          hv.DrawIcon(g, x + dx, y + dy - h_no * 10);
        }
      } else if (spt == 11) {
        image = apdat_.resBody_.img[206];
      }
      if (image == null) {
        continue;
      }
      int rev2 = spr[8] + spr[9] * 2;
      // Shadow sprites are never flipped.
      if (!(isShadow) && rev2 != 0) {
        g.SetFlipMode(rev2);
      }
      g.DrawImage(image, x + spr[6] + xx, y + spr[7] + yy, sx, sy, w, h);
      if (!(isShadow) && rev2 != 0) {
        g.SetFlipMode(0);
      }
    }
  }

  /** レイヤー構造のキャラクター描画 */
  public void DrawWear(Graphics g, float x, float y, int seb, int frame, int[] equip, int angle = -1, int equipFrame = 0, bool bib = false, bool winter = true) {
    // A non-negative special head image replaces the normal one.
    int id = (spImgHead_ >= 0) ? spImgHead_ : imgHead_;
    Customer.DrawWearBody(g, x, y, seb, frame, id, equip, age_, gender_, angle, equipFrame, bib, winter, spHeadEquip_, spImgWear_);
  }
  public static void DrawWearBody(Graphics g, float x, float y, int seb, int frame, int imgHead, int[] equip, int age, int gender, int angle = -1, int equipFrame = 0, bool bib = false, bool winter = true, int headEquip = -1, int spWear = -1) {
    // Built once from sequence 33: entry i is the image index of frame i's first sprite.
    // DrawWearBody reads entry 0 for men, 1 for women and 2 for children.
    if (bibIndex_ == null) {
      // ビブスの性別毎のアイコンインデックスを取得.
      Seb s = apdat_.resWear_.seb[33];
      bibIndex_ = new int[s.GetMaxFrame()];
      for (int i = 0; i < bibIndex_.Length; i++) {
        bibIndex_[i] = s.GetSprite(i, 0)[1];
      }
    }

    int[][] sprite = apdat_.resWear_.seb[seb].GetSprites(frame);

    int helmetOfs = 13;
    Ski[] list = apdat_.skiList_;
    // Any positive angle rotates the whole figure about a point 13 pixels above (x, y). Each
    // sprite then pushes its own translate with helmetOfs added back, so unrotated positions match
    // the plain path. Zero or the default -1 draws without rotation.
    if (0 < angle) {
      g.PushMatrix(Matrix.Translate(x, y - helmetOfs));
      g.PushMatrix(Matrix.Rotate(angle, 0f, 0f));
    }

    for (int j = 0; j < sprite.Length; j++) {
      int[] spr = sprite[j];
      if (spr == null) {
        if (Config.DEBUG) {
          Log.Info("[ seb:" + seb + " frame:" + frame + " max:" + apdat_.resWear_.seb[seb].GetMaxFrame() + " ]");
        }
        continue;
      }
      int spt = spr[1];
      if (spt < 0) {
        continue;
      }
      Image image = null;
      int xx = 0;
      int yy = 0;
      // equip is indexed by ski type; the body layer only draws when slot 4 holds an item. The
      // special wear image is used when Lib.CheckLength accepts it. Otherwise the current season
      // is tried first, then the other season.
      if (spt == 0 && equip[4] != -1) { // 体.
        if (Lib.CheckLength(apdat_.resWear_.img, spWear)) {
          image = apdat_.resWear_.img[spWear];
        } else {
          for (int k = 0; k < 2; k++) {
            bool w = (k != 0) ? !(winter) : (winter);
            int imgID = list[equip[4]].GetImgID(age, gender, w, 0);
            if (Lib.CheckLength(apdat_.resWear_.img, imgID)) {
              image = apdat_.resWear_.img[imgID];
              break;
            }
          }
        }
      } else if (spt == 1) { // 頭.
        image = apdat_.resHead_.img[imgHead];
        // Children wearing a body item get their head lowered 3 pixels, except in sequence 19 and
        // sequences numbered 200 or higher.
        if (seb != 19 && seb < 200 && equip[4] != -1 && age == AGE_CHILD) {
          yy = yy + 3;
        }
      } else if (spt == 2 && equip[1] != -1) {
        int imgID = list[equip[1]].GetImgID(age, gender, winter, 0);
        // A non-zero equipFrame switches to the item's second image only when that image exists,
        // that is, when it is not -1.
        if (equipFrame != 0 && list[equip[1]].GetImgID(age, gender, winter, 1) != -1) {
          imgID = list[equip[1]].GetImgID(age, gender, winter, 1 /* FRAME 1 */);
        }
        image = apdat_.resSki_.img[imgID];
      } else if (spt == 3 && equip[0] != -1) {
        int imgID = list[equip[0]].GetImgID(age, gender, winter, 0);
        if (equipFrame != 0 && list[equip[0]].GetImgID(age, gender, winter, 1) != -1) {
          imgID = list[equip[0]].GetImgID(age, gender, winter, 1 /* FRAME 1 */);
        }
        image = apdat_.resSki_.img[imgID];
      } else if (spt == 4) {
        image = apdat_.resWear_.img[200];
      } else if (spt == 5 && equip[2] != -1) {
        int imgID = list[equip[2]].GetImgID(age, gender, (winter || winter) ? true : true, 0);
        if (equipFrame != 0) {
          if (list[equip[2]].GetImgID(age, gender, (winter || winter) ? true : true, 1) != -1) {
            imgID = list[equip[2]].GetImgID(age, gender, (winter || winter) ? true : true, 1 /* FRAME 1 */);
          }
        }
        if (imgID < 0) {
          continue;
        }
        image = apdat_.resSki_.img[imgID];
      } else if (spt == 6 && equip[3] != -1) {
        image = apdat_.resSki_.img[list[equip[3]].GetImgID(age, gender, winter, 0)];
      }
      if (image == null) {
        continue;
      }
      int rev = spr[8] + spr[9] * 2;
      if (rev != 0) {
        g.SetFlipMode(rev);
      }
      float sxx = x + spr[6] + xx;
      float syy = y + spr[7] + yy;
      if (0 < angle) {
        // Per-sprite translate, popped again after this sprite's draws, so the rotation stays
        // shared while offsets do not accumulate.
        g.PushMatrix(Matrix.Translate(spr[6] + xx, spr[7] + helmetOfs + yy));
        sxx = 0;
        syy = 0;
      }
      g.DrawImage(image, sxx, syy, spr[2], spr[3], spr[4], spr[5]);
      if (spt == 0) {
        // ビブスを上に重ねる.
        if (bib && equip[4] != -1) {
          int imgID = bibIndex_[0]; // 男.
          if (age == AGE_CHILD) {
            imgID = bibIndex_[2];
          } else if (gender == GENDER_WOMAN) {
            imgID = bibIndex_[1]; // 女.
          }
          g.DrawImage(apdat_.resWear_.img[imgID], sxx, syy, spr[2], spr[3], spr[4], spr[5]);
        }
      }
      if (spt == 1) {
        // 頭の装備を重ねる.
        for (int k = 0; k < Customer.HEAD_SET.Length; k++) {
          int index = equip[Customer.HEAD_SET[k]];
          if (index < 0) {
            continue;
          }
          image = apdat_.resSki_.img[list[index].GetImgID(age, gender, winter, 0)];
          int v = spr[3];
          if(list[index].type_ == 7 && headEquip != -1){
            if(headEquip == 0){
              v += spr[5] * 2;
            } else if(headEquip == 1) {
              v += spr[5] * 1;
            }
          }
          g.DrawImage(image, sxx, syy, spr[2], v, spr[4], spr[5]);
        }
      }
      if (0 < angle) {
        g.PopMatrix();
      }
      if (rev != 0) {
        g.SetFlipMode(0);
      }
    }
    // Pops the two matrices pushed before the loop; pushes and pops must stay paired.
    if (0 < angle) {
      g.PopMatrix();
      g.PopMatrix();
    }
  }
  // 頭に重ねる装備の種類.
  private static int[] HEAD_SET = new int[] { 7, 5, 6 };

  /**
   * レイヤー構造のキャラクター描画
   * FACEのみ option
   */
  public void DrawHead(Graphics g, int x, int y, int frame = 0) {
    Customer.DrawHead(g, x, y, imgHead_, frame);
  }
  public static void DrawHead(Graphics g, int x, int y, int imgHead, int frame) {
    int[] vh = apdat_.resHead_.seb[0].GetSprite(0, 0);
    Image image = apdat_.resHead_.img[imgHead];
    // frame picks a cell to the right of the first sprite: frame 2 reads from vh[2] + 2 * vh[4].
    g.DrawImage(image, x + vh[6], y + vh[7], vh[2] + (vh[4] * frame), vh[3], vh[4], vh[5]);
  }

  private static int[] DrawRallyEquipTmp_ = null;

  /** レイヤー構造のキャラクター描画 */
  public void DrawRallyEquip(Graphics g, float x, float y, int seb, int frame, int angle = -1) {
    // The shared buffer is refilled on each call: every type is cleared to -1, then only the five
    // current slots are set, so foot items of other styles are not drawn. Rally drawing uses
    // DrawWear's defaults, so winter images and no bib.
    if (DrawRallyEquipTmp_ == null) {
      DrawRallyEquipTmp_ = new int[Ski.TYPE_LIST.Length];
    }
    for (int i = 0; i < DrawRallyEquipTmp_.Length; i++) DrawRallyEquipTmp_[i] = -1;
    for (int j = 0; j < EQUIP_LIST.Length; j++) {
      int type = GetEquipType(j);
      Ski ski = GetEquip(type);
      DrawRallyEquipTmp_[type] = (ski != null) ? ski.id_ : -1;
    }
    DrawWear(g, x, y, seb, frame, DrawRallyEquipTmp_, angle);
  }

  // スタイルに応じた待機時のSEB番号.
  public int GetRallyWaitSeb() {
    int result = -1;
    // Waiting sequence for style_ 0, 1 or 2; any other style gives -1.
    if (style_ == 0) {
      result = 107;
    } else if (style_ == 1) {
      result = 201;
    } else if (style_ == 2) {
      result = 301;
    }
    return result;
  }

  private static int[] COLOR = new int[] { Graphics.GetColorOfRGB(0x29, 0x0e, 0x09), Graphics.GetColorOfRGB(0xbf, 0xbf, 0xbf), Graphics.GetColorOfRGB(0xff, 0xff, 0xff), Graphics.GetColorOfRGB(0xbc, 0xd2, 0xf9) };

  /// <summary>
  /// The frame is drawn as four nested rectangles, each inset one more pixel, 11 pixels high in
  /// total. The bar sits inside at a 3-pixel inset, 5 pixels high. For example, w 106 at ratio 50
  /// gives a 50-pixel bar; a bar under 1 pixel, including ratio 0 or below, is not drawn.
  /// </summary>
  public static void DrawMater(Graphics g, int x, int y, int ratio, int w, int barColor, bool frame = true) {
    if (frame) {
      for (int i = 0; i < COLOR.Length; i++) {
        g.SetColor(COLOR[i]);
        g.FillRect(x + i, y + i, w - i * 2, 11 - i * 2);
      }
    }

    int barW = (w - 6) * ratio / 100;
    if (barW < 1) {
      return;
    }
    g.SetColor(barColor);
    g.FillRect(x + 3, y + 3, barW, 5);
  }

  /// <summary>
  /// Field order here must match Load exactly, with the base data first and the level objects
  /// count-prefixed.
  /// </summary>
  public override void Save(OutputStream os) {
    base.Save(os);
    StreamUtil.WriteInt(os, lvo_.Length);
    for (int i = 0; i < lvo_.Length; i++) {
      lvo_[i].Save(os);
    }
    StreamUtil.WriteInt(os, interest_);
    StreamUtil.WriteInt(os, interestLv_);
    StreamUtil.WriteInt(os, entryNum_);
    StreamUtil.WriteInt(os, popular_);
    Lib.WriteIntArray(os, equip_);
    StreamUtil.WriteInt(os, style_);
    StreamUtil.WriteInt(os, satisfaction_);
    StreamUtil.WriteInt(os, satisfactionLv_);
    StreamUtil.WriteInt(os, kirameki_);
  }

  public override void Load(InputStream ism) {
    base.Load(ism);

    int num = StreamUtil.ReadInt(ism);
    lvo_ = new LvupObject[num];
    for (int i = 0; i < lvo_.Length; i++) {
      lvo_[i] = CreateLvupObject(i);
      lvo_[i].Load(ism);
      // The level is recomputed from the stored experience, so it agrees with the experience
      // function attached by CreateLvupObject.
      lvo_[i].lv_ = lvo_[i].GetExpLv();
    }
    interest_ = StreamUtil.ReadInt(ism);
    interestLv_ = StreamUtil.ReadInt(ism);
    entryNum_ = StreamUtil.ReadInt(ism);
    popular_ = StreamUtil.ReadInt(ism);
    // The equipment array is read with whatever length was saved, rather than being resized to the
    // current ski type count.
    equip_ = Lib.ReadIntArray(ism);
    style_ = StreamUtil.ReadInt(ism);
    satisfaction_ = StreamUtil.ReadInt(ism);
    satisfactionLv_ = StreamUtil.ReadInt(ism);
    kirameki_ = StreamUtil.ReadInt(ism);
  }

  /** 引き継ぎ用にセーブする情報 */
  public override void SaveTakeData(OutputStream os) {
    // Carries over only the level objects and satisfaction; LoadTakeData reads them back in this
    // same order.
    StreamUtil.WriteInt(os, lvo_.Length);
    for (int i = 0; i < lvo_.Length; i++) {
      lvo_[i].Save(os);
    }
    StreamUtil.WriteInt(os, satisfaction_);
    StreamUtil.WriteInt(os, satisfactionLv_);
  }
  /** 引き継ぎ用にセーブしたデータを戻す **/
  public override void LoadTakeData(InputStream ism) {
    int num = StreamUtil.ReadInt(ism);
    lvo_ = new LvupObject[num];
    for (int i = 0; i < lvo_.Length; i++) {
      lvo_[i] = CreateLvupObject(i);
      lvo_[i].Load(ism);
    }
    satisfaction_ = StreamUtil.ReadInt(ism);
    satisfactionLv_ = StreamUtil.ReadInt(ism);
  }

}

}
