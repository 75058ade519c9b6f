/*
 * Lazily created singleton that hooks the base manager's update and draw phases. Before each
 * update it refreshes player data and compares the top form with last frame's, adjusting a
 * SubForm's wait or touch-invalid time on certain transitions. After updating it plays queued
 * sound effects and times the update; after drawing it times the draw and, in debug mode, overlays
 * a PrintForm.
 */
namespace form
{
using bririlin.unity.form;

using main;




public class FormManager : FormManagerBase
{

	private static FormManager instance_;


	private int lastTopFormId_;
	private int lastTopFormType_;
	private int lastTopFormChara_;

	public int loopCounter_;

	private int selectKeyWait_ = 0;

	private PrintForm print_;	// the debug information (BootForm's key 1 turns it on and off)
	private long updateFrom_;
	private long drawFrom_;


	internal FormManager() : base()
	{
		SetTargetFps(20);

		// -1 means no top form has been seen yet.
		lastTopFormId_ = -1;
		lastTopFormType_ = -1;
	}

	public static FormManager GetInstance()
	{
		if (instance_==null) {
			instance_ = new FormManager();
		}
		return instance_;
	}

	public override void Resume()
	{
		base.Resume();
	}



	protected override void PreUpdate()
	{
		base.PreUpdate();
		updateFrom_ = java.lang.JSystem.CurrentTimeMillis();
		AppData appData = AppData.GetInstance();

		if (appData.player_ != null) {
			appData.player_.UpdateDatas();
		}

		{
			FormBase form = GetTopForm();
			// Only id 4 is cast to SubForm, so the cast relies on that id.
			if (form.GetId() == 4) {
				SubForm sForm = (SubForm)form;

				//キャラ変更キャンセル
				if (form.GetId()==lastTopFormId_
					&& sForm.type_==0
					&& sForm.type_==lastTopFormType_
					&& sForm.humanCharaIndex_!=lastTopFormChara_
					) {
					sForm.wait_ = 5;
				}

				//詳細画面からのイベント情報画面復帰時にタッチを無効化
				if (lastTopFormId_ == 2
					&& sForm.type_ == 0
					) {
					sForm.touchInvalidTime_ = java.lang.JSystem.CurrentTimeMillis();
				}

				// Kept only while id 4 is on top, so these hold the last SubForm's values across
				// other forms.
				lastTopFormType_ = sForm.type_;
				lastTopFormChara_ = sForm.humanCharaIndex_;
			}
			lastTopFormId_ = form.GetId();
		}
	}



	protected override void Updated()
	{
		AppData appData = AppData.GetInstance();

		ext.util.Lib.process();


		appData.PlaySeFinal();

		// Wraps to 0 instead of overflowing: int.MaxValue - 1 plus 1 is int.MaxValue, and modulo
		// gives 0.
		loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
		// Measured from the PreUpdate timestamp, so it covers all the update work.
		PrintForm.updateMSec_ = java.lang.JSystem.CurrentTimeMillis() - updateFrom_;

		base.Updated();
	}

	protected override void PreDraw()
	{
		base.PreDraw();
		drawFrom_ = java.lang.JSystem.CurrentTimeMillis();
	}

	protected override void Drawn()
	{
		base.Drawn();
		PrintForm.drawMSec_ = java.lang.JSystem.CurrentTimeMillis() - drawFrom_;
		if (bririlin.common.cfg.Config.SHOW_DEBUG && !IsCapturing()) {	// a capture may hide it
			// Created once on the first debug draw, then reused.
			if (print_ == null) {
				print_ = new PrintForm();
				print_.Init();
			}
			bririlin.unity.ui.Graphics g = bririlin.unity.ui.Canvas.GetInstance().GetGraphics();
			surface.GameView view = surface.GameView.GetInstance();
			g.SetRenderRect(view.GetX(), view.GetY(), view.GetWidth(), view.GetHeight());
			g.Scale(view.GetScaleRatio());
			g.ClearClip();
			g.SetOrigin(0, 0);
			print_.Draw(g);
		}
	}

}

}
