/*
 * Holds one event message record (id, tag, type, text and a no-loop byte), read in that order by
 * DataLoad. It also offers lookups keyed on the message type. GetResource builds a fresh
 * ResourceManager on every call, and the instance overload simply passes type_. GetJingleSe maps
 * the type to a sound effect number.
 */
using UnityEngine;
using ext.util;
using bririlin.unity.io;
using bririlin.unity.ui;

namespace data {
public class EvMessage : BaseData
{

		public const int TYPE_SINGLE = 0;
		public const int TYPE_DOUBLE = 1;
		public const int TYPE_ALL = 2;
		public const int TYPE_IDEA = 3;
		public const int TYPE_HEART = 4;
		public const int TYPE_CONTRACT = 5;
		public const int TYPE_SKI_JOY = 6;
		public const int TYPE_SKI_SAD = 7;
		public const int TYPE_PRESENT = 8;
		public const int TYPE_DOCUMENT = 9;
		public const int TYPE_CUSTOMER = 10;
		public const int TYPE_SKI_SEASON = 11;
		public const int TYPE_CREATION = 12;
		public const int TYPE_NEWS_1 = 13;
		public const int TYPE_NEWS_2 = 14;
		public const int TYPE_NEWS_3 = 15;
		public const int TYPE_FIND_RALLY = 16;
		public const int TYPE_HARVEST_PROCESS = 18;
		public const int TYPE_FIND_PROCESS_SKILL = 19;
		public const int TYPE_NEWS_4 = 20;
		public const int TYPE_NEWS_5 = 21;
		public const int TYPE_NEWS_6 = 22;
		public const int TYPE_NEWS_7 = 23;

		public const int ID_INVENTION = 0;			
		public const int ID_CONTRACT = 1;
		public const int ID_CUSTOMER = 2;
		public const int ID_FIND_SPONSOR = 14;
		public const int ID_INVENTION_2 = 19;
		public const int ID_FEVER = 20;
		public const int ID_FIND_PROCESS_SKILL = 21;

		public string tag_;
		public int type_;
		public string text_;
		public sbyte noLoop_; 
		
		/// <summary>
		/// Gathers the seven news types so that callers can test or pick among them as a group.
		/// </summary>
		public static int[] NEWS_LIST = new int[]{TYPE_NEWS_1,TYPE_NEWS_2,TYPE_NEWS_3,TYPE_NEWS_4,TYPE_NEWS_5,TYPE_NEWS_6,TYPE_NEWS_7};

		public EvMessage()
		{

		}

		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			tag_ = sa.GetString();
			type_ = sa.GetInt();
			text_ = sa.GetString();
			noLoop_ = sa.GetByte();
		}

		public static ResourceManager GetResource(int type)
		{
			// The type number is embedded in both info names; for example, type 3 gives
			// "img_3.inf" and "seb_3.inf".
			ResourceManager res = new ResourceManager(
				"img_" + type + ".inf",
				"seb_" + type + ".inf",
				null,null,null,null,null);
			// The manager is loaded from record store record 1 with the argument 3; nothing here
			// caches it between calls.
			res.Load(RecordStore.ReadRecord(1,3), 3);
			
			return res;
		}
		
		public ResourceManager GetResource()
		{
			return GetResource(type_);
		}
		
		public int GetJingleSe()
		{
			// Idea, contract, all, find-process-skill and heart messages return 14, the sad ski
			// type returns 17, and every other type, news included, returns 29.
			if(type_ == TYPE_IDEA || type_ == TYPE_CONTRACT || type_ == TYPE_ALL || 
				type_ == TYPE_FIND_PROCESS_SKILL || type_ == TYPE_HEART){
				return 14;
			}
			if(type_ == TYPE_SKI_SAD){
				return 17;
			}
			return 29;
		}
}

}
