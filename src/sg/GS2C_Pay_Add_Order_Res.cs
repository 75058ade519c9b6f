using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Pay_Add_Order_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public string orderId;
		[ProtoMember(3)]
		public int goodsId;
		[ProtoMember(4)]
		public string extra;
	}
}
