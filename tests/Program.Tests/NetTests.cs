using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using sg;
using UnityEngine;
using Xunit;
using PacketServer = GameServer.PacketServer;

namespace Program.Tests
{
	// The game has one connection (Globals' net manager): these run one after another, each from a closed connection.
	public class NetTests
	{
		static GSNetManager Net()
		{
			GSNetManager net = Globals.Instance.MGSNetManager;
			net.enabled = false;
			net.Disconnect();
			Globals.Instance.Is_NextFlagRestart = false;
			return net;
		}

		// Runs the player loop's part of the connection until the condition holds.
		static void Pump(GSNetManager net, Func<bool> until)
		{
			Stopwatch w = Stopwatch.StartNew();
			while (!until())
			{
				Assert.True(w.ElapsedMilliseconds < 10000, "timed out");
				MonoBehaviour.StepCoroutines();
				net.FixedUpdate();
				Time.Advance();
				Thread.Sleep(2);
			}
		}

		static byte[] Receive(Socket s, int size)
		{
			byte[] b = new byte[size];
			for (int pos = 0; pos < size; )
			{
				pos += s.Receive(b, pos, size - pos, SocketFlags.None);
			}
			return b;
		}

		[Fact]
		public void HeaderEncryptedByOneSideIsDecryptedByTheOther()
		{
			byte[] key = { 1, 2, 3, 4, 5 };
			Cryptography.PacketCrypt client = new Cryptography.PacketCrypt(key, false), server = new Cryptography.PacketCrypt(key, true);
			byte[] header = { 6, 0, 0, 0, 42, 1 };
			for (int round = 0; round < 2; round++)	// the ARC4 streams go on from one header to the next
			{
				byte[] data = (byte[])header.Clone();
				client.Encrypt(data, 0, data.Length);
				Assert.NotEqual(header, data);
				server.Decrypt(data, 0, data.Length);
				Assert.Equal(header, data);
			}
		}

		[Fact]
		public void PacketIsFramedAndParsedBack()
		{
			TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
			peer.Start();
			GSNetManager net = Net();
			net.BeginConnect("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port);
			Pump(net, () => net.Connected);
			using (Socket s = peer.AcceptSocket())
			{
				net.Send(new Packet(PacketOpcode.C2GS_Mail_List_Req, new C2GS_Mail_List_Req { start = 30, end = 60 }));
				Pump(net, () => s.Available >= 6);
				byte[] head = Receive(s, 6);
				Assert.Equal((int)PacketOpcode.C2GS_Mail_List_Req, head[4] | head[5] << 8);
				int size = head[0] | head[1] << 8 | head[2] << 16 | head[3] << 24;
				C2GS_Mail_List_Req req = ProtoBuf.Serializer.Deserialize<C2GS_Mail_List_Req>(new MemoryStream(Receive(s, size - 6)));
				Assert.Equal(60, req.end);

				MemoryStream body = new MemoryStream();
				ProtoBuf.Serializer.Serialize(body, new GS2C_Mail_Get_New_Num_Res { errorCode = (int)ErrorCode.SUCCESS, newMailNum = 3 });
				s.Send(TypeConvertUtil.intToBytes((int)body.Length + 6, true));
				s.Send(TypeConvertUtil.shortToBytes((short)PacketOpcode.C2GS_Mail_Get_New_Num_Req, true));
				s.Send(body.ToArray());
				Pump(net, () => Globals.Instance.MMailManager.NewMailCount == 3);
			}
			net.Disconnect();
			peer.Stop();
		}

		[Fact]
		public void SentMailIsListed()
		{
			PacketServer server = new PacketServer(0);
			server.Start();
			GSNetManager net = Net();
			MailManager mails = Globals.Instance.MMailManager;
			mails.NewMailCount = 0;
			GameDefines.LOGIN_SERVER = "127.0.0.1:" + server.Port;
			GameDefines.loginFinish = false;
			ThirdPartyPlatform.iBuyGameNextPlayer = 1;
			try
			{
				net.ConnectLoginServer();
				Pump(net, () => GameDefines.loginFinish);
				net.Send(new Packet(PacketOpcode.C2GS_CREATE_ROLE_REQ, new C2GS_Create_Role_Req { name = "mailer" }));
				Pump(net, () => Globals.Instance.MGameDataManager.MActorData.BasicData.Name == "mailer");
				net.Send(new Packet(PacketOpcode.C2GS_Mail_Send_Req, new C2GS_Mail_Send_Req { receiverName = "mailer", title = "hello", context = "see you" }));
				Pump(net, () => mails.NewMailCount == 1);
				mails.ClearBoxMail();
				NetSender.Instance.GetMailList(0, 30);
				Pump(net, () => mails.InBoxMailList.Count == 2);
				Assert.Equal("see you", mails.InBoxMailList[0].Text);
			}
			finally
			{
				ThirdPartyPlatform.iBuyGameNextPlayer = 0;
				net.Disconnect();
				server.Stop();
			}
		}

		[Fact]
		public void ReconnectWithUnknownSessionIsRefused()
		{
			PacketServer server = new PacketServer(0);
			server.Start();
			GSNetManager net = Net();
			net.BeginConnect("127.0.0.1", server.Port);
			Pump(net, () => net.Connected);
			net.Send(new Packet(PacketOpcode.C2GS_RECONNECT_REQ, new C2GS_Reconnection_Req { account = "nobody", sessionKey = new byte[20] }));
			Pump(net, () => Globals.Instance.Is_NextFlagRestart);
			net.Disconnect();
			server.Stop();
			Globals.Instance.Is_NextFlagRestart = false;
		}
	}
}
