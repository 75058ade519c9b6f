using System.IO;

// One message: its opcode and its protobuf object.
public class Packet
{
	public PacketOpcode m_packetType;
	public object m_object;

	public Packet(PacketOpcode type, object obj)
	{
		m_packetType = type;
		m_object = obj;
	}

	// The packet of a received body, or null for an opcode the client does not read.
	public static Packet Parse(PacketOpcode type, MemoryStream ms)
	{
		object o = NetReceiver.GetReceiverData(ms, type);
		return o == null ? null : new Packet(type, o);
	}
}
