/*
 * Loads every game data table from a packed archive into typed arrays on AppData, then links the
 * tables to each other. "scr.inf" lists the table files, and the generic LoadData picks the file
 * for each record type by that type's position in typeList. It parses one record per line and can
 * re-index the result by record id. Skis and rally items are then tied to sponsors in both
 * directions, harvests are attached to the chip models that produce them, and customer rows from
 * event scripts are gathered into groupCustomer_.
 */
using System;
using System.Collections.Generic;

using data;
using game;
using bririlin.unity.ui;
using bririlin.unity.io;
using bririlin.unity.util;
using ext.util;

namespace main
{
    //-------------------------------------------------------------------------
    // アプリケーションで扱うデータ。
    //-------------------------------------------------------------------------
    public partial class AppData : SaveRecorder
    {
        /// <summary>
        /// Holds a label and the (u_, v_) position of its button image in the common resource
        /// sheet; fontType_ picks a row of FONT_COLOR and must be 0 or 1, since any other value
        /// indexes outside the table.
        /// </summary>
        public class ShortCutIcon
        {
            public string name_;
            public int u_;
            public int v_;
            public int fontType_;
            public const int FONT_TYPE_BROWN = 0;
            public const int FONT_TYPE_BLUE = 1;
            /// <summary>
            /// Each row lists two colors that are drawn in order: the first is the offset shadow
            /// and the second is the text on top.
            /// </summary>
            public static int[][] FONT_COLOR = { new int[] { Graphics.GetColorOfRGB(113, 60, 29), Graphics.GetColorOfRGB(253, 253, 253) }
                                               , new int[] { Graphics.GetColorOfRGB(0, 0, 0), Graphics.GetColorOfRGB(255, 255, 255) } };
            public ShortCutIcon(string name, int u, int v, int type)
            {
                name_ = name;
                u_ = u;
                v_ = v;
                fontType_ = type;
            }

            /// <summary>
            /// Draws the button background, then the name once per color: pass 0 at (x + 1, y + 3)
            /// and pass 1 at (x, y + 2), so the second color sits one pixel up and left of the
            /// first. The small font is pushed and popped so the caller's font is left unchanged.
            /// </summary>
            public void Draw(Graphics g, float x, float y)
            {
                ext.util.Lib.DrawSebUV(g, AppData.apdat_.resCom_, (int)AppData.SEB_C.BTN_UNDER, x, y, u_, v_, 0, null);
                int[] colors = FONT_COLOR[fontType_];
                g.PushFont(Graphics.FONT_SMALL);
                for (int i = 0; i < colors.Length; i++)
                {
                    g.SetColor(colors[i]);
                    g.DrawString(name_, x + 1 - i, y + 1 - i + 2, 2);
                }
                g.PopFont();
            }
        }

        public delegate void DrawSebFunc(Graphics g, float x, float y, int seb, int frame = -1, int layer = -1);

        /// <summary>
        /// Rebuilt from scratch on each LoadData call.
        /// </summary>
        public List<GroupCustomer> groupCustomer_;

        public void LoadData(JarInflater jar)
        {
            string[] fileList = StringUtil.LoadStringArray(jar, "scr.inf", true);
            talkList_ = LoadData<Talk[]>(jar, fileList, false, "|");
            eventList_ = LoadData<EventData[]>(jar, fileList, true, "\t");
            newsList_ = LoadData<News[]>(jar, fileList, false, "|");
            evMessageList_ = LoadData<EvMessage[]>(jar, fileList, false, "\t");
            helpList_ = LoadData<Help[]>(jar, fileList, false, "|");
            fukidashiList_ = LoadData<BalloonData[]>(jar, fileList, false, "\t");
            hideArea_ = LoadData<HideArea[]>(jar, fileList, false, "\t");
            chipModelList_ = LoadData<ChipModel[]>(jar, fileList, true, "\t");
            nameList_ = LoadData<Name[]>(jar, fileList, false, "\t");
            wallList_ = LoadData<Wall[]>(jar, fileList, false, "\t");
            developChip_ = LoadData<DevelopChip[]>(jar, fileList, false, "\t");
            developArea_ = LoadData<DevelopArea[]>(jar, fileList, false, "\t");
            liftModelList_ = LoadData<LiftModel[]>(jar, fileList, false, "\t");
            customerList_ = LoadData<Customer[]>(jar, fileList, false, "\t");
            skiList_ = LoadData<Ski[]>(jar, fileList, true, "\t");
            trickList_ = LoadData<Trick[]>(jar, fileList, false, "\t");
            clerkList_ = LoadData<ClerkModel[]>(jar, fileList, false, "\t");
            raceChipList_ = LoadData<RaceChipModel[]>(jar, fileList, false, "\t");
            harvestList_ = LoadData<Harvest[]>(jar, fileList, false, "\t");
            inventionList_ = LoadData<Invention[]>(jar, fileList, false, "\t");
            advertList_ = LoadData<Advert[]>(jar, fileList, false, "\t");
            sponsorList_ = LoadData<Sponsor[]>(jar, fileList, false, "\t");
            rallyDataList_ = LoadData<RallyData[]>(jar, fileList, false, "\t");
            rallyEntryList_ = LoadData<RallyEntry[]>(jar, fileList, false, "\t");
            rallyItemList_ = LoadData<RallyItem[]>(jar, fileList, false, "\t");
            rallySkillList_ = LoadData<RallySkill[]>(jar, fileList, false, "\t");
            eventCharList_ = LoadData<EventChar[]>(jar, fileList, false, "\t");
            achieveList_ = LoadData<Achieve[]>(jar, fileList, false, "\t");
            foodList_ = LoadData<Food[]>(jar, fileList, false, "\t");
            buildComboList_ = LoadData<BuildCombo[]>(jar, fileList, false, "\t");
            rallyTrick_ = LoadData<RallyTrick[]>(jar, fileList, false, "\t");
            animalList_ = LoadData<AnimalModel[]>(jar, fileList, false, "\t");
            rankList_ = LoadData<Rank[]>(jar, fileList, false, "\t");
            wallDoorList_ = LoadData<WallDoor[]>(jar, fileList, false, "\t");
            pumpkinList_ = LoadData<Pumpkin[]>(jar, fileList, false, "\t");
            spotList_ = LoadData<Spot[]>(jar, fileList, false, "\t");
            rankingList_ = LoadData<Ranking[]>(jar, fileList, false, "\t");
            billingList_ = LoadData<Billing[]>(jar, fileList, true, "\t");
            hisyoList_ = LoadData<Hisyo[]>(jar, fileList, false, "\t");
            wairoTicket_ = LoadData<WairoTicket[]>(jar, fileList, false, "\t");

            // Every ski and rally item starts with sponsorID_ -1, so an item that no sponsor
            // claims below keeps -1; this has to run before the sponsor loop, which overwrites it.
            for (int i = 0; i < skiList_.Length; i++) {
                Ski s = skiList_[i];
                if (s == null) continue;
                s.sponsorID_ = -1;
            }
            for (int i = 0; i < rallyItemList_.Length; i++) {
                RallyItem r = rallyItemList_[i];
                r.sponsorID_ = -1;
            }
            // Each sponsor claims items from three sources: its inventions' rewards, its sample
            // rows and its rallyItems_ rows. If two sponsors name the same item, the later sponsor
            // wins. The lookups go through apdat_, so they see the tables loaded above only when
            // apdat_ is this instance.
            for (int i = 0; i < sponsorList_.Length; i++) {
                Sponsor s = sponsorList_[i];
                s.skiList_ = new List<Ski>();
                s.rallyItem_ = new List<RallyItem>();
                for (int j = 0; j < s.invention_.Length; j++) {
                    Invention inv = apdat_.inventionList_[s.invention_[j][(int)Invention.TABLE.INV_ITEM]];
                    SetSponsorItem(s, inv);
                }
                for (int j = 0; j < s.sample_.Length; j++) {
                    int[] sample = s.sample_[j];
                    // A SKI sample row lists ski ids from position 1 to its end, so {SKI, 4, 7}
                    // assigns skis 4 and 7; a RALLY row uses only position 1.
                    if (sample[0] == (int)Sponsor.ITEM.SKI) {
                        for (int k = 1; k < sample.Length; k++) {
                            apdat_.skiList_[sample[k]].sponsorID_ = s.id_;
                        }
                    } else if (sample[0] == (int)Sponsor.ITEM.RALLY) {
                        apdat_.rallyItemList_[sample[1]].sponsorID_ = s.id_;
                    }
                }
                for (int j = 0; j < s.rallyItems_.Length; j++) {
                    int[] get = s.rallyItems_[j];
                    if (get[0] == (int)Sponsor.ITEM.SKI) {
                        apdat_.skiList_[get[1]].sponsorID_ = s.id_;
                    } else if (get[0] == (int)Sponsor.ITEM.RALLY) {
                        apdat_.rallyItemList_[get[1]].sponsorID_ = s.id_;
                    }
                }
            }
            // Fills each sponsor's skiList_ and rallyItem_ from what GetContractSponsor returns
            // for each item; it runs after the sponsor loop so that every sponsorID_ is already
            // final.
            for (int i = 0; i < apdat_.skiList_.Length; i++) {
                Ski s = apdat_.skiList_[i];
                if (s == null) continue;
                Sponsor sponsor = s.GetContractSponsor();
                if (sponsor != null) {
                    sponsor.skiList_.Add(s);
                }
            }
            for (int i = 0; i < apdat_.rallyItemList_.Length; i++) {
                RallyItem r = apdat_.rallyItemList_[i];
                Sponsor sponsor = r.GetContractSponsor();
                if (sponsor != null) {
                    sponsor.rallyItem_.Add(r);
                }
            }
            // Each chip model gets an empty list before harvests are attached; chipModelList_ is
            // indexed by id, so harvestChipID_ is a chip id, and a negative value means the
            // harvest has no chip.
            for (int i = 0; i < apdat_.chipModelList_.Length; i++) {
                ChipModel c = apdat_.chipModelList_[i];
                if (c == null) continue;
                c.productHarvest_ = new List<Harvest>();
            }
            for (int i = 0; i < apdat_.harvestList_.Length; i++) {
                Harvest hv = apdat_.harvestList_[i];
                if (hv.harvestChipID_ < 0) continue;
                apdat_.chipModelList_[hv.harvestChipID_].productHarvest_.Add(hv);
            }

            // Only move script rows whose first element is the CUSTOMER code become GroupCustomer
            // entries, and each one receives the whole row.
            groupCustomer_ = new List<GroupCustomer>();
            for (int i = 0; i < eventList_.Length; i++) {
                if (eventList_[i] == null)
                    continue;
                for (int j = 0; j < eventList_[i].moveScript_.Length; j++) {
                    int[] script = eventList_[i].moveScript_[j];
                    if (script[0] != (int)EVENT_LIFT_SCRIPT.CUSTOMER)
                        continue;
                    groupCustomer_.Add(new GroupCustomer(script));
                }
            }
        }

        /// <summary>
        /// Position 0 of a reward row is its REWARD_KIND and position 1 is the ski id or the rally
        /// item index.
        /// </summary>
        private void SetSponsorItem(Sponsor s, Invention inv)
        {
            for (int k = 0; k < inv.get_.Length; k++) {
                int[] get = inv.get_[k];
                if (get[0] == (int)REWARD_KIND.GET_SKI) {
                    apdat_.skiList_[get[1]].sponsorID_ = s.id_;
                }
                else if (get[0] == (int)REWARD_KIND.GET_ITEM) {
                    apdat_.rallyItemList_[get[1]].sponsorID_ = s.id_;
                }
            }
        }

        /// <summary>
        /// T is the array type, for example Ski[]; the cast succeeds because the untyped overload
        /// builds an array of exactly T's element type.
        /// </summary>
        private T LoadData<T>(JarInflater jar, string[] fileList, bool adjust = false, string split = "\t")
        {
            return (T)LoadData(jar, fileList, typeof(T), adjust, split);
        }

        /// <summary>
        /// fileList must follow the same order as typeList; a type missing from typeList gives
        /// index -1, and the lookup then throws. Each line becomes one record read with the given
        /// separator, and NewGame and then FindNewDelete run on it in that order.
        /// </summary>
        private object LoadData(JarInflater jar, string[] fileList, Type aryType, bool adjust, string split)
        {
            if (frmBoot_ != null) frmBoot_.loadCnt_ ++ ;
            Type type = aryType.GetElementType();
            int fileIndex = Array.IndexOf(typeList, type);
            string[] dataList = StringUtil.LoadStringArray(jar, fileList[fileIndex], true);
            Array array = Array.CreateInstance(type, dataList.Length);

            int maxID = 0;
            for (int i = 0; i < dataList.Length; i ++ )
            {
                BaseData data = (BaseData)Activator.CreateInstance(type);
                data.DataLoad(new StringArrayStream(dataList[i], split));
                data.NewGame();
                data.FindNewDelete();
                if (maxID < data.id_) maxID = data.id_;
                array.SetValue(data, i);
            }

            if (!adjust) return array;

            // The array is sized maxID + 1 and each record is placed at its id: ids 0, 2 and 5
            // give a length-6 array with nulls at 1, 3 and 4. A repeated id keeps the later line,
            // and an empty file still yields a length-1 array holding null, because maxID starts
            // at 0.
            maxID ++ ;
            Array adjustData = Array.CreateInstance(type, maxID);

            for (int i = 0; i < array.Length; i ++ )
            {
                BaseData data = (BaseData)array.GetValue(i);
                adjustData.SetValue(data, data.id_);
            }

            return adjustData;
        }
    }
}
