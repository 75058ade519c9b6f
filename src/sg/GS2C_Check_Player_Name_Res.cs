using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Check_Player_Name_Res
	{
		[ProtoMember(1)]
		public int errorCode;
	}
}
