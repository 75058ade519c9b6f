/*
 * Runs the application's lifecycle. OnCreate starts the native plugin and background loads, shows
 * the boot form and fills the language tables from the system record. OnUpdate and OnDraw drive
 * the form manager once per frame and pick the frame rate. SetJingle and OnUpdate share the static
 * jingle fields: a jingle mutes the BGM channel, and once it has counted down enough stopped or
 * suspended frames the BGM volume is restored from the saved setting.
 */
using System;

using game;
using form;
using analytics;
using Assets.Scripts.data;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.io;
using bririlin.unity.util;
using bririlin.unity.form;

namespace main
{
    //============================================================================
    //  アプリケーションクラスです。
    //============================================================================
    public class Main : IApplication
    {
        /// <summary>
        /// The jingle currently set, or null; while SetJingle has set one, the BGM channel stays at
        /// volume 0.
        /// </summary>
        public static SoundBase jingle_;
        /// <summary>
        /// Stopped or suspended frames still to wait before the jingle is cleared; every SetJingle
        /// call resets it to 20.
        /// </summary>
        public static int jingleWait_;

        public Main()
        {
            Init(this);
        }

        public static Main GetInstance()
        {
            // The cast throws if the current application is not a Main.
            return (Main)GetCurrentApp();
        }

        //----------------------------------------------------------------------------
        //  初期化
        //----------------------------------------------------------------------------
        protected override void OnCreate()
        {
            base.OnCreate();
            native.AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);

            data.StreamingData sdata = data.StreamingData.GetInstance();
            // Runs as a coroutine, so OnCreate carries on without waiting for the ban words to
            // load.
            StartCoroutine(sdata.LoadBanWordData());

            AppData adat = AppData.GetInstance();
            Canvas cv = Canvas.GetInstance();
            cv.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
            FormManager fmg = FormManager.GetInstance();

            //  ゲーム画面のフォームに切り替え。
            cv.SetDisplayCurrent(this);
            surface.SurfaceManager.Setup();
            fmg.ChangeCurrentForm(adat.frmBoot_, false);

            //  テキストテーブルの読み込み。
            JarInflater jin = null;
            try
            {
                string[] lines = null;
                string[][] tbl = null;
                // Both tables come from one inflater over the system record; a failure while
                // reading or splitting is caught below, keeping whichever table was already set.
                jin = new JarInflater(RecordStore.ReadRecord(SaveRecorder.RECORD, SaveRecorder.REC_SYSTEM));
                //  ソフトキーのラベル。
                lines = StringUtil.LoadStringArray(jin, "softkey.txt");
                if (lines != null)
                {
                    tbl = new string[lines.Length][];
                    // Each softkey line becomes one row of tab-separated columns.
                    for (int i = 0; i < tbl.Length; i ++ ) tbl[i] = StringUtil.Split(lines[i], "\t");
                    Language.SetSoftLabelTable(tbl);
                }
                //  テキスト。
                lines = StringUtil.LoadStringArray(jin, "text.txt");
                if (lines != null)
                {
                    tbl = new string[lines.Length][];
                    for (int i = 0; i < tbl.Length; i ++ ) {
                        // Literal backslash-n pairs become real line breaks before splitting, so
                        // one cell can hold several lines.
                        lines[i] = StringUtil.Replace(lines[i], "\\n", "\n");
                        tbl[i] = StringUtil.Split(lines[i], "\t");
                    }
                    Language.SetTextTable(tbl);
                }
            }
            catch (Exception ex)
            {
                // Load errors are logged only when Config.PRINT is on; otherwise startup continues
                // silently.
                if (Config.PRINT) Log.Info(ex);
            }
            finally
            {
                // Closed on every path, including when a read throws.
                if (jin != null) jin.Close();
            }
            StartCoroutine(MonkeyForBanhao.GetInstance().FirstTimeCopyStorage());
        }

        //----------------------------------------------------------------------------
        //  毎フレームの更新処理
        //----------------------------------------------------------------------------
        protected override void OnUpdate()
        {
            AppData adat = AppData.GetInstance();
            Canvas cv = Canvas.GetInstance();
            FormManager fmg = FormManager.GetInstance();

            // The rate is reset to 20 every frame, and the checks below may override it after
            // Execute. The last matching check wins, so holding both debug keys gives 2.
            fmg.SetTargetFps(20);
            fmg.Execute();
            //ジングルの停止。
            if ( jingle_ != null ) {
                if (jingle_.GetState() == SoundPlayer.STATE_STOP || jingle_.GetState() == SoundPlayer.STATE_SUSPEND) {
                    // The countdown uses post-decrement. Starting from 20, the jingle is cleared
                    // on the 21st stopped or suspended frame, when the value read is 0. Frames
                    // where it is playing do not reset the count.
                    if (jingleWait_-- <= 0) {
                        SetJingle(null);
                    }
                }
            }

            //  FPSの調整
            if (Config.FPS_UNLIMITED) {
                fmg.SetTargetFps(120);
            }
            if (Config.DEBUG_FAST && cv.CheckKeyState(Canvas.KEY_CCE))
            {
                fmg.SetTargetFps(400);
            }
            if (Config.DEBUG_SLOW && cv.CheckKeyState(Canvas.KEY_BACK))
            {
                fmg.SetTargetFps(2);
            }

            // Unity ignores targetFrameRate while vSync is on, so vSync is turned off before the
            // chosen rate is applied.
            UnityEngine.QualitySettings.vSyncCount = 0;
            UnityEngine.Application.targetFrameRate = fmg.GetTargetFps();
        }

        //----------------------------------------------------------------------------
        //  毎フレームの描画処理
        //----------------------------------------------------------------------------
        protected override void OnDraw()
        {
            // Any exception from drawing is logged and swallowed, so one bad frame does not escape
            // the draw callback.
            try {
                FormManager fmg = FormManager.GetInstance();
                fmg.OnDraw();
            } catch ( Exception e ) {
                Log.Info(e);
            }
        }

        protected override void OnResume()
        {

        }

        protected override void OnSuspend()
        {
            // Sends pending analytics page views when the app is suspended.
            AnalyticsTracker.DispatchPageView();
        }

        protected override void OnDestroy()
        {
            native.AppPlugin.Finish();
        }

        //----------------------------------------------------------------------------
        //  ジングルを設定する。
        //----------------------------------------------------------------------------
        public static void SetJingle(SoundBase sound)
        {
            AppData adat = AppData.GetInstance();
            SoundPlayer snd = SoundPlayer.GetInstance();

            jingle_ = sound;
            // Clearing also resets the countdown, so the next jingle starts a fresh wait.
            jingleWait_ = 20;
            if ( jingle_ == null ) {
                // Restores the saved BGM setting scaled by 51; for example, a setting of 3 gives a
                // volume of 153.
                snd.SetVolume(Sound.CH_BGM, adat.sysSave_.ints[EditForm.PAGE_SETTING_NUM_BGM] * 51);
            } else {
                snd.SetVolume(Sound.CH_BGM, 0);
            }
        }

        public static SoundBase GetJingle()
        {
            return jingle_;
        }

        public override FormManagerBase GetFormManager()
        {
            return FormManager.GetInstance();
        }

    }
}
