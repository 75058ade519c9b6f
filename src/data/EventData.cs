/*
 * Loads event records that pair a condition script with an action script, decides when an event
 * may fire, and plays its action steps one at a time. AlreadyTermCount gathers shared totals from
 * game data into static fields, and Term reads those totals, along with live values, to test each
 * condition row of an event. ExeAutoEvent and StartEvent count a run and produce a DelayEvent. The
 * static ExeEvent then steps through that DelayEvent's actions from its saved line, changing game
 * state and returning the next form to show, until the script ends. Only the run count is saved
 * for each event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using form;
using java.io;
using game;
using game.map;
using ext.util;
using bririlin.unity.util;
using bririlin.common.cfg;

#pragma warning disable 0219 // warning CS0219: 変数は割り当てられていますが、その値は使用されていません
#pragma warning disable 0169 // warning CS0169: 参照されていないフィールドです
#pragma warning disable 0649 // warning CS0649: 変数は決して代入されません
#pragma warning disable 0414

namespace data
{
    /// <summary>
    /// One record per event, filled from a data stream by DataLoad. The only instance state besides
    /// the scripts is exeNum_, the run count. The static fields are shared by all events:
    /// AlreadyTermCount refreshes them, and ExeEvent uses them while a script is running.
    /// </summary>
    public class EventData : BaseData
    {
        /// <summary>
        /// データタイプ：イベント情報
        /// </summary>
        public const int EV_FIRST_TALK = 0;
        /// <summary>
        /// The values skip 6, 8, 11 and 45, so these names cannot be treated as a dense range or
        /// walked by count.
        /// </summary>
        public const int EV_RALLY_ENTRY_GUIDE = 1;
        public const int EV_CONTRACT_END = 2;
        public const int EV_PRESENT_SAMPLE = 3;
        public const int EV_NOT_INTEREST_GUEST = 4;
        public const int EV_INTEREST_50_OVER = 5;
        public const int EV_RESERVE_GUEST = 7; 
        public const int EV_FIRST_GUEST = 9;
        public const int EV_FIRST_FALL_DOWN = 10;
        public const int EV_MENU_OPEN = 12;
        public const int EV_SPONSOR_OPEN = 13;
        public const int EV_ADVERT_OPEN = 14;
        public const int EV_TOUCH_TUNE_SHOP = 15; 
        public const int EV_TOUCH_RENTAL_SHOP = 16;
        public const int EV_TOUCH_GOODS_SHOP = 17;
        public const int EV_TOUCH_FOOD_SHOP = 18;
        public const int EV_TOUCH_BUILD = 19;
        public const int EV_TOUCH_LIFT_LANDING = 20;
        public const int EV_SUMMER_SKI = 21;
        public const int EV_FIRST_GET_BORD = 22;
        public const int EV_FIRST_GET_SLED = 23;
        public const int EV_RALLY_RESULT = 24; 
        public const int EV_RALLY_VICTORY = 25;
        public const int EV_RALLY_WIN = 26;     
        public const int EV_RALLY_LOSE = 27;
        public const int EV_BUILD_CONGESTION = 28;
        public const int EV_COLD_ROOM = 29;
        public const int EV_MOVE_BUILD_COMPATI = 30;
        public const int EV_NEXT_SPONSOR = 31;
        public const int EV_FIRST_PLAY_END = 32;
        public const int EV_FIRST_OPEN_BUILD = 33;
        public const int EV_GET_ATM = 34;
        public const int EV_FIRST_RALLY_SELECT = 35;
        public const int EV_FIRST_RALLY_START = 36;
        public const int EV_NEXT_SPONSOR_2 = 37;
        public const int EV_PUMPKIN_GREETING = 38;
        public const int EV_PUMPKIN_SPECIAL_GREETING = 39;
        public const int EV_PUMPKIN_BUY = 40;
        public const int EV_PUMPKIN_END = 41;
        public const int EV_FIRST_BUILD_LIFT = 42;
        public const int EV_FIRST_SOLD_OUT = 43;
        public const int EV_FIRST_DEVELOP = 44;
        public const int EV_FIRST_PROCESS_MATERIAL_ADD = 46;
        public const int EV_PROCESS_MATERIAL_ADD = 47;
        public const int EV_OPEN_NIGHT = 48;
        public const int EV_FIRST_OPEN_RESEARCH = 49;
        public const int EV_ENDING_TALK = 50;
        public const int EV_ENDING_HIGH_SCORE = 51;
        public const int EV_ENDING_LOW_SCORE = 52;
        public const int EV_WAIRO_BUY_CLOTH = 53;
        public const int EV_WAIRO_FIRST_WELCOME = 54;
        public const int EV_WAIRO_WELCOME = 55;
        public const int EV_WAIRO_LEAVING = 56; 
        public const int EV_CAPTURE_REWARD = 57;
        public const int EV_WAIRO_EXP_HIGH_SPEED = 58;
        public const int EV_WAIRO_EXP_CHIP = 59;
        public const int EV_WAIRO_EXP_CLOTH = 60;
        public const int EV_FIRST_GET_WAIRO_TICKET = 61;
        public const int EV_GET_WAIRO_TICKET = 62;
        public const int EV_HISYO_CHANGE_CLOTH = 63;
        public const int EV_WAIRO_EXP_HOTEL_CHIP = 64;
        public const int TYPE_CHAINSAW = 0, TYPE_JACKHAMMER = 1, TYPE_HATENO_GEAR = 9, TYPE_LIFT_BELT = 68, TYPE_LIFT_BELT_EDIT = 69, TYPE_DEVELOP = 7;
                
        # region 移動タイプ
        /// <summary>
        /// Action codes. Each is the first element of a moveScript_ row and is matched in ExeEvent.
        /// The rest of the row holds parameters whose layout depends on the code, for example
        /// {EVENT_TYPE_NEWS, newsIndex}.
        /// </summary>
        public const int EVENT_TYPE_TALK = 0;
        public const int EVENT_TYPE_DELAY = 1;
        public const int EVENT_TYPE_NEWS = 2;
        public const int EVENT_TYPE_EV_MSG = 3;
        public const int EVENT_TYPE_FIND_RALLY = 4;
        public const int EVENT_TYPE_FIND_SPONSOR = 5;
        public const int EVENT_TYPE_GET = 6;
        public const int EVENT_TYPE_FIND_CUSTOMER = 7;
        public const int EVENT_TYPE_FIND_CUSTOMER_GROUP = 8;
        public const int EVENT_TYPE_FIND_INVENTION = 9;
        public const int EVENT_TYPE_FIND_ACHIEVE = 10;
        public const int EVENT_TYPE_FAN_ADD = 11;
        public const int EVENT_TYPE_SKI = 12;
        public const int EVENT_TYPE_OPEN_RANKUP = 13;
        public const int EVENT_TYPE_WALL_DOOR = 14;
        public const int EVENT_TYPE_FIND_LIFT = 15;
        public const int EVENT_TYPE_LINK_START = 16;
        public const int EVENT_TYPE_LINK_END = 17;
        public const int EVENT_TYPE_FIND_AD = 18;
        public const int EVENT_TYPE_ADD_CONTRACT = 19;
        public const int EVENT_TYPE_SPONSOR_SUPPORT = 20;
        public const int EVENT_TYPE_PUMPKIN_POPUP = 21;
        public const int EVENT_TYPE_PUMPKIN_VISIT = 22;
        public const int EVENT_TYPE_PUMPKIN_ITEM = 23;
        public const int EVENT_TYPE_BUILD_LIFT_NUM = 24;
        public const int EVENT_TYPE_FIND_INVENTION_2 = 25;
        public const int EVENT_TYPE_FEVER = 26;
        public const int EVENT_TYPE_OPEN_DEVELOP = 27;
        public const int EVENT_TYPE_MULTI_FIND_INVENTION = 28;
        public const int EVENT_TYPE_SPONSOR_RANDOM_SUPPORT = 29;
        public const int EVENT_TYPE_PROCESS_SKILL = 30;
        public const int EVENT_TYPE_MOVE_DEVELOP_CAMERA = 31;
        public const int EVENT_TYPE_OPEN_SHOP_UPDATE = 32;
        public const int EVENT_TYPE_OPEN_NIGHT = 33;
        public const int EVENT_TYPE_MOVE_TO_PISTE_TYPE = 34;
        public const int EVENT_TYPE_ENDING = 35;
        public const int EVENT_TYPE_SHOW_RANKUP = 36;
        public const int EVENT_TYPE_RESEARCH_ADD = 37;
        public const int EVENT_TYPE_FEVER_ONLY = 38;
        public const int EVENT_TYPE_CAPTURE = 39;
        # endregion

        # region 条件タイプ
        /// <summary>
        /// Condition codes. Each is the first element of a termScript_ row and is matched in Term.
        /// Most rows pass two script values to Lib.Comp together with a game value; others carry
        /// only an index into a data list.
        /// </summary>
        public const int TERM_MOVE_EVENT = 0;
        public const int TERM_YEAR = 1;
        public const int TERM_MONTH = 2;
        public const int TERM_HOUR = 3;
        public const int TERM_MONEY = 4;
        public const int TERM_RALLY_CLEAR_NUM = 5;
        public const int TERM_RALLY_CLERA = 6;
        public const int TERM_SPONSOR = 7;
        public const int TERM_ADVERT = 8;
        public const int TERM_FAN = 9;
        public const int TERM_PIONEER_NUM = 10;
        public const int TERM_RALLY_ITEM = 11;
        public const int TERM_INVENTION_OK = 12;
        public const int TERM_INVENTION = 13;
        public const int TERM_INVENTION_NUM = 14;
        public const int TERM_SEASON = 15;
        public const int TERM_BUILD_BEFORE = 16;
        public const int TERM_BUILD_AFTER = 17;
        public const int TERM_SPONSOR_CONTRACT = 18;
        public const int TERM_HARVEST = 19;
        public const int TERM_ACHIEVE = 20;
        public const int TERM_NOT_ACHIEVED = 21;
        public const int TERM_NOT_MOVE_EVENT = 22;
        public const int TERM_BUILD_NUM = 23;
        public const int TERM_HOTEL_BUILD_NUM = 24;
        public const int TERM_PISTE_BUILD_NUM = 25;
        public const int TERM_MOMENT = 26;
        public const int TERM_FOOD = 27;
        public const int TERM_RANK = 28;
        public const int TERM_POPULAR = 29;
        public const int TERM_MOOD = 30;
        public const int TERM_TERM_PIONEER_RATIO = 31;
        public const int TERM_RANKING = 32;
        public const int TERM_SPOT = 33;
        public const int TERM_FALL_DOWN_COUNT = 34;
        public const int TERM_BUILD_AFTER_TIME = 35;
        public const int TERM_HOTEL_BUILD_ALL_NUM = 36;
        # endregion

        #region データ定義
        /// <summary>
        /// Zero limits the event to one run: ExeAutoEvent, StartEvent and ExeTutorial all refuse
        /// once exeNum_ is above zero. Any other value lets the event repeat.
        /// </summary>
        public sbyte oneLimit_;   // 1回のみ実行可能かどうか
        /// <summary>
        /// Each row is one condition, and every row must pass for Term to succeed. A null or empty
        /// array makes Term fail.
        /// </summary>
        public int[][] termScript_; // 条件
        /// <summary>
        /// Each row is one action step. ExeEvent walks the rows in order, starting from the
        /// DelayEvent's saved line.
        /// </summary>
        public int[][] moveScript_; // 移動
        /// <summary>
        /// Shared by all events and read only from the record whose id is zero. The customer-group
        /// step in ExeEvent takes its title from here.
        /// </summary>
        public static string[] EXT_TEXTS; // テキスト
        #endregion

        /// <summary>
        /// 実行回数
        /// </summary>
        public int exeNum_;

        /// <summary>
        /// 会話リスト
        /// </summary>
        private static List<Talk.Obj> talkList_;

        /// <summary>
        /// レース情報：達成数カウント
        /// </summary>
        public static int alreadyRallyClearNum_;

        /// <summary>
        /// レース情報：全クリアかどうか
        /// </summary>
        public static bool alreadyRallyAllClear_;

        /// <summary>
        /// スポンサー情報：獲得数カウント
        /// </summary>
        private static int alreadySponsorNum_;

        /// <summary>
        /// スポンサー情報：友好度が11段階目に達した数
        /// </summary>
        public static int alreadySponsorFriendMaxNum_;

        /// <summary>
        /// スポンサー情報：全スポンサーの友好度が11段階目に達したか
        /// </summary>
        public static bool alreadySponsorFriendMaxAll_;

        /// <summary>
        /// 発明情報：発明ができるようになったかどうか
        /// </summary>
        private static bool alreadyInventionOk_;

        /// <summary>
        /// 発明情報：獲得数カウント
        /// </summary>
        public static int alreadyInventionNum_;

        /// <summary>
        /// 発明情報：全達成したかどうか
        /// </summary>
        public static bool alreadyInventionAll_;

        /// <summary>
        /// 開発物：配置されているチップモデルの使用数
        /// </summary>
        private static int[] alreadyAllModelNum_;
        /// <summary>
        /// Counts of placed hotel buildings, indexed by buildHotelType_. AlreadyTermCount rebuilds
        /// them and TERM_HOTEL_BUILD_NUM reads them.
        /// </summary>
        private static int[] alreadyHotelModelNum_;
        /// <summary>
        /// Counts of placed course buildings, indexed by buildPisteType_. AlreadyTermCount rebuilds
        /// them and TERM_PISTE_BUILD_NUM reads them.
        /// </summary>
        private static int[] alreadyPisteModelNum_;

        /// <summary>
        /// 客情報：発見カウント
        /// </summary>
        public static int alreadyCustomerFindNum_;

        /// <summary>
        /// 客情報：全て発見しているかどうか
        /// </summary>
        public static bool alreadyCustomerFindAll_;

        /// <summary>
        /// 成果物情報：達成カウント
        /// </summary>
        public static int alreadyAchieveNum_;

        /// <summary>
        /// 成果物情報：全て達成しているかどうか
        /// </summary>
        public static bool alreadyAchieveAll_;

        /// <summary>
        /// お店情報：発見カウント
        /// </summary>
        public static int alreadyFoodFindNum_;

        /// <summary>
        /// パンプキン：訪問済みかどうか
        /// </summary>
        public static bool alreadyPumpkinOk_;

        /// <summary>
        /// ホテル増築の発明カウント
        /// </summary>
        public static int alreadyHotelAddCount_;

        /// <summary>
        /// 移動スポットの情報：有効なスポットのカウント
        /// </summary>
        public static int alreadySpotMoveNum_;
        /// <summary>
        /// Between EVENT_TYPE_LINK_START and EVENT_TYPE_LINK_END, rows with these codes are
        /// collected instead of executed, so that one combined form can present them. Rows with
        /// other codes still run at once inside a link block.
        /// </summary>
        static int[] LINK_EVENT = new int[] { EVENT_TYPE_GET, EVENT_TYPE_FIND_INVENTION, EVENT_TYPE_SKI, EVENT_TYPE_FIND_AD, EVENT_TYPE_FIND_LIFT, EVENT_TYPE_WALL_DOOR }; // リンクモードで実行を許可するイベント

        /// <summary>
        /// 月齢：過去の時間を保持
        /// </summary>
        private static int alreadyMomenOldHour_ = -1;

        /// <summary>
        /// 月齢：経過しているかどうか
        /// </summary>
        private static bool alreadyMomen_ = false;

        /// <summary>
        /// Fields are read in a fixed order (id, once flag, conditions, actions), so the stream
        /// layout must match exactly. The record with id zero also carries the shared text table,
        /// which is read after its own fields.
        /// </summary>
        public override void DataLoad(StringArrayStream sa)
        {
            // apdat_ is fetched when the first record is loaded. The static methods in this class
            // also read game data through it.
            if (apdat_ == null)
            {
                apdat_ = main.AppData.GetInstance();
            }

            id_ = sa.GetInt();
            oneLimit_ = sa.GetByte();
            termScript_ = sa.GetDoubleArray();
            moveScript_ = sa.GetDoubleArray();

            if (id_ == 0)
            {
                EXT_TEXTS = sa.GetStringArray(true);
                for (int i = 0 ; i < EXT_TEXTS.Length ; i++)
                {
                    // Each entry is replaced in place by its localized form, so later readers see
                    // translated text.
                    EXT_TEXTS[i] = Language.LT(EXT_TEXTS[i], string.Empty);
                }
            }
        }
        /// <summary>
        /// Only the run count is reset for a new game; the loaded scripts are kept.
        /// </summary>
        public override void NewGame()
        {
            exeNum_ = 0;
        }

        /// <summary>
        /// 実行（返す）
        /// </summary>
        /// <returns></returns>
        public bool CheckEvent()
        {
            // True after at least one run, whether that run came from auto, start or tutorial
            // execution. TERM_MOVE_EVENT uses this to require that another event has already
            // happened.
            return (0 < exeNum_);
        }

        /// <summary>
        /// 実行（返す）
        /// 自動実行用
        /// </summary>
        /// <param name="exe"></param>
        /// <param name="term"></param>
        /// <returns></returns>
        public DelayEvent ExeAutoEvent(bool exe)
        {
            // Shortcut that also checks the condition script.
            return ExeAutoEvent(exe, true);
        }
        /// <summary>
        /// Returns null when exe is false, when a once-only event has already run, or when term is
        /// true and the conditions fail. Otherwise the run is counted at once and a new DelayEvent
        /// is returned for the caller to schedule; nothing is executed here. Passing term as false
        /// skips Term entirely, which also lets an event with an empty condition script fire.
        /// </summary>
        public DelayEvent ExeAutoEvent(bool exe, bool term)
        {
            //アクティブでなかったら実行しない
            if (!exe)
            {
                return null;
            }

            //1番目のみの制限時、もしくは条件が満たされていなければ実行しない
            if ((oneLimit_ == 0 && 0 < exeNum_) || (term && !Term(termScript_)))
            {
                return null;
            }

            //実行回数＋＋
            exeNum_++;

            //ディレイイベントを作成する
            DelayEvent de = new DelayEvent(id_);
            return de;
        }

        /// <summary>
        /// 実行（ストックの第1番に追加）
        /// </summary>
        /// <param name="charType"></param>
        /// <param name="charIndex"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public bool StartEvent(int charType, int charIndex, string rep)
        {
            //１回のみの制約があって、既にカウントされていたら実行しない
            if (oneLimit_ == 0 && 0 < exeNum_)
            {
                return false;
            }

            //実行回数＋＋
            exeNum_++;

            //ディレイイベントを作成し、ストックに入れる
            DelayEvent de = new DelayEvent(id_, charType, charIndex, rep);
            // The new event goes to position zero of the stock, ahead of anything already queued.
            // It carries the speaker type, the speaker index and the replacement text that talk
            // and message steps use.
            apdat_.player_.delayEventStock_.InsertElementAt(de, 0);

            return true;
        }

        /// <summary>
        /// 実行
        /// 移動や時間経過とは関係無しに強制的に実行させるイベント用
        /// </summary>
        public bool ExeEvent(int charType = -99, int charIndex = 0, string rep = "")
        {
            // The defaults are forwarded unchanged, and the whole script then runs immediately
            // through ExeTutorial.
            return ExeTutorial(charType, charIndex, rep);
        }

        /// <summary>
        /// チュートリアルのイベント追加
        /// </summary>
        public bool ExeTutorial(int charType, int charIndex, string rep)
        {
            //１回のみの制約があって、既にカウントされていたら実行しない
            if (oneLimit_ == 0 && 0 < exeNum_)
            {
                return false;
            }

            //実行回数＋＋
            exeNum_++;

            // Unlike StartEvent, the event is not queued. ExeEvent is called with delay set to
            // false, so delay steps are skipped, and each form it returns is pushed to apdat_.
            DelayEvent de = new DelayEvent(id_, charType, charIndex, rep);
            // Stops at the first null. Normally that null means the script ended and ExeEvent set
            // active_ to 1. Forms before that are pushed in the order the steps produce them.
            while (true)
            {
                SubForm sf = ExeEvent(de, false);
                if (sf == null)
                {
                    break;
                }
                apdat_.Push(sf);
            }
            return true;
        }

        /// <summary>
        /// Runs one DelayEvent's action script as a resumable routine. ev.exeLine_ persists between
        /// calls, so each call continues where the last one stopped. A call runs steps until one
        /// produces a form or a delay, and returns that form or null. When the script runs out, the
        /// event's active_ is set to 1 and every later call returns null at once.
        /// </summary>
        public static SubForm ExeEvent(DelayEvent ev, bool delay)
        {
            // In delay mode each call is one tick: the counter drops by one and is clamped at zero
            // below. Example: after a delay step of 3, the next two calls return null (counter 2,
            // then 1), and the third call resumes at counter 0.
            if (delay)
            {
                ev.delayFrame_--;
            }

            if (0 > ev.delayFrame_)
            {
                ev.delayFrame_ = 0;
            }
            // Finished events and events still waiting return null without touching the script.
            if (ev.active_ == 1 || 0 < ev.delayFrame_)
            {
                return null;
            }
            string rep = ev.repParam_;
            // The script is looked up by the event id stored in the DelayEvent, so this static
            // method works for any event.
            int[][] moveScript = apdat_.eventList_[ev.eventID_].moveScript_;
            // exeId and exeLine remember the step being run, so the catch block can report which
            // code and row threw.
            int exeId = -1;
            int exeLine = -1;
            // Created by EVENT_TYPE_LINK_START and consumed by EVENT_TYPE_LINK_END. It is local,
            // so it does not survive between calls.
            List<int[]> linkEventList = null;

            try
            {
                while (ev.exeLine_ < moveScript.Length)
                {
                    int[] script = moveScript[ev.exeLine_];
                    int tp = script[0];
                    exeId = tp;
                    exeLine = ev.exeLine_;
                    // The line advances before the step runs, so a step that returns a form is not
                    // repeated when the routine is called again.
                    ev.exeLine_++;

                    //リンクモード中ならスクリプトをキャッシュ
                    if (linkEventList != null && LINK_EVENT.Contains(tp))
                    {
                        linkEventList.Add(script);
                        continue;
                    }

                    //会話
                    if (tp == EVENT_TYPE_TALK)
                    {
                        // Consecutive talk steps build one static list. Each step adds a Talk
                        // object, and the form is created only when the next row is not a talk.
                        // The list is then cleared so the next talk block starts empty.
                        if (talkList_ == null)
                        {
                            talkList_ = new List<Talk.Obj>();
                        }
                        int line = 0;
                        // An optional third element is passed as the last argument of GetTalkObj;
                        // when it is absent, 0 is passed.
                        if (2 < script.Length)
                        {
                            line = script[2];
                        }
                        talkList_.Add(apdat_.talkList_[script[1]].GetTalkObj(ev.charType_, ev.charIndex_, rep, null, line));

                        if (ev.exeLine_ < moveScript.Length && moveScript[ev.exeLine_][0] == EVENT_TYPE_TALK)
                        {
                            continue;
                        }
                        SubForm ss = SubForm.CreateNewTalk(talkList_);
                        talkList_ = null;
                        return ss;
                    }

                    //ディレイ
                    if (tp == EVENT_TYPE_DELAY)
                    {
                        // In delay mode this stores the frame count and pauses. In immediate mode,
                        // as used by ExeTutorial, the delay is ignored and the next step runs.
                        if (delay)
                        {
                            ev.delayFrame_ = script[1];
                            return null;
                        }
                        continue;
                    }
                    //ニュース
                    if (tp == EVENT_TYPE_NEWS)
                    {
                        // The news is logged with the replacement text before its form is
                        // returned.
                        NewsData nd = apdat_.newsList_[script[1]];
                        nd.SaveLog(rep);
                        return SubForm.MakeNews(script[1], rep);
                    }

                    //イベントメッセージ
                    if (tp == EVENT_TYPE_EV_MSG)
                    {
                        return SubForm.MakeEvent(apdat_.evMessageList_[script[1]], rep);
                    }

                    //レース発見
                    if (tp == EVENT_TYPE_FIND_RALLY)
                    {
                        // The rally is marked found (find_ = 0) whatever the third element says. A
                        // third element of 0 shows no message, and the script goes on to the next
                        // step. If the element is missing or has any other value, a fixed event
                        // message with the rally name is returned.
                        RallyData rd = apdat_.rallyDataList_[script[1]];
                        rd.find_ = 0;
                        if (2 < script.Length && script[2] == 0)
                        {
                        }
                        else
                        {
                            return SubForm.MakeEvent(apdat_.evMessageList_[16], rd.name_);
                        }
                    }

                    //スポンサー発見
                    else if (tp == EVENT_TYPE_FIND_SPONSOR)
                    {
                        // Marks the sponsor found, the state that AlreadyTermCount counts for
                        // TERM_SPONSOR, and returns a fixed event message with the sponsor name.
                        Sponsor sp = apdat_.sponsorList_[script[1]];
                        sp.find_ = 0;

                        return SubForm.MakeEvent(apdat_.evMessageList_[14], sp.name_);
                    }
                    //入手
                    else if (tp == EVENT_TYPE_GET)
                    {
                        // The kind and its parameters start at script[1]. An unknown kind gives
                        // null; the step then produces no form and the script moves on.
                        int[] sc = GetScriptToGet(script);
                        if (sc != null)
                        {
                            return SubForm.CreateGetEvent(sc);
                        }
                    }
                    //お客発見
                    else if (tp == EVENT_TYPE_FIND_CUSTOMER || tp == EVENT_TYPE_FIND_CUSTOMER_GROUP)
                    {
                        // Single-customer rows list customer indices from element 1. Group rows
                        // use element 1 as an EXT_TEXTS index for the title and list customers
                        // from element 2. Customers with noUse_ of 0 are logged and left out, and
                        // the form is built even if no customers remain.
                        int ii = 1;
                        string t = string.Empty;
                        List<Customer> list = new List<Customer>();
                        if (tp == EVENT_TYPE_FIND_CUSTOMER_GROUP)
                        {
                            t = EXT_TEXTS[script[1]];
                            ii = 2;
                        }
                        for (int i = ii ; i < script.Length ; i++)
                        {
                            Customer cs = apdat_.customerList_[script[i]];
                            if (cs.noUse_ == 0)
                            {
                                Log.Info("[ 使用不可が呼ばれました:" + script[i] + " ]", null);
                                continue;
                            }
                            cs.find_ = 0;
                            list.Add(cs);
                        }
                        return SubForm.CreateFindCustoemr(list, t);
                    }

                    //発明発見
                    else if (tp == EVENT_TYPE_FIND_INVENTION)
                    {
                        apdat_.inventionList_[script[1]].find_ = 0;
                        int disp = 1;
                        if (2 < script.Length)
                        {
                            disp = script[2];
                        }
                        return SubForm.CreateFindInvention(apdat_.inventionList_[script[1]], disp, 0);
                    }

                    //達成物発見
                    else if (tp == EVENT_TYPE_FIND_ACHIEVE)
                    {
                        apdat_.achieveList_[script[1]].find_ = 0;
                    }

                    //新規ファンフェーズ追加
                    else if (tp == EVENT_TYPE_FAN_ADD)
                    {
                        // Builds an age-by-gender table sized from Customer.AGE_LIST and
                        // Customer.GENDER_LIST.
                        int[][] fan = java.util.JTool.MakeArray<int[][]>(new int[] { Customer.AGE_LIST.Length, Customer.GENDER_LIST.Length });

                        //３引数しか送られてないなら全て同じ値を入れる
                        if (script.Length == 3)
                        {
                            for (int i = 0 ; i < fan.Length ; i++)
                            {
                                for (int j = 0 ; j < fan[i].Length ; j++)
                                {
                                    fan[i][j] = script[2];
                                }
                            }
                        }
                        else
                        {
                            for (int i = 1 ; i < script.Length ; i += 3)
                            {
                                int ageIndex = script[i];
                                int genderIndex = script[i + 1];
                                int switch2Num = script[i + 2];
                                fan[ageIndex][genderIndex] = switch2Num;
                            }
                        }
                        return SubForm.CreateAddFan(fan);
                    }
                    //スキー装備セット
                    else if (tp == EVENT_TYPE_SKI)
                    {
                        // Every listed ski item is marked found, but only the first one builds the
                        // get form.
                        int[] sc = null;
                        for (int i = 1 ; i < script.Length ; i++)
                        {
                            apdat_.skiList_[script[i]].find_ = 0;
                            if (sc == null)
                            {
                                sc = Get.Equip(script[i]);
                            }
                        }
                        return SubForm.CreateGetEvent(sc);
                    }
                    // ランクアップ開放
                    else if (tp == EVENT_TYPE_OPEN_RANKUP)
                    {
                        // Turns on a player flag and opens a menu entry. No form is returned, so
                        // the script continues.
                        apdat_.player_.EventFlagOn(2);
                        apdat_.player_.AddMenuOpen(5);
                    }
                    //壁の装飾
                    else if (tp == EVENT_TYPE_WALL_DOOR)
                    {
                        return SubForm.CreateGetEvent(Get.WallDoor(script[1]));

                    }
                    //リフト収集
                    else if (tp == EVENT_TYPE_FIND_LIFT)
                    {
                        return SubForm.CreateGetEvent(Get.Lift(script[1]));
                    }
                    //リンク開始
                    else if (tp == EVENT_TYPE_LINK_START)
                    {
                        // From here on, rows whose code is in LINK_EVENT are stored instead of
                        // run.
                        linkEventList = new List<int[]>();
                    }
                    //リンク終了
                    else if (tp == EVENT_TYPE_LINK_END)
                    {
                        // Hands all collected rows to one form and leaves link mode.
                        SubForm sf = SubForm.CreateLinkget(linkEventList);
                        linkEventList = null;
                        return sf;
                    }
                    //広告発見
                    else if (tp == EVENT_TYPE_FIND_AD)
                    {
                        apdat_.advertList_[script[1]].find_ = 0;
                    }
                    //契約金入手
                    else if (tp == EVENT_TYPE_ADD_CONTRACT)
                    {
                        // Increments a counter in player_.state_ and continues without a form.
                        apdat_.player_.state_[0]++;
                    }
                    //スポンサー支援
                    else if (tp == EVENT_TYPE_SPONSOR_SUPPORT)
                    {
                        // The offset is 1 because script[1] is the sponsor index. The kind is read
                        // from script[2] and its parameters from script[3] on.
                        apdat_.player_.AddSponsorSupport(script[1], GetScriptToGet(script, 1));
                    }
                    // パンプキンポップアップ
                    else if (tp == EVENT_TYPE_PUMPKIN_POPUP)
                    {
                        // The popup appears only if some pumpkin item is lined up. That flag is
                        // set by AlreadyTermCount or by an earlier EVENT_TYPE_PUMPKIN_ITEM step.
                        if (alreadyPumpkinOk_)
                        {
                            apdat_.AddPopup(Language.LT("ﾊﾟﾝﾌﾟｷﾝさんが近くに来ています", string.Empty), null);
                        }
                    }
                    // パンプキン発見
                    else if (tp == EVENT_TYPE_PUMPKIN_VISIT)
                    {
                        // Returns a fixed form under the same condition as the popup; otherwise
                        // the step is skipped.
                        if (alreadyPumpkinOk_)
                        {
                            return new SubForm(49);
                        }
                    }
                    // パンプキン品物イベント
                    else if (tp == EVENT_TYPE_PUMPKIN_ITEM)
                    {
                        // Marks the item found. If IsLineup then reports true, the shared flag is
                        // set at once, so later pumpkin steps in the same script can pass without
                        // waiting for AlreadyTermCount.
                        apdat_.pumpkinList_[script[1]].find_ = 0;
                        if (apdat_.pumpkinList_[script[1]].IsLineup())
                        {
                            alreadyPumpkinOk_ = true;
                        }
                    }
                    // ホテル増築限界数発生
                    else if (tp == EVENT_TYPE_BUILD_LIFT_NUM)
                    {
                        apdat_.player_.state_[6]++;
                    }
                    // 発明発見下位
                    else if (tp == EVENT_TYPE_FIND_INVENTION_2)
                    {
                        apdat_.inventionList_[script[1]].find_ = 0;
                        // Same as EVENT_TYPE_FIND_INVENTION, except that the form gets the fixed
                        // arguments 0 and 19 instead of a display value from the row.
                        return SubForm.CreateFindInvention(apdat_.inventionList_[script[1]], 0, 19);
                    }
                    // フィーバー開始
                    else if (tp == EVENT_TYPE_FEVER)
                    {
                        // Starts fever and returns a fixed event message. EVENT_TYPE_FEVER_ONLY
                        // starts fever without a message.
                        apdat_.player_.StartFever();
                        return SubForm.MakeEvent(apdat_.evMessageList_[20], rep);
                    }
                    // 研究開放
                    else if (tp == EVENT_TYPE_OPEN_DEVELOP)
                    {
                        apdat_.player_.EventFlagOn(7);
                        apdat_.player_.AddMenuOpen(7);
                    }
                    // 上位発明発見
                    else if (tp == EVENT_TYPE_MULTI_FIND_INVENTION)
                    {
                        // Both parameters go straight to the form; nothing is marked found here.
                        return SubForm.CreateMultiFindInvention(script[1], script[2]);
                    }
                    //スポンサー支援（ランダム）
                    else if (tp == EVENT_TYPE_SPONSOR_RANDOM_SUPPORT)
                    {
                        // script[2] selects one of the sponsor's support lists, and
                        // Lib.Random(sc.Length) picks one entry as an index. Offset -1 reads the
                        // kind from it[0], so an entry {1, 5, 3} yields Get.Harvest(5, 3).
                        Sponsor sp = apdat_.sponsorList_[script[1]];
                        int[][] sc = sp.support_[script[2]];
                        int[] it = sc[Lib.Random(sc.Length)];
                        apdat_.player_.AddSponsorSupport(script[1], EventData.GetScriptToGet(it, -1));
                    }
                    //加工技術取得
                    else if (tp == EVENT_TYPE_PROCESS_SKILL)
                    {
                        Harvest hv = apdat_.harvestList_[script[1]];
                        // Enables creation for this harvest and returns the skill form.
                        hv.createOk_ = true;
                        return SubForm.CreateFindProcessSkill(hv.id_);
                    }
                    //開発エリア移動
                    else if (tp == EVENT_TYPE_MOVE_DEVELOP_CAMERA)
                    {
                        // The row holds coordinate pairs after the code, chosen by save_.ints[13].
                        // A value of 0 uses script[1] and script[2]; a value of 1 uses script[3]
                        // and script[4].
                        int ig = (apdat_.save_.ints[13] * 2);
                        apdat_.frmGame_.AddCommandMoveToDevelopArea(script[1 + ig], script[2 + ig]);
                    }
                    // 開発登録開放
                    else if (tp == EVENT_TYPE_OPEN_SHOP_UPDATE)
                    {
                        apdat_.player_.EventFlagOn(9);
                        apdat_.player_.AddMenuOpen(2);
                    }
                    // ナイト開放
                    else if (tp == EventData.EVENT_TYPE_OPEN_NIGHT)
                    {
                        apdat_.player_.EventFlagOn(11);
                    }
                    else if (tp == EVENT_TYPE_MOVE_TO_PISTE_TYPE)
                    {
                        // Looks for a course building of the type given in script[1] and queues a
                        // camera move to it. If no such building exists, the step is skipped
                        // without a form.
                        Map map = (Map)apdat_.player_.GetCurrentMap();
                        // 移動先となるコースを検索
                        ChipBase chip = apdat_.frmGame_.GetCursorChip();
                        List<Building> ll = new List<Building>();
                        for (int i = 0 ; i < map.pisteBuild_.Count ; i++)
                        {
                            Building b = map.pisteBuild_[i];
                            ChipModel m = b.GetModel();
                            if (m.buildPisteType_ == script[1])
                            {
                                ll.Add(b);
                            }
                        }
                        if (ll.Count <= 0)
                        {
                            continue;
                        }
                        // The first matching building is the default target. When a cursor chip
                        // exists, the nearest building by Lib.Length wins, and because the
                        // comparison is strictly less-than, a tie keeps the earlier building.
                        int[] pos = map.GetCellCenter(ll[0].ax_, ll[0].ay_);
                        // カーソル座標がある場合は距離が近いものに移動させる
                        if (chip != null)
                        {
                            int len = int.MaxValue;
                            int index = 0;
                            for (int i = 0 ; i < ll.Count ; i++)
                            {
                                Building bb = ll[i];
                                int l = (int)Lib.Length(chip.ax_, chip.ay_, bb.ax_, bb.ay_);
                                if (l < len)
                                {
                                    len = l;
                                    index = i;
                                }
                            }
                            pos = map.GetCellCenter(ll[index].ax_, ll[index].ay_);
                        }
                        // Three camera commands are queued in order (scale reset, move, wait),
                        // each with 10, before the form is returned.
                        apdat_.frmGame_.AddCommandResetScale(10);
                        apdat_.frmGame_.AddCommandCamera(pos[0], pos[1], 10, true);
                        apdat_.frmGame_.AddCommandWait(10);
                        return new SubForm(46);
                    }
                    // EDエンディング
                    else if (tp == EVENT_TYPE_ENDING)
                    {
                        return new SubForm(69);
                    }
                    // ランクアップ演出
                    else if (tp == EVENT_TYPE_SHOW_RANKUP)
                    {
                        return new SubForm(45);
                    }
                    // 研究数追加
                    else if (tp == EVENT_TYPE_RESEARCH_ADD)
                    {
                        // Increments a counter in player_.state_; no form is shown.
                        apdat_.player_.state_[10]++;
                    }
                    else if (tp == EVENT_TYPE_FEVER_ONLY)
                    {
                        apdat_.player_.StartFever();
                    }
                    else if (tp == EVENT_TYPE_CAPTURE)
                    {
                        // Sets a player flag and switches the game form into capture mode; the
                        // script then continues.
                        apdat_.player_.EventFlagOn(14);
                        apdat_.frmGame_.CaptureMode();
                    }
                    else
                    {
                        // Unknown codes are skipped.
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                // The step code and row are logged only when Config.DEBUG is set. The exception is
                // then rethrown, so a bad script row stops the caller.
                if (Config.DEBUG)
                {
                    Lib.Log("err scr=" + exeId + " line=" + exeLine);
                }
                throw e;
            }
            // Reached only when every row has been consumed. It marks the event finished, so later
            // calls return null at once.
            ev.active_ = 1;
            return null;
        }

        /// <summary>
        /// スクリプトから入手フォームを作成するのに必要なパラメーターを得る
        /// </summary>
        /// <param name="scr"></param>
        /// <param name="offSet"></param>
        /// <returns></returns>
        public static int[] GetScriptToGet(int[] scr, int offSet = 0)
        {
            // Reads a kind code at scr[1 + offSet] and its parameters after it. Kind 0 takes one
            // value, kinds 1 to 3 take two, and any other kind returns null. With offSet 0, {6, 2,
            // 4, 1} gives Get.RallyItem(4, 1).
            int kind = scr[1 + offSet];
            //お金
            if (kind == 0)
            {
                return Get.Money(scr[2 + offSet]);
            }
            //ハーベストアイテム
            else if (kind == 1)
            {
                return Get.Harvest(scr[2 + offSet], scr[3 + offSet]);
            }

            //レースアイテム
            else if (kind == 2)
            {
                return Get.RallyItem(scr[2 + offSet], scr[3 + offSet]);
            }
            //チップ
            else if (kind == 3)
            {
                return Get.MapChip(scr[2 + offSet], scr[3 + offSet]);
            }
            return null;
        }

        /// <summary>
        /// 条件に使う事前計算値の計算
        /// </summary>
        public static void AlreadyTermCount()
        {
            //-----------------
            //レース関わり
            alreadyRallyClearNum_ = 0;
            // Recomputes every shared count that Term reads from the current game data; Term sees
            // stale values until this runs again. Each all-clear flag starts true and is cleared
            // by any miss, so an empty list leaves it true. Three rallies with two won give a
            // count of 2 and all-clear false.
            alreadyRallyAllClear_ = true;
            for (int i = 0 ; i < apdat_.rallyDataList_.Length ; i++)
            {
                RallyData rd = apdat_.rallyDataList_[i];
                if (rd.IsWin())
                {
                    alreadyRallyClearNum_++;
                }
                else
                {
                    alreadyRallyAllClear_ = false;
                }
            }

            //----------------
            //スポンサー関わり
            alreadySponsorNum_ = 0;
            // A sponsor adds to alreadySponsorNum_ when its find_ is 0. Maximum friendship is
            // counted separately, so the two totals are independent of each other.
            alreadySponsorFriendMaxNum_ = 0;
            alreadySponsorFriendMaxAll_ = true;
            for (int i = 0 ; i < apdat_.sponsorList_.Length ; i++)
            {
                if (apdat_.sponsorList_[i].find_ == 0)
                {
                    alreadySponsorNum_++;
                }
                if (apdat_.sponsorList_[i].IsFriendPointMax())
                {
                    alreadySponsorFriendMaxNum_++;
                }
                else
                {
                    alreadySponsorFriendMaxAll_ = false;
                }
            }
            //---------------
            //発明関わり
            alreadyInventionOk_ = false;
            // alreadyInventionOk_ becomes true as soon as any invention has find_ 0. The count and
            // the all flag look at exeNum_ above zero instead.
            alreadyInventionNum_ = 0;
            alreadyInventionAll_ = true;
            for (int i = 0 ; i < apdat_.inventionList_.Length ; i++)
            {
                Invention inv = apdat_.inventionList_[i];
                if (inv.find_ == 0)
                {
                    alreadyInventionOk_ = true;
                }
                if (0 < inv.exeNum_)
                {
                    alreadyInventionNum_++;
                }
                else
                {
                    alreadyInventionAll_ = false;
                }
            }
            //---------------
            //マップチップ使用数検索（過去発祥するイベントのため）
            if (alreadyAllModelNum_ == null)
            {
                // Allocated once, sized from the model list and from the hotel and piste type
                // lists. Later calls reuse these arrays and zero them in the loop below.
                alreadyAllModelNum_ = new int[apdat_.chipModelList_.Length];
                alreadyHotelModelNum_ = new int[ChipModel.HOTEL_BUILD_TYPES.Length];
                alreadyPisteModelNum_ = new int[ChipModel.PISTE_BUILD_TYPES.Length];
            }
            // Zeroes the three arrays in turn so counts do not pile up across calls.
            for (int i = 0 ; i < 3 ; i++)
            {
                int[] target = null;
                if (i == 0)
                {
                    target = alreadyAllModelNum_;
                }
                if (i == 1)
                {
                    target = alreadyHotelModelNum_;
                }
                if (i == 2)
                {
                    target = alreadyPisteModelNum_;
                }

                for (int j = 0 ; j < target.Length ; j++)
                {
                    target[j] = 0;
                }
            }
            List<List<Building>> list = new List<List<Building>>();
            Map map = (Map)apdat_.player_.GetCurrentMap();
            // Covers the entrances, hotel buildings and course buildings of the current map. Every
            // building adds to the per-model count by model id, and hotel and course buildings
            // also add to their type count. Entrances appear only in the per-model count.
            list.Add(map.entrance_);
            list.Add(map.hotelBuild_);
            list.Add(map.pisteBuild_);
            for (int i = 0 ; i < list.Count ; i++)
            {
                for (int j = 0 ; j < list[i].Count ; j++)
                {
                    Building b = list[i][j];
                    ChipModel m = b.GetModel();
                    alreadyAllModelNum_[m.id_]++;
                    // Compared by reference, to tell which map list is being walked.
                    if (list[i] == map.hotelBuild_)
                    {
                        alreadyHotelModelNum_[m.buildHotelType_]++;
                    }
                    else if (list[i] == map.pisteBuild_)
                    {
                        alreadyPisteModelNum_[m.buildPisteType_]++;
                    }
                }
            }

            //--------------
            //時間と月齢の計算
            int year = apdat_.save_.ints[2];
            int hour = apdat_.save_.ints[3];
            // Converts seconds to hours by integer division: 45000 gives h = 12 and s = 30.
            int h = hour / 3600;
            int s = (hour - h * 60 * 60) / 60;

            alreadyMomen_ = false;
            // The first call only records the hour, so TERM_MOMENT cannot pass on that call. After
            // that, the flag is true only on the call where h differs from the stored hour: going
            // from 11 to 12 sets it once, and a further call still at 12 clears it.
            if (alreadyMomenOldHour_ == -1)
            {
                alreadyMomenOldHour_ = h;
            }
            if (alreadyMomenOldHour_ != h)
            {
                alreadyMomenOldHour_ = h;
                alreadyMomen_ = true;
            }

            //------------
            //おきゃく発見系
            alreadyCustomerFindNum_ = 0;
            alreadyCustomerFindAll_ = true;

            for (int i = 0 ; i < apdat_.customerList_.Length ; i++)
            {
                Customer customer = apdat_.customerList_[i];
                // Customers with noUse_ of 0 are left out of both the count and the all-found
                // check, matching the find-customer action step.
                if (customer.noUse_ == 0)
                {
                    continue;
                }
                if (customer.find_ == 0)
                {
                    alreadyCustomerFindNum_++;
                }
                else
                {
                    alreadyCustomerFindAll_ = false;
                }
            }

            //------------
            //達成物発見系
            alreadyAchieveNum_ = 0;
            alreadyAchieveAll_ = true;
            int allAchiveNum = 0;

            for (int i = 0 ; i < apdat_.achieveList_.Length ; i++)
            {
                Achieve ac = apdat_.achieveList_[i];
                // Achievements with no terms are left out of the total. The all flag compares the
                // cleared count against one less than that total: with 10 counted achievements, 9
                // cleared (clear_ == 0) makes it true.
                if (ac.term_.Length <= 0)
                {
                    continue; //無制約で検知するものはパスする
                }
                allAchiveNum++;
                if (ac.clear_ == 0)
                {
                    alreadyAchieveNum_++;
                }
            }

            alreadyAchieveAll_ = (allAchiveNum - 1) <= alreadyAchieveNum_;

            //------------
            //店舗発見系
            alreadyFoodFindNum_ = 0;

            for (int i = 0 ; i < apdat_.foodList_.Length ; i++)
            {
                Food fd = apdat_.foodList_[i];
                // A food counts only when it has a script and its buildFind_ is set.
                if (0 < fd.script_.Length && fd.buildFind_)
                {
                    alreadyFoodFindNum_++;
                }
            }

            //-------------
            //パンプキン訪問チェック
            alreadyPumpkinOk_ = false;

            // True if any pumpkin item is lined up; the loop stops at the first one found.
            for (int i = 0 ; i < apdat_.pumpkinList_.Length ; i++)
            {
                if (apdat_.pumpkinList_[i].IsLineup())
                {
                    alreadyPumpkinOk_ = true;
                    break;
                }
            }

            //-------------
            //拡張系の発明チェック
            alreadyHotelAddCount_ = 0;
            for (int i = 0 ; i < apdat_.inventionList_.Length ; i++)
            {
                Invention inv = apdat_.inventionList_[i];
                // Only inventions used at least once are checked. The break counts each invention
                // at most once, even if several of its get_ rows start with 7.
                if (inv.exeNum_ <= 0)
                {
                    continue;
                }

                for (int ii = 0 ; ii < inv.get_.Length ; ii++)
                {
                    if (inv.get_[ii][0] == 7)
                    {
                        alreadyHotelAddCount_++;
                        break;
                    }
                }
            }

            //------------
            //スポット発見系
            alreadySpotMoveNum_ = 0;

            for (int i = 0 ; i < apdat_.spotList_.Length ; i++)
            {
                // Counts the spots that are currently active.
                if (apdat_.spotList_[i].active_)
                {
                    alreadySpotMoveNum_++;
                }
            }
        }

        /// <summary>
        /// 条件チェック
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static bool Term(int[][] script)
        {
            // All rows are joined by AND: the loop returns false at the first failing row and
            // returns true only after every row is checked. A null or empty script fails, so an
            // event without conditions never fires through the checked path of ExeAutoEvent.
            if (script == null || script.Length <= 0)
            {
                return false;
            }

            int ii = -1;
            int year = apdat_.save_.ints[1];
            int month = apdat_.save_.ints[2];
            int hour = apdat_.save_.ints[3];
            // Hours come from seconds by integer division, as in AlreadyTermCount; TERM_HOUR
            // compares against h.
            int h = hour / 3600;
            int s = (hour - h * 60 * 60) / 60;
            // The current map is fetched once, for the popularity, mood, ratio and hotel-count
            // rows.
            Map map = (Map)apdat_.player_.GetCurrentMap();

            try
            {
                for (int i = 0 ; i < script.Length ; i++)
                {
                    int[] term = script[i];
                    // ii keeps the code of the row being checked, so the catch block can log it.
                    int tp = ii = term[0];

                    //他イベント実行済み
                    if (tp == TERM_MOVE_EVENT)
                    {
                        // Passes once the named event has run at least once, as reported by
                        // CheckEvent.
                        if (!apdat_.eventList_[term[1]].CheckEvent())
                        {
                            return false;
                        }
                    }
                    //年経過
                    //月経過
                    //時間経過
                    else if (tp == TERM_YEAR || tp == TERM_MONTH || tp == TERM_HOUR)
                    {
                        // The row is {code, a, b}. a and b go to Lib.Comp together with the chosen
                        // year, month or hour.
                        int target = 0;
                        if (tp == TERM_YEAR)
                        {
                            target = year;
                        }
                        if (tp == TERM_MONTH)
                        {
                            target = month;
                        }
                        if (tp == TERM_HOUR)
                        {
                            target = h;
                        }
                        if (!Lib.Comp(term[1], term[2], target))
                        {
                            return false;
                        }
                    }
                    //所持金
                    else if (tp == TERM_MONEY)
                    {
                        long money = apdat_.player_.GetMoney();
                        if (!Lib.Comp(term[1], term[2], money))
                        {
                            return false;
                        }
                    }

                    //条件を満たすレース回数
                    else if (tp == TERM_RALLY_CLEAR_NUM)
                    {
                        // Uses the count computed by AlreadyTermCount, not live rally data.
                        if (!Lib.Comp(term[1], term[2], alreadyRallyClearNum_))
                        {
                            return false;
                        }
                    }
                    //指定レースのクリア
                    else if (tp == TERM_RALLY_CLERA)
                    {
                        if (!apdat_.rallyDataList_[term[1]].IsWin())
                        {
                            return false;
                        }
                    }

                    //条件を満たすスポンサー数
                    else if (tp == TERM_SPONSOR)
                    {
                        // alreadySponsorNum_ counts sponsors with find_ 0, so this row compares
                        // the number of found sponsors.
                        if (!Lib.Comp(term[1], term[2], alreadySponsorNum_))
                        {
                            return false;
                        }
                    }

                    //条件を満たす広告数
                    else if (tp == TERM_ADVERT)
                    {
                        int id = term[1];
                        int term1 = term[2];
                        int term2 = term[3];
                        // The row is {code, advertIndex, a, b} and compares that advert's own run
                        // count.
                        if (!Lib.Comp(term1, term2, apdat_.advertList_[id].exeNum_))
                        {
                            return false;
                        }
                    }
                    //ファン
                    else if (tp == TERM_FAN)
                    {
                        int id = term[1];
                        int type = term[2];
                        int term1 = term[3];
                        int term2 = term[4];
                        // The row is {code, id, type, a, b} and reads player_.fan_[id][type].
                        if (!Lib.Comp(term1, term2, apdat_.player_.fan_[id][type]))
                        {
                            return false;
                        }
                    }
                    //パイオニア獲得数
                    else if (tp == TERM_PIONEER_NUM)
                    {
                        int term1 = term[1];
                        int term2 = term[2];
                        // Compares player_.count_[0].
                        if (!Lib.Comp(term1, term2, apdat_.player_.count_[0]))
                        {
                            return false;
                        }
                    }
                    //レースアイテム所持数
                    else if (tp == TERM_RALLY_ITEM)
                    {
                        // The row is {code, itemIndex, a, b} and compares that item's GetNum().
                        int num = apdat_.rallyItemList_[term[1]].GetNum();
                        int term1 = term[2];
                        int term2 = term[3];
                        if (!Lib.Comp(term1, term2, num))
                        {
                            return false;
                        }
                    }
                    //発明発見開始
                    else if (tp == TERM_INVENTION_OK)
                    {
                        // Needs AlreadyTermCount to have seen some invention with find_ 0.
                        if (!alreadyInventionOk_)
                        {
                            return false;
                        }
                    }
                    //発明済み
                    else if (tp == TERM_INVENTION)
                    {
                        if (apdat_.inventionList_[term[1]].exeNum_ <= 0)
                        {
                            return false;
                        }
                    }
                    //発明済み数
                    else if (tp == TERM_INVENTION_NUM)
                    {
                        int term1 = term[1];
                        int term2 = term[2];
                        if (!Lib.Comp(term1, term2, alreadyInventionNum_))
                        {
                            return false;
                        }
                    }
                    //指定季節判定
                    else if (tp == TERM_SEASON)
                    {
                        // Requires an exact match with apdat_.GetSeason(); no comparison operator
                        // is involved.
                        if (term[1] != apdat_.GetSeason())
                        {
                            return false;
                        }
                    }
                    //チップ開発前
                    else if (tp == TERM_BUILD_BEFORE)
                    {
                        ChipModel m = apdat_.chipModelList_[term[1]];
                        // Fails when the model's find_ is 1 or its buildBeforeAfter_ is 0. It then
                        // compares buildEventTime_ divided by 24 with integer division, so 50
                        // gives 2.
                        if (m.find_ == 1 || m.buildBeforeAfter_ == 0)
                        {
                            return false;
                        }
                        int term1 = term[2];
                        int term2 = term[3];
                        if (!Lib.Comp(term1, term2, (m.buildEventTime_ / 24)))
                        {
                            return false;
                        }
                    }
                    //チップ開発後
                    else if (tp == TERM_BUILD_AFTER)
                    {
                        ChipModel m = apdat_.chipModelList_[term[1]];
                        // Mirror of the before check: fails when find_ is 1 or buildBeforeAfter_
                        // is 1.
                        if (m.find_ == 1 || m.buildBeforeAfter_ == 1)
                        {
                            return false;
                        }
                        int term1 = term[2];
                        int term2 = term[3];
                        if (!Lib.Comp(term1, term2, (m.buildEventTime_ / 24)))
                        {
                            return false;
                        }
                    }
                    //スポンサー契約中
                    else if (tp == TERM_SPONSOR_CONTRACT)
                    {
                        // Passes while the sponsor's IsContract reports true.
                        if (!apdat_.sponsorList_[term[1]].IsContract())
                        {
                            return false;
                        }
                    }
                    //ハーベスト収穫数
                    else if (tp == TERM_HARVEST)
                    {
                        int term1 = term[2];
                        int term2 = term[3];
                        // The row is {code, harvestIndex, a, b} and compares that harvest's
                        // GetNum().
                        if (!Lib.Comp(term1, term2, apdat_.harvestList_[term[1]].GetNum()))
                        {
                            return false;
                        }
                    }
                    //アチーブ達成済み
                    else if (tp == TERM_ACHIEVE)
                    {
                        // Fails when clear_ is 1, so it passes on clear_ 0, the value
                        // AlreadyTermCount counts as cleared. TERM_NOT_ACHIEVED is the reverse.
                        if (apdat_.achieveList_[term[1]].clear_ == 1)
                        {
                            return false;
                        }
                    }
                    //アチーブ未達成
                    else if (tp == TERM_NOT_ACHIEVED)
                    {
                        if (apdat_.achieveList_[term[1]].clear_ == 0)
                        {
                            return false;
                        }
                    }
                    //指定イベントが未実行
                    else if (tp == TERM_NOT_MOVE_EVENT)
                    {
                        // Reads exeNum_ directly and passes only while the named event has never
                        // run.
                        if (0 < apdat_.eventList_[term[1]].exeNum_)
                        {
                            return false;
                        }
                    }
                    //チップ数
                    else if (tp == TERM_BUILD_NUM)
                    {
                        int term1 = term[2];
                        int term2 = term[3];
                        // Indexes the counts built by AlreadyTermCount, which stay stale until
                        // that method runs again.
                        if (!Lib.Comp(term1, term2, alreadyAllModelNum_[term[1]]))
                        {
                            return false;
                        }
                    }
                    //ホテルチップ数
                    else if (tp == TERM_HOTEL_BUILD_NUM)
                    {
                        int term1 = term[2];
                        int term2 = term[3];
                        if (!Lib.Comp(term1, term2, alreadyHotelModelNum_[term[1]]))
                        {
                            return false;
                        }
                    }
                    //コースチップ数
                    else if (tp == TERM_PISTE_BUILD_NUM)
                    {
                        int term1 = term[2];
                        int term2 = term[3];
                        if (!Lib.Comp(term1, term2, alreadyPisteModelNum_[term[1]]))
                        {
                            return false;
                        }
                    }

                    //指定時間になった瞬間
                    else if (tp == TERM_MOMENT)
                    {
                        // Passes only on the call right after the hour changed, and only if the
                        // new hour equals term[1].
                        if (!alreadyMomen_ || alreadyMomenOldHour_ != term[1])
                        {
                            return false;
                        }
                    }

                    //食べ物
                    else if (tp == TERM_FOOD)
                    {
                        // Compares the food's buyCount_.
                        int num = apdat_.foodList_[term[1]].buyCount_;
                        int term1 = term[2];
                        int term2 = term[3];
                        if (!Lib.Comp(term1, term2, num))
                        {
                            return false;
                        }
                    }

                    //ランク
                    else if (tp == TERM_RANK)
                    {
                        // Fails when the rank's clear_ is 1.
                        if (apdat_.rankList_[term[1]].clear_ == 1)
                        {
                            return false;
                        }
                    }

                    //ゲレンデの人気
                    else if (tp == TERM_POPULAR)
                    {
                        int term1 = term[1];
                        int term2 = term[2];
                        if (!Lib.Comp(term1, term2, map.popular_))
                        {
                            return false;
                        }
                    }

                    //ゲレンデの活性
                    else if (tp == TERM_MOOD)
                    {
                        int term1 = term[1];
                        int term2 = term[2];
                        if (!Lib.Comp(term1, term2, map.mood_))
                        {
                            return false;
                        }
                    }

                    //パイオニア獲得率
                    else if (tp == TERM_TERM_PIONEER_RATIO)
                    {
                        int term1 = term[1];
                        // The second comparison value is fixed at 1; only term[1] comes from the
                        // script.
                        int term2 = 1;

                        if (!Lib.Comp(term1, term2, map.GetDevelopRatio()))
                        {
                            return false;
                        }
                    }

                    //指定ランキング
                    else if (tp == TERM_RANKING)
                    {
                        int rankId = term[1];
                        int term1 = term[2];
                        int term2 = term[3];
                        //無い場合はスキップ
                        if (apdat_.player_.GetOldRank(rankId) < 0)
                        {
                            return false;
                        }
                        if (!Lib.Comp(term1, term2, apdat_.player_.GetOldRank(rankId)))
                        {
                            return false;
                        }
                    }
                    //スポット発見
                    else if (tp == TERM_SPOT)
                    {
                        // Passes while the spot is active.
                        if (!apdat_.spotList_[term[1]].active_)
                        {
                            return false;
                        }
                    }
                    //転倒カウント
                    else if (tp == TERM_FALL_DOWN_COUNT)
                    {
                        int term1 = term[1];
                        int term2 = term[2];
                        // Compares player_.count_[6].
                        if (!Lib.Comp(term1, term2, apdat_.player_.count_[6]))
                        {
                            return false;
                        }
                    }
                    //チップ開発後時間
                    else if (tp == TERM_BUILD_AFTER_TIME)
                    {
                        ChipModel m = apdat_.chipModelList_[term[1]];
                        int term1 = term[2];
                        int term2 = term[3];
                        // Uses buildTotalTime_ divided by 24. Unlike the before and after rows, it
                        // does not check find_ or buildBeforeAfter_.
                        if (!Lib.Comp(term1, term2, m.buildTotalTime_ / 24))
                        {
                            return false;
                        }
                    }
                    //ホテルチップ総数
                    else if (tp == TERM_HOTEL_BUILD_ALL_NUM)
                    {
                        // save_.ints[13] picks the first comparison value from the elements after
                        // the code, and the second value is always the last element. With ints[13]
                        // at 1 and the row {36, 5, 8, 2}, Lib.Comp gets 8 and 2 together with the
                        // hotel building count.
                        int term1 = term[1 + apdat_.save_.ints[13]];
                        int term2 = term[term.Length - 1];
                        if (!Lib.Comp(term1, term2, map.hotelBuild_.Count))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception and the code of the row that threw.
                Log.Info(e);
                Lib.Log("err=" + ii);
            }
            return true;
        }

        /// <summary>
        /// Only the run count is written, so Load must read the same single integer in the same
        /// position.
        /// </summary>
        public override void Save(OutputStream os)
        {
            StreamUtil.WriteInt(os, exeNum_);
        }
        /// <summary>
        /// Restores the run count written by Save; the scripts come from DataLoad.
        /// </summary>
        public override void Load(InputStream @is)
        {
            exeNum_ = StreamUtil.ReadInt(@is);
        }
    }
}
