using System.IO;
using sg;

// Builds the game's requests and hands them to the game server's connection.
public class NetSender : Singleton<NetSender>
{
	public static bool GetSendData(MemoryStream ms, Packet pak)
	{
		try
		{
			if (pak.m_object != null)
			{
				ProtoBuf.Serializer.NonGeneric.Serialize(ms, pak.m_object);
			}
			return true;
		}
		catch (System.Exception e)
		{
			MWDebug.LogError(e.ToString());
			return false;
		}
	}

	public void SendGetPayIsBuy()
	{
		Send(PacketOpcode.C2GS_PAY_IS_BUY_REQ, null);
	}

	public void RequestGetScordList()
	{
		Send(PacketOpcode.C2GS_OSS_GET_BUCKET_REQ, null);
	}

	public void Get_Player_Pay_Info_Req()
	{
		Send(PacketOpcode.C2GS_Get_Player_Pay_Info_Req, null);
	}

	public void GetMailList(int start, int end)
	{
		C2GS_Mail_List_Req req = new C2GS_Mail_List_Req();
		req.start = start;
		req.end = end;
		Send(PacketOpcode.C2GS_Mail_List_Req, req);
	}

	private static void Send(PacketOpcode opcode, object req)
	{
		Globals.Instance.MGSNetManager.Send(new Packet(opcode, req));
	}
}
