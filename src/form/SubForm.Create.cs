using System.Collections.Generic;

namespace form
{
	// The SubForm types and factories the other parts call but no part declares.
	public partial class SubForm
	{
		public const int TYPE_EVENT_SELECT = TYPE_EVENT;
		public const int TYPE_SAVE_LOAD = TYPE_SAVE;
		public const int TYPE_NEWS_INFO = TYPE_NEWS;
		public const int TYPE_SKI_LIST = 9;
		public const int TYPE_RACE_ENTRANT = 20;
		public const int TYPE_COMMAND_HARVEST = 25;
		public const int TYPE_LIFT_COMMUTE_ANIM = 39;
		public const int TYPE_AUTO_DONE = 77;
		public const int TYPE_HOTEL_GOLF_TOUR = 78;
		public const int BUILD_MENU = TYPE_BUILD_2;

		private static SubForm Make(int type, object obj)
		{
			SubForm form = new SubForm(type);
			form.object_ = obj;
			return form;
		}

		private static SubForm Make(int type, object obj, List<object> list)
		{
			SubForm form = Make(type, obj);
			form.list_ = list;
			return form;
		}

		private static List<object> ToList<T>(IEnumerable<T> items)
		{
			List<object> list = new List<object>();
			if (items != null) foreach (T o in items) list.Add(o);
			return list;
		}

		public SubForm CreateAchieve(object achieve) { return Make(TYPE_ACHIEVE, achieve); }
		public SubForm CreateAdvertEffect(object advert) { return Make(TYPE_ADVERT_EFFECT, advert); }
		public SubForm CreateContractEnd(object sponsor) { return Make(TYPE_CONTRACT_END, sponsor); }
		public SubForm CreateEndInvention(object invention) { return Make(TYPE_INVENTION_END, invention); }
		public SubForm CreateStartInvention(object invention) { return Make(TYPE_INVENTION, invention); }
		public SubForm CreateStyleSelect(object rally) { return Make(TYPE_STYLE_SELECT, rally); }
		public SubForm CreateLookFanList() { return new SubForm(TYPE_CUSTOMER_LIST); }
		public SubForm CreateNewMenu(object model, object food) { return Make(TYPE_NEW_MENU, model, new List<object> { food }); }
		public SubForm CreateChipUpdateEvent2<T>(object model, IEnumerable<T> list) { return Make(TYPE_CHIP_UPDATE_EVENT_2, model, ToList(list)); }
		public SubForm CreateTuneEvent<T>(object ski, IEnumerable<T> list) { return Make(TYPE_TUNE_EVENT, ski, ToList(list)); }

		public SubForm CreateRanking(int select)
		{
			SubForm form = new SubForm(TYPE_RANKING);
			form.value1_ = select;
			return form;
		}

		public static SubForm CreateAddFan(object fan) { return Make(TYPE_FIND_CUSTOMER, fan); }
		public static SubForm CreateLinkget<T>(IEnumerable<T> events) { return Make(TYPE_LINK_GET, null, ToList(events)); }
		public static SubForm CreateNewTalk<T>(IEnumerable<T> talks) { return Make(TYPE_NEW_TALK, null, ToList(talks)); }
		public static SubForm CreateRallyCeremony<T>(object rally, IEnumerable<T> ranks) { return Make(TYPE_RALLY_CEREMONY, rally, ToList(ranks)); }

		public static SubForm CreateFindInvention(object invention, int disp, int jingle)
		{
			SubForm form = Make(TYPE_FIND_INVENTION, invention);
			form.value1_ = disp;
			form.value2_ = jingle;
			return form;
		}

		// The hotels' order in a list sorted "large first": by their monthly profit.
		static double wu(object o)
		{
			return ((game.map.Building)o).monthlyProfit_;
		}
	}
}
