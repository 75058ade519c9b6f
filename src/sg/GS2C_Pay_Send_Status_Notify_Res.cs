using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Pay_Send_Status_Notify_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public string orderId;
		[ProtoMember(3)]
		public int payStatus;
		[ProtoMember(4)]
		public int goodRegId;
		[ProtoMember(5)]
		public int rechargeTimes;
		[ProtoMember(6)]
		public int rechargeTotalTimes;

		public enum PayStatus { WAIT = 0, SUCCEED = 1, FAIL = 2 }
	}
}
