using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class RewardItem
	{
		[ProtoMember(1)]
		public int itemId;
		[ProtoMember(2)]
		public int itemNum;
	}
}
