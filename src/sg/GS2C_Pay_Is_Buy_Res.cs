using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Pay_Is_Buy_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public bool isBuy;
		[ProtoMember(3)]
		public bool isDiscount;
		[ProtoMember(4)]
		public int discountPrice;
	}
}
