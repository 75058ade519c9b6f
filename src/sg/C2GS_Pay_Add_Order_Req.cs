using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Pay_Add_Order_Req
	{
		[ProtoMember(1)]
		public int goodsId;
		[ProtoMember(2)]
		public string extra;
	}
}
