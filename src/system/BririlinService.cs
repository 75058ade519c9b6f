/*
 * Singleton game service that ties together the billing, friend, lineup, install and coin managers
 * and drives them from the base service's lifecycle hooks. It forwards init, new-game, load and
 * save calls to each manager and writes their data as length-tagged blocks whose order must match
 * on read. Each Update, when the front form changes to a non-title form, it checks for pending
 * purchases to consume. If any are pending it applies them on a background thread and shows a
 * ConnectForm until that thread ends. Starting up retries the billing refresh, and logging in
 * registers market purchases.
 */
using System;
using java.io;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using form;
using system.friend;
using system.lineup;
using system.coin;
using system.install;
using system.billing;
using system.form;
using JThread = java.lang.JThread;
using system.billing.ui;

namespace system
{

    public class BririlinService : BririlinBase
    {

        /// <summary>
        /// The billing and game-save flags are single bits from 0x10000 upward, while the
        /// system-save install flag is bit 0; both kinds are tested with the base Check method.
        /// </summary>
        public const int FLAG_BILLING_LIST_ERR = 0x00010000;
        public const int FLAG_BILLING_IN = 0x00020000;
        public const int FLAG_BILLING_OUT = 0x00040000;
        public const int FLAG_BILLING_NOTES = 0x00080000;
        public const int FLAG_BILLING_CONFIRM = 0x00100000;
        public const int FLAG_INSTALL_BONUS_GAME_SAVE_DATA = 0x00200000;

        public const int FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA = 0x00000001;

        static AppData apdat_;

        static MyBilling billing_;

        static MyFriend friend_;

        static MyLineup lineup_;

        static MyInstall install_;

        static MyCoin coin_;

        /// <summary>
        /// Worker that applies pending purchases; while it is non-null, Update starts no new one.
        /// </summary>
        private JThread provideThread_;

        /// <summary>
        /// Cleared when a provisioning run fails or leaves a purchase still pending, which stops
        /// automatic provisioning for the rest of the session.
        /// </summary>
        private bool autoProvision_ = true;

        /// <summary>
        /// Id of the front form seen in the last Update; provisioning is tried only when the front
        /// form id changes.
        /// </summary>
        private int lastFormId_ = -1;

        private BririlinService()
            : base()
        {
            apdat_ = AppData.GetInstance();
            billing_ = MyBilling.GetInstance();
            friend_ = MyFriend.GetInstance();
            lineup_ = MyLineup.GetInstance();
            install_ = MyInstall.GetInstance();
            coin_ = MyCoin.GetInstance();
        }

        public static new BririlinService GetInstance()
        {
            // The instance is stored in the base class field, so the first GetInstance call on
            // either class decides which object exists.
            if (BririlinBase.instance_ == null)
            {
                BririlinBase.instance_ = new BririlinService();
            }
            return (BririlinService)instance_;
        }

        protected override void OnInit()
        {
            billing_.Init();
            friend_.Init();
            lineup_.Init();
            install_.Init();
            coin_.Init();
        }

        public override void OnStart()
        {
            FormManager fm = FormManager.GetInstance();

            // Tries the billing refresh up to three times with a one-second pause after each
            // failure; if all three fail, startup goes on without an error.
            for (int retry = 0; retry < 3; retry++)
            {
                try
                {
                    billing_.UpdateBillingItems(false);
                    billing_.UpdateApplyTask(false);
                }
                catch (Exception e)
                {
                    JThread.Sleep(1000);
                    continue;
                }
                break;
            }
        }

        protected override void Connected(string cgi, byte[] send, bool split)
        {
            base.Connected(cgi, send, split);

            // Only a logged-in connection registers market purchases; failures there are ignored.
            if (login_)
            {
                try
                {
                    BillingManager billing = BillingManager.GetInstance();
                    billing.ConnectRegistMarketPurchase();
                }
                catch (Exception e) { }
            }
        }

        public override void Update()
        {
            base.Update();

            if (!start_)
            {
                return;
            }

            FormManager fm = FormManager.GetInstance();

            if (fm.GetFormsNum() <= 0)
            {
                return;
            }

            FormBase form = fm.GetForm(0);

            // Runs only when the front form has just changed and is not id 0, so a purchase is
            // consumed at most once per form transition.
            if (autoProvision_ && provideThread_ == null && form.GetId() != lastFormId_ && form.GetId() != 0/*FormBase.ID_TITLE*/)
            {
                if (billing_.CheckNextConsume())
                {
                    // The thread registers and applies tasks; if a consumable purchase is still
                    // pending afterwards, or anything throws, auto provisioning is turned off. Its
                    // finally block flags ConnectForm to close and clears provideThread_ so a
                    // later Update can start again.
                    provideThread_ = new JThread(delegate()
                    {
                        try
                        {
                            BillingManager billing = BillingManager.GetInstance();
                            billing.RegistApplyTask(true);
                            billing.UpdateApplyTask(true);
                            if (billing.CheckNextConsume())
                            {
                                autoProvision_ = false;
                            }
                        }
                        catch (Exception e)
                        {
                            if (Config.PRINT) Log.Info(e);
                            autoProvision_ = false;
                        }
                        finally
                        {
                            ConnectForm.close_ = true;
                            provideThread_ = null;
                        }
                    });
                    provideThread_.Start();
                    try
                    {
                        // The 20 ms wait lets a quick run finish before any form is shown; only a
                        // thread still working after that gets a ConnectForm pushed.
                        JThread.Sleep(20);
                    }
                    catch (System.Exception e) { }

                    if (provideThread_ != null)
                    {
                        fm.Push(new ConnectForm());
                    }
                }
                else
                {
                    // With nothing to consume, pending apply tasks are still processed, without
                    // the waiting form.
                    billing_.UpdateApplyTask(true);
                }
            }

            lastFormId_ = form.GetId();
        }

        public override void Finish()
        {
            if (billing_ != null)
            {
                billing_.Finish();
            }
            base.Finish();
        }

        protected override void OnLoad(InputStream stream)
        {
            // Blocks must be read in the order OnWrite writes them: billing, friend, lineup, then
            // install only when the system-save install flag is set.
            billing_.Load(StreamUtil.Read(stream, true));
            friend_.Load(StreamUtil.Read(stream, true));
            lineup_.Load(StreamUtil.Read(stream, true));
            if (Check(FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA))
            {
                install_.Load(StreamUtil.Read(stream, true));
            }

            // The coin data is stored last, so it is read only when present.
            if (stream.Available() > 0)
            {
                coin_.Load(StreamUtil.Read(stream, true));
            }
        }

        protected override void OnWrite(OutputStream os)
        {
            StreamUtil.Write(os, billing_.Write(), true);
            StreamUtil.Write(os, friend_.Write(), true);
            StreamUtil.Write(os, lineup_.Write(), true);
            StreamUtil.Write(os, install_.Write(), true);

            // Hold the money to the application and medal history
            StreamUtil.Write(os, coin_.Write(), true);
        }

        protected override void OnNewGame(bool take)
        {
            billing_.NewGame(take);
            friend_.NewGame(take);
            install_.NewGame(take);
            coin_.NewGame(take);
        }

        /// <summary>
        /// All four blocks are read before any is applied, so the install block is consumed from
        /// the stream even when its flag is off and the coin block that follows is still read
        /// correctly.
        /// </summary>
        protected override void OnLoadGame(InputStream stream)
        {
            byte[] billingGameData = StreamUtil.Read(stream, true);
            byte[] friendGameData = StreamUtil.Read(stream, true);
            byte[] installGameData = StreamUtil.Read(stream, true);
            byte[] coinGameData = StreamUtil.Read(stream, true);

            billing_.LoadGame(billingGameData);
            friend_.LoadGame(friendGameData);
            if (Check(FLAG_INSTALL_BONUS_GAME_SAVE_DATA))
            {
                install_.LoadGame(installGameData);
            }
            coin_.LoadGame(coinGameData);
        }

        /// <summary>
        /// Writes the same four blocks in the order OnLoadGame reads them; lineup has no per-game
        /// data.
        /// </summary>
        protected override void OnWriteGame(OutputStream os)
        {
            byte[] billingGameData = billing_.WriteGame();
            byte[] friendGameData = friend_.WriteGame();
            byte[] installGameData = install_.WriteGame();
            byte[] coinGameData = coin_.WriteGame();

            StreamUtil.Write(os, billingGameData, true);
            StreamUtil.Write(os, friendGameData, true);
            StreamUtil.Write(os, installGameData, true);
            StreamUtil.Write(os, coinGameData, true);
        }

        public override void Save()
        {
            apdat_.SaveSystem();
        }

        public override void SaveAll()
        {
            // Both game slots (true and false) are saved only when save data exists; the system
            // data is always saved.
            if (apdat_.save_ != null)
            {
                apdat_.SaveGame(true);
                apdat_.SaveGame(false);
            }
            apdat_.SaveSystem();
        }

        public override void OnSaveGameBegin()
        {
            MyCoin coin = MyCoin.GetInstance();

            // Send the payment record to the server before saving.
            coin.SendPaymentRecord(true);
        }



        // Whether the server offers a newer version of the application.
        public bool CheckAppliVersion()
        {
            // Fetches the server version first, so the comparison uses a fresh latest version; it
            // returns true only when the installed version is strictly lower.
            ConnectVersion();
            return appliVersion_ < GetLatestVersion();
        }

    }

}
