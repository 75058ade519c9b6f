/*
 * Draws an on-screen debug readout of frame rate, free heap, image statistics, draw and update
 * times and a skip count. Init must run before Draw, since Draw and DrawNum rely on the shared
 * AppData, the runtime and the screen size it stores. Screens taller than 240 get a filled strip
 * at y=240 with framed items laid left to right; smaller screens stack the items downward from
 * y=24. Each DrawInfo call advances the shared pos_ cursor, so the order of calls in Draw sets the
 * layout.
 */
using main;
using bririlin.common.cfg;
using bririlin.unity.util;
using bririlin.unity.ui;

namespace form
{
	// デバッグ情報用フォームクラス
	public class PrintForm : MyFormBase
	{
	
		private java.lang.JRuntime runtime_;
		/// <summary>
		/// Counts Draw calls; for the first 40 calls, labels are shown instead of numbers.
		/// </summary>
		private int loop_;
		
		private int screenWidth_;
		private int screenHeight_;
		private int[] pos_ = new int[2];
		
		/// <summary>
		/// 0 fills the strip black and stops, 1 shows labels then numbers, 2 always shows labels.
		/// </summary>
		private int mode_;
	
		/// <summary>
		/// These are public static, so other code can write them; this class only reads them.
		/// </summary>
		public static long drawMSec_;
		public static long updateMSec_;
		public static long skipCount_;
		
		public PrintForm() : base(6)
		{
		}
		public override bool Init()
		{
			base.Init();
			// DrawNum reads number sprites through this shared instance, so it must be set first.
			MyFormBase.apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			runtime_ = java.lang.JRuntime.GetRuntime();
			screenWidth_ = view_.GetGameWidth();
			screenHeight_ = view_.GetGameHeight();
			
			mode_ = 1;	// 簡易表示
			
			return true;
		}
		public override bool Update()
		{
			return true;
		}
		public override void Draw(Graphics g)
		{		
			loop_++;
			// The cursor is reset on every frame because DrawInfo moves it after each item.
			pos_[0] = 2;
			pos_[1] = 240;
			
			
			bool informationPanel_ = (screenHeight_>240);
			if (!informationPanel_) {
				// 情報表示欄が無い場合は上に表示
				pos_[1] = 24;
			}
			
			// 描画に影響する変数はここだけ
			int drawImageCount = Config.drawImageCount_;					// 描画したイメージの数
			int drawStringCount = Config.drawStringCount_;					// 描画した文字列の数
			int drawShapeCount = Config.drawShapeCount_;
			int drawImageArea = Config.drawImageArea_;						// 描画したイメージの面積
			int drawSourceImageArea = Config.drawSourceImageArea_;			// 描画したイメージのもとの面積


			// 情報欄の背景を白で塗りつぶす(iPhone以上のみ)
			if (informationPanel_) {
				g.SetColor(255, 255, 255);
				
				if (mode_ == 0) {
					g.SetColor(0, 0, 0);
				}
				
				g.FillRect(0.0f, pos_[1], 240, 20);
			}
			
			// 何も表示しない場合はここまで
			if (mode_ == 0) {
				return;
			}
			
			
			
			FormManager fm = FormManager.GetInstance();


			DrawInfo(g, (long) fm.GetFps(), pos_, 21, Graphics.GetColorOfRGB(0, 0, 0), false, "FPS");

			if (informationPanel_) {
				DrawInfo(g, runtime_.FreeMemory() / 1024, pos_, 42, Graphics.GetColorOfRGB(0, 0, 0), false, "HEAP");			// 空きメモリ(KB)
			}
		
			if (informationPanel_) {
				DrawInfo(g, drawImageCount, pos_, 28, Graphics.GetColorOfRGB(0, 0, 255), false, "icnt");					// 描画したイメージの数
				// Example: an area of 28800 gives 28800*100/57600 = 50.
				DrawInfo(g, Config.createImageArea_ * 100 / (240 * 240), pos_, 49, Graphics.GetColorOfRGB(255, 0, 0), true, "imake");	// 作成したイメージの面積
			}
		
			DrawInfo(g, drawMSec_, pos_, 21, Graphics.GetColorOfRGB(0, 255, 255), false, "drw");						// 描画に掛かった時間
			DrawInfo(g, updateMSec_, pos_, 21, Graphics.GetColorOfRGB(128, 128, 128), false, "upd");					// 更新に掛かった時間
			DrawInfo(g, skipCount_, pos_, 21, Graphics.GetColorOfRGB(128, 128, 128), false, "upd");
		}
		
		// デバッグ情報を表示する
		public void DrawInfo(Graphics g, long value, int[] pos, int w, int color, bool percent, string text)
		{
			bool informationPanel_ = (screenHeight_>240);
			
			if (informationPanel_) {
				g.SetColor(color);
				// The frame starts 1 pixel left of the item, spans w+1 pixels and is 13 high from
				// y+3.
				g.DrawRect(pos[0] - 1, pos[1] + 3, w+2 - 1, 13);
			}
			
			if (mode_ == 2 || loop_ < 40) {
				// 文字を表示
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.DrawString(text, pos[0] + w/2, pos[1] + 10, 34);
			} else {
				// 数値を表示
				DrawNum(g, value, pos[0], pos[1] + 10, w);
			}
			
			if (informationPanel_) {
				// Example: FPS at x=2 with w=21 moves the next item to x=28.
				pos[0] += w + 5;
			} else {
				pos[1] += 12;
			}
		}
		
		public void DrawNum(Graphics g, long value, int x, int y, int w)
		{
			DrawNum(g, value, x, y, w, false);
		}
		public void DrawNum(Graphics g, long value, int x, int y, int w, bool percent)
		{
			// 表示に使うセットスプライト
			int index = 14;
		
			if (percent) {
				// 値を100で割った小数で表示する
				string part1 = java.lang.JString.ValueOf(value/100);
				// Example: 1234 splits into "12" and "34", shown as 12.34; for 5, only "05" is
				// drawn because value/100 is 0.
				string part2 = StringUtil.FormatString(java.lang.JString.ValueOf(value%100), 2, '0');
			
				// Without the sprite set at index 14, text drawing is used instead.
				if (MyFormBase.apdat_.resCom_ == null || MyFormBase.apdat_.resCom_.seb == null 
					|| MyFormBase.apdat_.resCom_.seb[index] == null) {
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(part2, x + w, y, 36);
					if (value/100 > 0) {
						g.DrawString(part1 + ".", x + w - java.lang.StringEx.Length(part2)*6, y, 36);
					}
				} else {
					MyFormBase.apdat_.DrawNumImage(g, index, part2, x + w-1, y, 0, 36);
				
					if (value/100 > 0) {
						// この上のif文で、必要な時にしか適正な大きさが決まらないようになっている
						MyFormBase.apdat_.DrawNumImage(g, index, part1, x + w-1 - java.lang.StringEx.Length(part2)*MyFormBase.apdat_.resCom_.seb[index].GetSprite(0,0)[4] - 6, y, 0, 36);
				
						g.SetColor(Graphics.GetColorOfRGB(64,46,64));
						g.FillRect(x + w-1 - java.lang.StringEx.Length(part2)*MyFormBase.apdat_.resCom_.seb[index].GetSprite(0,0)[4] - 4, y+3, 2, 2);
						
					}
				}
			} else {
				if (MyFormBase.apdat_.resCom_ == null || MyFormBase.apdat_.resCom_.seb == null 
					|| MyFormBase.apdat_.resCom_.seb[index] == null) {
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawString(java.lang.JString.ValueOf(value), x + w, y, 36);
				} else {
					MyFormBase.apdat_.DrawNumImage(g, index, value, x + w-1, y, 0, 36);
				}
			}
		}
	
		public override bool Resume()
		{
			return true;
		}
		public override bool Finish()
		{
			return true;
		}
	
		/// <summary>
		/// Returns false, unlike the other overrides here.
		/// </summary>
		public override bool CheckMainWindow()
		{
			return false;
		}
	}
}
