using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class GS2C_Mail_List_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public int totalMailNum;
		[ProtoMember(3)]
		public List<Mail_Proto> mail = new List<Mail_Proto>();
	}
}
