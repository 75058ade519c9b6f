using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Mail_Get_New_Num_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public int newMailNum;
	}
}
