/*
 * Holds one rival entry in the sales, popularity and mood rankings. NewGame copies each value from
 * its loaded default and applies one Update. Each Update moves every value by a random percentage,
 * limited to between half and double its default. GetValue scales the value shown in hard mode.
 */
using ext.util;
using bririlin.unity.util;
using UnityEngine;
using bririlin.unity.ui;
namespace data
{
	public class Ranking : BaseData
	{
		public const  int TYPE_MONEY = 0;
		public const  int TYPE_POPULAR = 1;
		public const  int TYPE_MOOD = 2;
		public string name_;
		public long moneyDef_;
		public int popularDef_;
		public int moodDef_;
		public long money_;
		public int popular_;
		public int mood_;
		public static string[] TYPE_LIST = new string[]
		{
			"売上",
			"ホテル館内人気",
			"ゲレンデ雰囲気"
		};
		public static string[] TYPE_SHORT_LIST = new string[]
		{
			"売上",
			"館内人気",
			"雰囲気"
		};
		public static string[] EXPLAIN = new string[]
		{
			"売上の高かったスキー場ランキング",
			"ホテルの人気を競うランキング",
			"良い雰囲気のスキー場ランキング"
		};
		
		/// <summary>
		/// Hard mode multiplies by 1.5 for money and popularity and by 1.2 for mood, using integer
		/// math. An unknown type returns 0.
		/// </summary>
		public long GetValue(int type)
		{
			int num = 10;
			long num2 = 0L;
			if (type == 0)
			{
				num = 15;
				num2 = this.money_;
			}
			else if (type == 1)
			{
				num = 15;
				num2 = this.popular_;
			}
			else if (type == 2)
			{
				num = 12;
				num2 = this.mood_;
			}
			if (BaseData.apdat_.IsHardMode())
			{
				num2 = num2 * num / 10L;
			}
			return num2;
		}
		
		/// <summary>
		/// Draws the icon for a ranking type at an offset from (x, y); an unknown type draws
		/// nothing.
		/// </summary>
		public static void DrawIcon(Graphics g, int type, int x, int y)
		{
			if (type == 0)
			{
				BaseData.apdat_.resCom_.DrawSeb(g, x - 7, y + 3, 40);
			}
			else if (type == 1)
			{
				BaseData.apdat_.DrawManageIcon(g, x - 8, y, 0, false);
			}
			else if (type == 2)
			{
				BaseData.apdat_.DrawManageIcon(g, x - 8, y, 2, false);
			}
		}
		
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.moneyDef_ = sa.GetLong();
			this.popularDef_ = sa.GetInt();
			this.moodDef_ = sa.GetInt();
		}
		
		public override void NewGame()
		{
			this.money_ = this.moneyDef_;
			this.popular_ = this.popularDef_;
			this.mood_ = this.moodDef_;
			this.Update();
		}
		
		public void Update()
		{
			this.money_ = this.UpdateValue(this.money_, this.moneyDef_ / 2L, this.moneyDef_ * 2L);
			this.popular_ = (int)this.UpdateValue(this.popular_, this.popularDef_ / 2L, this.popularDef_ * 2L);
			this.mood_ = (int)this.UpdateValue(this.mood_, this.moodDef_ / 2L, this.moodDef_ * 2L);
		}
		
		/// <summary>
		/// Adds value * pct / 100 with pct from GetRand(-5, 5), then clamps. For example, 1000 with
		/// pct 3 becomes 1030, while a value of 10 with pct 5 does not change because the division
		/// truncates.
		/// </summary>
		private long UpdateValue(long value, long min, long max)
		{
			int num = ext.util.Lib.GetRand(-5, 5);
			long num2 = value * num / 100L;
			value += num2;
			if (value < min)
			{
				value = min;
			}
			if (max < value)
			{
				value = max;
			}
			return value;
		}
		
		/// <summary>
		/// Saves only the current values; the defaults are reloaded from data.
		/// </summary>
		public override void Save(java.io.OutputStream os)
		{
			StreamUtil.WriteLong(os, this.money_);
			StreamUtil.WriteInt(os, this.popular_);
			StreamUtil.WriteInt(os, this.mood_);
		}
		
		public override void Load(java.io.InputStream ism)
		{
			this.money_ = StreamUtil.ReadLong(ism);
			this.popular_ = StreamUtil.ReadInt(ism);
			this.mood_ = StreamUtil.ReadInt(ism);
		}
	}
}
