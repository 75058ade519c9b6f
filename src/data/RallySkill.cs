/*
 * Describes one rally skill read from a stream in fixed order. The raw explanation stays private,
 * and callers get the text with value_ put in.
 */
using System;
using ext.util;
using bririlin.unity.util;
namespace data
{
	public class RallySkill : BaseData
	{
		public const  int TYPE_LONG_DASH = 0;
		public const  int TYPE_DASH_UP = 1;
		public const  int TYPE_GOOD_LANDING = 2;
		public const  int TYPE_APPEAL = 3;
		public const  int TYPE_HIGH_TENSION = 4;
		public const  int TYPE_COLD_GUARD = 5;
		public const  int TYPE_SKI = 6;
		public const  int TYPE_BOARD = 7;
		public const  int TYPE_SLED = 8;
		public const  int TYPE_HIGH_JUMP = 9;
		public string name_;
		public int type_;
		public int value_;
		private string explain_;
		
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.type_ = sa.GetInt();
			this.value_ = sa.GetInt();
			this.explain_ = sa.GetString();
		}
		
		/// <summary>
		/// Passes value_ as text to StringUtil.Replace, which puts it into the explanation
		/// template.
		/// </summary>
		public string GetExplain()
		{
			return StringUtil.Replace(this.explain_, string.Empty + this.value_);
		}
	}
}
