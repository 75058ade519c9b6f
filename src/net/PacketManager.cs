using System;
using System.Collections.Generic;
using System.Reflection;
using sg;

// Hands each received packet to the NetReceiver method marked with its opcode. In sequence mode the answers wait for
// Update, and the requests not yet answered are kept to be sent again after a reconnect.
public class PacketManager : Singleton<PacketManager>
{
	// Requests that show the net-wait radar until their answer comes.
	public static int[] ShowHideRadarOpcode = new int[]
	{
		(int)PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ,
		(int)PacketOpcode.PAY_ADD_ORDER_REQ,
		(int)PacketOpcode.C2GS_Redeem_CODE_Exchange_REQ,
		(int)PacketOpcode.C2GS_Mail_Get_Item_Req,
	};

	private Dictionary<PacketOpcode, HandlePacketDelegate> handlers_ = new Dictionary<PacketOpcode, HandlePacketDelegate>();
	private List<Packet> requestQueue_ = new List<Packet>();
	private Queue<Packet> receiveQueue_ = new Queue<Packet>();

	public PacketManager()
	{
		foreach (MethodInfo m in typeof(NetReceiver).GetMethods())
		{
			PacketHandler h = m.GetCustomAttribute<PacketHandler>();
			if (h != null)
			{
				handlers_[h.Opcode] = (HandlePacketDelegate)Delegate.CreateDelegate(typeof(HandlePacketDelegate), NetReceiver.Instance, m);
			}
		}
	}

	public void HandlePacket(Packet pak)
	{
		Globals.Instance.MGSNetManager.HideNetWait((int)pak.m_packetType);
		HandlePacketDelegate handler;
		if (handlers_.TryGetValue(pak.m_packetType, out handler))
		{
			handler(pak);
		}
	}

	public void RequestPacket(Packet pak)
	{
		requestQueue_.Add(pak);
	}

	public void ReceivePacket(Packet pak)
	{
		int i = requestQueue_.FindIndex(p => p.m_packetType == pak.m_packetType);
		if (i >= 0)
		{
			requestQueue_.RemoveAt(i);
		}
		receiveQueue_.Enqueue(pak);
	}

	public void Update()
	{
		while (receiveQueue_.Count > 0)
		{
			HandlePacket(receiveQueue_.Dequeue());
		}
	}

	public void SendCacheRequestQueue()
	{
		foreach (Packet p in requestQueue_)
		{
			Globals.Instance.MGSNetManager.SendPacket(p);
		}
	}
}
