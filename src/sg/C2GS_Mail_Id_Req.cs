using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Mail_Id_Req
	{
		[ProtoMember(1)]
		public long mailId;
	}
}
