/*
 * Describes the conditions for one hotel rank. The terms are mood (type 0), popularity (type 1)
 * and, when script_ is not empty, a scripted condition (type 2). CheckAll passes only when every
 * term holds against the current map and global counters, and when the player can pay
 * requestCost_. Hard mode raises the popularity goal to 1.5x and the cost to 3x. Only clear_ is
 * saved.
 */
using ext.util;
using game.map;
using bririlin.unity.util;
using main;
using UnityEngine;
using java.io;
namespace data
{
	public class Rank : BaseData
	{
		public const  int SCR_MONEY = 0;
		public const  int SCR_RALLY_WIN = 1;
		public const  int SCR_ACHIEVE = 2;
		public const  int SCR_SPONSOR = 3;
		public const  int SCR_HOTEL_ADD = 4;
		public const  int SCR_DEVELOP = 5;
		public const  int SCR_SPOT = 6;
		public int popularDef_;
		public int mood_;
		/// <summary>
		/// Element 0 selects the kind of condition, which is also the index into SCR_LIST; element
		/// 1 is its threshold.
		/// </summary>
		public int[] script_;
		public int requestCostDef_;
		public int[] openAchieve_;
		public sbyte clear_ = 1;
		public static string[] SCR_LIST = new string[]
		{
			"所持金",
			"優勝数",
			"達成数",
			"ｽﾎﾟﾝｻｰ友好最大数",
			"増築回数",
			"開拓率",
			"スポット数"
		};
		
		/// <summary>
		/// Integer scaling in hard mode, so a base of 200 becomes 300.
		/// </summary>
		public int popular_
		{
			get
			{
				int num = this.popularDef_;
				if (BaseData.apdat_.IsHardMode())
				{
					num = num * 15 / 10;
				}
				return num;
			}
		}

		/// <summary>
		/// Widened to long before the multiply, so a base of 1000000 becomes 3000000 in hard mode.
		/// </summary>
		public long requestCost_
		{
			get
			{
				long num = this.requestCostDef_;
				if (BaseData.apdat_.IsHardMode())
				{
					num *= 3L;
				}
				return num;
			}
		}

		public string GetTerm(int type)
		{
			if (type == 1)
			{
				return AppData.MANAGE_LIST[0][0];
			}
			if (type == 0)
			{
				return AppData.MANAGE_LIST[2][0];
			}
			if (type == 2)
			{
				if (0 < this.script_.Length)
				{
					return Rank.SCR_LIST[this.script_[0]];
				}
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Returns 2 with no script condition and 3 with one, so CheckAll checks type 2 only when
		/// it exists.
		/// </summary>
		public int GetTermNum()
		{
			if (this.script_.Length <= 0)
			{
				return 2;
			}
			return 3;
		}
		
		/// <summary>
		/// Picks a unit footer for the scripted term by condition kind. Kinds 2, 3 and 6, and the
		/// other term types, use the plain footer.
		/// </summary>
		public string GetTermFooter(int type)
		{
			if (type == 2)
			{
				if (0 < this.script_.Length)
				{
					int num = this.script_[0];
					if (num == 0)
					{
						return Language.LT("<0>G以上", string.Empty);
					}
					if (num == 1 || num == 4)
					{
						return Language.LT("<0>回以上", string.Empty);
					}
					if (num == 5)
					{
						return Language.LT("<0>%以上", string.Empty);
					}
				}
			}
			return Language.LT("<0>以上", string.Empty);
		}
		
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.popularDef_ = sa.GetInt();
			this.mood_ = sa.GetInt();
			this.script_ = sa.GetIntArray();
			this.requestCostDef_ = sa.GetInt();
			this.openAchieve_ = sa.Get<int[]>();
		}
		
		public override void NewGame()
		{
			this.clear_ = 1;
		}
		
		/// <summary>
		/// Returns -1 for an unknown type or when no script threshold is present.
		/// </summary>
		public int GetTermValue(int type)
		{
			if (type == 1)
			{
				return this.popular_;
			}
			if (type == 0)
			{
				return this.mood_;
			}
			if (type == 2)
			{
				if (1 < this.script_.Length)
				{
					return this.script_[1];
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Mood and popularity are compared with the current map's values. Script kinds are
		/// compared with money, with EventData counters or with the map's develop ratio. An unknown
		/// type or kind fails.
		/// </summary>
		public bool CheckTerm(int type)
		{
			game.map.Map map = (game.map.Map)BaseData.apdat_.player_.GetCurrentMap();
			if (type == 1)
			{
				return this.popular_ <= map.popular_;
			}
			if (type == 0)
			{
				return this.mood_ <= map.mood_;
			}
			if (type == 2)
			{
				if (this.script_.Length <= 0)
				{
					return true;
				}
				int num = this.script_[0];
				int num2 = this.script_[1];
				if (num == 0)
				{
					return num2 <= BaseData.apdat_.player_.GetMoney();
				}
				if (num == 1)
				{
					return num2 <= EventData.alreadyRallyClearNum_;
				}
				if (num == 2)
				{
					return num2 <= EventData.alreadyAchieveNum_;
				}
				if (num == 3)
				{
					return num2 <= EventData.alreadySponsorFriendMaxNum_;
				}
				if (num == 4)
				{
					return num2 <= EventData.alreadyHotelAddCount_;
				}
				if (num == 5)
				{
					return num2 <= map.GetDevelopRatio();
				}
				if (num == 6)
				{
					return num2 <= EventData.alreadySpotMoveNum_;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Stops at the first failed term, then checks the cost against money on hand.
		/// </summary>
		public bool CheckAll()
		{
			for (int i = 0; i < this.GetTermNum(); i++)
			{
				if (!this.CheckTerm(i))
				{
					return false;
				}
			}
			return this.requestCost_ <= BaseData.apdat_.player_.GetMoney();
		}
		
		/// <summary>
		/// Writes only clear_ and does not call base.Save; Load reads back that single byte.
		/// </summary>
		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, this.clear_);
		}
		
		public override void Load(InputStream ism)
		{
			this.clear_ = StreamUtil.ReadByte(ism);
		}
	}
}
