/*
 * Holds one rally entrant record, with name, gender, age, head image and equipment ids read in
 * fixed order from a string-array stream.
 */
using ext.util;
using UnityEngine;
namespace data
{
	public class RallyEntry : BaseData
	{
		public string name_;
		public int gender_;
		public int age_;
		public int imgHead_;
		public int[] equip_;
		
		public override void DataLoad(StringArrayStream sa)
		{
			this.id_ = sa.GetInt();
			this.name_ = sa.GetString();
			this.gender_ = sa.GetInt();
			this.age_ = sa.GetInt();
			this.imgHead_ = sa.GetInt();
			this.equip_ = sa.GetIntArray();
		}
	}
}
