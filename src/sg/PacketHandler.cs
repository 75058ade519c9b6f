using System;

namespace sg
{
	[AttributeUsage(AttributeTargets.Method)]
	public class PacketHandler : Attribute
	{
		public PacketOpcode Opcode { get; private set; }
		public Type MessageType { get; private set; }

		public PacketHandler(PacketOpcode opcode, Type messageType)
		{
			Opcode = opcode;
			MessageType = messageType;
		}
	}
}
