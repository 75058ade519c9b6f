/*
 * Defines a stackable rally item read from a stream, with a type-coded effect value, an optional
 * sponsor link and drawing from sprite sheets. sponsorID_ is not read by DataLoad and stays -1
 * unless set elsewhere. Stacks cap at 99 and start at 0.
 */
using ext.util;
using bririlin.unity.ui;
using bririlin.unity.util;
using UnityEngine;
namespace data
{
	public class RallyItem : BaseDataExt
	{
		public const  int TYPE_BOOST = 0;
		public const  int TYPE_HEAL_HP = 1;
		public const  int TYPE_AURA = 2;
		public const  int TYPE_TENSION = 3;
		public const  int TYPE_CHARGE = 4;
		public string name_;
		public int imgU_;
		public int imgV_;
		public int type_;
		public int value_;
		public string explain_;
		public int sponsorID_ = -1;
		
		/// <summary>
		/// The check on sponsorID_ comes first, so sponsorList_ is never indexed with -1.
		/// </summary>
		public bool IsContractSponsor()
		{
			return 0 <= this.sponsorID_ && BaseData.apdat_.sponsorList_[this.sponsorID_].IsContract();
		}
		
		public Sponsor GetContractSponsor()
		{
			return (this.sponsorID_ < 0) ? null : BaseData.apdat_.sponsorList_[this.sponsorID_];
		}
		
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.imgU_ = sa.GetInt();
			this.imgV_ = sa.GetInt();
			this.type_ = sa.GetInt();
			this.value_ = sa.GetInt();
			this.explain_ = sa.GetString();
		}
		
		public override string GetName()
		{
			return this.name_;
		}
		
		public override int GetMaxNum()
		{
			return 99;
		}
		
		public override int GetFirstGetNum()
		{
			return 0;
		}
		
		public override int GetStockIntervalMax()
		{
			return 0;
		}
		
		/// <summary>
		/// The icon cell comes from imgU_ and imgV_ on the common resource sheet, sprite 64.
		/// </summary>
		public override void DrawIcon(Graphics g, float x, float y)
		{
			ext.util.Lib.DrawSebUV(g, BaseData.apdat_.resCom_, 64, x, y, this.imgU_, this.imgV_, 0, null);
		}
		
		/// <summary>
		/// The button frame is picked by type_ + 1 from the window sheet, and the icon is drawn
		/// over it offset by (-8, +23).
		/// </summary>
		public void DrawButton(Graphics g, float x, float y)
		{
			ext.util.Lib.DrawSebUV(g, BaseData.apdat_.resWindow_, 40, x, y, this.type_ + 1, 0, 0, null);
			this.DrawIcon(g, x - 8f, y + 23f);
		}
		
		public string GetExplain()
		{
			return this.explain_;
		}
	}
}
