/*
 * A ranking screen form that tracks a screen state, sets soft-key labels for it, stores menu
 * selections reported through touch values, and fetches a URL on a background thread. Connect
 * stores the URL, blanks the soft labels and starts a JThread that calls Run on this object. Run
 * stores the response bytes in recv_, then sets connected_ to true and clears th_ whether or not
 * the fetch succeeded. Code that waits for the fetch therefore polls connected_ and must also cope
 * with recv_ not having been filled.
 */
#pragma warning disable 109

namespace form
{

    using cfg = bririlin.common.cfg.Config;
    using Graphics = bririlin.unity.ui.Graphics;
    using BririlinBase = bririlin.unity.system.BririlinBase;
    using Log = bririlin.unity.util.Log;

    using JThread = java.lang.JThread;
    using JRunnable = java.lang.JRunnable;

    using Exception = System.Exception;

    public class RankForm : MyFormBase, JRunnable
    {

        // 処理数.
        private int frame_ = 0;
        private int page_ = 0;

        // 状態.
        private int state_ = 0;
        // STATE: TOP.
        private static int STATE_TOP = 0;
        // STATE: ランキングメニュー.
        private static int STATE_RANK_MENU = 1;
        // STATE: ランキング表示.
        private static int STATE_RANK = 2;
        // STATE: 自分のランキング.
        private static int STATE_MY_RANK = 3;

        // ソフトラベルのテーブル.
        private static int[][] softLabels_ = new int[][]{
            new int[]{ 0, 3 }, // STATE_TOP
            new int[]{ 0, 3 }, // STATE_RANK_MENU
            new int[]{ 9, 3 }, // STATE_RANK
            new int[]{ 0, 3 } // STATE_MY_RANK
        };

        // [top]メニュー選択.
        private int topMenuSelect_ = 0;
        // TOPメニュー.
        private static string[] TOP_MENU = new string[]{
            "自分の順位を表示",
            "ランキングを表示"
        };
        // TOPメニュー行数.
        private static int TOPMENU_MY_RANK = 0;
        private static int TOPMENU_RANK = 1;

        // [rank]メニュー選択.
        private int rankMenuSelect_ = 0;
        // ランキングメニュー.
        private static string[] RANK_MENU = new string[]{
            "最近1週間",
            "歴代"
        };

        // [my rank]ランキング取得情報.
        private string[] myRank_ = null;
        private static int MYRANK_TODAY = 0;
        private static int MYRANK_WEEK = 1;
        private static int MYRANK_MONTH = 2;
        private static int MYRANK_ALL = 3;

        // [top]ランキング取得情報.
        private int rankPage_;
        private int rankPageNext_;
        private string[][] rankData_;
        private static int RANKFOCUS_MY = 0;
        private static int RANKFOCUS_HIGH = 1;
        private int rankFocus_;
        private int nextRankFocus_;

        // URL.
        private string url_;
        // コネクション結果.
        private byte[] recv_;
        // スレッド.
        private JThread th_ = null;
        // コネクション中判定.
        private bool connected_ = false;

        public RankForm() : base(3)
        {
        }

        public override string ToString()
        {
            return "RankForm:" + state_;
        }

        public override bool Init()
        {
            return true;
        }

        public override bool Update()
        {
            return true;
        }

        public void Connected()
        {

        }

        // 描画.
        public override void Draw(Graphics g)
        {

        }

        private void _draw(Graphics g)
        {

        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            return true;
        }

        // 状態変更.
        private void ChangeState(int state)
        {
            // state_ is assigned first because SetSoftLabel reads it to choose the label row.
            state_ = state;
            SetSoftLabel();
        }

        // ソフトラベルセット.
        private void SetSoftLabel()
        {
            // The row is indexed by state_, so state_ must be 0 to 3; any other value throws here,
            // and the null check only covers a null row.
            int[] label = softLabels_[state_];
            if (label == null)
            {
                return;
            }
            int l = label[0];
            int r = label[1];
            // In the ranking view with the player's own rank in focus, the left label index 9
            // becomes 10; for example, state_ 2 with rankFocus_ 0 gives l = 10 and r = 3.
            if (state_ == STATE_RANK && rankFocus_ == RANKFOCUS_MY)
            {
                l = 10;
            }
            // l and r are indexes into main.AppData.softLabels_, and the last two labels are
            // passed as null.
            SetSoftLabel(
                main.AppData.softLabels_[l],
                main.AppData.softLabels_[r],
                null,
                null
            );
        }

        // コネクション中開始.
        private void Connect(string url)
        {
            url_ = url;
            connected_ = false;
            // Both labels are emptied while the fetch runs and come back only when SetSoftLabel is
            // called again.
            SetSoftLabel(string.Empty, string.Empty, null, null);

            // サーバに接続.
            th_ = new JThread(this);
            th_.Start();
        }

        // コネクション中.
        public void Run()
        {
            try
            {
                // サーバに接続.
                recv_ = BririlinBase.Connect(url_);
            }
            catch (Exception e)
            {
                // The exception is only logged when cfg.PRINT is set; recv_ is not assigned and
                // keeps its earlier value, null on a first fetch.
                if (cfg.PRINT)
                {
                    Log.Info(e);
                }
            }
            finally
            {
                // Because this runs in finally, the completion flag is raised on both success and
                // failure.
                connected_ = true;
                th_ = null;
            }
        }

        /**
         * 日本語判定.
         */
        internal static bool Jp()
        {
            return bririlin.unity.util.Language.Japanese();
        }

        /**
         * 英語判定.
         */
        internal static bool En()
        {
            return bririlin.unity.util.Language.English();
        }

        public override int GetTouchValue(int type, int index)
        {
            // Only the high 16 bits are kept as the touch type, so 0x00020005 becomes 0x00020000,
            // which is 131072.
            type = (int)((uint)type & 0xFFFF0000);
            switch (type)
            {
                // In STATE_TOP this reports the top menu selection; every other state, including
                // ranking and my-rank views, reports rankMenuSelect_.
                case 131072:
                    {
                        if (state_ == STATE_TOP)
                        {
                            return topMenuSelect_;
                        }
                        else
                        {
                            return rankMenuSelect_;
                        }
                    }
            }
            // Other types reach the base class already masked, not in their original form.
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value)
        {
            type = (int)((uint)type & 0xFFFF0000);
            switch (type)
            {
                case 131072:
                    {
                        if (state_ == STATE_TOP)
                        {
                            // The value is stored without a range check against TOP_MENU or
                            // RANK_MENU.
                            topMenuSelect_ = value;
                        }
                        else
                        {
                            rankMenuSelect_ = value;
                        }
                        return;
                    }
            }
            base.SetTouchValue(type, value);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
