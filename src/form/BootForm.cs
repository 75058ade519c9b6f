/*
 * Boot screen that runs startup work on a background JThread while the frame loop animates a
 * loading screen. Init prepares the system save data, the network service and the loading-screen
 * images, then starts the thread whose Run moves state_ from boot through optional registration
 * and resource loading to finish or error. Update, called each frame, reacts to the state the
 * worker set: it shows error dialogs, takes the version-up path, restarts loading or switches to
 * the title form. Draw renders the background, falling snow and a progress gauge fed by loadCnt_
 * and loadMax_, which the worker and its queued pool work increment.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.data;
using ext.util;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.ad;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using system;
using analytics;
using java.util;
using bririlin.common.img;
using bririlin.unity.media;
using Image = bririlin.unity.ui.Image;

namespace form
{
    public class BootForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// One falling flake: x_ and y_ are its draw position, and size_ is both the frame drawn
        /// from resource slot 3 and the speed factor.
        /// </summary>
        class Snow
        {
            public int x_;
            public int y_;
            public int size_;
        }

        /// <summary>
        /// Slot numbers inside resLoad_; the code indexes slots 0, 1 and 3 directly rather than
        /// through these names.
        /// </summary>
        private const int RESLOAD_BG = 0;

        private const int RESLOAD_LOADING_BAR = 1;

        private const int RESLOAD_HISYO = 2;

        private const int RESLOAD_SNOW = 3;

        /// <summary>
        /// Counts 0 to WAIT*4-1 (0..15 with WAIT at 4) and is reset by ChangeState; Draw uses it to
        /// grow the dots after the status text.
        /// </summary>
        private int frame_;

        /// <summary>
        /// Bumped once per LoadBox call and wrapped below int.MaxValue.
        /// </summary>
        private int loop_;

        /// <summary>
        /// Set by Run to 5, or to 0 when the registration reply allows it; while nonzero, Draw
        /// appends no dots.
        /// </summary>
        private int bowWait_;

        /// <summary>
        /// Gauge total; Load sets it to 32 and ThreadLoadResource.Load may change it through its
        /// ref parameter.
        /// </summary>
        private int loadMax_;

        /// <summary>
        /// Gauge progress, written by the worker thread, by pool work and by LoadResource, and read
        /// by Draw.
        /// </summary>
        public int loadCnt_;

        /// <summary>
        /// Background frame index drawn by LoadBox and advanced by the last loop in Run.
        /// </summary>
        private int slideWait_;

        /// <summary>
        /// Raw registration reply; stays null unless the registration stage ran, and Run reads its
        /// second line.
        /// </summary>
        private byte[] regist_;

        /// <summary>
        /// Message shown in the error state; each failing stage sets it before switching state.
        /// </summary>
        private string error_;

        private JThread th_;

        /// <summary>
        /// Exception handed to the error reporting paths in Update.
        /// </summary>
        private Exception e_;

        private ResourceManager resLoad_;

        /// <summary>
        /// One of the STATE_ values; the worker writes it and the frame loop branches on it.
        /// </summary>
        private int state_;

        private static object[] classes_;

        private InterstitialAd interstitial_;

        private int adType_;

        private bool firstBoot_;

        public int errLine_;

        private List<Snow> snows_;

        /// <summary>
        /// Calls since the last flake was spawned, compared against snowNext_.
        /// </summary>
        private int snowCount_;

        private int snowNext_;
        private int[] drawGaugeColor_;
        private int[][] seatPos_;

        /// <summary>
        /// Frames per dot in the status text.
        /// </summary>
        private static int WAIT = 4;

        private static int STATE_BOOT = 0;

        private static int STATE_LOAD = 1;

        private static int STATE_REGIST = 2;

        private static int STATE_ERROR = 3;

        private static int STATE_FINISH = 4;

        private static int STATE_VERSIONUP = 5;

        private static int STATE_RE_LOAD = 6;
        private static int STATE_SET_LOAD_MODE = 7;

        /// <summary>
        /// Indexed by state number in ChangeState, so it needs one pair per state (eight here for
        /// states 0 to 7); each pair holds two indices into AppData.softLabels_.
        /// </summary>
        private static int[][] softLabels_ = new[]
        {
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
            new int[2],
        };

        public BootForm() : base(0)
        {
        }

        public override string ToString()
        {
            return ("BootForm:" + state_);
        }

        /// <summary>
        /// Order matters: the system save must exist before BririlinService.Init reads
        /// sysSave_.bins[0], and resLoad_ must be loaded before the thread starts, because Run and
        /// Draw both use resLoad_.seb.
        /// </summary>
        public override bool Init()
        {
            base.Init();
            if (!MyFormBase.Jp())
            {
                Graphics.SetAutoTextLayout(true);
            }

            // LoadSystem returning false means no usable save, so InitApp builds the record stores
            // and default save data first.
            if (!MyFormBase.apdat_.LoadSystem())
            {
                InitApp();
            }

            // Test mode stays on unless the build is Jp with DEBUG set, or En; a Jp release build
            // therefore starts with inTest true.
            bool inTest = true;
            if (MyFormBase.Jp())
            {
                if (Config.DEBUG)
                {
                    inTest = false;
                }
            }
            else if (MyFormBase.En())
            {
                inTest = false;
            }
            BririlinService b = BririlinService.GetInstance();
            b.Init(100, "dev.game.example", "api.game.example",MyFormBase.apdat_.sysSave_.bins[0], 0, inTest);
            Lib.SetHost(Config.DEBUG ? "dev.game.example" : "api.game.example");
            MyFormBase.apdat_ = main.AppData.GetInstance();
            canvas_ = Canvas.GetInstance();
            formMan_ = FormManager.GetInstance();
            canvas_.DecideKeyState();
            canvas_.SetKeyRepeatInterval(10);
            canvas_.SetKeyDoubleInterval(4);
            resLoad_ = new ResourceManager();
            // load.dat from storage 3 holds only the loading-screen images: background, gauge and
            // snow.
            resLoad_.Load(Storage.Read(3, false, "load.dat"), 3);
            this.loop_ = 0;
            this.bowWait_ = 0;
            this.slideWait_ = 0;
            this.ChangeState(STATE_BOOT);
            this.error_ = null;
            this.regist_ = null;
            // Started last so Run sees state_ at STATE_BOOT and every field above already set.
            this.th_ = new JThread(this);
            this.th_.Start();
            return true;
        }

        /// <summary>
        /// Spawns at most one flake per call, moves all flakes down, drops those past the bottom,
        /// then sorts by size. After a spawn snowNext_ becomes 1 or 2 from GetRand, so the next
        /// flake appears once the count passes it.
        /// </summary>
        private void SnowUpdate()
        {
            this.snowCount_++;
            if (this.snowNext_ < this.snowCount_)
            {
                this.snowNext_ = Lib.GetRand(1, 2);
                this.snowCount_ = 0;
                int width = 20;
                int max = MyFormBase.view_.GetGameHeight() / width;
                Snow snow = new Snow();
                snow.size_ = Lib.Random(this.resLoad_.seb[3].GetMaxFrame());
                // Columns are 20 pixels apart, their count taken from game height divided by 20,
                // with a random offset from GetRand(-10, 10) so flakes do not line up.
                snow.x_ = 20 * Lib.Random(max) + Lib.GetRand(-10, 10);
                snow.y_ = 0;
                this.snows_.Add(snow);
            }

            int height = MyFormBase.view_.GetGameHeight();
            // Walks backwards so RemoveAt does not skip the next flake; speed is (size_+1)*5, so
            // size 0 falls 5 pixels per call and size 2 falls 15.
            for (int i = snows_.Count - 1; 0 <= i; i--)
            {
                Snow s = snows_[i];
                s.y_ += (s.size_ + 1) * 5;
                if (MyFormBase.view_.GetGameHeight() < s.y_)
                {
                    snows_.RemoveAt(i);
                }
            }

            // Exchange sort ascending by size_, so small, slow flakes are drawn first and large
            // ones end up on top.
            for (int i = 0; i < snows_.Count - 1; i++)
            {
                for (int j = snows_.Count - 1; j > i; j--)
                {
                    Snow s1 = snows_[i];
                    Snow s2 = snows_[j];
                    if (s1.size_ > s2.size_)
                    {
                        snows_[i] = s2;
                        snows_[j] = s1;
                    }
                }
            }
        }
        /// <summary>
        /// Runs each frame on the UI side and only reads the state the worker set; it returns the
        /// result of form-manager calls when it closes or pushes forms.
        /// </summary>
        public override bool Update()
        {
            base.Update();
            if (this.canvas_.CheckKeyPulse(2))
            {
                Config.SHOW_DEBUG = !Config.SHOW_DEBUG;
            }

            // Wraps at WAIT*4 so Draw can show at most three dots.
            this.frame_ = (this.frame_ + 1) % (BootForm.WAIT * 4);
            bool result = true;
            if (this.state_ == BootForm.STATE_ERROR)
            {
                // A dialog pushed on an earlier frame is already done here: with key bit 2048 held
                // the error is sent with the save data, and then every form is removed.
                if (this.dialog_ != null)
                {
                    if ((this.canvas_.GetKeypadState() & 2048) != 0)
                    {
                        MyFormBase.apdat_.SendSaveData("ERR[" + this.e_ + "]", true, this.e_);
                    }

                    result = this.formMan_.RemoveAllForms();
                    return result;
                }

                // The composed message is used only in the branch where resCom_ is null; the
                // SubForm dialogs take error_ alone.
                string message = MyFormBase.LT("<0>\nｴﾗｰｺｰﾄﾞ(<1>)", this.error_ + "\t" + this.errLine_);
                if (MyFormBase.apdat_.resCom_ != null)
                {
                    // An HTTP error code of -1 selects the dialog without the menu; either way the
                    // next Update ends in the dialog_ branch above.
                    if (Http.GetErrorCode() == -1)
                    {
                        this.dialog_ = SubForm.MakeNoMymenu(error_);
                        result = this.formMan_.Push(this.dialog_);
                        return result;
                    }

                    this.dialog_ = SubForm.MakeDialog(error_);
                    result = this.formMan_.Push(this.dialog_);
                    return result;
                }
                else
                {
                    message = StringUtil.Replace(message, "<br>", "\n");
                    // Blocking dialogs follow; Show returns the button pressed, and 4 here opens
                    // the site before all forms close.
                    if (Http.GetErrorCode() == -1)
                    {
                        bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(3, LT("ｴﾗｰ"));
                        dialog.SetText(message);
                        if (dialog.Show() == 4)
                        {
                            Canvas.OpenBrowser(Config.URL_SITE);
                        }

                        return formMan_.RemoveAllForms();
                    }
                    else if (MyFormBase.apdat_.sysSave_.ints[6] != -1)
                    {
                        bririlin.unity.ui.Dialog dialog = new bririlin.unity.ui.Dialog(0, LT("ｴﾗｰ"));
                        dialog.SetText(message);
                        dialog.Show();
                        if ((this.canvas_.GetKeypadState() & 2048) != 0)
                        {
                            main.AppData.GetInstance().AddErrorLog("ｴﾗｰｺｰﾄﾞ:" + this.errLine_ + "\n");
                            main.AppData.GetInstance().AddErrorLog("e:" + this.e_ + "\n");
                            return SpForm.Show(this.e_, false);
                        }
                        else
                        {
                            return formMan_.RemoveAllForms();
                        }
                    }

                    // Last fallback: any answer but 4 closes the app; 4 logs error code, country,
                    // exception and HTTP details and opens SpForm with its second flag true.
                    bririlin.unity.ui.Dialog d2 = new bririlin.unity.ui.Dialog(3, LT("ｴﾗｰ"));
                    d2.SetText(MyFormBase.LT("", message));
                    int b = d2.Show();
                    if (b != 4)
                    {
                        return formMan_.RemoveAllForms();
                    }

                    main.AppData.GetInstance().AddErrorLog("ｴﾗｰｺｰﾄﾞ:" + this.errLine_ + "\n");
                    // A failed country lookup is ignored so the remaining log lines are still
                    // written.
                    try
                    {
                        main.AppData.GetInstance().AddErrorLog("国ｺｰﾄﾞ:" + JLocale.GetDefault().GetCountry() + "\n");
                    }
                    catch (System.Exception)
                    {
                    }

                    main.AppData.GetInstance().AddErrorLog("e:" + this.e_ + "\n");
                    main.AppData.GetInstance().AddErrorLog("http_utl:" + Http.GetErrorUrl() + "\n");
                    main.AppData.GetInstance().AddErrorLog("http_err:" + Http.GetErrorText() + "\n");
                    return SpForm.Show(this.e_, true);
                }
            }
            else
            {
                if (this.state_ == BootForm.STATE_VERSIONUP)
                {
                    // Launches the configured update URL, then closes every form.
                    Canvas.VersionUp(bririlin.common.cfg.Config.URL_VERSIONUP);
                    result = this.formMan_.RemoveAllForms();
                    return result;
                }

                if (this.state_ == BootForm.STATE_FINISH)
                {
                    // Runs on every Update while state_ stays FINISH, handing control to the
                    // stored title form.
                    this.formMan_.ChangeCurrentForm(MyFormBase.apdat_.frmTitle_, false);
                }
                else if (this.state_ == BootForm.STATE_RE_LOAD)
                {
                    // In DEBUG the error is shown and a new worker starts at STATE_LOAD, so Run
                    // skips the boot and registration stages; other builds treat a reload as an
                    // error.
                    if (Config.DEBUG)
                    {
                        global::ext.util.Lib.ShowDialog(error_);
                        ChangeState(BootForm.STATE_LOAD);
                        this.error_ = null;
                        this.regist_ = null;
                        this.th_ = new JThread(this);
                        this.th_.Start();
                    }
                    else
                    {
                        ChangeState(BootForm.STATE_ERROR);
                    }
                }

                result = true;
                return result;
            }
        }
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            // Nothing is drawn beyond the base form until the worker leaves STATE_BOOT.
            if (this.state_ == STATE_BOOT)
            {
            }
            else
            {
                string text;
                if (this.state_ == BootForm.STATE_LOAD)
                {
                    text = LT("ｱﾌﾟﾘ起動中");
                    int dots = BootForm.WAIT;
                    // Adds a dot per WAIT frames passed: frame 9 gives dots at 4 and 8, two dots;
                    // frame 13 gives three.
                    while (dots < this.frame_ && this.bowWait_ == 0)
                    {
                        text += ".";
                        dots += BootForm.WAIT;
                    }

                    this.LoadBox(g, text, this.loadCnt_, this.loadMax_);
                }
                else if (this.state_ == BootForm.STATE_REGIST)
                {
                    // With registration disabled this state draws nothing extra.
                    if (Config.REGIST_ENABLE)
                    {
                        text = LT("  認証中");
                        int dots = BootForm.WAIT;
                        while (dots < this.frame_ && this.bowWait_ == 0)
                        {
                            text += ".";
                            dots += BootForm.WAIT;
                        }

                        this.LoadBox(g, text, 0, 0);
                    }
                }
                else
                {
                    // Other states keep the background and snow with no text and an empty gauge.
                    this.LoadBox(g, System.String.Empty, 0, 0);
                }
            }
        }
        public override bool Resume()
        {
            base.Resume();
            return true;
        }
        /// <summary>
        /// Releases the loading images; resLoad_ is cleared after Dispose so no later call uses a
        /// disposed manager.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();
            if (this.resLoad_ != null)
            {
                this.resLoad_.Dispose();
            }

            this.resLoad_ = null;
            return true;
        }
        /// <summary>
        /// Draws background, snow, then gauge and text, advancing the snow once per call, so snow
        /// speed follows frame rate.
        /// </summary>
        public void LoadBox(Graphics g, string str, int cnt, int num)
        {
            this.loop_ = (this.loop_ + 1) % int.MaxValue;
            // The first call runs 80 updates so the screen starts already filled with snow.
            if (this.snows_ == null)
            {
                this.snows_ = new List<Snow>();
                for (int i = 0; i < 80; i++)
                {
                    this.SnowUpdate();
                }
            }

            this.SnowUpdate();
            // Centers the background vertically using the height from its bounding rectangle at
            // index 3.
            int bgY = (MyFormBase.view_.GetGameHeight() - this.resLoad_.seb[0].GetBoundingRect()[3]) / 2;
            this.resLoad_.DrawSeb(g, 0, bgY, 0, this.slideWait_);
            for (int i = 0; i < this.snows_.Count; i++)
            {
                Snow s = this.snows_[i];
                this.resLoad_.DrawSeb(g, s.x_, s.y_, 3, s.size_);
            }

            // When another form such as a dialog is on top, only background and snow are drawn.
            if (!MyFormBase.apdat_.IsTopForm(this))
            {
                return;
            }

            int centerX = MyFormBase.view_.GetGameWidth() >> 1;
            int centerY = MyFormBase.view_.GetGameHeight() >> 1;
            // Callers outside loading pass 0 and 0, which gives an empty gauge.
            this.DrawGauge(g, centerX, centerY, Lib.GetRatio(cnt, num));
            int stringWidth = 0;
            int dotIndex;
            // Text width is measured up to the first dot, so the centered text does not shift as
            // dots are added.
            if ((dotIndex = str.IndexOf(".")) != -1)
            {
                stringWidth = g.GetFont(null).StringWidth(StringEx.SubstringJ(str, 0, dotIndex));
            }
            else
            {
                stringWidth = g.GetFont(null).StringWidth(str);
            }

            g.SetColor(72, 89, 171);
            g.DrawString(str, (MyFormBase.view_.GetGameWidth() - stringWidth) / 2 + 5, centerY - 10, 64);
        }
        private void DrawGauge(Graphics g, int x, int y, int ratio)
        {
            Lib.DrawMater(g, this.resLoad_, 1, x, y, ratio, ThreadLoadResource.LOAD_ATLAS_COLOR);
        }

        /// <summary>
        /// The state must be 0 to 7 or the softLabels_ lookup throws; soft labels change before
        /// state_ so the frame loop never sees the new state with the old labels.
        /// </summary>
        private void ChangeState(int state)
        {
            int[] array = softLabels_[state];
            SetSoftLabel(main.AppData.softLabels_[array[0]], main.AppData.softLabels_[array[1]]);
            this.state_ = state;
            this.frame_ = 0;
        }
        /// <summary>
        /// First-run setup: creates the record store, then fills store 0 with one 5120-byte record
        /// and four of 122,880 bytes each (120*1024), closing the store in finally even if an add
        /// fails.
        /// </summary>
        private void InitApp()
        {
            this.firstBoot_ = true;
            RecordStore.CreateRecordStore();
            RecordStore recordStore = null;
            try
            {
                recordStore = RecordStore.OpenRecordStore(0);
                recordStore.AddRecord(5120);

                //今4枚
                int max = recordStore.GetSizeAvailable() / 1 - RecordStore.GetRecordInfoSize();
                int size = 120 * 1024;
                recordStore.AddRecord(size);
                recordStore.AddRecord(size);
                recordStore.AddRecord(size);
                recordStore.AddRecord(size);
            }
            finally
            {
                if (recordStore != null)
                {
                    recordStore.CloseRecordStore();
                }

                recordStore = null;
            }

            // Default system save data is built and written only after the records exist.
            MyFormBase.apdat_.InitSystemSaveData();
            MyFormBase.apdat_.SaveSystem();
            Assets.Scripts.data.MonkeyForBanhao.IsCreateRecordStoreOK = true;
        }

        /// <summary>
        /// Each stage runs only if state_ matches, so a run started at STATE_LOAD goes straight to
        /// loading; any failing stage stores e_ and error_, switches to ERROR and returns, and
        /// finally clears th_.
        /// </summary>
        public void Run()
        {
            // Waits half a second before any work.
            JThread.Sleep(500L);
            this.loadMax_ = 0;
            this.loadCnt_ = 0;
            try
            {
                if (this.state_ == BootForm.STATE_BOOT)
                {
                    try
                    {
                        // Raises sysSave_.ints[0] to at least 100 and saves.
                        if (MyFormBase.apdat_.sysSave_.ints[0] < 100)
                        {
                            MyFormBase.apdat_.sysSave_.ints[0] = 100;
                            MyFormBase.apdat_.SaveSystem();
                        }

                        // Boot countdown: decremented and saved every boot; at 0 or below, with
                        // registration enabled, registration runs, so a stored 1 triggers it on
                        // this boot.
                        MyFormBase.apdat_.sysSave_.ints[5]--;
                        MyFormBase.apdat_.SaveSystem();
                        if (MyFormBase.apdat_.sysSave_.ints[5] <= 0 && Config.REGIST_ENABLE)
                        {
                            this.ChangeState(BootForm.STATE_REGIST);
                        }
                        else
                        {
                            this.ChangeState(BootForm.STATE_LOAD);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }

                        this.e_ = ex;
                        this.error_ = MyFormBase.LT("読み込みに失敗しました。");
                        this.ChangeState(BootForm.STATE_ERROR);
                        return;
                    }
                }

                if (this.state_ == BootForm.STATE_REGIST)
                {
                    try
                    {
                        this.regist_ = MyFormBase.apdat_.CgiRegist("-1", "0");
                        // After a successful registration the countdown restarts at 8, so it
                        // repeats about every eighth boot.
                        MyFormBase.apdat_.sysSave_.ints[5] = 8;
                        MyFormBase.apdat_.SaveSystem();
                        this.ChangeState(BootForm.STATE_LOAD);
                    }
                    catch (Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }

                        this.e_ = ex;
                        this.error_ = MyFormBase.apdat_.GetHttpErrorText();
                        this.ChangeState(BootForm.STATE_ERROR);
                        return;
                    }
                }

                // This state only forwards to STATE_LOAD.
                if (this.state_ == BootForm.STATE_SET_LOAD_MODE)
                {
                    try
                    {
                        var nextState = STATE_LOAD;
                        ChangeState(nextState);
                    }
                    catch (Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }
                        this.e_ = ex;
                        this.error_ = MyFormBase.LT("読み込みに失敗しました。");
                        this.ChangeState(BootForm.STATE_ERROR);
                        return;
                    }
                }

                if (this.state_ == BootForm.STATE_LOAD)
                {
                    try
                    {
                        this.Load();
                    }
                    catch (Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }

                        this.e_ = ex;
                        Lib.Log(string.Empty + this.e_);
                        this.error_ = MyFormBase.LT("読み込みに失敗しました。");
                        this.ChangeState(BootForm.STATE_ERROR);
                        return;
                    }
                }

                // Rooted devices fail in non-debug builds after sysSave_.ints[17] is cleared and
                // saved; otherwise the service starts, and the worker stops without a state change
                // if no forms remain.
                try
                {
                    BririlinService b = BririlinService.GetInstance();
                    if (b.CheckRoot() && !Config.DEBUG)
                    {
                        MyFormBase.apdat_.sysSave_.ints[17] = 0;
                        MyFormBase.apdat_.SaveSystem();
                        this.error_ = MyFormBase.LT("起動できません \n Root端末の場合は解除して下さい");
                        this.e_ = new Exception("root check");
                        this.ChangeState(BootForm.STATE_ERROR);
                        return;
                    }
                    else
                    {
                        b.Start();
                        if (this.formMan_.GetFormsNum() == 0)
                        {
                            return;
                        }

                        AnalyticsTracker.DispatchPageView();
                    }
                }
                catch (Exception ex)
                {
                    if (Config.PRINT)
                    {
                        Log.Info(ex);
                    }

                    this.e_ = ex;
                    this.error_ = Http.GetErrorText();
                    this.ChangeState(BootForm.STATE_ERROR);
                    return;
                }

                try
                {
                    // Defaults to 5; a registration reply whose second line parses above 100 sets
                    // 0, and any parse or index failure also sets 0.
                    this.bowWait_ = 5;
                    if (this.regist_ != null)
                    {
                        string[] array = StringUtil.Split(JString.New(this.regist_), "\n");
                        if (JInteger.ParseInt(array[1]) > 100)
                        {
                            this.bowWait_ = 0;
                        }
                    }
                }
                catch (Exception)
                {
                    this.bowWait_ = 0;
                }

                // Advances the background one frame per 100 ms until it wraps, then holds the last
                // frame: with 10 frames from 0 it steps 1 to 9, wraps to 0, is set to 9 and
                // breaks, about 900 ms.
                while (true)
                {
                    int maxFrame = this.resLoad_.seb[0].GetMaxFrame();
                    this.slideWait_ = (this.slideWait_ + 1) % maxFrame;
                    if (this.slideWait_ == 0)
                    {
                        this.slideWait_ = maxFrame - 1;
                        break;
                    }

                    JThread.Sleep(100L);
                }

                this.ChangeState(BootForm.STATE_FINISH);
            }
            finally
            {
                this.th_ = null;
            }
        }
        /// <summary>
        /// Runs on the worker thread and returns only after image, sound, season and game data
        /// loading finish, driving loadCnt_ toward loadMax_.
        /// </summary>
        public void Load()
        {
            this.loadMax_ = 32;
            this.loadCnt_ = 0;
            long startTime = JSystem.CurrentTimeMillis();
            JRuntime runtime = JRuntime.GetRuntime();
            // Collects garbage between short sleeps so the free-memory figure is a baseline for
            // the debug log at the end.
            JThread.Sleep(100L);
            JSystem.Gc();
            JThread.Sleep(100L);
            long freeMemory = runtime.FreeMemory();

            long imageStartTime = JSystem.CurrentTimeMillis();

            // Twenty-three pairs passed to ThreadLoadResource: a resource number and a second
            // value that is -1 for every entry except 9, which carries 1024.
            var loadResourceNos = new int[][]
            {
                new []{1, -1},
                new []{4, -1},
                new []{6, -1},
                new []{7, -1},
                new []{9, 1024},
                new []{11, -1},
                new []{14, -1},
                new []{15, -1},
                new []{16, -1},
                new []{17, -1},
                new []{18, -1},
                new []{20, -1},
                new []{21, -1},
                new []{25, -1},
                new []{26, -1},
                new []{27, -1},
                new []{28, -1},
                new []{29, -1},
                new []{30, -1},
                new []{31, -1},
                new []{13, -1},
                new []{19, -1},
                new []{2, -1},
            };
            ThreadLoadResource.Init(loadResourceNos, null, null);
            // The loader stores and fetches resource managers through AppData's getter and setter.
            ThreadLoadResource.RegistGetFunc(new ThreadLoadResource.GetResourceManager(MyFormBase.apdat_.GetResourceManager));
            ThreadLoadResource.RegistSetFunc(new ThreadLoadResource.SetResourceManager(MyFormBase.apdat_.SetResourceManager));
            var id = 2;
            // tp is static, so the sound setup delegate is built once and reused on later boots.
            if (tp == null)
            {
                tp = res =>
                {
                    res.Load(main.AppData.RSFILENAMESS[1][2], 3);

                    // Sounds absent from the BGM table get type 1; BGM sounds get type 0 and loop
                    // forever unless their BGM entry is 4. The -1 check treats Search's -1 as not
                    // found.
                    for (int i = 0; i < res.sound.Length; i++)
                    {
                        int bgmIndex = main.AppData.Search(main.AppData.BGM, i);
                        if (res.sound[i] != null)
                        {
                            if (bgmIndex == -1)
                            {
                                res.sound[i].SetSoundType(1);
                            }
                            else
                            {
                                res.sound[i].SetSoundType(0);
                                if (main.AppData.BGM[bgmIndex] != 4)
                                {
                                    res.sound[i].SetLoop(-1);
                                }
                            }
                        }
                    }
                };
            }

            ThreadLoadResource.RegistLoadSound(id, tp);
            byte[] atlasData;

            // Cached atlas data from sysSave_.bins[13] goes in and the result is written back and
            // saved for the next boot.
            atlasData = ThreadLoadResource.Load(MyFormBase.apdat_.sysSave_.bins[13], ref this.loadCnt_, ref this.loadMax_);
            MyFormBase.apdat_.sysSave_.bins[13] = atlasData;
            MyFormBase.apdat_.SaveSystem();
            Log.Info("img end : " + (JSystem.CurrentTimeMillis() - imageStartTime), null);
            MyFormBase.apdat_.LoadSeason(3);
            this.loadCnt_++;
            // Pool work reads record 0 of store 1, counts progress, then inflates the bytes and
            // loads game data through AppData.
            ThreadPool.QueueThread(delegate(object state)
            {
                RecordStore recordStore = RecordStore.OpenRecordStore(1);
                byte[] data = recordStore.ReadRecord(0);
                recordStore.CloseRecordStore();
                this.loadCnt_++;
                MyFormBase.apdat_.LoadData(new JarInflater(data));
            }, null);
            // Spins until the pool is idle, so the pool work is finished before Load returns.
            do
            {
            }

            while (ThreadPool.IsWork());
            if (Config.DEBUG)
            {
                Lib.Log("free=" + (freeMemory - runtime.FreeMemory()) / 1024);
                Lib.Log("load end" + (JSystem.CurrentTimeMillis() - startTime) + "ms");
                Lib.Log("loadMax=" + this.loadCnt_);
            }
        }

        /// <summary>
        /// Shared sound setup delegate, created on the first Load and kept for the process
        /// lifetime.
        /// </summary>
        private static ThreadLoadResource.LoadSound tp;

        /// <summary>
        /// Expects an object array holding an Image and an int atlas id, in that order.
        /// </summary>
        private void SetImageAtlas(object state)
        {
            object[] array = (object[])state;
            Image image = (Image)array[0];
            int imageAtlasId = (int)array[1];
            image.SetImageAtlasId(imageAtlasId);
        }

        /// <summary>
        /// Expects an int array with the resource id at index 0; any existing manager for that id
        /// is disposed before its replacement is read from store 1 and registered, and progress
        /// then advances.
        /// </summary>
        private void LoadResource(object state)
        {
            int[] array = (int[])state;
            int resourceId = array[0];
            ResourceManager resourceManager = MyFormBase.apdat_.GetResourceManager(resourceId);
            if (resourceManager != null)
            {
                resourceManager.Dispose();
            }

            resourceManager = new ResourceManager();
            byte[] data = RecordStore.ReadRecord(1, resourceId);
            resourceManager.Load(data, 3);
            MyFormBase.apdat_.SetResourceManager(resourceId, resourceManager);
            this.loadCnt_++;
        }
        /// <summary>
        /// Fetches scores with parameters "0,1", takes the second line of the reply and pads empty
        /// fields with 0: ",5," becomes "0,5," then "0,5,0", and "3,,7" becomes "3,0,7".
        /// </summary>
        public void UpdateScoreFromNetwork()
        {
            string params_ = "0,1";
            byte[] response = MyFormBase.apdat_.CgiGetScore(params_);
            string text = StringUtil.Split(JString.New(response), "\n")[1];
            if (text.StartsWith(","))
            {
                text = "0" + text;
            }

            if (text.EndsWith(","))
            {
                text += '0';
            }

            int emptyIndex;
            if (text.IndexOf(",,") != -1)
            {
                emptyIndex = text.IndexOf(",,");
                text = StringUtil.Replace(text, ",,", ",0,");
            }

            string[] scores = StringUtil.Split(text, ",");
            // Only fields 0 and 1 are used: an empty or zero field clears its pair (lngs 0 and 1,
            // or lngs 2 and 3), and any other value is written to both slots with the
            // previous-score label in strs. A non-numeric field throws out of this method.
            for (int i = 0; i < scores.Length; i++)
            {
                if (StringEx.Length(scores[i]) == 0 || JLong.ParseLong(scores[i]) == 0L)
                {
                    if (i == 0)
                    {
                        MyFormBase.apdat_.sysSave_.lngs[0] = 0L;
                        MyFormBase.apdat_.sysSave_.lngs[1] = 0L;
                    }
                    else if (i == 1)
                    {
                        MyFormBase.apdat_.sysSave_.lngs[2] = 0L;
                        MyFormBase.apdat_.sysSave_.lngs[3] = 0L;
                    }
                }
                else
                {
                    long score = JLong.ParseLong(scores[i]);
                    if (i == 0)
                    {
                        MyFormBase.apdat_.sysSave_.lngs[0] = score;
                        MyFormBase.apdat_.sysSave_.lngs[1] = score;
                        MyFormBase.apdat_.sysSave_.strs[0] = MyFormBase.LT("[以前のスコア]");
                    }
                    else if (i == 1)
                    {
                        MyFormBase.apdat_.sysSave_.lngs[2] = score;
                        MyFormBase.apdat_.sysSave_.lngs[3] = score;
                        MyFormBase.apdat_.sysSave_.strs[1] = MyFormBase.LT("[以前のスコア]");
                    }
                }
            }

            // Saved once after both fields are applied.
            MyFormBase.apdat_.SaveSystem();
        }
        /// <summary>
        /// Defers to the base hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
