using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Mail_Get_Item_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public long mailId;
		[ProtoMember(3)]
		public List<RewardItem> items = new List<RewardItem>();
	}
}
