using System.Security.Cryptography;
using System.Text;

namespace Cryptography
{
	// Crypt of the packet headers once a player has entered the game server: an ARC4 stream each way, keyed by an
	// HMAC-SHA1 of the session key the login server gave, its first 1024 bytes dropped.
	public class PacketCrypt
	{
		private static readonly byte[] CLIENT_SEED = { 0xC2, 0xB3, 0x72, 0x3C, 0xC6, 0xAE, 0xD9, 0xB5, 0x34, 0x3C, 0x53, 0xEE, 0x2F, 0x43, 0x67, 0xCE };
		private static readonly byte[] SERVER_SEED = { 0xCC, 0x98, 0xAE, 0x04, 0xE8, 0x97, 0xEA, 0xCA, 0x12, 0xDD, 0xC0, 0x93, 0x42, 0x91, 0x53, 0x57 };
		private const int DROP = 1024;

		private ARC4 encrypt_;
		private ARC4 decrypt_;

		public PacketCrypt(byte[] sessionKey, bool isServer)
		{
			encrypt_ = NewStream(isServer ? SERVER_SEED : CLIENT_SEED, sessionKey);
			decrypt_ = NewStream(isServer ? CLIENT_SEED : SERVER_SEED, sessionKey);
		}

		private static ARC4 NewStream(byte[] seed, byte[] sessionKey)
		{
			ARC4 a = new ARC4(HMACSHA1.HashData(seed, sessionKey));
			a.Process(new byte[DROP], 0, DROP);
			return a;
		}

		public void Encrypt(byte[] data, int start, int count)
		{
			encrypt_.Process(data, start, count);
		}

		public void Decrypt(byte[] data, int start, int count)
		{
			decrypt_.Process(data, start, count);
		}

		// What the client proves the login challenge with: SHA-256 of its platform session and the challenge.
		public static byte[] LoginProof(string session, byte[] challenge)
		{
			byte[] s = Encoding.UTF8.GetBytes(session);
			byte[] all = new byte[s.Length + challenge.Length];
			s.CopyTo(all, 0);
			challenge.CopyTo(all, s.Length);
			return SHA256.HashData(all);
		}
	}
}
