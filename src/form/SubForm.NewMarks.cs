/*
 * Nested helpers of the partial SubForm that read the shared MyFormBase.apdat_ game data to decide
 * what a menu lists and which entries or menus get a marker. BuildTab collects the lift and chip
 * models of one tab and sorts them, and it also writes newDelete_ on each model it examines.
 * NewMarks computes its flags once, in its constructor, so a new instance is needed after the data
 * changes; only the event-flag and rank-up checks in its query methods read live player state. The
 * static CheckFindItem gate decides whether a menu type is available at all. The remaining private
 * functions return numeric keys that are passed to Lib.Sort.
 */
using System;
using java.lang;
using System.Collections.Generic;

using ext.util;

using data;
using surface;
using bririlin.unity;
using System.Linq;

using ext;

using game.map;
using bririlin.unity.ui;

namespace form
{
    /**
     * サブフォーム
     */
    public partial class SubForm : MyFormBase , JRunnable
    {
        /// <summary>
        /// One tab of the build menu; tab_ is one of the TAB_ constants below and also indexes
        /// TAB_LIST in GetName, so it must stay within 0..3.
        /// </summary>
        public class BuildTab
        {
            public static string[] TAB_LIST = new string[] { "基本", "施設", "環境", "ｹﾞﾚﾝﾃﾞ" };
            public const int TAB_DEFAULT = 0;
            public const int TAB_HOTEL_BUILD = 1;
            public const int TAB_HOTEL_ENVIROMENT = 2;
            public const int TAB_PISTE_BUILD = 3;
            /// <summary>
            /// 3 when the view is in side mode, otherwise 2; read fresh from GameView on every
            /// access.
            /// </summary>
            public int div_
            {
                get
                {
                    GameView view = GameView.GetInstance();
					if (view.IsSideMode())
					{
						return 3;
					}
					return 2;
                }
            }
            /// <summary>
            /// Returns 4 only outside side mode when the height left below MapFormBase.VIEW_Y is
            /// under 270, otherwise 6: a game height exceeding VIEW_Y by 260 gives 4, by 300 gives
            /// 6.
            /// </summary>
            public int showMax_
            {
                get
                {
					GameView view = GameView.GetInstance();
                    if (view.IsSideMode() == false)
                    {
                        int height = view.GetGameHeight() - MapFormBase.VIEW_Y;
                        if (height < 270)
                        {
                            return 4;
                        }
                    }
					return 6;
                }
            }

            /// <summary>
            /// Holds LiftModel and ChipModel objects from the constructor; IsNew also recognises
            /// int[] and List&lt;WallDoor&gt; entries.
            /// </summary>
            public List<object> content_;
            public int tab_;
            public bool viewChange_;

            /// <summary>
            /// For the piste tab, lift models are gathered first, then every chip model whose
            /// GetBuildTab() equals tab. Every examined model gets newDelete_ set to 1 whether or
            /// not it is listed, but only those with find_ == 0 are added.
            /// </summary>
            public BuildTab(int tab)
            {
                content_ = new List<object>();
                this.tab_ = tab;
                if (tab == TAB_PISTE_BUILD)
                {
                    for (int b = 0; b < apdat_.liftModelList_.Length; b++)
                    {
                        LiftModel model = apdat_.liftModelList_[b];
                        model.newDelete_ = 1;
                        if (model.find_ == 0)
                        {
                            content_.Add(model);
                        }
                    }
                }
                for (int a = 0; a < apdat_.chipModelList_.Length; a++)
                {
                    ChipModel model = apdat_.chipModelList_[a];
                    if (model == null || model.GetBuildTab() != tab)
                    {
                        continue;
                    }
                    model.newDelete_ = 1;
                    if (model.find_ == 0)
                    {
                        content_.Add(model);
                    }
                }
                // Sort key: lifts all use 0 and chip models use their sortID_; how ties and
                // direction resolve depends on Lib.Sort and its false flag.
                Lib.Sort(false, content_, o=> (o is LiftModel) ? 0 : ((o is ChipModel) ? ((ChipModel)o).sortID_ : 0));
            }

            public string GetName()
            {
                return TAB_LIST[tab_];
            }

            /// <summary>
            /// True as soon as any entry counts as new: an int[] whose first element is -4 while
            /// Billing.SearchNewMark() is true, a BaseData with new_ == 0, or a WallDoor list
            /// containing any door with new_ == 0.
            /// </summary>
            public bool IsNew()
            {
                for (int a = 0; a < content_.Count; a++)
                {
                    object o = content_[a];
                    if (o is int[])
                    {
                        // ジェレンデ
                        if (((int[])o)[0] == -4 && Billing.SearchNewMark() == true)
                        {
                            return true;   
                        }
                    }
                    else if (o is BaseData)
                    {
                        if (((BaseData)o).new_ == 0)
                        {
                            return true;
                        }
                    }
                    else if (o is List<WallDoor>)
                    {
                        List<WallDoor> list = (List<WallDoor>)o;
                        for (int b = 0; b < list.Count; b++)
                        {
                            if (list[b].new_ == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
		
		/// <summary>
		/// Bundles the init, per-frame update and draw callbacks of one step; Update returns a bool
		/// to its caller, and this class does not interpret it.
		/// </summary>
		public class Process
		{
		    public delegate void Init();
		    public delegate bool Update();
		    public delegate void Draw(Graphics g);
		    public Init init_;
		    public Update update_;
		    public Draw draw_;
		    public Process(Init init, Update update, Draw draw)
		    {
		        init_ = init;
		        update_ = update;
		        draw_ = draw;
		    }
		}
		
		private delegate void RenderOffScreen();
		
		/// <summary>
		/// Marker flags built in one pass over apdat_; the *New_ flags mark unseen items and the
		/// create*Ok_ flags mark that something can be produced.
		/// </summary>
		public class NewMarks
		{
		    public bool inventionNew_;
		    public bool adNew_;
		    public bool sponsorNew_;
		    public bool buildNew_;
		    public bool harvestNew_;
		    public bool foodNew_;
		    public bool createInventionOk_;
		    public bool createFoodOk_;
		    public bool createHarvestOk_;
		    public NewMarks()
		    {
		        // The order of this array matters: the index a below picks the flag to set (0
		        // invention, 1 advert, 2 sponsor, 4 harvest, 5 food); the result for index 3 is
		        // not stored, and buildNew_ comes from its own loop instead.
		        BaseData[][] dataLists = new BaseData[][] {
		            MyFormBase.apdat_.inventionList_,
		            MyFormBase.apdat_.advertList_,
		            MyFormBase.apdat_.sponsorList_,
		            MyFormBase.apdat_.chipModelList_,
		            MyFormBase.apdat_.harvestList_,
		            MyFormBase.apdat_.foodList_,};
                for (int a = 0; a < dataLists.Length; a++)
                {
                    bool found = false;
                    // A list counts as found at its first matching non-null entry. Harvests match
                    // on createOk_ with createNew_ == 0, foods on new_ == 0 with IsCreateFind(),
                    // and everything else on find_ == 0 with new_ == 0.
                    for (int b = 0; b < dataLists[a].Length; b++)
                    {
                        BaseData data = dataLists[a][b];
                        if (data == null)
                        {
                            continue;
                        }
                        if (data is Harvest)
                        {
                            Harvest h = (Harvest)data;
                            if (h.createOk_ == true && h.createNew_ == 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        else if (data is Food)
                        {
                            Food f = (Food)data;
                            if (f.new_ == 0 && f.IsCreateFind() == true)
                            {
                                found = true;
                                break;
                            }
                        }
                        else if (data.find_ == 0 && data.new_ == 0)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        continue;
                    }
                    if (a == 0)
                    {
                        this.inventionNew_ = true;
                    }
                    if (a == 1)
                    {
                        this.adNew_ = true;
                    }
                    if (a == 2)
                    {
                        this.sponsorNew_ = true;
                    }
                    if (a == 4)
                    {
                        this.harvestNew_ = true;
                    }
                    if (a == 5)
                    {
                        this.foodNew_ = true;
                    }
                }
                // A chip model makes buildNew_ true only if it has a build tab of 0 or more,
                // neither find_ nor new_ equals 1, and its type_ is not 5; the loop does not
                // break, so a later model cannot reset it.
                for (int a = 0; a < MyFormBase.apdat_.chipModelList_.Length; a++)
                {
                    ChipModel model = MyFormBase.apdat_.chipModelList_[a];
                    if (model == null || model.GetBuildTab() < 0)
                    {
                        continue;
                    }
                    if (model.find_ == 1 || model.new_ == 1)
                    {
                        continue;
                    }
                    if (model.type_ == 5)
                    {
                        continue;
                    }
                    this.buildNew_ = true;
                }
                // Lift models are checked only when no chip model qualified, since one match is
                // enough.
                if (this.buildNew_ == false)
                {
                    for (int a = 0; a < MyFormBase.apdat_.liftModelList_.Length; a++)
                    {
                        LiftModel model = MyFormBase.apdat_.liftModelList_[a];
                        if (model.find_ == 0 && model.new_ == 0)
                        {
                            this.buildNew_ = true;
                        }
                    }
                }


                // Clears each new flag whose menu is unavailable, so no marker shows for a menu
                // that CheckFindItem keeps closed; adNew_ has no such gate here.
                if (this.inventionNew_ == true && CheckFindItem(TYPE_INVENTION) == false)
                {
                    this.inventionNew_ = false;
                }
                if (this.sponsorNew_ == true && CheckFindItem(TYPE_SPONSOR) == false)
                {
                    this.sponsorNew_ = false;
                }
                if (this.harvestNew_ == true && CheckFindItem(TYPE_HARVEST_PROCESS) == false)
                {
                    this.harvestNew_ = false;
                }
                if (this.foodNew_ == true && CheckFindItem(TYPE_CREATE_FOOD) == false)
                {
                    this.foodNew_ = false;
                }


                // createInventionOk_ turns true at the first listed invention that passes
                // CheckExe() but is not yet running according to IsExe().
                for (int a = 0; a < MyFormBase.apdat_.inventionList_.Length; a++)
                {
                    Invention invention = MyFormBase.apdat_.inventionList_[a];
                    if (invention.IsListup())
                    {
                        if (invention.CheckExe() == true && invention.IsExe() == false)
                        {
                            this.createInventionOk_ = true;
                            break;
                        }
                    }
                }

                #region 食品製作

                // Food production is possible if any non-null chip model with find_ other than 1
                // is a restaurant with at least one food and passes CheckCreateFood().
                for (int a = 0; a < MyFormBase.apdat_.chipModelList_.Length; a++)
                {
                    ChipModel model = MyFormBase.apdat_.chipModelList_[a];
                    if (model == null)
                    {
                        continue;
                    }
                    if (model.find_ == 1)
                    {
                        continue;
                    }

                    
                    if (model.IsRestaurant() == true && 0 < model.foodList_.Count)
                    {
                        if (model.CheckCreateFood() == true)
                        {
                            this.createFoodOk_ = true;
                            break;
                        }
                    }
                }

                #endregion

                // Applied after the scans so a true result is also dropped when its menu is
                // closed; createHarvestOk_ is only ever reset here, never set.
                if (this.createInventionOk_ == true && CheckFindItem(TYPE_INVENTION) == false)
                {
                    this.createInventionOk_ = false;
                }
                if (this.createFoodOk_ == true && CheckFindItem(TYPE_CREATE_FOOD) == false)
                {
                    this.createFoodOk_ = false;
                }
                if (this.createHarvestOk_ == true && CheckFindItem(TYPE_HARVEST_PROCESS) == false)
                {
                    this.createHarvestOk_ = false;
                }
			}

		    /// <summary>
		    /// Any of the three research-side new flags lights the research marker.
		    /// </summary>
		    public bool IsResearchNew()
		    {
		        return (this.inventionNew_ || this.harvestNew_ || this.foodNew_);
		    }
		    
		    /// <summary>
		    /// Any of the create-ready flags lights the marker.
		    /// </summary>
		    public bool IsResearceCreate()
		    {
		        return (this.createInventionOk_ || this.createFoodOk_ || this.createHarvestOk_);
		    }

		    /// <summary>
		    /// &amp;&amp; binds tighter than ||, so this is adNew_ or sponsorNew_ or (event flag 2
		    /// set and event flag 10 not set).
		    /// </summary>
		    public bool IsManageNew()
		    {
		        return (this.adNew_ || this.sponsorNew_ || MyFormBase.apdat_.player_.CheckEventFlag(2) && MyFormBase.apdat_.player_.CheckEventFlag(10) == false);
		    }
		    
		    /// <summary>
		    /// Read live from the player, not from the snapshot taken in the constructor.
		    /// </summary>
		    public bool IsManageOk()
		    {
		        return (MyFormBase.apdat_.player_.CheckEventFlag(2) && MyFormBase.apdat_.player_.CheckRankUp());
		    }
		    
		    /// <summary>
		    /// Maps a menu type to its new flag. TYPE_RANK_UP is new while event flag 10 is unset,
		    /// regardless of flag 2, and any other type gives false.
		    /// </summary>
		    public bool IsNew(int type)
		    {
                if (type == TYPE_ADVERT && this.adNew_)
                {
                    return true;
                }
                if (type == TYPE_SPONSOR && this.sponsorNew_)
                {
                    return true;
                }
                if (type == TYPE_INVENTION && this.inventionNew_)
                {
                    return true;
                }
                if (type == TYPE_HARVEST_PROCESS && this.harvestNew_)
                {
                    return true;
                }
                if (type == TYPE_CREATE_FOOD && this.foodNew_)
                {
                    return true;
                }

		        if (type == TYPE_RANK_UP && MyFormBase.apdat_.player_.CheckEventFlag(10) == false)
		        {
		            return true;
		        }
		        return false;
		    }
		    
		    /// <summary>
		    /// Maps a menu type to its create-ready flag. TYPE_RANK_UP needs event flag 2 and
		    /// CheckRankUp(), and TYPE_ADVERT, TYPE_SPONSOR and unknown types give false.
		    /// </summary>
		    public bool IsOk(int type)
		    {
		        if (type == TYPE_INVENTION && this.createInventionOk_ == true)
		        {
		            return true;
		        }
		        if (type == TYPE_HARVEST_PROCESS && this.createHarvestOk_ == true)
		        {
		            return true;
		        }
		        if (type == TYPE_CREATE_FOOD && this.createFoodOk_ == true)
		        {
		            return true;
		        }

                if (type == TYPE_RANK_UP && MyFormBase.apdat_.player_.CheckEventFlag(2) && MyFormBase.apdat_.player_.CheckRankUp())
		        {
		            return true;
		        }
		        return false;
		    }

		    /// <summary>
		    /// True if any of the four production menus is available; the loop checks every type
		    /// without stopping early, and the result is the same either way.
		    /// </summary>
		    public bool CheckOpenCreateMenu()
		    {
		        int[] types = new int[] { TYPE_INVENTION, TYPE_HARVEST_PROCESS, TYPE_CREATE_FOOD, TYPE_TUNE_LIST };
		        bool open = false;
		        for (int i = 0; i < types.Length; i++)
		        {
		            if (CheckFindItem(types[i]) == true)
		            {
		                open = true;
		            }
		        }
		        return open;
		    }
    
		    /// <summary>
		    /// Availability test per menu type. Types not handled below, such as TYPE_ADVERT, fall
		    /// through to true. Sponsors and inventions need an entry with find_ == 0, harvests
		    /// need one with IsCreateOk(), and rank-up needs event flag 2.
		    /// </summary>
		    public static bool CheckFindItem(int type)
		    {
		        if (type == TYPE_SPONSOR)
		        {
		            for (int i = 0; i < MyFormBase.apdat_.sponsorList_.Length; i++)
		            {
		                if (MyFormBase.apdat_.sponsorList_[i].find_ == 0)
		                {
		                    return true;
		                }
		            }
		            return false;
		        }
		        else if (type == TYPE_RACE)
		        {
		            // Races are closed whenever IsWinter() is false; in winter they need at least
		            // one rally with IsLineup().
		            if (MyFormBase.apdat_.IsWinter() == false)
		            {
		                return false;
		            }
		            for (int i = 0; i < MyFormBase.apdat_.rallyDataList_.Length; i++)
		            {
		                RallyData rallyData = MyFormBase.apdat_.rallyDataList_[i];
		                if (rallyData.IsLineup() == true)
		                {
		                    return true;
		                }
		            }
		            return false;
		        }
		        else if (type == TYPE_RANK_UP)
		        {
		            return MyFormBase.apdat_.player_.CheckEventFlag(2);
		        }
		        else if (type == TYPE_INVENTION)
		        {
		            for (int i = 0; i < MyFormBase.apdat_.inventionList_.Length; i++)
		            {
		                if (MyFormBase.apdat_.inventionList_[i].find_ == 0)
		                {
		                    return true;
		                }
		            }
		            return false;
		        }
		        else if (type == TYPE_HARVEST_PROCESS)
		        {
		            for (int i = 0; i < MyFormBase.apdat_.harvestList_.Length; i++)
		            {
		                if (MyFormBase.apdat_.harvestList_[i].IsCreateOk())
		                {
		                    return true;
		                }
		            }
		            return false;
		        }
		        else if (type == TYPE_CREATE_FOOD)
		        {
                    // Food creation stays closed until event flag 9 is set, even if some food
                    // passes IsCreateFind().
                    if (MyFormBase.apdat_.player_.CheckEventFlag(9) == false)
		            {
		                return false;
		            }
		            for (int i = 0; i < MyFormBase.apdat_.foodList_.Length; i++)
		            {
		                if (MyFormBase.apdat_.foodList_[i].IsCreateFind() == true)
		                {
		                    return true;
		                }
		            }
		            return false;
		        }
                else if (type == TYPE_TUNE_LIST)
                {
                    // The current map is cast to Map, and the menu opens when its fifth
                    // hotelBuildTypes_ list is non-empty.
                    Map map = (Map)MyFormBase.apdat_.player_.GetCurrentMap();
                    return (0 < map.hotelBuildTypes_[4].Count);
                }
		        return true;
		    }
		}
		
		#region マメち・アイテムソート
		
		/// <summary>
		/// Harvests that can be created form the main list, sorted by CompareHarvestOrder only when
		/// this.harvestList_ exists, because that key calls Contains on it. Of the rest, only those
		/// with create_ entries and positive createExp_ are candidates, and just the first after
		/// sorting by createExp_ is appended at the end.
		/// </summary>
		private List<object> DecorateItemList()
		{
		    List<object> list = new List<object>();
            List<object> expList = new List<object>();
            for (int i = 0; i < MyFormBase.apdat_.harvestList_.Length; i++)
            {
                Harvest harvest = MyFormBase.apdat_.harvestList_[i];
                if (harvest.IsCreateOk())
                {
                    list.Add(harvest);
                }
                else if (0 < harvest.create_.Length && 0 < harvest.createExp_)
                {
                    expList.Add(harvest);
                }
            }
            if (this.harvestList_ != null)
            {
                Lib.Sort(false, list, this.CompareHarvestOrder);
            }
            if (0 < expList.Count)
            {
                Lib.Sort(false, expList, CompareHarvestExp);
                list.Add(expList[0]);
            }
            return list;
        }
		
        private static double CompareHarvestExp(object o)
        {
            return ((Harvest)o).createExp_;
        }
        
        /// <summary>
        /// Harvests already in this.harvestList_ are shifted down by the full apdat_ harvest count:
        /// with 20 harvests, id 5 in the list gives -15 while id 3 outside it gives 3.
        /// </summary>
        private double CompareHarvestOrder(object o)
        {
            Harvest h = (Harvest)o;
            int rating = h.id_;
            if (this.harvestList_.Contains(h))
            {
                rating -= MyFormBase.apdat_.harvestList_.Length;
            }
            return rating;
        }
		
		#endregion
        
        /// <summary>
        /// obj is an object[] of {ChipModel, int[], LiftModel}; the int[] is read but not used. A
        /// non-null lift gives 30000 + id. Otherwise the key is tab * 1000 + id plus an offset for
        /// type_ 7 (10000), 6 (20000) or 8 (40000): tab 2, id 15, type 7 gives 12015.
        /// </summary>
        private static double CompareChipModelRank(object obj)
        {
            ChipModel model = (ChipModel)(((object[])obj)[0]);
            int[] chipOnLand = (int[])(((object[])obj)[1]);
            LiftModel model2 = (LiftModel)(((object[])obj)[2]);
            if (model2 != null)
            {
                return (30000 + model2.id_);
            }
            int rank = model.GetBuildTab() * 1000 + model.id_;
            // A negative key, such as from a negative build tab, is replaced by int.MaxValue so
            // those models group at one extreme.
            if (rank < 0)
            {
                return 2147483647.0;
            }
            if (model.type_ == 7)
            {
                rank += 10000;
            }
            else if (model.type_ == 6)
            {
                rank += 20000;
            }
            else if (model.type_ == 8)
            {
                rank += 40000;
            }
            return rank;
        }

		/// <summary>
		/// Only type_ 7 buildings that are not environment chips are keyed by guest count; every
		/// other building gets 0.
		/// </summary>
		private static double CompareJobGuestNum(object o)
		{
            Building b = (Building)o;
            ChipModel model = b.GetModel();
            if (model.type_ == 7)
		    {
                if (model.IsEnvironmentChip())
                {
                    return 0;
                }
                return b.GetGuestNum();
		    }
		    return 0;
		}
		
        /// <summary>
        /// Keyed by the elevation rank of the parent chip of the set's last node, so node_ must not
        /// be empty.
        /// </summary>
        private static double CompareLiftElevation(object o)
        {
            LiftSet set = (LiftSet)o;
            MapChip chip = set.node_[set.node_.Count - 1].parent_;
            return chip.GetElevationRank();
        }
        
        /// <summary>
        /// Environment chips key as -1 and chips failing IsInterestChip(false) as -2, so both fall
        /// below any building with zero or more guests.
        /// </summary>
        private static double CompareBuildingGuestNum(object obj)
        {
            Building b2 = (Building)obj;
            ChipModel model = b2.GetModel();
            if (model.IsEnvironmentChip())
            {
                return -1;
            }
            else if (false == model.IsInterestChip(false))
            {
                return -2;
            }
            return ((Building)obj).GetGuestNum();
        }
	}
}
