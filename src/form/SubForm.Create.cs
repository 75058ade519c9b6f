using System.Collections.Generic;

namespace form
{
	// The SubForm types and factories the other parts call but no part declares.
	public partial class SubForm
	{
		public const int TYPE_EVENT_SELECT = TYPE_EVENT;
		public const int TYPE_SAVE_LOAD = TYPE_SAVE;
		public const int TYPE_NEWS_INFO = TYPE_NEWS;
		public const int TYPE_HOTEL_GOLF_TOUR = TYPE_TUNE_LIST;	// the tune command of a tune-up shop (Building.HOTEL_TYPE_GOLF)
		public const int BUILD_MENU = TYPE_BUILD_2;

		private static SubForm Make(int type, object obj)
		{
			SubForm form = new SubForm(type);
			form.object_ = obj;
			return form;
		}

		public SubForm CreateAchieve(data.Achieve achieve)
		{
			SubForm form = new SubForm(TYPE_ACHIEVE);
			form.achieve_ = achieve;
			return form;
		}

		public SubForm CreateAdvertEffect(data.Advert advert)
		{
			SubForm form = new SubForm(TYPE_ADVERT_EFFECT);
			form.advert_ = advert;
			return form;
		}

		public SubForm CreateContractEnd(data.Sponsor sponsor)
		{
			SubForm form = new SubForm(TYPE_CONTRACT_END);
			form.sponsor_ = sponsor;
			return form;
		}

		// The messages of a research begun and of one whose results were handed over.
		public SubForm CreateEndInvention(data.Invention invention) { return MakeDialog(LT("<0>の研究が完了しました", invention.name_)); }
		public SubForm CreateStartInvention(data.Invention invention) { return MakeDialog(LT("<0>の研究を始めました", invention.name_)); }

		public SubForm CreateStyleSelect(data.RallyData rally)
		{
			SubForm form = new SubForm(TYPE_STYLE_SELECT);
			form.rally_ = rally;
			return form;
		}

		public SubForm CreateLookFanList() { return new SubForm(TYPE_CUSTOMER_LIST); }

		public SubForm CreateNewMenu(data.ChipModel model, data.Food food)
		{
			SubForm form = new SubForm(TYPE_NEW_MENU);
			form.chipModel_ = model;
			form.food_ = food;
			return form;
		}

		public SubForm CreateTuneEvent(data.Ski ski, List<object> list)
		{
			SubForm form = new SubForm(TYPE_TUNE_EVENT);
			form.equip_ = ski;
			form.list_ = list;
			return form;
		}

		public SubForm CreateRanking(int select)
		{
			SubForm form = new SubForm(TYPE_RANKING);
			form.value1_ = select;
			return form;
		}

		public static SubForm CreateAddFan(object fan) { return Make(TYPE_FIND_CUSTOMER, fan); }

		public static SubForm CreateLinkget(List<int[]> events)
		{
			SubForm form = new SubForm(TYPE_LINK_GET);
			form.linkGet_ = events;
			return form;
		}

		public static SubForm CreateNewTalk(List<data.Talk.Obj> talks)
		{
			SubForm form = new SubForm(TYPE_NEW_TALK);
			form.talkList_ = talks;
			return form;
		}

		public static SubForm CreateRallyCeremony(data.RallyData rally, List<game.race.Racer> ranks)
		{
			SubForm form = new SubForm(TYPE_RALLY_CEREMONY);
			form.rally_ = rally;
			form.racer_ = new List<game.race.Racer>(ranks);
			form.racer_.Sort((a, b) => a.rank_.CompareTo(b.rank_));	// ranks holds racers still running in start order; rank_ is their place
			return form;
		}

		// disp: the invention's finding talks are shown first; message: the event message told (EvMessage.ID_INVENTION or _2).
		public static SubForm CreateFindInvention(data.Invention invention, int disp, int message)
		{
			SubForm form = new SubForm(TYPE_FIND_INVENTION);
			form.inv_ = invention;
			form.value1_ = disp;
			form.value2_ = message;
			return form;
		}

		// The hotels' order in a list sorted "large first": by their monthly profit.
		static double wu(object o)
		{
			return ((game.map.Building)o).monthlyProfit_;
		}
	}
}
