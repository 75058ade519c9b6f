using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class Mail_Proto
	{
		[ProtoMember(1)]
		public long mailId;
		[ProtoMember(2)]
		public int mailType;
		[ProtoMember(3)]
		public string title;
		[ProtoMember(4)]
		public int admiralAvatar;
		[ProtoMember(5)]
		public string context;
		[ProtoMember(6)]
		public long sendtime;
		[ProtoMember(7)]
		public bool isHaveItem;
		[ProtoMember(8)]
		public bool isRead;
		[ProtoMember(9)]
		public List<RewardItem> items = new List<RewardItem>();
	}
}
