/*
 * Drives three Tapjoy flows chosen by type_: collecting a positive balance, showing the offerwall
 * and playing a video ad. The static entry points scan the form stack for a form of the same type
 * before pushing a new one. The offerwall entry point shows a dialog instead when BririlinPlugin
 * reports a tracking restriction. Init starts the chosen flow, and for the offerwall and video
 * types Update then polls the offer state each frame, leaving on finish or showing an error dialog
 * on failure. The balance type loads a shared static billing resource, which Finish disposes.
 */
using form;
using system.tapjoy;
using system.tapjoy.ui;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.util;
using bririlin.unity.native;

namespace system.form
{

    /// <summary>Tapjoy画面。</summary>
    public class TapjoyForm : MyFormBase
    {
        /// <summary>唯一のＩＤ。</summary>
        public const int FORMID_TAPJOY = 907;
        /// <summary>残高の受け取り。</summary>
        public const int TYPE_GET_TAP_JOY = 0;
        /// <summary>Offerwall。</summary>
        public const int TYPE_OFFERWALL = 1;
        /// <summary>Tapjoyの動画広告。</summary>
        public const int TYPE_MOVIEAD = 2;

        /// <summary>
        /// Public so the static entry points can tell instances apart while scanning the stack;
        /// holds one of the TYPE_ constants.
        /// </summary>
        public int type_;

        private MyTapjoy tapjoy_;
        private int balance_;
        
        private int frame_;
        private const int MAKET_ITEM_GET_END_FRAME = 25;
        private const int MAKET_ITEM_GET_END_FRAME2 = 50;

        private static readonly int[][] configData_ = new int[][] {
            new[] { 0, 0 },
            new[] { 0, 0 },
            new[] { 0, 0 }
        };

        /// <summary>コンストラクタ。</summary>
        public TapjoyForm(int type) : base(FORMID_TAPJOY)
        {
            type_ = type;
        }
        
        /// <summary>特有の文字列化。</summary>
        public override string ToString()
        {
            return "TapjoyForm";
        }
        
        /// <summary>初期化。</summary>
        public override bool Init()
        {
            base.Init();
            tapjoy_ = MyTapjoy.GetInstance();
            if (type_ == TYPE_GET_TAP_JOY) {
                balance_ = tapjoy_.GetBalance();
                // A balance of zero or less means there is nothing to collect, so the form pops
                // itself at once and loads no resources.
                if (balance_ <= 0) {
                    return Pop();
                }
                // resBilling_ is static and shared by every instance; its data comes from the
                // billing.dat file read through Storage.
                resBilling_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
                resBilling_.Load(Storage.Read(3, false, "billing.dat"), 3);
            } else if (type_ == TYPE_OFFERWALL) {
                tapjoy_.ShowOffers();
            } else if (type_ == TYPE_MOVIEAD) {
                tapjoy_.ShowMovie();
            }
            return true;
        }
        
        /// <summary>描画。</summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            // Centers a 240x240 area in the game view, shifted 13 pixels down; for a 480x800 view
            // the origin becomes (120, 293).
            g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2 + 13);
            try {
                if (type_ == TYPE_GET_TAP_JOY) {
                } 
                else if (type_ == TYPE_OFFERWALL) {
                    ConnectForm.DrawConnect(g);
                }
                else if (type_ == TYPE_MOVIEAD) {
                    ConnectForm.DrawConnect(g);
                }
            } finally {
                // Resetting the origin in finally keeps later drawing at the normal origin even if
                // a draw call throws.
                g.SetOrigin(0, 0);
            }
        }
        
        internal static int RESBILLING_OWNER_L = 0;  //資源idが０のものは左の手
        internal static int RESBILLING_OWNER_R = 1;  //資源idが１のものは右の手
        internal static int RESBILLING_TICKET = 2;
        internal static int RESBILLING_TALK_ASSIST00R = 3;
        internal static int RESBILLING_TALK_ASSIST01R = 4;
        internal static int RESBILLING_FOUNDATION = 5;
        internal static int RESBILLING_JUMP_ASSIST00 = 6;
        internal static int RESBILLING_JUMP_ASSIST01 = 7;
        internal static int RESBILLING_GET = 8;
        internal static int RESBILLING_EFFECT00 = 9;
        
        /// <summary>
        /// Loaded only by the balance type and set to null by Finish of any instance, so it can be
        /// null at other times.
        /// </summary>
        internal static ResourceManager resBilling_;

        /// <summary>ループ更新。</summary>
        public override bool Update()
        {
            base.Update();
            if (type_ == TYPE_GET_TAP_JOY) {
            } else if (type_ == TYPE_OFFERWALL) {
                // On Failed the form pops and pushes an error dialog in its place, and on Finished
                // it just pops. Any other state keeps the form up and waiting.
                Tapjoy.OfferState state = tapjoy_.GetOfferState();
                if (state == Tapjoy.OfferState.Failed) {
                    Pop();
                    return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
                } else if (state == Tapjoy.OfferState.Finished) {
                    return Pop();
                }
            } else if (type_ == TYPE_MOVIEAD) {
                // The video ad uses the same state handling as the offerwall.
                Tapjoy.OfferState state = tapjoy_.GetOfferState();
                if (state == Tapjoy.OfferState.Failed) {
                    Pop();
                    return Push(SubForm.MakeDialog(LT("通信に失敗しました")));
                } else if (state == Tapjoy.OfferState.Finished) {
                    return Pop();
                }
            }
            return true;
        }

        /// <summary>後片付け。</summary>
        public override bool Finish()
        {
            base.Finish();
            // The null check covers forms that never loaded the resource, such as the offerwall
            // and video types, and a balance form that popped in Init.
            if (resBilling_ != null) {
                resBilling_.Dispose();
            }
            resBilling_ = null;
            return true;
        }
        
        /// <summary>
        /// Returns true only when it pushes a new balance form. It returns false when the balance
        /// is zero or less or such a form is already on the stack.
        /// </summary>
        public static bool AcquireBalance()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();
            if (tapjoy.GetBalance() <= 0) { // 残高がない
                return false;
            }

            FormManager manager = FormManager.GetInstance();
            // Checks every form the manager holds, so repeated calls to this method don't push a
            // second balance form.
            for (int i = 0; i < manager.GetFormsNum(); i++) {
                FormBase form = manager.GetForm(i);
                if (form is TapjoyForm && ((TapjoyForm)form).type_ == TapjoyForm.TYPE_GET_TAP_JOY) {
                    return false;                // すでに存在する
                }
            }
            manager.Push(new TapjoyForm(TapjoyForm.TYPE_GET_TAP_JOY));
            return true;
        }

        public static void ShowOfferwall()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();
            FormManager manager = FormManager.GetInstance();
            for (int i = 0; i < manager.GetFormsNum(); i++) {
                FormBase form = manager.GetForm(i);
                if (form is TapjoyForm && ((TapjoyForm)form).type_ == TapjoyForm.TYPE_OFFERWALL) {
                    return;                // すでに存在する
                }
            }
            // This check comes after the duplicate scan, so when an offerwall form is already
            // present no restriction dialog is shown.
            if (BririlinPlugin.IsTapjoyRestriction()) {
                manager.Push(SubForm.MakeDialog(BririlinText.LT(
                    "Tapjoyの機能をご利用する際には\n" +
                    "追跡型広告制限を解除し、アプリを再起動してください。\n" +
                    "設定アプリ > プライバシー > 広告 > 追跡型広告制限"
                )));
                return;
            }
            manager.Push(new TapjoyForm(TapjoyForm.TYPE_OFFERWALL));
        }

        /// <summary>
        /// Same duplicate scan as ShowOfferwall, but without the restriction check.
        /// </summary>
        public static void ShowMovieAd()
        {
            MyTapjoy tapjoy = MyTapjoy.GetInstance();
            FormManager manager = FormManager.GetInstance();
            for (int i = 0; i < manager.GetFormsNum(); i++) {
                FormBase form = manager.GetForm(i);
                if (form is TapjoyForm && ((TapjoyForm)form).type_ == TapjoyForm.TYPE_MOVIEAD) {
                    return;                // すでに存在する
                }
            }
            manager.Push(new TapjoyForm(TapjoyForm.TYPE_MOVIEAD));
        }
        
        public override bool CheckMainWindow()
        {
            return false;
        }
    }
}
