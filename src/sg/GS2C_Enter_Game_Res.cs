using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Enter_Game_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public bool isFirst;
		[ProtoMember(3)]
		public Player_Role playerRole;
	}
}
