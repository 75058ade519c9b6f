/*
 * Owns the game's three screen surfaces (the square game view, the touch pad and the ad banner)
 * and lays them out for the current screen. Setup runs once: it creates the singleton, records
 * whether the screen started wide, hands the manager to the Canvas, loads view and pad data from
 * storage and registers the three surfaces. AdjustSurfaceLayout then works out scale ratios, pad
 * mode, fullscreen state, sizes and positions from the app and canvas dimensions, so Setup must
 * run before it. Draw clears the canvas, lets the base class draw the surfaces and then draws
 * touch effects on top.
 */
using System;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.ad;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.common.widget;
using main;
using form;
using system.surface;

namespace surface
{
    public class SurfaceManager : SurfaceManagerBase
    {

        /// <summary>
        /// Singleton set by Setup; while it is non-null, later Setup calls return at once.
        /// </summary>
        internal static SurfaceManager instance_ = null;

        public static GameView view_;

        public static GamePad gpad_;

        public static GameBanner gban_;

        /// <summary>
        /// True when the screen was wide at Setup, judged with width and height read the other way
        /// round on side-mounted apps. AdjustSurfaceLayout compares this against the current size
        /// to decide whether to swap its dimensions.
        /// </summary>
        internal bool wide_ = false;

        /// <summary>
        /// Set through SetLayoutMode; when true, AdjustSurfaceLayout caps the view height to the
        /// app viewport.
        /// </summary>
        internal bool layoutMode_ = false;

        private SurfaceManager()
            : base()
        {
        }

        // Sets up the surface list.
        public static void Setup()
        {
            if (instance_ != null)
            {
                return;
            }
            instance_ = new SurfaceManager();

            // For a normal app wide means width greater than height, e.g. 1280x720 gives true; a
            // side app inverts the test, so the same 1280x720 gives false.
            IApplication app = IApplication.GetCurrentApp();
            if (!app.IsSide())
            {
                instance_.wide_ = (app.GetWidth() > app.GetHeight());
            }
            else
            {
                instance_.wide_ = (app.GetWidth() < app.GetHeight());
            }

            Canvas c = Canvas.GetInstance();
            c.SetSurfaceManager(instance_);

            JarInflater inf = null;
            try
            {
                // Any failure while reading or inflating system.dat is swallowed, and the surfaces
                // are still registered below with whatever GameView and GamePad hold.
                inf = new JarInflater(Storage.Read(3, false, "system.dat"));
                GameView.Load(inf);
                GamePad.Load(inf);
            }
            catch (Exception e)
            {
            }
            finally
            {
                // The finally block closes the inflater whether loading succeeded or not.
                if (inf != null)
                {
                    inf.Close();
                }
                inf = null;
            }

            // Fills the static fields and the surface list in this order: view, pad, banner.
            instance_.surfaceList_.Add(view_ = GameView.GetInstance());
            instance_.surfaceList_.Add(gpad_ = GamePad.GetInstance());
            instance_.surfaceList_.Add(gban_ = GameBanner.GetInstance());
        }

        // Change screen size and etc
        public override void AdjustSurfaceLayout()
        {
            AppData apdat = AppData.GetInstance();
            Canvas cv = Canvas.GetInstance();
            TouchEffectManager tem = TouchEffectManager.GetInstance();
            FormManager fm = FormManager.GetInstance();

            // With no form open there is nothing to lay out, so the sizes stay as they were.
            if (fm.GetFormsNum() == 0)
            {
                return;
            }

            FormBase winForm = fm.GetForm(0);

            // A pad height of zero means no earlier layout has set it, so this is the first
            // adjustment; that enables the short sleep after a fullscreen switch below.
            bool firstAdjust = (gpad_.GetHeight() == 0);

            UpdateAdMobView();

            if (!cv.IsGetStatusBarHeight())
            {
                cv.GetStatusBarHeight();
            }

            if (!cv.IsGetStatusBarPosition())
            {
                cv.GetStatusBarPosition();
            }

            IApplication app = IApplication.GetCurrentApp();

            int setupLayoutWidth = app.GetWidth();
            int setupLayoutHeight = app.GetHeight();
            int layoutWidth = cv.GetWidth2();
            int layoutHeight = cv.GetHeight2();

            int temp;

            if (!Config.DEBUG)
            {
                // If the current orientation no longer agrees with wide_, both the app size and
                // the canvas size are swapped so the layout keeps the orientation recorded at
                // Setup. For example, wide_ false on a normal app and a 1280x720 report becomes
                // 720x1280. Debug builds skip this.
                if ((!wide_ && (app.IsSide() ? setupLayoutWidth < setupLayoutHeight : setupLayoutWidth > setupLayoutHeight)) ||
                    (wide_ && (app.IsSide() ? setupLayoutWidth > setupLayoutHeight : setupLayoutWidth < setupLayoutHeight)))
                {
                    // Reverse the layout size if it does not fit to the phone size.
                    temp = setupLayoutWidth;
                    setupLayoutWidth = setupLayoutHeight;
                    setupLayoutHeight = temp;

                    temp = layoutWidth;
                    layoutWidth = layoutHeight;
                    layoutHeight = temp;
                }
            }

            // The ad strip is taken from the height only when ads are enabled and either the ad
            // size setting is 4 or the layout is portrait.
            if (Config.AD_SIZE == 4 || setupLayoutHeight > setupLayoutWidth)
            {
                if (GameDefines.ADMOB_ENABLE)
                {
                    // Shrink the surface area for the ad.
                    setupLayoutHeight -= AdMobView.GetAdHeight();
                    layoutHeight -= AdMobView.GetAdHeight();
                }
            }

            // Example: a scale of 200 gives padSize 480, and the pad ratio set below is
            // 480*100/320 = 150, so the pad always scales at three quarters of the device ratio.
            float scale = app.GetScaleRatio(true);
            // The width of the pad is always to fit. In the case of 240x320, thinning correction
            float padSize = (240f * scale) / 100;
            float defaultSize = 320;

            // Magnification of the view, is defined from the device width.
            view_.SetScaleRatio(app.GetScaleRatio(false));
            // The magnification of the pad, specified by the width and height of the pad.
            gpad_.SetScaleRatio(padSize * 100 / defaultSize);

            // The old sizes are kept so that, at the end, touch effects can be dropped from any
            // surface whose size changed.
            int viewW = view_.GetWidth();
            int viewH = view_.GetHeight();
            int padW = gpad_.GetWidth();
            int padH = gpad_.GetHeight();

            float viewScale = view_.GetScaleRatio();
            float padScale = gpad_.GetScaleRatio();

            // Modify the size of the view by the magnification rate.
            view_.SetSize((int)(240 * viewScale / 100f + 0.01f), (int)(240 * viewScale / 100f + 0.01f));
            // Modify the size of the pad are set, because it has been changed from the magnification.
            gpad_.SetSize(view_.GetWidth(), layoutHeight);

            int newPadSizeFull = (int)(GamePad.SIZE_FULL * padScale / 100f + 0.01f);
            int newPadSizeNormal = (int)(GamePad.SIZE_PLAIN * padScale / 100f + 0.01f);
            int newPadSizeMinimum = (int)(GamePad.SIZE_PLAIN_MIN * padScale / 100f + 0.01f);

            // Height left under the square view for the pad. Below the scaled minimum pad size the
            // pad mode becomes 2, otherwise 1.
            int padSubHeight = setupLayoutHeight - view_.GetHeight();

            int viewMode = gpad_.GetMode();

            if (padSubHeight < newPadSizeMinimum)
            {
                viewMode = 2;
            }
            else if (padSubHeight < newPadSizeFull)
            {
                viewMode = 1;
            }
            else
            {
                viewMode = 1;
            }

            if (viewMode != gpad_.GetMode())
            {
                gpad_.SetMode(viewMode);
            }

            int padHeight = 0;
            // Mode 0 uses the full pad size. Mode 1 first takes the status bar from the free
            // height and caps the pad at the normal size: 920 free with a 50 status bar leaves
            // 870, so the pad gets the normal size if that is 870 or less, otherwise 870. Mode 2
            // keeps a pad height of zero.
            if (viewMode == 0)
            {
                padHeight = newPadSizeFull;
            }
            else if (viewMode == 1)
            {
                padSubHeight -= cv.GetStatusBarHeight();
                padHeight = (padSubHeight >= newPadSizeNormal) ? newPadSizeNormal : padSubHeight;
            }

            gpad_.SetHeight(padHeight);

            bool isFullScreen = false;
            if (viewMode == 2)
            {
                isFullScreen = true;
            }

            // Fullscreen is on only in mode 2 and is toggled only when it differs from the canvas.
            // On the first adjustment a 100 ms pause comes before the canvas size is read again.
            if (isFullScreen != cv.IsFullscreen())
            {
                cv.Fullscreen(isFullScreen);
                if (firstAdjust)
                {
                    try
                    {
                        JThread.Sleep(100);
                    }
                    catch (Exception e) { }
                }
            }

            // The canvas size is read again because the fullscreen switch can change it, and the
            // ad strip is subtracted again under the same condition as before.
            layoutWidth = cv.GetWidth2();
            layoutHeight = cv.GetHeight2();

            if (Config.AD_SIZE == 4 || setupLayoutHeight > setupLayoutWidth)
            {
                if (GameDefines.ADMOB_ENABLE)
                {
                    // Shrink the surface area for the ad.
                    layoutHeight -= GameDefines.GetAdHeight();
                }
            }

            if (viewMode == 2)
            {
                // In mode 2 the view fills the whole layout area from the top-left corner.
                view_.SetSize(layoutWidth, layoutHeight);
                view_.SetLocation(0, 0);
            }
            else
            {
                int viewportHeight = 0;

                if (layoutMode_)
                {
                    int[] viewport = app.GetViewport();
                    viewportHeight = (int)(viewport[1] * viewScale / 100f + 0.01f);
                }

                // The view takes all the height above the pad, so the y value computed below is 0
                // unless the viewport cap shortened the view. In that case the view sits right on
                // top of the pad: layoutHeight 1200, pad 600 and a view capped at 400 give y =
                // 1200 - (400 + 600) = 200.
                view_.SetHeight(layoutHeight - padHeight);

                if (viewportHeight > 0 && view_.GetHeight() > viewportHeight)
                {
                    view_.SetHeight(viewportHeight);
                }

                view_.SetLocation((layoutWidth - view_.GetWidth()) / 2, layoutHeight - (view_.GetHeight() + padHeight));
            }
            // The pad is then stretched over the whole layout area, so its centred x is 0.
            gpad_.SetSize(layoutWidth, layoutHeight);
            gpad_.SetLocation((layoutWidth - gpad_.GetWidth()) / 2, 0);

            // A pad taller than the layout would push the view above the top edge, so y is clamped
            // to 0.
            if (view_.GetY() < 0)
            {
                view_.SetLocation(view_.GetX(), 0);
            }

            // Remove the TouchEffect many has been left.
            if (padW != gpad_.GetWidth() || padH != gpad_.GetHeight())
            {
                tem.RemoveSurface(gpad_);
            }

            if ((viewW != view_.GetWidth() || viewH != view_.GetHeight()))
            {
                tem.RemoveSurface(view_);
            }

            // The banner sits just below the layout area, at the height that was taken off for the
            // ad, across the full app width.
            gban_.SetLocation(0, layoutHeight);
            gban_.SetSize(setupLayoutWidth, GameDefines.GetAdHeight());
        }

        // Drawing of all of the Surface Manager configuration information surface side.
        public override void Draw(Graphics g)
        {
            Canvas cv = Canvas.GetInstance();
            TouchEffectManager tem = TouchEffectManager.GetInstance();

            // Clears the full canvas to black so nothing from the last frame shows around the
            // surfaces.
            g.SetColor(0, 0, 0);
            g.FillRect(0, 0, cv.GetWidth(), cv.GetHeight());

            base.Draw(g);

            // Touch effects are drawn after the surfaces so they appear on top, then advanced by
            // one frame.
            tem.Draw(g);
            tem.Frame();
        }

        public override void DrawComponents(Graphics g)
        {
            // Components are drawn only when the pad's touch-range display is on and either the
            // pad or the view is being touched.
            if (gpad_.visibleTouchRange_)
            {
                if (gpad_.IsTouch() || view_.IsTouch())
                {
                    base.DrawComponents(g);
                }
            }
        }

        public void UpdateAdMobView()
        {
        }

        // Change to the layout of the wide-area-specific
        public void SetLayoutMode(bool enable)
        {
            layoutMode_ = enable;
        }

        public bool IsLayoutMode()
        {
            return layoutMode_;
        }
    }

}
