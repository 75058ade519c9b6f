using java.io;
using bririlin.unity.io;
using bririlin.unity.util;

namespace system.friend.ui
{

    /// <summary>フレンド。</summary>
    public class Friend
    {
        /// <summary>未申請。</summary>
        public static int STATE_APPLY = 1;
        /// <summary>申請後。</summary>
        public static int STATE_APPLY_WAIT = 2;
        /// <summary>承認後。</summary>
        public static int STATE_FRIEND = 3;

        /// <summary>フレンドのＩＤ。</summary>
        public SecureString friendId_;
        /// <summary>フレンドの名前。</summary>
        public SecureString name_;
        /// <summary>申請状態。</summary>
        public SecureInt state_ = new SecureInt();
        public SecureInt minute_ = new SecureInt();
        /// <summary>更新された日。</summary>
        public SecureInt updated_ = new SecureInt();

        /// <summary>
        /// Provides the defaults for any column missing from the text form: no id, an empty name,
        /// STATE_APPLY and zeros.
        /// </summary>
        public Friend()
        {
            friendId_ = null;
            name_ = SecureString.ValueOf(string.Empty);
            state_ = new SecureInt(STATE_APPLY);
            minute_ = new SecureInt(0);
            updated_ = new SecureInt(0);
        }

        public Friend(string friendId, string name, int state, int minute, int updated)
        {
            friendId_ = SecureString.ValueOf(friendId);
            name_ = SecureString.ValueOf(name);
            state_ = new SecureInt(state);
            minute_ = new SecureInt(minute);
            updated_ = new SecureInt(updated);
            if (!name_.EndsWith("\u0008"))
                name_ = SecureString.ValueOf(name_.ToString() + "\u0008");
        }

        /// <summary>
        /// Turns the bytes into a string and parses them with the pipe-separated text constructor.
        /// </summary>
        public Friend(byte[] src) : this(java.lang.JString.New(src))
        {
        }

        public Friend(string src)
        : this()
        {
            // Columns are id, URL-encoded name, state, minute and updated. Missing trailing
            // columns keep the defaults, so "a1|n|3" gives state 3, minute 0 and updated 0.
            // int.Parse throws on a non-numeric numeric column.
            string[] col = bririlin.unity.util.StringUtil.Split(src, "|");
            if (0 < col.Length)
                friendId_ = new SecureString(col[0]);
            if (1 < col.Length)
                name_ = new SecureString(java.net.URLDecoder.Decode(col[1]));
            if (2 < col.Length)
                state_ = new SecureInt(int.Parse(col[2]));
            if (3 < col.Length)
                minute_ = new SecureInt(int.Parse(col[3]));
            if (4 < col.Length)
                updated_ = new SecureInt(int.Parse(col[4]));
            if (!name_.EndsWith("\u0008"))
                name_ = new SecureString(name_.ToString() + "\u0008");
        }

        /// <summary>
        /// Writes id, state, minute, updated and name in that order, and Deserialize must read them
        /// back in the same order.
        /// </summary>
        public void Serialize(OutputStream os)
        {
            bririlin.unity.util.StreamUtil.WriteString(os, SecureString.ToString(friendId_));
            bririlin.unity.util.StreamUtil.WriteInt(os, state_.Get());
            bririlin.unity.util.StreamUtil.WriteInt(os, minute_.Get());
            bririlin.unity.util.StreamUtil.WriteInt(os, updated_.Get());
            bririlin.unity.util.StreamUtil.WriteString(os, SecureString.ToString(name_));
        }

        /// <summary>
        /// Replaces every field and adds no marker, so the name stays exactly as it was serialized.
        /// </summary>
        public void Deserialize(InputStream var_is)
        {
            friendId_ = new SecureString(bririlin.unity.util.StreamUtil.ReadString(var_is));
            state_ = new SecureInt(bririlin.unity.util.StreamUtil.ReadInt(var_is));
            minute_ = new SecureInt(bririlin.unity.util.StreamUtil.ReadInt(var_is));
            updated_ = new SecureInt(bririlin.unity.util.StreamUtil.ReadInt(var_is));
            name_ = new SecureString(bririlin.unity.util.StreamUtil.ReadString(var_is));
        }
    }
}
