/*
 * Defines one rally trick read from a stream, with its type, points, tension, rotation flag and
 * sprite number in fixed order.
 */
using ext.util;
namespace data
{
	public class RallyTrick : BaseData
	{
		public const  int TYPE_SKI = 0;
		public const  int TYPE_BORD = 1;
		public const  int TYPE_SLED = 2;
		public int type_;
		public int point_;
		public int tension_;
		public sbyte rotate_;
		public int seb_;
		
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.type_ = sa.GetInt();
			this.point_ = sa.GetInt();
			this.tension_ = sa.GetInt();
			this.rotate_ = sa.GetByte();
			this.seb_ = sa.GetInt();
		}
	}
}
