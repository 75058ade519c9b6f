using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	// A picture drawn off the screen each frame (by its render callback) and drawn on it through Image.
	public class Offscreen : UnityEngine.MonoBehaviour
	{
		public delegate bool RenderCallback(Graphics g, Offscreen offscreen);
		public delegate void LayoutCallback(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

		static readonly List<Offscreen> live_ = new List<Offscreen>();

		RenderCallback render_, staticRender_;
		bool staticsDrawn_;	// a new offscreen draws its statics once by itself (the callers' reset flags ask only for redraws)
		int depth_;
		Matrix statics_ = new Matrix();

		public Image Image { get; private set; }

		public static Offscreen CreateOffscreen(RenderCallback render, RenderCallback staticRender, LayoutCallback layout, int depth)
		{
			int w, h;
			Image.Format format;
			Image.Filter filter;
			layout(out w, out h, out format, out filter);
			UnityEngine.GameObject go = new UnityEngine.GameObject("Offscreen");
			go.AddComponent<UnityEngine.Camera>();
			Offscreen o = go.AddComponent<Offscreen>();
			o.render_ = render;
			o.staticRender_ = staticRender;
			o.depth_ = depth;
			o.Image = Image.CreateImage(w, h, format, filter);
			live_.Add(o);
			return o;
		}

		// Called once a frame before the screen is drawn.
		internal static void RenderAll()
		{
			foreach (Offscreen o in live_.ToArray())
				if (o.render_ != null)
				{
					o.Image.texts_.Clear();
					o.Image.pictures_.Clear();
					o.render_(new Graphics(o.Image), o);
					if (!o.staticsDrawn_) o.RenderStatics();	// after the render, which sets where they go
				}
		}

		public void SetStaticsTransform(float x, float y, float angle, float scaleX, float scaleY)
		{
			statics_ = Matrix.Translate(x, y).Multiply(Matrix.Rotate(angle, 0, 0)).Multiply(Matrix.Scale(scaleX, scaleY));
		}

		public void RenderStatics()
		{
			if (staticRender_ == null) return;
			Graphics g = new Graphics(Image);
			g.PushMatrix(statics_);
			staticsDrawn_ = staticRender_(g, this);	// false: not drawn yet (its screen is not up), tried again next frame
		}

		public void Dispose()
		{
			live_.Remove(this);
			Image.Dispose();
			Destroy(gameObject);
		}
	}
}
