/*
 * Holds one friend's id, last reported play minutes and state as secure values, and writes or
 * reads them as a string followed by two ints. FriendData keeps these records as its friend
 * history.
 */
namespace system.friend.ui
{
	using java.io;
	using bririlin.unity.util;

	public class FriendPlayTimeData
	{
		public SecureString friendId_;

		public SecureInt minute_ = new SecureInt();

		public SecureInt state_ = new SecureInt();

		public FriendPlayTimeData()
		{
		}

		public FriendPlayTimeData(string friendId, int minute, int state)
		{
			friendId_ = SecureString.ValueOf(friendId);
			minute_ = new SecureInt(minute);
			state_ = new SecureInt(state);
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteString(os, SecureString.ToString(friendId_));
			StreamUtil.WriteInt(os, minute_.Get());
			StreamUtil.WriteInt(os, state_.Get());
		}

		/// <summary>
		/// Reads fields in the same order Serialize writes them; any other order would mix up
		/// minutes and state.
		/// </summary>
		public void Deserialize(InputStream var_is)
		{
			friendId_ = bririlin.unity.util.SecureString.ValueOf(StreamUtil.ReadString(var_is));
			minute_ = new SecureInt(StreamUtil.ReadInt(var_is));
			state_ = new SecureInt(StreamUtil.ReadInt(var_is));
		}
	}
}
