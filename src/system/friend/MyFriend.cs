/*
 * Provides the app's friend settings as a singleton subclass of FriendData, fixing a 10-friend
 * limit and bonus values and building invitation subjects and message templates in Japanese or
 * translated English. The text properties store raw templates and fill them on each read with the
 * platform name, the friend ID and a store link.
 */
using java.io;
using java.util;
using bririlin.unity.io;
using bririlin.unity.ui;
using system.friend.ui;

namespace system.friend
{

    /// <summary>フレンドデータ。</summary>
    public class MyFriend : FriendData
    {
        /// <summary>
        /// Raw templates written by the constructor through the property setters; the getters never
        /// change them.
        /// </summary>
        private string introApplySubject_;
        private string introSubject_;
        private string introApplyBody_;
        private string introBody_;

        internal MyFriend()
        {
        	FRIEND_MAX = 10;
			if (bririlin.unity.util.Language.Japanese()) {
	            // Both subjects share one string; the bodies carry markers <0>, <1> and <2> for
	            // the tab-joined values that the getters supply.
	            string result = "フレンド申請 " + cfg.MyConfig.APPLICATION_NAME;
	            INTRODUCTION_SUBJECT = result;
	            INTRODUCTION_APPLY_SUBJECT = result;
	            INTRODUCTION_APPLY_TEXT = cfg.MyConfig.APPLICATION_NAME + "for <0>で\nフレンド申請したよ!\n承認してね。";
	            INTRODUCTION_TEXT = cfg.MyConfig.APPLICATION_NAME + "for <0>をインストールして\nフレンドで\nID：「<1>」\nを探してね。\n\nDLはこっちだよ\n<2>";
			} else {
	            string result = BririlinText.LT("Friend Request (Dream House Days)");
	            INTRODUCTION_SUBJECT = result;
	            INTRODUCTION_APPLY_SUBJECT = result;
	            INTRODUCTION_APPLY_TEXT = BririlinText.LT("I'd like to be friends in Dream House Days for Android. Please approve my request!");
	            // The translated text marks the ID as <0>, but the getters put the friend ID
	            // second, so it becomes <1>. The link is appended directly instead of through a
	            // marker.
	            INTRODUCTION_TEXT = BririlinText.LT("Try Dream House Days for Android and search for the ID \"<0>\" to find me.<br><br>You can download the app here:<br>").Replace("<0>", "<1>") + "http://friend-portal.example/friend/?gm=" + bririlin.common.cfg.Config.PID + "&dl=store";
			}
            PLAY_BONUS_INTERVAL_MINUTE = 0;
            PLAY_BONUS_MAX = 0;
            PLAY_NEW_FRIEND_BONUS = 7;
        }
        
        /// <summary>
        /// Does nothing with the value, in line with the zero bonus settings above.
        /// </summary>
        public override void PlayBonus(int value) {}

        /// <summary>シングルトンなるインスタンスを取得。</summary>
        public static MyFriend GetInstance()
        {
            if(instance_ == null) {
                instance_ = new MyFriend();
            }
            // The cast throws if the shared base field already holds a different FriendData
            // subclass.
            return (MyFriend)instance_;
        }

        public override Vector CgiGetFriendList()
        {
        	return base.CgiGetFriendList();
        }

        public string INTRODUCTION_APPLY_SUBJECT
        {
            get { return introApplySubject_; }
            set { introApplySubject_ = value; }
        }
        public string INTRODUCTION_SUBJECT
        {
            get { return introSubject_; }
            set { introSubject_ = value; }
        }

        public string INTRODUCTION_APPLY_TEXT
        {
            // An APPLI_TYPE of 2 gives "Android"; any other value gives "IPhone".
            get { return bririlin.unity.util.StringUtil.Replace(introApplyBody_, (bririlin.common.cfg.Config.APPLI_TYPE != 2 ? "IPhone" : "Android") + "\t" + GetFriendID() + "\t" + "market://details?id=" + IApplication.GetCurrentApp().GetPackageName()); }
            set { introApplyBody_ = value; }
        }

        public string INTRODUCTION_TEXT
        {
            get { return bririlin.unity.util.StringUtil.Replace(introBody_, (bririlin.common.cfg.Config.APPLI_TYPE != 2 ? "IPhone" : "Android") + "\t" + GetFriendID() + "\t" + "https://play.google.com/store/apps/details?id=" + IApplication.GetCurrentApp().GetPackageName()); }
            set { introBody_ = value; }
        }
    }
}
