/*
 * In-app purchase manager for this game, built on BillingManager. It supplies the product table
 * and public key, then turns each applied purchase into game effects. The effects are removing
 * ads, adding medals, or marking matching items as bought, saving and showing receipt forms.
 * Revoking ad removal restores an orientation value. CheckPlayingGame reports whether the form at
 * index 0 is an in-game form, so the base class can tell when play is under way.
 */
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.util;
using main;
using form;
using data;
using system.billing.ui;
using java.lang;

namespace system.billing
{

    public class MyBilling : BillingManager
    {

        public const int ITEM_AD_OFF = 0;

        internal static IApplication app_;

        internal static FormManager fm_;

        internal static AppData apdat_;

        public static int TICKET_MAX = 9999;
        public static string TICKET_PRODUCT = "medal";
        public static string ITEM_HIGH_SPEED = "highspeed";

        /// <summary>
        /// Builds a fresh table on each call, with the display name and button label chosen by the
        /// current language, so Init fixes them at the time it runs. Product ids such as
        /// chip_2_case0 are what Provisioning matches against.
        /// </summary>
        private string[][] GetBillingTable()
        {
            bool jp = Language.Japanese();

            // Table of in-app purchase items
            return new string[][]{
           new string[] { "0",  "0010", "ad_off_case0",     !jp?"Remove ads":       "広告OFF+横回転",  !jp?"Buy":"210",   "1", string.Empty },
           new string[] { "10", "0100", "highspeed_on_case0",!jp?"High Speed":       "高速モード",!jp?"Buy":"価格を見る",  "0", string.Empty },
           new string[] { "20", "0100", "chip_0_case0",      !jp?"Bririlin" :           "カイロくん像",    !jp?"Buy":"価格を見る",   "0", string.Empty },
           new string[] { "21", "0100", "chip_1_case0",      !jp?"Bririlin2" :          "カイロくん像2",    !jp?"Buy":"価格を見る",   "0", string.Empty },
           new string[] { "22", "1100", "chip_2_case0",      !jp?"Dance1" :          "ﾀﾞﾝｼﾝｸﾞｶｲﾛ",!jp?"Buy":"価格を見る",  "0", string.Empty },
           new string[] { "23", "1100", "chip_3_case0",      !jp?"Dance2" :          "ﾀﾞﾝｼﾝｸﾞﾜｲﾛくん",!jp?"Buy":"価格を見る",  "0", string.Empty },
           new string[] { "24", "1100", "chip_4_case0",      !jp?"Dance3" :          "ﾀﾞﾝｼﾝｸﾞｿﾌ子姫",!jp?"Buy":"価格を見る",  "0", string.Empty },
           new string[] { "30", "0100", "cloth_0_case0",     !jp?"Kumax" :           "秘書:着ぐるみKUMAX", !jp?"Buy":"価格を見る",   "0", string.Empty },
           new string[] { "31", "0100", "cloth_1_case0",     !jp?"Penguin" :         "秘書:ペンギンスーツ", !jp?"Buy":"価格を見る",   "0", string.Empty },
           new string[] { "32", "0100", "cloth_2_case0",     !jp?"Nikuman" :         "秘書:肉まん", !jp?"Buy":"価格を見る",   "0", string.Empty },
           new string[] { "33", "0100", "cloth_3_case0",     !jp?"Santa" :         "秘書:サンタ服", !jp?"Buy":"価格を見る",   "0", string.Empty },
           new string[] { "34", "0100", "cloth_4_case0",     !jp?"Child" :         "秘書:子供時代",  !jp?"Buy":"価格を見る",   "0", string.Empty }
                                                };
        }

        private MyBilling()
            : base()
        {
            app_ = IApplication.GetCurrentApp();
            fm_ = (FormManager)app_.GetFormManager();
            apdat_ = AppData.GetInstance();

            BillingManager.BASE64_PUBLIC_KEY = new SecureString("YOUR_BASE64_PUBLIC_KEY");
        }

        /// <summary>
        /// Stored in BillingManager's own instance field, like the service singleton.
        /// </summary>
        public static new MyBilling GetInstance()
        {
            if (BillingManager.instance_ == null)
            {
                BillingManager.instance_ = new MyBilling();
            }
            return (MyBilling)instance_;
        }

        public void Init()
        {
            base.Init(GetBillingTable(), TICKET_PRODUCT, null);
        }

        /// <summary>
        /// Gift tasks with talk text show the talk form and are applied at once. Other tasks go by
        /// type: 0 applies, either through a confirmation form when notice_ is set or at once; 1
        /// cancels; any other type does nothing. The method returns true in every case.
        /// </summary>
        public override bool ExecuteApplyTask(ApplyTask task)
        {
            if (task.IsGift() && task.talkText_ != null)
            {
                fm_.Push(SubForm.MakeTalkForm(task.talkCharaId_, SecureString.ToString(task.talkText_), string.Empty, null));
                Provisioning(task);
            }
            else
            {
                if (task.type_ == 0)
                {
                    if (task.notice_)
                    {
                        // Provides a confirmation dialog
                        fm_.Push(new system.form.BillingForm(3, task));
                    }
                    else
                    {
                        // Apply immediately
                        Provisioning(task);
                    }
                }
                else if (task.type_ == 1)
                {
                    // Revocation
                    Cancel(task);
                }
            }

            return true;
        }

        public override void Provisioning(ApplyTask task)
        {
            string pt = SecureString.ToString(task.provisionType_);
            int pv = task.provisionValueI_.Get();

            // Ad removal updates the top form's touch value, saves the system data, and on notice
            // queues three talk forms on that form.
            if (pt.Equals("ad"))
            {
                FormBase wform = fm_.GetTopForm();
                wform.SetTouchValue(720896, -1);

                try
                {
                    apdat_.SaveSystem();
                }
                catch (System.Exception e) { }

                if (task.notice_)
                {
                    fm_.Push(wform, SubForm.MakeTalkForm(0, BririlinText.LT("無事に広告表示が解除されたようですね！"), string.Empty, null));
                    fm_.Push(wform, SubForm.MakeTalkForm(0, BririlinText.LT("さらに、画面の回転に対応しました!!ﾒﾆｭｰ｢ｼｽﾃﾑ｣-｢設定変更｣から横回転のON/OFFが切り替えられます。"), string.Empty, null));
                    fm_.Push(wform, SubForm.MakeTalkForm(0, BririlinText.LT("画面も変わって新しい気分で<br>経営を進めていきましょう!"), string.Empty, null));
                }
            }
            else if (pt.Equals(MyBilling.TICKET_PRODUCT))
            {
                // Add the purchased medals.
                apdat_.AddMedal(pv, task.item_);
            }
            else
            {
                // Application of items
                string targetProductID = pt + "_" + pv;

                if (pt.Equals(ITEM_HIGH_SPEED))
                {
                    targetProductID = pt;
                }

                System.Collections.Generic.List<SubForm> subForms = new System.Collections.Generic.List<SubForm>();

                for (int i = 0; i < apdat_.billingList_.Length; i++)
                {
                    Billing billing = apdat_.billingList_[i];

                    if (billing == null)
                    {
                        continue;
                    }

                    if (billing.productID_.Contains(targetProductID))
                    {
                        // Mark as purchased.
                        billing.Purchase();

                        // Mark as received.
                        billing.SetGet();

                        subForms.Add(SubForm.CreateReceiveBilling(billing));
                    }
                }

                // Both game slots are saved before the receipt forms are pushed, and only when at
                // least one item matched.
                if (0 < subForms.Count)
                {
                    apdat_.SaveGame(true);
                    apdat_.SaveGame(false);

                    for (int i = 0; i < subForms.Count; i++)
                    {
                        fm_.Push(subForms[i]);
                    }
                }
            }

            // The base handling runs after the game effects for every product type.
            base.Provisioning(task);
        }

        public override void Cancel(ApplyTask task)
        {
            string pt = SecureString.ToString(task.provisionType_);
            int pv = task.provisionValueI_.Get();

            if (pt.Equals("ad"))
            {
                // On a wide screen the orientation is stepped once, wrapping at 4: 3 becomes 0,
                // and 1 becomes 2.
                int orientation = app_.GetOrientation();
                if (app_.GetWidth() > app_.GetHeight())
                {
                    orientation = (orientation + 1) % 4;
                }

                FormBase wform = fm_.GetTopForm();
                wform.SetTouchValue(720896, orientation);

                try
                {
                    apdat_.SaveSystem();
                }
                catch (System.Exception e) { }
            }
            else if (pt.Equals(MyBilling.TICKET_PRODUCT))
            {
            }

            base.Cancel(task);
        }

        private object CheckPlayingGameLock_ = new object();

        public override bool CheckPlayingGame()
        {
            // The lock keeps concurrent checks from reading the form list at the same time. The
            // result is false with no forms, true if the base check says so, and otherwise true
            // only for a live form at index 0 whose id is neither 0 nor 1.
            lock (CheckPlayingGameLock_) {

            if (fm_.GetFormsNum() <= 0)
            {
                return false;
            }

            if (base.CheckPlayingGame())
            {
                return true;
            }

            FormBase form = fm_.GetForm(0);

            if (form != null && form.IsAlive())
            {
                int formId = form.GetId();

                if (formId != 0/*FormBase.ID_TITLE*/ && formId != 1/*FormBase.ID_TITLE_CONNECT*/)
                {
                    return true;
                }
            }

            return false;
            }
        }
    }

}
