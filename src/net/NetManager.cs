/*
 * Runs a TCP client connection inside a Unity component, and FixedUpdate drives it each fixed
 * frame. BeginConnect, or the reconnect timer, starts DoConnect, which runs StartConnect; that
 * method opens the socket asynchronously and polls for up to ten seconds. When the connection
 * succeeds, StartConnect builds the send and receive enumerators, and FixedUpdate steps them by
 * hand while the state is Connected. Send only queues packets; the send enumerator frames each one
 * behind a six-byte header (length, then opcode) and passes it through the subclass's OnEncrypt.
 * The receive enumerator reads headers, calls OnDecrypt, parses bodies, and hands each packet to
 * OnPacket and to any callback registered for its opcode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// 网络连接管理类
/// 负责创建连接，接收和发送网包
/// </summary>
public abstract class NetManager : MonoBehaviour
{
    public enum ConnectionState { NotConnect = 0, Connecting, Connected, ConnectFailed };
    public delegate void NetDelegate(ConnectionState state);
    public delegate void RevCallBack();
    
    /// <summary>
    /// Seconds that FixedUpdate lets accumulate in reconnectInterval, while neither connected nor
    /// connecting, before it calls ReconnectServer.
    /// </summary>
    public static readonly float RECONNECT_INTERVAL = 3f;
    /// <summary>
    /// Upper bound in bytes (102400) on a received body length; any larger or non-positive length
    /// ends the receive loop.
    /// </summary>
    public static readonly int MAX_PACKET_SIZE = 1024 * 100;

    /// <summary>
    /// Keyed by opcode as an int, with one callback per opcode; a later Send for the same opcode
    /// replaces it. Entries stay after they fire, since no code here removes them.
    /// </summary>
    public Dictionary<int, RevCallBack> revCallBackDic = new Dictionary<int, RevCallBack>();

    /// <summary>
    /// Session Key
    /// </summary>
    public byte[] sessionKey { get; set; }

    /////////////////////////////////////////////////////////////
    // Protected Properties
    protected int reconnectCount = 0;     // The count of reconnect
    /// <summary>
    /// Seconds accumulated by FixedUpdate while disconnected; reset to zero each time it reaches
    /// RECONNECT_INTERVAL and a reconnect starts.
    /// </summary>
    protected float reconnectInterval = 0f;  // Time in next reconnect
    protected ConnectionState m_state = ConnectionState.NotConnect;
    /// <summary>
    /// FixedUpdate advances these with MoveNext directly, not through StartCoroutine, so any
    /// yielded value, WaitForSeconds included, only ends the current step; the next step runs on
    /// the next FixedUpdate.
    /// </summary>
    protected IEnumerator m_sendCoroutine = null;
    protected IEnumerator m_recvCoroutine = null;
    protected string serverHost = string.Empty;
    protected int serverPort = 0;
    /// <summary>
    /// When true, received packets go through PacketManager.ReceivePacket, sent packets are
    /// registered with RequestPacket, and PacketManager.Update runs every fixed frame; otherwise
    /// packets go straight to HandlePacket.
    /// </summary>
    protected bool m_sequencePacket = false;
    /// <summary>
    /// Seconds spent on the current connect attempt; StartConnect gives up once it reaches 10.
    /// </summary>
    private float m_connectingTime = 0f;
    /// <summary>
    /// Set by BeginConnect and invoked after every attempt, reconnects included, until one attempt
    /// succeeds.
    /// </summary>
    protected NetDelegate m_connectDoneDelegate = null;
    protected Cryptography.PacketCrypt packetCrypt = null;
    [HideInInspector]
    public bool isEncryptProtol = false;

    ////////////////////////////////////////////////////////////
    // Private Properties
    private Socket m_socket = null;
    private bool ShowUI = false;
    private bool once = true;
    /// <summary>
    /// First in, first out, except that SendPacket puts reconnect requests at the front.
    /// </summary>
    private List<Packet> m_pendingSendQueue = new List<Packet>();
    /// <summary>
    /// Used only by StartReceive; StartReceiveIE declares locals with the same names, so the two
    /// paths do not share header state.
    /// </summary>
    private byte[] header = new byte[6];
    private int[] headInt = new int[4];
    private int tProcessedPacket = 0;
    /// <summary>
    /// Reused by StartSend across calls, and created on its first use.
    /// </summary>
    private MemoryStream ms = null;
    
    //////////////////////////////////////////////////////////////
    // MonoBehavior
    void OnDestroy()
    {
        // Closes the socket and resets state when the component is destroyed, so the connection
        // does not outlive the object.
        Disconnect();
    }

    public virtual void FixedUpdate()
    {
        // Data to send and receive
        if (!IsValidate())
        {
            // With no socket object nothing runs here, the reconnect timer included, until
            // StartConnect or Connect creates one.
            return;
        }

        if (m_state == ConnectionState.Connected)
        {
            try
            {
                // Receive is stepped before send, one step each per fixed frame.
                m_recvCoroutine.MoveNext();
                m_sendCoroutine.MoveNext();
                if(m_sequencePacket)
                {
                    PacketManager.Instance.Update();
                }
            }
            catch (Exception e)
            {
                // Any exception from stepping, such as a socket error, lands here. The socket is
                // left open, but the state change moves the next frames onto the reconnect timer,
                // and ReconnectServer's Disconnect then closes it.
                Globals.Instance.MGSNetManager.ShowNetWait(4096);
                MWDebug.LogError(e.ToString());
                m_state = ConnectionState.NotConnect;
                Debug.Log("ConnectionState.NotConnect" + m_state);
            }
        }
        else if (m_state != ConnectionState.Connecting)
        {
            // Reached for NotConnect and ConnectFailed. With the 3-second interval and a
            // 0.02-second fixed step, about 150 frames pass between attempts.
            reconnectInterval += Time.deltaTime;
            if (reconnectInterval >= RECONNECT_INTERVAL)
            {
                reconnectInterval = 0f;
                ReconnectServer();
            }
        }

    }

    /// <summary>
    /// Subclasses can override this; the base routes the packet by m_sequencePacket.
    /// </summary>
    protected virtual void OnPacket(Packet pak)
    {
        Debug.Log("Receive Packet: " + pak.m_packetType);
        if (m_sequencePacket)
        {
            PacketManager.Instance.ReceivePacket(pak);
        }
        else
        {
            PacketManager.Instance.HandlePacket(pak);
        }
    }

    /// <summary>
    /// 编码成0未连接 1连接中 2已连接 3连接失败
    /// </summary>
    public ConnectionState State
    {
        get
        {
            return m_state;
        }
    }
    /// <summary>
    /// 连接状态
    /// </summary>
    public bool Connected
    {
        get { return m_state == ConnectionState.Connected; }
    }

    /// <summary>
    /// Setting Connecting before StartConnect's first step stops FixedUpdate's reconnect timer at
    /// once, so an attempt in progress is not restarted.
    /// </summary>
    protected System.Collections.IEnumerator DoConnect(NetDelegate _dele = null)
    {
        m_connectingTime = 0;
        m_state = ConnectionState.Connecting;
        StartCoroutine(StartConnect(serverHost, serverPort, _dele));
        yield return 0;
    }
    /// <summary>
    /// Host, port and delegate are always stored, but a connect starts only from NotConnect. In any
    /// other state the stored values wait for the next ReconnectServer.
    /// </summary>
    public void BeginConnect(string host, int port, NetDelegate dele = null)
    {
        serverHost = host;
        serverPort = port;
        m_connectDoneDelegate = dele;
        if (m_state == ConnectionState.NotConnect)
        {
            StartCoroutine(DoConnect((state) =>
            {
                ConnectedDoneProc(state);
            }));
        }
    }

    /// <summary>
    /// Disconnect first closes the old socket and clears encryption state. The delegate then runs
    /// the subclass hook before the caller's done delegate.
    /// </summary>
    protected virtual void ReconnectServer()
    {
        // Close first
        Disconnect();

        Debug.Log("[Reconnect:]Request reconnect the server: " + serverHost + " port: " + serverPort);
        StartCoroutine(DoConnect((state) =>
        {
            ReconnectDoneProc(state);
            ConnectedDoneProc(state);
        }));
    }

    /// <summary>
    /// The delegate stays registered after failed attempts, so every retry reports again. It is
    /// cleared on the first success, so later reconnects no longer call it.
    /// </summary>
    private void ConnectedDoneProc(ConnectionState state)
    {
        Debug.Log("do ConnectedDoneProc");
        if (m_connectDoneDelegate != null)
        {
            Debug.Log("do connect done delegate before" + state);
            m_connectDoneDelegate(state);
            Debug.Log("do connect done delegate" + state);
            if (state == ConnectionState.Connected)
            {
                m_connectDoneDelegate = null;
            }
        }
    }

    /// <summary>
    /// Empty hook that subclasses can override; it runs after every reconnect attempt with that
    /// attempt's outcome.
    /// </summary>
    protected virtual void ReconnectDoneProc(ConnectionState state)
    {
    }

    public void Disconnect()
    {
        // Close nulls m_socket, which makes IsValidate false, so FixedUpdate stops everything,
        // including the reconnect timer.
        Close();
        m_state = ConnectionState.NotConnect;
        isEncryptProtol = false;
        packetCrypt = null;
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    public void Send(Packet pak, RevCallBack callBack = null)
    {
        // The packet only joins the queue here; it leaves on a later step of the send enumerator
        // or a call to StartSend.
        SendPacket(pak);
        if (m_sequencePacket)
        {
            PacketManager.Instance.RequestPacket(pak);
        }
        if (callBack != null)
        {
            // Keyed by the outgoing packet's type. The receive path fires it whenever an incoming
            // packet has the same m_packetType.
            revCallBackDic[(int)pak.m_packetType] = callBack;
        }
    }
    public abstract void  OnEncrypt(byte[] data);
    /// <summary>
    /// Called in place on the six header bytes only, before length and opcode are decoded.
    /// </summary>
    public abstract void OnDecrypt(byte[] data);
    /// <summary>
    /// Checked before every header read; returning false skips the read for that pass but still
    /// counts toward the per-frame limit.
    /// </summary>
    public abstract bool BeCanGetNextMessage();
    /// <summary>
    /// 关闭连接
    /// </summary>
    public void Close()
    {
        // Shutdown can throw, for example on a socket that never connected. The catch makes sure
        // m_socket is still set to null.
        try
        {
            if (m_socket != null)
            {
                m_socket.Shutdown(SocketShutdown.Both);
                m_socket.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("m_socket.Shutdown Exception:"+e.Message);
        }
        m_socket = null;
    }

    /// <summary>
    /// 连接完成回调
    /// </summary>
    private void OnEndConnect(IAsyncResult ar)
    {
        // StartConnect ignores this result and polls m_socket.Connected each frame instead; this
        // callback only completes the asynchronous call.
        if (m_socket != null)
        {
            // a failed connect throws here, on a pool thread: .NET ends the process for it where Unity only logs it
            try { m_socket.EndConnect(ar); } catch (SocketException e) { Debug.LogWarning("m_socket.EndConnect Exception:" + e.Message); }
        }
    }

    public void OnAPPBePasued()
    {
        // The socket is not closed. While m_socket is set, FixedUpdate stops stepping the
        // enumerators and the timer calls ReconnectServer after three seconds.
        m_state = ConnectionState.ConnectFailed;
    }
    /// <summary>
    /// 连接服务器
    /// </summary>
    public IEnumerator StartConnect(string host, int port, NetDelegate del)
    {
        m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        if (m_socket == null)
        {
            m_state = ConnectionState.ConnectFailed;
            Debug.LogWarning(" create socket failed");
            yield return 0;
        }
        else
        {
            // NoDelay sends small frames at once instead of batching them; KeepAlive lets the OS
            // probe an idle connection.
            m_socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
            m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            IAsyncResult ar  = null;

            try
            {
                // If BeginConnect throws, the loop below waits the full ten seconds and then
                // reports ConnectFailed.
                ar = m_socket.BeginConnect(host, port, new AsyncCallback(OnEndConnect), null);
            }
            catch (System.Exception e)
            {
                Debug.LogError("m_socket.BeginConnect Exception:" + e.Message);
            }

            m_connectingTime = 0.0f;
            // Counts real frame time, so the timeout is ten seconds whatever the frame rate. A
            // connect that completes on the pool thread is seen on the next frame.
            while(!(m_socket.Connected) && m_connectingTime < 10f)
            {
                m_connectingTime += Time.deltaTime;
                m_state = ConnectionState.Connecting;
                yield return 0;
            }

            if (m_socket != null && m_socket.Connected)
            {
                m_state = ConnectionState.Connected;
                // Fresh enumerators replace those of any earlier socket. m_pendingSendQueue is
                // never cleared, so packets queued while disconnected go out after a reconnect.
                m_sendCoroutine = StartSendIE();
                m_recvCoroutine = StartReceiveIE();
                Globals.Instance.MGSNetManager.HideNetWait(4096);
                Debug.LogWarning(" m_socket Connected sucess");
            }
            else
            {
                Debug.Log(" m_socket Connected failed  " + host);
                m_state = ConnectionState.ConnectFailed;
                ShowUI = true;
            }

            // Runs for both outcomes with the final state, either Connected or ConnectFailed.
            if (del != null)
            {
                Debug.Log(" m_socket Connected sucess and do del  " + host);
                del(m_state);
            }

          }
    }

    public bool Connect(string host,int port)
    {
        // Parse accepts only an IP literal; a host name throws here, before any socket exists.
        IPAddress hostIP = IPAddress.Parse(host);
        IPEndPoint ie = new IPEndPoint(hostIP, port);

        m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        if (m_socket == null)
        {
            m_state = ConnectionState.ConnectFailed;
            Debug.LogWarning(" create socket failed");
            return false;
        }
        else
        {
            // Same options as StartConnect. This path blocks the caller and creates no
            // enumerators, so it pairs with StartSend and StartReceive.
            m_socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
            m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

            try
            {
                m_socket.Connect(ie);
            }
            catch (System.Exception e)
            {
                Debug.LogError("m_socket.BeginConnect Exception:" + e.Message);
            }

            m_state = ConnectionState.Connecting;
            if (m_socket != null && m_socket.Connected)
            {
                m_state = ConnectionState.Connected;
                Globals.Instance.MGSNetManager.HideNetWait(4096);
                Debug.LogWarning(" m_socket Connected sucess");
                return true;
            }
            else
            {
                Debug.LogWarning(" m_socket Connected failed  " + host);
                m_state = ConnectionState.ConnectFailed;
                ShowUI = true;
                return false;
            }
        }
    }

    public IEnumerator StartReceiveIE()
    {
        // Waits because FixedUpdate may step this before a socket has been assigned.
        while (m_socket == null)
        {
            yield return 0;
        }

        byte[] header = new byte[6];
        int[] headInt = new int[4];
        int tProcessedPacket = 0;

        while (true)
        {
            // A 1-microsecond Poll returns true when data is waiting, and also when the peer has
            // closed; ForceReadByte then sees zero-byte reads.
            if ((true == m_socket.Connected) && (true == m_socket.Poll(1, SelectMode.SelectRead)))
            {
                if (BeCanGetNextMessage() && ForceReadByte(header, header.Length))
                {
                    OnDecrypt(header);
                    // Little-endian 31-bit length whose top bit is masked off. The length includes
                    // the six header bytes, so bytes 10 00 00 00 give 16 and a 10-byte body.
                    headInt[0] = (header[0] << 0) & 0x000000FF;
                    headInt[1] = (header[1] << 8) & 0x0000FF00;
                    headInt[2] = (header[2] << 16) & 0x00FF0000;
                    headInt[3] = (header[3] << 24) & 0x7F000000;
                    int size = (headInt[0] | headInt[1] | headInt[2] | headInt[3]) - 6;
                    if (size <= 0 || size > MAX_PACKET_SIZE)
                    {
                        // Break ends the enumerator, so later MoveNext calls read nothing until a
                        // new connect builds a fresh one.
                        Globals.Instance.Is_NextFlagRestart = true;
                        break;
                    }

                    else
                    {
                        // Little-endian opcode; bytes 34 12 give 0x1234.
                        PacketOpcode type = (PacketOpcode)((header[4] << 0) | (header[5] << 8));
                    byte[] bytes = new byte[size];
                    if (ForceReadByte(bytes, size))
                        {
                            // Parse returns null for an opcode it does not know, and that packet
                            // is logged and dropped.
                            Packet p = Packet.Parse(type, new MemoryStream(bytes));
                            if (p != null)
                            {
                                OnPacket(p);
                            // Iterates over a copy of the keys, so a callback can add or replace
                            // entries without breaking the loop.
                            foreach (int key in new List<int>(revCallBackDic.Keys))
                            {
                                if (key == (int)p.m_packetType)
                                {
                                    revCallBackDic[key]();
                                }
                            }
                        }
                            else
                            {
                                Debug.LogError("Unhandler Opcode:0x" + ((int)type).ToString("X4"));
                            }
                        }
                    }
               
                }

                // Each pass with readable data counts, so at most six packets are handled per
                // fixed frame before yielding.
                if (++tProcessedPacket > 5)
                {
                    tProcessedPacket = 0;
                    yield return null;
                }
            }
            else
            {
                // No data waiting: the count resets and the step ends.
                tProcessedPacket = 0;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Single-call form of the receive loop. It handles at most one packet per call, because the
    /// method returns on both branches of the count check.
    /// </summary>
    public void StartReceive()
    {
        if (m_socket == null)
        {
            Debug.LogError("receive message error,socket is null!");
            return;
        }

        if ((true == m_socket.Connected) && (true == m_socket.Poll(1, SelectMode.SelectRead)))
        {
            if (BeCanGetNextMessage() && ForceReadByte(header, header.Length))
            {
                OnDecrypt(header);
                headInt[0] = (header[0] << 0) & 0x000000FF;
                headInt[1] = (header[1] << 8) & 0x0000FF00;
                headInt[2] = (header[2] << 16) & 0x00FF0000;
                headInt[3] = (header[3] << 24) & 0x7F000000;
                int size = (headInt[0] | headInt[1] | headInt[2] | headInt[3]) - 6;
                if (size <= 0 || size > MAX_PACKET_SIZE)
                {
                    Globals.Instance.Is_NextFlagRestart = true;
                    return;
                }
                else
                {
                    PacketOpcode type = (PacketOpcode)((header[4] << 0) | (header[5] << 8));
                    byte[] bytes = new byte[size];
                    if (ForceReadByte(bytes, size))
                    {
                        Packet p = Packet.Parse(type, new MemoryStream(bytes));
                        if (p != null)
                        {
                            OnPacket(p);
                            foreach (int key in new List<int>(revCallBackDic.Keys))
                            {
                                if (key == (int)p.m_packetType)
                                {
                                    revCallBackDic[key]();
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("Unhandler Opcode:0x" + ((int)type).ToString("X4"));
                        }
                    }
                }
            }

            if (++tProcessedPacket > 1)
            {
                tProcessedPacket = 0;
                return;
            }
        }
        else
        {
            tProcessedPacket = 0;
            return;
        }
    }

    /// <summary>
    /// Calls Receive until exactly len bytes have arrived, for example 4 and then 6 for len 10.
    /// count caps it at 1024 calls, because a closed peer returns 0 bytes and makes no progress.
    /// </summary>
    private bool ForceReadByte(byte[] bytes, int len)
    {
        int pos = 0;
        int count = 1024;
            try
            {
                if (len < 0)
                {
                    Debug.LogWarning("ForceReadByte len < 0 Close this socket!");
                    return false;
                }
               
                while ( pos < len && m_socket.Connected && count-- > 0)
                {
                 pos += m_socket.Receive(bytes, pos, len - pos, SocketFlags.None);
                }


                // Only the exhausted cap closes the socket. m_socket is not nulled, so IsValidate
                // stays true.
                if (count <= 0 && pos < len)
                {
                m_socket.Close();
                Debug.LogWarning("ForceReadByte 1024 Close this socket! Current Length need read<" + len + "> has been read<" + pos + ">");


                }
                return pos == len;

            }
            catch
            {
                // Any socket exception counts as a failed read, and the header or body is skipped.
                return false;
            }
}


	/// <summary>
	/// 开始发送信息
	/// </summary>
	public IEnumerator StartSendIE()
    {
        // One buffer is reused for every packet in this enumerator.
        MemoryStream ms = new MemoryStream();

        while (true)
        {
            Debug.Log("sending...");
            // Waits, one frame per step, until connected and the queue holds something.
            while (!Connected || m_pendingSendQueue.Count == 0)
            {
                yield return new WaitForSeconds(0.5f);
            }

            Packet pak = m_pendingSendQueue[0];
            m_pendingSendQueue.RemoveAt(0);

            ms.SetLength(0);
            // A packet that fails to serialize is dropped from the queue.
            if (!NetSender.GetSendData(ms, pak))
            {
                Debug.Log("The Protobuf serializer is error!");
                yield return 0;
                continue;
            }
            // Total frame length is body plus six header bytes, the same total the receive path
            // subtracts 6 from; a 10-byte body gives 16.
            int size = (int)ms.Length;
            size += 6;
            byte[] protobuf = new byte[size];
            byte[] headBytes = TypeConvertUtil.intToBytes(size, true);
            protobuf[0] = headBytes[0];
            protobuf[1] = headBytes[1];
            protobuf[2] = headBytes[2];
            protobuf[3] = headBytes[3];

            short opcode = (short)pak.m_packetType;
            byte[] bytes = TypeConvertUtil.shortToBytes(opcode, true);
            protobuf[4] = bytes[0];
            protobuf[5] = bytes[1];
            // Runs while bytes 6 onward are still zero. The body copied in below overwrites that
            // range, so only the six header bytes leave in the form OnEncrypt gives them.
            OnEncrypt(protobuf);

            if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
            {
            Debug.Log("[NetManager]: Prepare send the login packet 3");
            }

            ms.Position = 0;
            ms.Read(protobuf, 6, (int)ms.Length);
            if (protobuf != null)
            {
                m_socket.Send(protobuf);
            }
            else
            {
            Debug.LogError("[NetManager]: protobuf is Error ");
            }
            if (pak.m_packetType == PacketOpcode.C2GS_RECONNECT_REQ)
            {
                // This is the only point after a send where the loop stops. Without it, one step
                // sends every queued packet; a reconnect request ends the step.
                yield return new WaitForSeconds(1.5f);
            }
        }
    }

	/// <summary>
	/// Sends at most one queued packet per call and shares the ms field with later calls.
	/// </summary>
	public void StartSend()
	{
		if (ms == null)
			ms = new MemoryStream();

		if (m_pendingSendQueue.Count == 0)
		{
			return;
		}

		if (!Connected)
		{
			return;
		}

		Packet pak = m_pendingSendQueue[0];
		m_pendingSendQueue.RemoveAt(0);

		ms.Position = 0;
		ms.SetLength(0);
		if (!NetSender.GetSendData(ms, pak))
		{
			Debug.Log("The Protobuf serializer is error!");
			return;
		}
		int size = (int)ms.Length;
		size += 6;
		byte[] protobuf = new byte[size];
		byte[] headBytes = TypeConvertUtil.intToBytes(size, true);
		protobuf[0] = headBytes[0];
		protobuf[1] = headBytes[1];
		protobuf[2] = headBytes[2];
		protobuf[3] = headBytes[3];

		short opcode = (short)pak.m_packetType;
		byte[] bytes = TypeConvertUtil.shortToBytes(opcode, true);
		protobuf[4] = bytes[0];
		protobuf[5] = bytes[1];

        if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
        {
            Debug.LogWarning("[NetManager]: Prepare send the login packet 2");
        }

        // As in StartSendIE, only the header bytes keep OnEncrypt's changes, since the body is
        // copied in afterwards.
        OnEncrypt(protobuf);
        if (pak.m_packetType == PacketOpcode.C2GS_LOGIN_GAME_SERVER_REQ)
        {
            Debug.LogWarning("[NetManager]: Prepare send the login packet 3");
        }

        ms.Position = 0;
		ms.Read(protobuf, 6, (int)ms.Length);
		m_socket.Send(protobuf);
	}

    /// <summary>
    /// 发送网络包
    /// </summary>
    public void SendPacket(Packet pak)
    {
        // Opcodes listed in ShowHideRadarOpcode show the wait indicator, keyed by that opcode.
        if (Array.IndexOf<int>(PacketManager.ShowHideRadarOpcode, (int)pak.m_packetType) != -1)
        {
            Globals.Instance.MGSNetManager.ShowNetWait((int)pak.m_packetType);
        }

        // Reconnect request must insert into the pending send queue first that we can receive quickly
        if (pak.m_packetType == PacketOpcode.C2GS_RECONNECT_REQ)
        {
            // Two reconnect requests queued in a row go out newest first.
            m_pendingSendQueue.Insert(0, pak);
        }
        else
        {
            Debug.Log("sendmsg add " + m_pendingSendQueue.Count);
            m_pendingSendQueue.Add(pak);
        }
    }

    public bool IsValidate()
    {
        // True only while a socket object exists, whether or not it is connected.
        return (m_socket == null) ? false : true;
    }
}
