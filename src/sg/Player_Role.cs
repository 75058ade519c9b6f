using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class Player_Role
	{
		[ProtoMember(1)]
		public long playerId;
		[ProtoMember(2)]
		public int portId;
		[ProtoMember(3)]
		public string name;
		[ProtoMember(4)]
		public int level;
	}
}
