using System.Collections.Generic;
using ProtoBuf;

namespace sg
{
	[ProtoContract]
	public class LS2C_Login_Game_Notify_Res
	{
		[ProtoMember(1)]
		public int errorCode;
		[ProtoMember(2)]
		public List<Bulletin> bulletins = new List<Bulletin>();

		[ProtoContract]
		public class Bulletin
		{
			[ProtoMember(1)]
			public string title;
			[ProtoMember(2)]
			public string content;
			[ProtoMember(3)]
			public string linkUrl;
			[ProtoMember(4)]
			public int linkModelId;
		}
	}
}
