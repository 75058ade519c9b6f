using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Redeem_Code_Exchange_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public List<Exchange_Goods> exchangeGoods = new List<Exchange_Goods>();

		[ProtoContract]
		public class Exchange_Goods
		{
			[ProtoMember(1)]
			public int goodsId;
			[ProtoMember(2)]
			public int goodsNum;
		}
	}
}
