using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class C2LS_Channel_And_Version_Req
	{
		[ProtoMember(1)]
		public string channel;
		[ProtoMember(2)]
		public string version;
	}
}
