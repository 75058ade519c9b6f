/// <summary>
/// Callback delegate that takes one Packet to handle.
/// </summary>
public delegate void HandlePacketDelegate(Packet p);
