/*
 * Describes one rally: a fixed definition read from a string-array stream, and per-save progress
 * (win count, entrant wait flag, best records) that NewGame resets and Save/Load write after the
 * base fields. The difficulty, prize money, distance, weather and cold-damage values are worked
 * out from the loaded fields, and several of them depend on global state in BaseData.apdat_. Which
 * customers may enter comes from crossing the age, gender and genre limits with customerList_ and
 * with the skis in skiList_ whose find_ is not 1. GetEntrant returns the filtered list, CheckEntry
 * gives a yes/no answer from a similar filter, and GetLimit builds the limit text, marking in red
 * each limit no one can meet.
 */
using System;
using System.Collections.Generic;
using ext.util;
using game.map;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using UnityEngine;
using java.io;
namespace data
{
	public class RallyData : BaseData
	{
		/// <summary>
		/// Genre values 0 to 2 are the ones compared against Ski.type_ and customer genres below;
		/// -1 turns the genre limit off.
		/// </summary>
		public const  int GENRE_FREE = -1;
		public const  int GENRE_SKI = 0;
		public const  int GENRE_BORD = 1;
		public const  int GENRE_SLED = 2;
		public const  int GENRE_MOBIL = 3;
		/// <summary>
		/// The age and gender values are compared directly with Customer.age_ and Customer.gender_,
		/// and -1 turns each limit off.
		/// </summary>
		public const  int AGE_FREE = -1;
		public const  int AGE_CHILD = 0;
		public const  int AGE_ADULT = 1;
		public const  int AGE_MIDDLE = 2;
		public const  int AGE_AGED = 3;
		public const  int GENDER_FREE = -1;
		public const  int GENDER_MAN = 0;
		public const  int GENDER_WOMAN = 1;
		/// <summary>
		/// GetDifficultText shows "S++" for any difficulty of 75 or more.
		/// </summary>
		public const  int DIFFICULT_MAX = 75;
		public const  int COLD_DAMAGE_RATE = 10;
		public const  int COLD_DAMAGE_MAX = 100;
		public string name_;
		public int rank_;
		public string sponsorName_;
		public string comment_;
		/// <summary>
		/// When this is 1, a rally that has been won no longer appears in IsLineup.
		/// </summary>
		public sbyte infinite_;
		public int genre_;
		public int age_;
		public int gender_;
		/// <summary>
		/// Private because callers must read it through GetDifficult, which may scale it.
		/// </summary>
		private int difficult_;
		public int[] entry_;
		public int weather_;
		public int length_;
		public int courseRough_;
		public int courseMiniJump_;
		public int courseBigJump_;
		public int layoutStart_;
		public sbyte layoutSignboard_;
		public sbyte layoutNet_;
		public sbyte layoutFlag_;
		public int ceremonyTrophy_;
		public int ceremonyBack_;
		public int ceremonyPodium_;
		public int ceremonyAudience_;
		public int resultPrize_;
		/// <summary>
		/// Element 0 indexes BaseData.apdat_.harvestList_ and element 1 is passed to Harvest.Add in
		/// ExeResultEvent.
		/// </summary>
		public int[] prizeForParticipation_;
		public int clearNum_;
		public sbyte entrantWait_;
		/// <summary>
		/// This and the fields after it hold -1 after NewGame until a result is recorded.
		/// </summary>
		public long clearTime_;
		public int clearCustomer_;
		public int clearStyle_;
		public int bestRank_;
		
		/// <summary>
		/// Integer math gives a 1.5x increase while player event flag 12 is set, so a base of 40
		/// becomes 60 and a base of 45 becomes 67.
		/// </summary>
		public int GetDifficult()
		{
			if (BaseData.apdat_.player_.CheckEventFlag(12))
			{
				return this.difficult_ * 15 / 10;
			}
			return this.difficult_;
		}
		
		public string GetMeter()
		{
			return ext.util.Lib.GetFt(this.GetMeterLength());
		}
		
		/// <summary>
		/// Multiplies length_ by 32, converts the result through GetMaterLength, then rounds down
		/// to a multiple of 100. For example, length_ 10 gives 320, then 222 after the factor, and
		/// 200 after rounding.
		/// </summary>
		public int GetMeterLength()
		{
			int num = RallyData.GetMaterLength(this.length_ * 32);
			return num / 100 * 100;
		}
		
		/// <summary>
		/// The long is multiplied by a float and the cast truncates toward zero, so very large
		/// lengths lose precision.
		/// </summary>
		public static int GetMaterLength(long len)
		{
			return (int)(len * 0.694444478f);
		}
		
		/// <summary>
		/// rank is zero-based. The base prize is divided by rank + 1, rounded down to a multiple of
		/// 5000 and kept at 5000 or more. For example, resultPrize_ 100000 at rank 2 gives 33333,
		/// then 30000; at rank 0 the full 100000 is paid.
		/// </summary>
		public int GetResultPrize(int rank)
		{
			rank++;
			int num = this.resultPrize_ / rank;
			num = num / 5000 * 5000;
			if (num < 5000)
			{
				num = 5000;
			}
			return num;
		}
		
		/// <summary>
		/// Fires result event 24 first, then pays the prize money and adds the participation item,
		/// so the event text is built before any state changes.
		/// </summary>
		public void ExeResultEvent(int rank)
		{
			Harvest harvest = BaseData.apdat_.harvestList_[this.prizeForParticipation_[0]];
			int index = this.prizeForParticipation_[1];
			int resultPrize = this.GetResultPrize(rank);
			// The tab-separated option string holds the one-based place, the comma-formatted
			// prize, the harvest name and the amount index, in that order.
			string opt = rank + 1 + "\t" + ext.util.Lib.CommaMoney(resultPrize) + "\t" + harvest.name_ + "\t" + index;
			BaseData.apdat_.eventList_[24].ExeEvent(-99, 0, opt);
			BaseData.apdat_.player_.AddMoney(6, resultPrize);
			harvest.Add(index);
		}
		
		public bool IsWin()
		{
			// One clear is enough to count as a win.
			return 0 < this.clearNum_;
		}
		
		/// <summary>
		/// Fields are read in the exact column order of the data source; moving any read shifts
		/// every field after it.
		/// </summary>
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.rank_ = sa.GetInt();
			this.sponsorName_ = sa.GetString();
			this.comment_ = sa.GetString();
			// The "<po=m>" tag is removed from the comment text when it is loaded.
			this.comment_ = this.comment_.Replace("<po=m>", string.Empty);
			this.infinite_ = sa.GetByte();
			this.genre_ = sa.GetInt();
			this.age_ = sa.GetInt();
			this.gender_ = sa.GetInt();
			this.difficult_ = sa.GetInt();
			this.entry_ = sa.GetIntArray();
			this.weather_ = sa.GetInt();
			this.length_ = sa.GetInt();
			this.courseRough_ = sa.GetInt();
			this.courseMiniJump_ = sa.GetInt();
			this.courseBigJump_ = sa.GetInt();
			this.layoutStart_ = sa.GetInt();
			this.layoutSignboard_ = sa.GetByte();
			this.layoutNet_ = sa.GetByte();
			this.layoutFlag_ = sa.GetByte();
			this.ceremonyTrophy_ = sa.GetInt();
			this.ceremonyBack_ = sa.GetInt();
			this.ceremonyPodium_ = sa.GetInt();
			this.ceremonyAudience_ = sa.GetInt();
			this.resultPrize_ = sa.GetInt();
			this.prizeForParticipation_ = sa.GetIntArray();
		}
		
		/// <summary>
		/// find_ is set to 1, so IsLineup returns false until find_ changes elsewhere.
		/// </summary>
		public override void NewGame()
		{
			this.find_ = 1;
			this.new_ = 0;
			this.clearNum_ = 0;
			this.entrantWait_ = 1;
			this.clearTime_ = -1L;
			this.clearCustomer_ = -1;
			this.clearStyle_ = -1;
			this.bestRank_ = -1;
		}
		
		/// <summary>
		/// A rally is listed only when find_ is not 1, entrantWait_ is not 0, and it is not a won
		/// rally with infinite_ set to 1.
		/// </summary>
		public bool IsLineup()
		{
			if (this.find_ == 1)
			{
				return false;
			}
			if (this.entrantWait_ == 0)
			{
				return false;
			}
			if (this.IsWin() && this.infinite_ == 1)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Maps weather_ into bands two wide: 0–1 gives 0, 2–3 gives 1, and so on up to 8–9 giving
		/// 4; 10 or more gives 5, and negative values give 0.
		/// </summary>
		public int GetWeatherLv()
		{
			if (10 <= this.weather_)
			{
				return 5;
			}
			if (8 <= this.weather_)
			{
				return 4;
			}
			if (6 <= this.weather_)
			{
				return 3;
			}
			if (4 <= this.weather_)
			{
				return 2;
			}
			if (2 <= this.weather_)
			{
				return 1;
			}
			return 0;
		}
		
		/// <summary>
		/// Damage is (weather_ - sub) * 10 and never negative. For example, weather_ 7 with sub 2
		/// gives 50, and sub 7 or more gives 0. COLD_DAMAGE_MAX is not applied here.
		/// </summary>
		public int GetColdDamage(int sub = 0)
		{
			int num = this.weather_ - sub;
			if (num <= 0)
			{
				return 0;
			}
			return num * 10;
		}
		
		/// <summary>
		/// Uses the same threshold as weather level 5.
		/// </summary>
		public bool IsNight()
		{
			return 10 <= this.weather_;
		}
		
		/// <summary>
		/// Splits the scaled difficulty into letter bands 15 wide (0–14 D, 15–29 C, 30–44 B, 45–59
		/// A, 60–74 S, 75 and up S++). The remainder divided by 5 then picks "-", no suffix, or
		/// "+". For example, 52 gives A, since 52 % 15 is 7 and 7 / 5 is 1, while 58 gives "A+".
		/// </summary>
		public string GetDifficultText()
		{
			int num = this.GetDifficult() / 15;
			int num2 = this.GetDifficult() % 15 / 5;
			string text = string.Empty;
			if (num == 0)
			{
				text = "D";
			}
			else if (num == 1)
			{
				text = "C";
			}
			else if (num == 2)
			{
				text = "B";
			}
			else if (num == 3)
			{
				text = "A";
			}
			else
			{
				if (num != 4)
				{
					return "S++";
				}
				text = "S";
			}
			if (num2 != 1)
			{
				text += ((num2 != 0) ? "+" : "-");
			}
			return text;
		}
		
		/// <summary>
		/// Starts from the limit label and appends each set limit. An unmet limit is wrapped in the
		/// red &lt;co=255,0,0&gt; markup. When no limit is set, it returns early through
		/// Language.LT.
		/// </summary>
		public string GetLimit()
		{
			string text = Language.LT("出場制限 :", string.Empty);
			if (this.genre_ == -1 && this.age_ == -1 && this.gender_ == -1)
			{
				return Language.LT(string.Empty, text);
			}
			// Left unsorted, since only the presence of a match is checked.
			List<object> entrant = this.GetEntrant(false);
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			// Counts the skis of each type (0, 1, 2) whose find_ is not 1. Null slots are skipped.
			for (int k = 0; k < BaseData.apdat_.skiList_.Length; k++)
			{
				Ski ski = BaseData.apdat_.skiList_[k];
				if (ski != null)
				{
					if (ski.find_ != 1)
					{
						if (ski.type_ == 0)
						{
							num++;
						}
						if (ski.type_ == 1)
						{
							num2++;
						}
						if (ski.type_ == 2)
						{
							num3++;
						}
					}
				}
			}
			// The genre limit counts as met only when at least one ski of that type exists; a
			// genre with no counter here is always shown in red.
			if (this.genre_ != -1)
			{
				bool flag = false;
				if (this.genre_ == 0 && 0 < num)
				{
					flag = true;
				}
				if (this.genre_ == 1 && 0 < num2)
				{
					flag = true;
				}
				if (this.genre_ == 2 && 0 < num3)
				{
					flag = true;
				}
				if (flag)
				{
					text = text + " " + Ski.TYPE_LIST[this.genre_];
				}
				else
				{
					text = text + " <co=255,0,0>" + Ski.TYPE_LIST[this.genre_] + "</co>";
				}
			}
			// GetEntrant has already filtered by age and gender, so this and the gender check
			// really ask whether any eligible entrant is left at all.
			if (this.age_ != -1)
			{
				bool flag2 = false;
				for (int i = 0; i < entrant.Count; i++)
				{
					Customer customer = (Customer)entrant[i];
					if (customer.age_ == this.age_)
					{
						flag2 = true;
						break;
					}
				}
				if (flag2)
				{
					text = text + " " + Customer.AGE_LIST[this.age_];
				}
				else
				{
					text = text + " <co=255,0,0>" + Customer.AGE_LIST[this.age_] + "</co>";
				}
			}
			if (this.gender_ != -1)
			{
				bool flag3 = false;
				for (int j = 0; j < entrant.Count; j++)
				{
					Customer customer2 = (Customer)entrant[j];
					if (customer2.gender_ == this.gender_)
					{
						flag3 = true;
						break;
					}
				}
				if (flag3)
				{
					text = text + " " + Customer.GENDER_LIST[this.gender_];
				}
				else
				{
					text = text + " <co=255,0,0>" + Customer.GENDER_LIST[this.gender_] + "</co>";
				}
			}
			return text;
		}
		
		/// <summary>
		/// Keeps customers whose find_ is not 1 and who match every set age and gender limit, then
		/// those who have the rally's genre, then those with at least one genre for which a ski
		/// exists. It optionally sorts the result by GetTotalParam, highest first.
		/// </summary>
		public List<object> GetEntrant(bool sort = true)
		{
			List<object> list = new List<object>();
			for (int i = 0; i < BaseData.apdat_.customerList_.Length; i++)
			{
				Customer customer = BaseData.apdat_.customerList_[i];
				if (customer.find_ != 1)
				{
					// With both limits off, the else branch adds every customer; the nested checks
					// would let them all through anyway.
					if (this.age_ != -1 || this.gender_ != -1)
					{
						if (this.age_ == -1 || this.age_ == customer.age_)
						{
							if (this.gender_ == -1 || this.gender_ == customer.gender_)
							{
								list.Add(customer);
							}
						}
					}
					else
					{
						list.Add(customer);
					}
				}
			}
			if (this.genre_ != -1)
			{
				// Walks backward so that RemoveAt does not shift items that have not been visited
				// yet.
				for (int j = list.Count - 1; 0 <= j; j--)
				{
					Customer customer2 = (Customer)list[j];
					int[] genre = customer2.GetGenre();
					bool flag = false;
					for (int k = 0; k < genre.Length; k++)
					{
						if (genre[k] == 0 && this.genre_ == 0)
						{
							flag = true;
						}
						if (genre[k] == 1 && this.genre_ == 1)
						{
							flag = true;
						}
						if (genre[k] == 2 && this.genre_ == 2)
						{
							flag = true;
						}
					}
					if (!flag)
					{
						list.RemoveAt(j);
					}
				}
			}
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			for (int l = 0; l < BaseData.apdat_.skiList_.Length; l++)
			{
				Ski ski = BaseData.apdat_.skiList_[l];
				if (ski != null)
				{
					if (ski.find_ != 1)
					{
						if (ski.type_ == 0)
						{
							num++;
						}
						if (ski.type_ == 1)
						{
							num2++;
						}
						if (ski.type_ == 2)
						{
							num3++;
						}
					}
				}
			}
			// Drops customers none of whose genres has a ski of that type, even when the rally has
			// no genre limit.
			for (int m = list.Count - 1; 0 <= m; m--)
			{
				Customer customer3 = (Customer)list[m];
				int[] genre2 = customer3.GetGenre();
				bool flag2 = false;
				for (int n = 0; n < genre2.Length; n++)
				{
					if (genre2[n] == 0 && 0 < num)
					{
						flag2 = true;
					}
					if (genre2[n] == 1 && 0 < num2)
					{
						flag2 = true;
					}
					if (genre2[n] == 2 && 0 < num3)
					{
						flag2 = true;
					}
				}
				if (!flag2)
				{
					list.RemoveAt(m);
				}
			}
			if (sort)
			{
				// Exchange sort, O(n²), that swaps whenever a later customer has a higher total.
				// It is not stable, and GetTotalParam is called on every comparison.
				for (int num4 = 0; num4 < list.Count - 1; num4++)
				{
					for (int num5 = list.Count - 1; num5 > num4; num5--)
					{
						Customer customer4 = (Customer)list[num4];
						Customer customer5 = (Customer)list[num5];
						if (customer4.GetTotalParam() < customer5.GetTotalParam())
						{
							list[num4] = customer5;
							list[num5] = customer4;
						}
					}
				}
			}
			return list;
		}
		
		/// <summary>
		/// Uses the same customer and genre filter as GetEntrant, but checks ski stock only for the
		/// rally's own genre. With no genre limit, any matching customer makes it return true, even
		/// one GetEntrant would drop for having no usable ski.
		/// </summary>
		public bool CheckEntry()
		{
			List<object> list = new List<object>();
			for (int i = 0; i < BaseData.apdat_.customerList_.Length; i++)
			{
				Customer customer = BaseData.apdat_.customerList_[i];
				if (customer.find_ != 1)
				{
					if (this.age_ != -1 || this.gender_ != -1)
					{
						if (this.age_ == -1 || this.age_ == customer.age_)
						{
							if (this.gender_ == -1 || this.gender_ == customer.gender_)
							{
								list.Add(customer);
							}
						}
					}
					else
					{
						list.Add(customer);
					}
				}
			}
			if (this.genre_ != -1)
			{
				for (int j = list.Count - 1; 0 <= j; j--)
				{
					Customer customer2 = (Customer)list[j];
					int[] genre = customer2.GetGenre();
					bool flag = false;
					for (int k = 0; k < genre.Length; k++)
					{
						if (genre[k] == 0 && this.genre_ == 0)
						{
							flag = true;
						}
						if (genre[k] == 1 && this.genre_ == 1)
						{
							flag = true;
						}
						if (genre[k] == 2 && this.genre_ == 2)
						{
							flag = true;
						}
					}
					if (!flag)
					{
						list.RemoveAt(j);
					}
				}
			}
			if (list.Count <= 0)
			{
				return false;
			}
			if (this.genre_ == -1)
			{
				return true;
			}
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			for (int l = 0; l < BaseData.apdat_.skiList_.Length; l++)
			{
				Ski ski = BaseData.apdat_.skiList_[l];
				if (ski != null)
				{
					if (ski.find_ != 1)
					{
						if (ski.type_ == 0)
						{
							num++;
						}
						if (ski.type_ == 1)
						{
							num2++;
						}
						if (ski.type_ == 2)
						{
							num3++;
						}
					}
				}
			}
			if (this.genre_ == 0)
			{
				if (0 < num)
				{
					return true;
				}
			}
			if (this.genre_ == 1)
			{
				if (0 < num2)
				{
					return true;
				}
			}
			if (this.genre_ == 2)
			{
				if (0 < num3)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A negative rank_ always passes; otherwise rank_ must be below the player's rankNum_.
		/// </summary>
		public bool CheckRank()
		{
			return this.rank_ < 0 || this.rank_ < BaseData.apdat_.player_.rankNum_;
		}
		
		/// <summary>
		/// The shown number is rank_ plus 2, so rank_ 0 is shown as 2.
		/// </summary>
		public int GetShowRankNum()
		{
			return this.rank_ + 2;
		}
		
		/// <summary>
		/// The progress fields follow base.Save, and Load must read them back in the same order and
		/// widths or saved games go out of step.
		/// </summary>
		public override void Save(OutputStream os)
		{
			base.Save(os);
			StreamUtil.WriteInt(os, this.clearNum_);
			StreamUtil.WriteByte(os, this.entrantWait_);
			StreamUtil.WriteLong(os, this.clearTime_);
			StreamUtil.WriteInt(os, this.clearCustomer_);
			StreamUtil.WriteInt(os, this.clearStyle_);
			StreamUtil.WriteInt(os, this.bestRank_);
		}
		
		public override void Load(InputStream ism)
		{
			base.Load(ism);
			this.clearNum_ = StreamUtil.ReadInt(ism);
			this.entrantWait_ = StreamUtil.ReadByte(ism);
			this.clearTime_ = StreamUtil.ReadLong(ism);
			this.clearCustomer_ = StreamUtil.ReadInt(ism);
			this.clearStyle_ = StreamUtil.ReadInt(ism);
			this.bestRank_ = StreamUtil.ReadInt(ism);
		}
	}
}
