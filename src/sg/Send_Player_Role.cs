using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class Send_Player_Role
	{
	}
}
