using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2GS_Create_Role_Req
	{
		[ProtoMember(1)]
		public string name;
	}
}
