/*
 * Holds one development chip record read from a string stream: its type, a seb index into the
 * season resources, a frame, a life value and an effect.
 */
using UnityEngine;
using ext.util;
using bririlin.unity.io;
using bririlin.unity.ui;

namespace data {
public class DevelopChip : BaseData
{

		public const int TYPE_WOOD = 0;
		public const int TYPE_ROCK = 1;
		public const int TYPE_LIFT = TYPE_WOOD;	// WorkerManager's names: a tree falls (チェーンソー), a rock fades (削岩機)
		public const int TYPE_FISH = TYPE_ROCK;

		public int type_;
		public int seb_;
		public int frame_;
		public int life_ ;
		public int effect_;

		public DevelopChip()
		{

		}

		/// <summary>
		/// Reads six integers in fixed order: id, type, seb, frame, life, effect.
		/// </summary>
		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			type_ = sa.GetInt();
			seb_ = sa.GetInt();
			frame_ = sa.GetInt();
			life_ = sa.GetInt();
			effect_ = sa.GetInt();
		}
		
		public int GetLife(){
			return life_;
		}
		
		public bririlin.unity.ui.Seb GetSeb(){
			// seb_ is used directly as an index, so it must be valid for apdat_.resSeason_.seb.
			return apdat_.resSeason_.seb[seb_];
		}
		
}

}
