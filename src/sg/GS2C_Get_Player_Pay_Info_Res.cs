using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Get_Player_Pay_Info_Res
	{
		[ProtoMember(1)]
		public int errorcode;
		[ProtoMember(2)]
		public int totalBuyTimes;
		[ProtoMember(3)]
		public List<PayGood> payGoods = new List<PayGood>();

		[ProtoContract]
		public class PayGood
		{
			[ProtoMember(1)]
			public int goodRegId;
			[ProtoMember(2)]
			public int buyTimes;
		}
	}
}
