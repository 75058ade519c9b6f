/*
 * Shows short touch feedback: each effect records where and when a touch happened and moves with
 * an optional velocity and acceleration on each Frame call. Draw renders an expanding, fading copy
 * of an image for button and build-tab touches. Frame reports the effect finished after 400 ms so
 * the manager can drop it. Instances are reused, so Init must reset all of their state before each
 * use.
 */
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using form;

namespace surface
{
    public class TouchEffect
    {

        public static int ID_BUTTON;
        public static int ID_BUILDTAB = 1;
        public static int ID_HUMAN = 2;
        public static int ID_MAPCHIP = 3;

        public SurfaceBase surface_;

        public float x_, y_;

        public float vx_, vy_;

        public float ax_, ay_;

        public long time_;

        public long key_;

        public int id_;

        public object arg_;

        public TouchEffect()
        {
        }

        internal long lastFrameTime_;

        public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component)
        {
            Init(surface, id, x, y, component, null);
        }

        /// <summary>
        /// Start time and last frame time take one clock reading, so the first Frame measures from
        /// creation. Velocity and acceleration are zeroed because a reused instance would otherwise
        /// keep its old motion, and key_ stays 0 when no component is given.
        /// </summary>
        public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
        {
            this.surface_ = surface;
            this.id_ = id;
            this.x_ = x;
            this.y_ = y;
            this.time_ = this.lastFrameTime_ = JSystem.CurrentTimeMillis();
            this.arg_ = arg;

            this.key_ = 0;
            if (component != null)
            {
                this.key_ = component.GetKey();
            }

            this.vx_ = this.vy_ = 0;
            this.ax_ = this.ay_ = 0;
        }

        public bool Frame()
        {
            int e = 8;
            // Counts whole 50 ms steps since Init; after 8 steps (400 ms) the effect reports
            // itself finished.
            int f = (int)(JSystem.CurrentTimeMillis() - time_) / 50;

            if (f >= e)
            {
                return true;
            }

            double lvx = vx_;
            double lvy = vy_;

            // Seconds since the last Frame. Position moves with the old velocity before
            // acceleration changes it: vx 100, ax -400 and 0.05 s move x by 5 and leave vx at 80.
            float elapsed = (JSystem.CurrentTimeMillis() - lastFrameTime_) / 1000f;

            // Speed
            this.x_ += this.vx_ * elapsed;
            this.y_ += this.vy_ * elapsed;

            // Acceleration
            this.vx_ += this.ax_ * elapsed;
            this.vy_ += this.ay_ * elapsed;

            // Attenuation
            if ((lvx >= 0f && this.vx_ < 0f) || (this.vx_ >= 0f && lvx < 0f))
            {
                this.vx_ = 0f;
            }

            if ((lvy >= 0f && this.vy_ < 0f) || (this.vy_ >= 0f && lvy < 0f))
            {
                this.vy_ = 0f;
            }

            this.lastFrameTime_ = JSystem.CurrentTimeMillis();

            return false;
        }

        public void Draw(Graphics g)
        {
            float scale = this.surface_.GetScaleRatio() / 100;
            int f = (int)(JSystem.CurrentTimeMillis() - time_) / 50;

            if (id_ == ID_BUTTON)
            {
                // Button effects expect arg_ to hold the image and a float array: drawn width and
                // height at 0 and 1, and the source rectangle at 2 to 5, each rounded to the
                // nearest integer.
                object[] args = (object[])arg_;
                Image image = (Image)args[0];
                float[] data = (float[])args[1];

                // Fades 18 per step and grows 2.5 units per step around the touch point; at step
                // 4, alpha is 88 and the image is 10 units wider.
                int alpha = 160 - 18 * f;

                if (alpha <= 0)
                {
                    return;
                }

                float width = 2.5f * f * scale;
                float height = 2.5f * f * scale;

                float layoutX = surface_.GetX() + x_ * scale - width / 2;
                float layoutY = surface_.GetY() + y_ * scale - height / 2;
                float layoutWidth = data[0] * scale;
                float layoutHeight = data[1] * scale;

                // Blends at the current alpha, then returns to mode 0 at full alpha so later
                // drawing is not blended.
                g.SetRenderMode(1, alpha, 255 - alpha);
                g.DrawScaledImage(image, layoutX, layoutY, layoutWidth + width, layoutHeight + height,
                                (int)(data[2] + 0.5f), (int)(data[3] + 0.5f), (int)(data[4] + 0.5f), (int)(data[5] + 0.5f));
                g.SetRenderMode(0, 255, 0);
            }
            else if (id_ == ID_BUILDTAB)
            {
                AppData apdat = AppData.GetInstance();
                // The sprite data gives the image index at 1, the source rectangle at 2 to 5 and
                // an offset at 6 and 7 that is added to the touch position.
                int[] data = apdat.resWindow_.seb[6].GetSprite(1, 0);

                int alpha = 180 - 20 * f;
                if (alpha <= 0)
                {
                    return;
                }

                float width = 3 * f * scale;
                float height = 3 * f * scale;

                float layoutX = surface_.GetX() + (x_ + data[6]) * scale - width / 2;
                float layoutY = surface_.GetY() + (y_ + data[7]) * scale - height / 2;
                float layoutWidth = data[4] * scale;
                float layoutHeight = data[5] * scale;

                g.SetRenderMode(1, alpha, 255 - alpha);
                g.DrawScaledImage(apdat.resCom_.img[data[1]], layoutX, layoutY, layoutWidth + width, layoutHeight + height,
                                data[2], data[3], data[4], data[5]);
                g.SetRenderMode(0, 255, 0);
            }
            else if (id_ == ID_HUMAN)
            {
            }
            else if (id_ == ID_MAPCHIP)
            {
            }
        }
    }

}
