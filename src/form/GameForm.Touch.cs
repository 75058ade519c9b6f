/*
 * Runs the game clock and turns key and touch input into cursor, camera, zoom and selection
 * changes on the current map. ProgressTime adds seconds to the time of day kept in save_.ints[3],
 * rolls days (ints[2]) and years (ints[1]), and then runs hourly, daily, seasonal and yearly
 * upkeep. OnTouchEvent sends touches on component 17 to OnTouchCamera, which dispatches on the
 * event type and updates shared fields: drugPos_, drugEndPos_, the touchCameraPoint_ sample list,
 * touchCameraSpeed_, and the drag flags. MoveCursor, called per frame, reads that state so a
 * released drag keeps gliding. GetDrugPos, GetCursorChip and GetTouchHuman resolve the current
 * touch point to a chip or a character.
 */
namespace form
{
	using main;
	using data;
	using game;
	using bririlin.common.cfg;
	using bririlin.unity;
	using bririlin.unity.math;
	using java.lang;
	using bririlin.unity.m3d4.util3d;
	using game.map;
	using System.Collections.Generic;
	using ext.util;
	using bririlin.unity.util;
	using bririlin.unity.surface;
	using surface;

	using UnityEngine;

	public partial class GameForm : MapFormBase
	{
		//==========================================================
		/// <summary>
		/// 時間を進める.
		/// </summary>
		public bool ProgressTime(int add, int frameCount)
		{
			bool skip = Config.DEBUG && canvas_.CheckKeyState(16);

			AppData ad = apdat_;
			Map nowMap = (Map)ad.player_.GetCurrentMap();

			errFunc_ = 10;
			errLine_ = 0;

			// ints[3] counts seconds into the day, so befHour is in seconds. For example, 3725
			// gives beforeHour 1 and beforeMin 2.
			int befHour = ad.save_.ints[3];
			int beforeHour = befHour / (60 * 60);
			int beforeMin = (befHour - beforeHour * 60 * 60) / 60;

			int beforeDay = ad.save_.ints[2];
			int beforeYear = ad.save_.ints[1];

			errLine_ = 10000;
			// add is in seconds. Everything after this line compares the new clock against the
			// values captured above.
			ad.save_.ints[3] += add;

			errLine_ = 1;
			int befSeason = ad.GetSeason();
			// Each full 86400 seconds advances one day. Day 13 wraps to 1, so days run 1 to 12.
			// The year grows on any pass where GetSeason() reports 3 while the season at the start
			// of the call was not 3.
			while (ad.save_.ints[3] >= 60 * 60 * 24)
			{
				ad.save_.ints[2]++;
				ad.save_.ints[3] -= 60 * 60 * 24;
				if (ad.save_.ints[2] % 13 == 0)
				{
					ad.save_.ints[2] = 1;
				}

				if (befSeason != 3 && ad.GetSeason() == 3)
				{
					ad.save_.ints[1] += 1;
				}
			}

			// The season is recomputed from the new day. A change reloads the season data and
			// rebuilds the offscreen image before any other code uses it.
			int nextSeason = ad.GetSeason(ad.save_.ints[2]);
			errLine_ = 2;
			if (befSeason != nextSeason)
			{
				ad.LoadSeason(nextSeason);
				ResetOffscreen();
			}

			// Only inventions whose IsExe() is true gain the elapsed seconds.
			for (int i = 0; i < ad.inventionList_.Length; i++)
			{
				Invention invention = ad.inventionList_[i];
				if (invention.IsExe())
				{
					invention.exeTime_ += add;
				}
			}

			// state_[8] counts down by the elapsed seconds and is floored at 0, so a large add
			// cannot leave it negative.
			ad.player_.state_[8] = (SecureInt)((int)ad.player_.state_[8] - add);
			if ((int)ad.player_.state_[8] < 0)
			{
				ad.player_.state_[8] = (SecureInt)0;
			}

			int day = ad.save_.ints[2];
			int hour = ad.save_.ints[3];
			int hourHour = hour / (60 * 60);
			int hourMin = (hour - hourHour * 60 * 60) / 60;

			// proMin_ wraps into 0..59, so 58 to 3 gives -55 + 60 = 5. proSec_ and proHour_ are
			// plain differences, so going from 23 to 0 gives proHour_ -23.
			proSec_ = hour - befHour;
			proMin_ = hourMin - beforeMin;
			if (proMin_ < 0)
			{
				proMin_ = 60 + proMin_;
			}
			proHour_ = hourHour - beforeHour;

			// Player processing runs on every call. It is told whether the hour and the day
			// changed.
			ad.player_.Process(this, hourHour, beforeHour != hourHour, beforeDay != day);
			// The hourly block runs once per call, even when add spans several hours.
			if (hourHour != beforeHour)
			{
				for (int i = 0; i < ad.chipModelList_.Length;i++ )
				{
					ChipModel model = ad.chipModelList_[i];
					// Models with find_ == 1 do not advance buildEventTime_.
					if (model == null || model.find_ == 1)
					{
						continue;
					}
					model.buildEventTime_++;
				}

				for (int i = 0; i < ad.chipModelList_.Length; i++)
				{
					ChipModel model = ad.chipModelList_[i];
					if (model == null || !model.buildOk_)
					{
						continue;
					}
					model.buildTotalTime_++;
				}

				for (int i = 0; i < nowMap.buildAll_.Count; i++)
				{
					Building bul = (Building)nowMap.buildAll_[i];
					if (!bul.GetModel().IsPisteHarvestChip(true))
					{
						continue;
					}

					bul.UpdateHarvest();
				}

				// Map info is refreshed only when the hour crosses into a different time zone
				// bucket.
				if (AppData.GetTimeZone(hourHour) != AppData.GetTimeZone(beforeHour))
				{
					ad.player_.map_.UpdataMapInfo();
				}

				if (hourHour == 1)
				{
					ad.player_.AddBus();
				}

				List<object> list = new List<object>();
				// Contracted sponsors get hourly processing and lose one from startMonth_. Those
				// that reach 0 are clamped at 0 and collected, so a single sub form lists every
				// contract that ended this hour.
				for (int i = 0; i < ad.sponsorList_.Length; i++)
				{
					Sponsor sp = ad.sponsorList_[i];
					if (!sp.IsContract())
					{
						continue;
					}
					sp.OneHourProcess(this);
					sp.startMonth_ -= 1;
					if (sp.startMonth_ <= 0)
					{
						sp.startMonth_ = 0;
						list.Add(sp);
					}
				}

				if (0 < list.Count)
				{
					Push(SubForm.CreateContractEndSort(list));
				}
			}


			// The daily block runs when the day number differs from the one at the start of the
			// call.
			if (beforeDay != ad.save_.ints[2])
			{
				bool monthHarvest = false;
				// Every harvest building gets MonthHarvest. The popup is shown once if at least
				// one of them returned true.
				for (int bi = 0; bi < nowMap.buildAll_.Count; bi++)
				{
					Building bul = (Building)nowMap.buildAll_[bi];
					if (!bul.GetModel().IsPisteHarvestChip(true))
					{
						continue;
					}

					if (bul.MonthHarvest())
					{
						monthHarvest = true;
					}
				}

				if (monthHarvest)
				{
					ad.AddPopup(LT("施設から資源を回収しました"), null);
				}

				// ボランティア増加
				if (!ad.IsWinter() && 0 < nowMap.hotelBuildTypes_[2].Count)
				{
					Building bul = Lib.Random(nowMap.hotelBuildTypes_[2]);
					AddCommandToObject(bul.clerks_[0], 21, string.Empty);
				}

				// Rallies with entrantWait_ 0 are set to 1. Other values are left alone.
				for(int i=0;i<ad.rallyDataList_.Length;i++)
				{
					RallyData rally = ad.rallyDataList_[i];
					if (rally.entrantWait_ == 0)
					{
						rally.entrantWait_ = 1;
					}
				}

				for (int bi = 0; bi < nowMap.hotelBuild_.Count; bi++)
				{
					Building bul = (Building)nowMap.hotelBuild_[bi];
					if (bul.guestNum_ == null)
					{
						continue;
					}

					for (int bii = 0; bii < bul.guestNum_.Length; bii++)
					{
						for (int biii = 0; biii < bul.guestNum_[bii].Length; biii++)
						{
							bul.guestNum_[bii][biii] = 0;
						}
					}
				}

				for (int bi = 0; bi < nowMap.hotelBuild_.Count; bi++)
				{
					Building bul = (Building)nowMap.hotelBuild_[bi];
					bul.ResetShopInfo();
				}

				// The previous totals and the month profit are read before the counters are
				// rotated and InitMoneyTable(true) runs, so the report describes the period that
				// just ended. count_[5] takes the old count_[1] before count_[1] is cleared.
				ad.player_.count_[6] = 0;
				int prePerson = ad.player_.count_[5];
				int preTotalPerson = ad.player_.count_[1];
				long preIncome = ad.player_.GetMonthProfit();
				ad.player_.count_[5] = ad.player_.count_[1];
				ad.player_.count_[1] = 0;
				ad.player_.count_[4] = 0;
				ad.player_.InitMoneyTable(true);
				// The flag only asks for a save. Nothing in this method saves directly.
				reserveSave_ = true;

				// 施設維持費を支払う。
				int[] maint = nowMap.GetRunningCost();
				// The first entry of the running cost array is charged through AddMoney with type
				// 1, and it is also passed to the monthly report.
				ad.player_.AddMoney(1, -maint[0]);


				ad.player_.CreateMonthlyReport(preIncome, prePerson, preTotalPerson, maint[0]);

				// The old score is stored before UpdataMapInfo recalculates it, so
				// CreateScoreEffect can compare the two values.
				nowMap.SaveOldScore();
				nowMap.UpdataMapInfo();
				nowMap.CreateScoreEffect();
			}

			if (befSeason != nextSeason)
			{
				// Entering season 3 appends a new SeasonInfo. Entering season 0 pushes sub form
				// 56. Other season changes only reload the season data above.
				if (nextSeason == 3)
				{
					ad.player_.seasonInfoList_.Add(new Player.SeasonInfo());
				}
				else if (nextSeason == 0)
				{
					Push(new SubForm(56));
				}
			}

			// During ski season, popularity and mood are copied into the current season record on
			// every call.
			if (ad.IsSkiSeason())
			{
				ad.player_.seasonInfo.popular_ = nowMap.popular_;
				ad.player_.seasonInfo.mood_ = nowMap.mood_;
			}

			// A new year clears count_[2] and calls InitMoneyTable(false).
			if (beforeYear != ad.save_.ints[1])
			{
				ad.player_.count_[2] = 0;
				ad.player_.InitMoneyTable(false);
			}

			// The result is always false.
			return false;
		}

		//==========================================================
		public bool MoveCursor()
		{

			// The acceleration is diffKeyTime_ / 50 clamped to 1..2. For example, 75 gives 1.5.
			cursorAccel_ = AppData.Clamp((diffKeyTime_ / 50f), 1f, 2f);

			int moveX = 0;
			int moveY = 0;

			// 左右の速度。
			int step1 = 0;
			int step2;
			// Holding a direction longer moves through three speed tiers, and higher acceleration
			// shortens each tier. With accel 2, the first tier ends after 1.5 presses and the
			// second after 10. step1 is used for straight moves and step2 for diagonals. At accel
			// 1.5 the top tier gives step1 18 and step2 15.
			if (cursorPressCnt_ <= 3 / cursorAccel_)
			{
				step1 = (int)(3 * cursorAccel_);
				step2 = (int)(4 * cursorAccel_);
			}
			else if (cursorPressCnt_ <= 20 / cursorAccel_)
			{
				step1 = (int)(6 * cursorAccel_);
				step2 = (int)(8 * cursorAccel_);
			}
			else
			{
				step1 = (int)(12 * cursorAccel_);
				step2 = (int)(10 * cursorAccel_);
			}

			bool upKey = canvas_.CheckKeyState(131072);
			bool downKey = canvas_.CheckKeyState(524288);
			bool leftKey = canvas_.CheckKeyState(65536);
			bool rightKey = canvas_.CheckKeyState(262144);
			bool touchFrameDrag = false;

			if (upKey || downKey || leftKey || rightKey)
			{
				// A real key press discards the position kept after a finger lifts, so GetDrugPos
				// falls back to drugPos_ or the cursor.
				drugEndPos_ = null;
			}

			// While a build footprint is being dragged by touch, holding the finger within 24
			// pixels of a view edge acts like that arrow key. The bottom band sits 22 pixels
			// higher. touchFrameDrag marks these moves so they are applied with clamping below.
			if (!upKey && !downKey && !leftKey && !rightKey
				&& IsBuildState() && view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
			{
				int x = view_.lastTouchX;
				int y = view_.lastTouchY;

				int w = VIEW_W;
				int h = VIEW_H - 22 ;

				if (y < VIEW_Y + 24)
				{
					upKey = true;
				}
				if (x > VIEW_X + w - 24)
				{
					rightKey = true;
				}
				if (y > VIEW_Y + h - 24)
				{
					downKey = true;
				}
				if (x < VIEW_X + 24)
				{
					leftKey = true;
				}

				touchFrameDrag = upKey || rightKey || downKey || leftKey;
			}

			// On diagonals the vertical step is half the horizontal step. For example, step2 8
			// with right and up gives (8, -4).
			if (rightKey && upKey)
			{
				moveX = step2 / 1;
				moveY = -step2 / 2;
			}
			else if (rightKey && downKey)
			{
				moveX = step2 / 1;
				moveY = step2 / 2;
			}
			else if (leftKey && upKey)
			{
				moveX = -step2 / 1;
				moveY = -step2 / 2;
			}
			else if (leftKey && downKey)
			{
				moveX = -step2 / 1;
				moveY = step2 / 2;
			}
			else if (upKey)
			{
				moveY = -step1;
			}
			else if (downKey)
			{
				moveY = step1;
			}
			else if (rightKey)
			{
				moveX = step1;
			}
			else if (leftKey)
			{
				moveX = -step1;
			}

			// The position before moving is kept so the result can report whether the cursor
			// actually moved.
			int befCursorX = 0;
			int befCursorY = 0;
			if (mode_ == MODE_MAP)
			{
				befCursorX = mapCursorX_;
				befCursorY = mapCursorY_;
			}
			else
			{
				int[] cursor = GetCursor();
				befCursorX = cursor[0];
				befCursorY = cursor[1];
			}

			int checkCursorX = befCursorX;
			int checkCursorY = befCursorY;

			if (moveX == 0 && moveY == 0)
			{
				cursorPressCnt_ = 0;

				// When no key is held, leftover touch fling speed moves the view. The speed is
				// added to a fractional accumulator and divided by 1.75 each frame, and an axis
				// stops below 0.5. Only the integer part is applied, and the rest carries over. An
				// X speed of 10 moves 10, then 5 with 0.71 left over, and so on. Screen Y travels
				// in the Z component.
				if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0)
				{
					touchCameraDecimal_.Add(touchCameraSpeed_);
					touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.75f, touchCameraSpeed_.GetY() / 1.75f, touchCameraSpeed_.GetZ() / 1.75f);

					if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f)
					{
						touchCameraSpeed_.SetX(0);
					}
					if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f)
					{
						touchCameraSpeed_.SetZ(0);
					}

					moveX = (int)touchCameraDecimal_.GetX();
					moveY = (int)touchCameraDecimal_.GetZ();

					touchCameraDecimal_.Add(-moveX, 0, -moveY);

					// In build state the fling moves the cursor, and AddBuildCursor keeps it
					// inside the map bounds. Otherwise the camera moves. Returning here skips the
					// hide-timer update below.
					if (IsBuildState())
					{
						int[] cursor = GetCursor();
						int[] buildCursor = AddBuildCursor(cursor[0], cursor[1], moveX, moveY);
						if (buildCursor != null)
						{
							SetCursor(cursor[0] + buildCursor[0], cursor[1] + buildCursor[1]);
						}
						else
						{
							SetCursor(cursor[0] + moveX, cursor[1] + moveY);
						}
					}
					else
					{
						SetCameraPosition(camX_ + moveX, camY_ + moveY, true);
					}
					return true;
				}
			}
			else
			{
				cursorPressCnt_++;

				// カメラをドラッグしたとき。
				if (touchFrameDrag)
				{
					// Edge scrolling clamps the cursor to the map bounding box and the camera so
					// the view stays inside the map's view range.
					MapBase map = GetCurrentMap();
					int maxX = map.bboxX_ + map.bboxW_;
					int maxY = map.bboxY_ + map.bboxH_;

					int[] cursor = GetCursor();
					int cx = AppData.Clamp(cursor[0] + moveX, map.bboxX_, maxX);
					int cy = AppData.Clamp(cursor[1] + moveY, map.bboxY_, maxY);
					DirectSetCursor(cx, cy);

					camX_ = AppData.Clamp(camX_ + moveX, map.viewX_, maxX - GetGameWidth());
					camY_ = AppData.ClampMin(camY_ + moveY, map.viewY_);
					camY_ = AppData.ClampMax(camY_, maxY - GetGameHeight());

				}
				else
				{

					// After a touch, the first key move first re-centres the cursor on the screen
					// centre and then clears the flag.
					if (touchCursorRevision_)
					{
						SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
						touchCursorRevision_ = false;
					}
					
					SetCursor(befCursorX + moveX, befCursorY + moveY);
				}

				// Key movement cancels any fling left over from a touch.
				touchCameraSpeed_.Set(0, 0, 0);
			}

			if (mode_ == MODE_MAP)
			{
				befCursorX = mapCursorX_;
				befCursorY = mapCursorY_;
			}
			else
			{
				int[] cursor = GetCursor();
				befCursorX = cursor[0];
				befCursorY = cursor[1];
			}

			// Any cursor change restarts the hide countdown. A still frame counts it down to 0.
			bool result = checkCursorX != befCursorX || checkCursorY != befCursorY;
			if (result)
			{
				cursorHideWait_ = CURSOR_HIDE_WAIT;
			}
			else
			{
				cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
			}

			return result;
		}

		/// <summary>
		/// 追加建築カーソルの取得.
		/// </summary>
		private int[] AddBuildCursor(int x, int y, int addX, int addY)
		{
			// If the cursor is inside the bounding box, the requested step is returned when it
			// stays inside, or (0,0) when it would leave. If the cursor is already outside, the
			// step is ignored and the correction back to the edge is returned. For example, bboxX_
			// 100 and x 90 give resX 10.
			MapBase map = GetCurrentMap();
			if (BririlinMath.CheckHitPointRect(x, y, map.bboxX_, map.bboxY_, map.bboxW_, map.bboxH_))
			{
				if (BririlinMath.CheckHitPointRect(x + addX, y + addY, map.bboxX_, map.bboxY_, map.bboxW_, map.bboxH_))
				{
					return new int[2] { addX, addY };
				}
				else
				{
					return new int[2] { 0, 0 };
				}
			}

			int resX = 0;
			int resY = 0;

			if (x < map.bboxX_)
			{
				resX = map.bboxX_ - x;
			}
			if (map.bboxX_ + map.bboxW_ < x)
			{
				resX = map.bboxX_ + map.bboxW_ - x;
			}
			if (y < map.bboxY_)
			{
				resY = map.bboxY_ - y;
			}
			if (map.bboxY_ + map.bboxH_ < y)
			{
				resY = map.bboxY_ + map.bboxH_ - y;
			}

			return new int[2] { resX, resY };
		}

		public ChipBase GetCursorChip()
		{
			return GetCursorChip(true);
		}

		private ChipBase GetCursorChip(bool flag)
		{
			
			// The touch point from GetDrugPos is converted to a cell. Any exception from the
			// lookup is logged and turned into a null result.
			MapBase map = GetCurrentMap();
			if (map == null)
			{
				return null;
			}

			int[] pos = GetDrugPos();

			int num = 0;

			try
			{
				// chipの掘り起こし.
				int[] result = map.GetCellLocation(pos[0], pos[1]);
				return map.GetAryBaseChip(result[0], result[1]);
			}
			catch (System.Exception)
			{
				Lib.Log("err=" + num);
			}

			return null;
		}

		private int[] GetCurCellLocation()
		{
			// The result lives in the shared getCurCellLocation_tmp array, so the next call
			// overwrites it. A caller that keeps the values must copy them.
			MapBase map = GetCurrentMap();

			int[] pos = GetDrugPos();
			int[] loc = map.GetCellLocation(pos[0], pos[1]);
			getCurCellLocation_tmp[0] = loc[0];
			getCurCellLocation_tmp[1] = loc[1];

			return getCurCellLocation_tmp;
		}

		public void SetFadeType(int type)
		{
			// Resetting fadeFrame_ restarts the fade from its first frame for the new type.
			this.fadeFrame_ = 0;
			this.fadeType_ = type;
		}

		public void PlayBGM()
		{
			AppData ad = apdat_;
			// Season 3 plays BGM 2, and every other season plays BGM 1.
			if (ad.GetSeason() == 3)
			{
				ad.PlayBgm(2);
			}
			else
			{
				ad.PlayBgm(1);
			}
		}

		/// <summary>
		/// ANCR。
		/// </summary>
		public static int ANCRX(int value)
		{
			// Maps an x value laid out for a 240-wide area, after removing both side widths, so it
			// keeps its distance from the right edge. With cw 320, value 230 becomes 310.
			int cw = view_.GetGameWidth() - view_.GetSideSoftWidth(false) * 2;
			return (cw == 240) ? value : (cw - (240 - value));
		}

		/// <summary>
		/// タッチイベント
		/// </summary>
		/// <param name="type">TYPE</param>
		/// <param name="index">INDEX</param>
		public override int GetTouchValue(int type, int index)
		{
			// Only the upper 16 bits select the action, so values with only low bits set are
			// ignored. Type 2097152 always reads as 0.
			type = (int)((uint)type & 0xffff0000);
			if (type == 0)
			{
				return 0;
			}

			switch (type) 
			{
				case 2097152:
				return 0;
			default:

				break;
			}

			return base.GetTouchValue(type, index);
		}

		/// <summary>
		/// タッチイベント
		/// </summary>
		/// <param name="type">TYPE</param>
		/// <param name="value">VALUE</param>
		public override void SetTouchValue(int type, int value)
		{
			type = (int)( (uint)type & 0xffff0000 );
			if (type == 0)
			{
				return;
			}

			switch (type) 
			{
			case 2097152:
				// Type 2097152 toggles the state between 0 and 9, using 9 whenever the state is 0.
				// Any other type goes to the base class, and its exceptions are swallowed and
				// logged only in debug builds.
				ChangeState(state_ != 0 ? 0 : 9);
				break;
			default:
				try
				{
					base.SetTouchValue(type, value);
				}
				catch (System.Exception e)
				{
					if (Config.DEBUG)
					{
						Log.Info(e);
					}
				}

				break;
			}

		}

		/// <summary>
		/// タッチイベント
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e)
		{
			// Only component 17 is handled here, with false returned. Every other component
			// returns true.
			if (e.component.id == 17)
			{
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// OnTouchCamera
		/// </summary>
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			// Touches are ignored while scripts are queued.
			if (0 < script_.Count)
			{
				return;
			}

			TouchComponent cp = e.component;
			int[] sp = null;

			// Screen coordinates become map coordinates through a percent scale. At scale 200 with
			// camX_ 100 and e.x 50, sx is 125. dis and disY are the event deltas in map units.
			int sx = camX_ + e.x * 100 / GetScale();
			int sy = camY_ + (e.y - VIEW_Y) * 100 / GetScale();

			float dis = e.dx * 100 / GetScale();
			float disY = e.dy * 100 / GetScale();


			bool teleportCancel = false;

			switch (type)
			{
			case 0:
				// Type 0 resets all gesture state through InitTouchInfo before the state-specific
				// handling.
				InitTouchInfo(e.x, e.y);

				if (state_ == 9) {
					int[] pos = GetTouchPoint(e);
					if (pos != null) {
						DirectSetCursor(pos[0], pos[1]);
					}
				}else if (state_ == 0)
				{

					if (mode_ == MODE_MAIN && focus_ == null)
					{
						DirectSetCursor(sx, sy);
					}
					else if (mode_ == MODE_MAP)
					{
						mapCursorX_ = sx;
						mapCursorY_ = sy;
					}

					touchCursorRevision_ = true;

					// drugPos_ is set first so GetTouchHuman tests the touched point. It is
					// cleared again when a character is hit. Touching a new character starts a
					// highlight effect that carries the view offsets and focuses the camera on it.
					// Touching empty ground clears the focus.
					drugPos_ = new int[2];
					drugPos_[0] = sx;
					drugPos_[1] = sy;

					if (state_ == 0)
					{
						HumanBase human = GetTouchHuman();

						if (human != null)
						{
							drugPos_ = null;

							if (human != focus_)
							{
								TouchEffect effect = view_.AddEffect(TouchEffect.ID_HUMAN, 0, 0, -1, null);
								int left = VIEW_X - camX_;
								int top = VIEW_Y - camY_;

								effect.arg_ = new object[3] { human, left, top };

								focus_ = human;
								cameraMode_ = CAMERA_MODE_NORMAL;
							}
						}
						else
						{
							focus_ = null;
							cameraMode_ = CAMERA_MODE_NORMAL;
						}
					}
				}
				else if (state_ == 6 || state_ == STATE_DEVELOP_RESERVE)
				{
					DirectSetCursor(sx, sy);
					touchCursorRevision_ = true;

					drugPos_ = new int[2] { sx, sy };
				}
				else if (IsBuildState())
				{
					touchBuildDrag_ = false;
					drugPos_ = new int[2] { sx, sy };

					// drugPos_ is only set long enough for GetCursorChip to resolve the touched
					// cell, falling back to the raw cell location when there is no chip.
					MapBase map = GetCurrentMap();
					ChipBase cursorChip = GetCursorChip();
					int ax = -1;
					int ay = -1;
					if (cursorChip != null)
					{
						ax = cursorChip.ax_;
						ay = cursorChip.ay_;
					}
					else
					{
						int[] cell = map.GetCellLocation(sx, sy);
						ax = cell[0];
						ay = cell[1];
					}
					drugPos_ = null;

					int[] last = GetBuildRoadLastLocation();
					if (teleportCancel)
					{
						touchDragCamera_ = false;
					}

					// Touching the cell at the last build location, or any cell the build frame
					// covers, grabs the build cursor. Later moves then drag the cursor instead of
					// the camera. In state 3, before a road start exists, a zero sample is stored
					// and the confirm key is simulated.
					if ((ax == last[0] && ay == last[1]) || CheckTouchCell(last[0], last[1], sx, sy))
					{
						touchBuildDrag_ = true;
						touchDragCamera_ = false;

						if (state_ == 3 && buildRoadStartX_ == -1)
						{
							touchCameraPoint_.AddElement(new int[]{
						    0,
						    0
					        });

							canvas_.KeyClick(1048576);
						}
					}
				}

				break;
			case 8:
				// Type 8 is ignored while two or more fingers are down, which leaves multi-touch
				// to the pinch handling in type 12.
				if (UnityEngine.Input.touchCount >= 2) {
					return;
				}

				// Movement within 4 pixels of the touch-down point is ignored until the finger
				// first leaves that square. After that the lock stays off for the rest of the
				// gesture.
				if (buildLock_
					&& JMath.Abs(buildDownX_ - e.x) < 4
				    && JMath.Abs(buildDownY_ - e.y) < 4)
				{
					return;
				}

				buildLock_ = false;
				drugEndPos_ = null;

				if (touchDragCamera_)
				{
					if (touchCursorRevision_)
					{
						SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
						touchCursorRevision_ = false;
					}

					// A drag longer than 25 map units in total (squared 625) sets touchSkip_.
					if (625f < (dis * dis) + (disY * disY))
					{
						touchSkip_ = true;
					}

					// In build state, dragging moves the cursor opposite to the finger. When the
					// target leaves the bounding box, the cursor is placed one unit inside the
					// edge.
					if (IsBuildState())
					{
						int[] crsr = GetCursor();

						int tx = crsr[0] - (int)dis;
						int ty = crsr[1] - (int)disY;

						int cx = crsr[0] - (int)dis;
						int cy = crsr[1] - (int)disY;

						MapBase cMap = GetCurrentMap();
						if (tx < cMap.bboxX_)
						{
							cx = cMap.bboxX_ + 1;
						}

						if (cMap.bboxX_ + cMap.bboxW_ < tx)
						{
							cx = cMap.bboxX_ + cMap.bboxW_ - 1;
						}

						if (ty < cMap.bboxY_)
						{
							cy = cMap.bboxY_ + 1;
						}

						if (cMap.bboxY_ + cMap.bboxH_ < ty)
						{
							cy = cMap.bboxY_ + cMap.bboxH_ - 1;
						}

						SetCursor(cx, cy);
					}
					else if (state_ == 9)
					{
						// In state 9 the camera is first centred on the map's curX_ and curY_. The
						// drag is then added after scaling by SCALE instead of subtracted.
						MapBase mp = GetCurrentMap();
						camX_ = mp.curX_ - (GetGameWidth() / 2);
						camY_ = mp.curY_ - (GetGameHeight() / 2);

						SetCameraPosition(camX_ + (int)(dis * SCALE), (int)(camY_ + disY * SCALE), true);
					}
					else
					{
						SetCameraPosition(camX_ - (int)dis, camY_ - (int)disY, true);
					}

				}

				if (touchBuildDrag_ || teleportCancel)
				{
					DirectSetCursor(sx, sy);
				}

				if (IsBuildState())
				{
					cursorHideWait_ = CURSOR_HIDE_WAIT;
				}

				sp = null;
				// touchCameraPoint_ holds at most 5 recent deltas, newest at index 0. Once full,
				// the oldest array is reused for the new sample.
				if (touchCameraPoint_.Size() < 5)
				{
					sp = new int[]{
						(int)dis,
						(int)disY
					};
				}
				else
				{
					sp = (int[])touchCameraPoint_.LastElement();
					sp[0] = (int)dis;
					sp[1] = (int)disY;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
				}
				touchCameraPoint_.InsertElementAt(sp, 0);

				break;
			case 5:
				// Type 5 acts only when no drag samples were recorded since touch-down, so any
				// recorded move cancels it.
				if (touchCameraPoint_.Size() == 0)
				{
					if (state_ == 0)
					{
						drugPos_ = new int[2] { sx, sy };

						HumanBase human = GetTouchHuman();

						if (focus_ != null)
						{
							if (cameraMode_ == CAMERA_MODE_PURSUIT)
							{
								// Uses the same 27 by 31 box as GetTouchHuman. Tapping the
								// followed character while in pursuit simulates the confirm key.
								int width = 27;
								int height = 31;

								int left = focus_.drawX_ - width / 2;
								int top = focus_.drawY_ - height - focus_.drawH_ / 4096;
								bool hit = left < sx && sx < left + width && top < sy && sy < top + height;
								if (hit && focus_.Visible())
								{
									// mini.
									canvas_.KeyClick(1048576);

 								}
							}
							else
							{
								// The first tap after focusing switches to pursuit and re-centres
								// the cursor. It also prepares a BuildCommand for any non-lift
								// target, and that command is discarded if Init fails.
								SetCursor(camX_ + GetGameWidth() / 2, camY_ + GetGameHeight() / 2);
								cameraMode_ = CAMERA_MODE_PURSUIT;

								drugPos_ = null;

								if (!(focus_ is LiftSet.Lift))
								{
									buildCommand_ = new BuildCommand(this);
									if (!buildCommand_.Init(focus_))
									{
										buildCommand_ = null;
									}
								}
							}
						}
						else
						{
							canvas_.KeyClick(1048576);
						}
					}
					else if (state_ == 6 || state_ == STATE_DEVELOP_RESERVE)
					{
						canvas_.KeyClick(1048576);
					}
					else if (state_ == 9) {
						int[] lo = miniTouchArea_;
						// The tap is tested in screen coordinates against miniTouchArea_, with its
						// top raised by half of VIEW_Y.
						bool mh = BririlinMath.CheckHitPointRect( e.x, e.y, lo[0], lo[1] - VIEW_Y / 2, lo[2], lo[3]);
						if (mh) {
							MapBase cMap = GetCurrentMap();
							camX_ = cMap.curX_ - GetGameWidth() / 2;
							camY_ = cMap.curY_ - GetGameHeight() / 2;
							canvas_.KeyClick(1048576);
						}
					}

					if (touchBuildDrag_)
					{
						canvas_.KeyClick(1048576);

						if (state_ == 1)
						{
							int[] loca = GetCurCellLocation();

							TouchEffect tef = view_.AddEffect(TouchEffect.ID_MAPCHIP, 0, 0, -1, null);
							tef.arg_ = new int[] { loca[0], loca[1], buildNo_ };
						}
					}
					else if (IsBuildState())
					{
						// A tap that did not grab the build cursor pans the camera, via a sub
						// form, toward the chip under the finger offset by one step. Nothing
						// happens if no chip is there.
						int touchx = camX_ + e.x * 100 / GetScale();
						int touchy = camY_ + (e.y - VIEW_Y) * 100 / GetScale();

						drugPos_ = new int[2] { touchx, touchy };
						MapBase map = GetCurrentMap();
						ChipBase cursorChip = GetCursorChip();
						drugPos_ = null;

						if (cursorChip != null)
						{
							int mapsX = cursorChip.x_ + map.STEP_X;
							int mapsY = cursorChip.y_ + map.STEP_Y;

							Push(SubForm.CreateMoveCamera(mapsX, mapsY, 20));
						}
					}
				}
				break;
			case 1:
				// Releasing a camera drag stores the fling speed used by MoveCursor. That speed is
				// the difference between this event's delta and the newest stored sample.
				if (0 < touchCameraPoint_.Size() && touchDragCamera_)
				{
					sp = (int[])touchCameraPoint_.FirstElement();

					touchCameraSpeed_.Set((int)dis - sp[0], 0, (int)disY - sp[1]);
					touchCameraDecimal_.Set(0, 0, 0);
				}

				if (drugPos_ != null)
				{
					// The last drag position is kept after release, with CURSOR_HIDE_WAIT as a
					// third element. GetDrugPos keeps returning it until a key press or a new
					// touch clears it.
					drugEndPos_ = new int[3] { drugPos_[0], drugPos_[1], CURSOR_HIDE_WAIT };
				}

				touchDragCamera_ = false;
				drugPos_ = null;
				break;
			case 12:
				touchBuildDrag_ = false;

				// The pinch value may exceed the maximum by PINCH_SACLE_PADDING. Above 100, the
				// padding is subtracted but not below 100, so raw values from 100 to 100 plus the
				// padding all give scale 100.
				pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + (int)e.pinch, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
				int val = pinchScaleValue_;
				if (val > 100) {
					val = AppData.ClampMin(val - PINCH_SACLE_PADDING, 100);
				} 
				SetScale(val);

				touchDragCamera_ = false;
				break;
			}
		}

		/// <summary>
		/// ドラッグポイントを取得
		/// </summary>
		private int[] GetDrugPos()
		{
			// The kept release position takes priority, then the live drag position, then the
			// cursor.
			return drugEndPos_ != null ? drugEndPos_ : (drugPos_ == null ? GetCursor() : drugPos_);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void InitTouchInfo(int x, int y)
		{
			// Every per-gesture field starts fresh, and camera dragging is enabled by default.
			// buildLock_ and the down point drive the 4-pixel dead zone in type 8.
			touchCameraPoint_.RemoveAllElements();
			touchCameraSpeed_.Set(0, 0, 0);

			touchDragCamera_ = true;

			touchBuildDrag_ = false;

			cursorHideWait_ = CURSOR_HIDE_WAIT;

			buildDownX_ = x;
			buildDownY_ = y;

			isBuildTrack_ = false;
			buildLock_ = true;
			touchBuildDragFrame_ = 0;

			drugPos_ = null;
			drugEndPos_ = null;
		}

		public override int GetScaleMin()
		{
			// Scales are percentages, so zoom runs from 40 to 200.
			return 40;
		}

		public override int GetScaleMax()
		{
			return 200;
		}

		/// <summary>
		/// 左右オフセット。
		/// </summary>
		public int GetViewOffsetX()
		{
			// Equals VIEW_X when the camera sits at map x 0 and shrinks as the camera moves right.
			return VIEW_X - camX_;
		}
		/// <summary>
		/// 上下オフセット。
		/// </summary>
		public int GetViewOffsetY()
		{
			return VIEW_Y - camY_;
		}

		/// <summary>
		/// タッチセルのチェック
		/// </summary>
		private bool CheckTouchCell(int xi, int yi, int tx, int ty)
		{
			// With a build frame, every cell of the w by h footprint is tested. (xi, yi) is the
			// far corner, so w 2, h 3 at (10,10) tests x 9..10 and y 8..10.
			int[] frameInfo = GetBuildFrameInfo();
			if (frameInfo != null)
			{
				int rotate = frameInfo[1];
				int leftTop = frameInfo[2];
				int w = frameInfo[3];
				int h = frameInfo[4];

				xi -= w - 1;
				yi -= h - 1;

				for (int yy = 0; yy < h; yy++)
				{
					for (int xx = 0; xx < w; xx++)
					{
						if (_CheckTouchCell(xi + xx, yi + yy, tx, ty))
						{
							return true;
						}
					}
				}
				return false;
			}

			return _CheckTouchCell(xi, yi, tx, ty);
		}

		/// <summary>
		/// タッチセルのチェック
		/// </summary>
		private bool _CheckTouchCell(int xi, int yi, int tx, int ty)
		{

			MapBase map = GameForm.apdat_.player_.GetCurrentMap();
			int[] pos = GameForm.apdat_.TransormTopView(tx, ty);
			tx = pos[0];
			ty = pos[1];

			int[] arr;
			int x1, y1, x2, y2;

			// The vertical tolerance grows as the view zooms out. Scale 100 gives 20 units and
			// scale 40 gives 50.
			int top = 2000 / scale_;

			// The cell's isometric point, shifted by STEP_X, and a span reaching top units above
			// and two STEP_Y plus top below are both moved into top view space with the touch
			// point. They are then tested as a rectangle.
			pos = map.GetIsometric(xi, yi);
			pos[0] += Map.STEP_X;
			arr = GameForm.apdat_.TransormTopView(pos[0], pos[1] - top);
			x1 = arr[0];
			y1 = arr[1];
			arr = GameForm.apdat_.TransormTopView(pos[0], pos[1] + Map.STEP_Y * 2 + top);
			x2 = arr[0];
			y2 = arr[1];
			return BririlinMath.CheckHitPointRect(tx, ty, x1, y1, x2 - x1, y2 - y1);
		}

		/// <summary>
		/// マップ-ヒューマンで重なっている場所を検索.
		/// </summary>
		private HumanBase GetTouchHuman()
		{
			int[] drugPos = GetDrugPos();
			int sx = drugPos[0];
			int sy = drugPos[1];

			Map map = (Map)GetCurrentMap();
			// A character is hit by a 27 by 31 box centred on its draw x, ending at its draw y and
			// raised by drawH_ / 4096. Characters on other maps or not visible are skipped, and
			// the first hit wins.
			int width = 27;
			int height = 31;
			for (int i = 0; i < apdat_.humans_.Length; i++)
			{
				for (int j = 0; j < apdat_.humans_[i].Size(); j++)
				{
					HumanBase human = apdat_.humans_[i].ElementAt(j);

					if (human.map_ != map)
					{
						continue;
					}

					int left = human.drawX_ - width / 2;
					int top = human.drawY_ - height - human.drawH_ / 4096;
					bool hit = left < sx && sx < left + width && top < sy && sy < top + height;
					if (hit && human.Visible())
					{
						return human;
					}
				}
			}

			// リフト関連
			for (int lsi = 0; lsi < map.liftSet_.Count; lsi++)
			{
				// Lifts are tested after every character, with no height offset and no visibility
				// check.
				LiftSet liftSet = map.liftSet_[lsi];
				for (int li = 0; li < liftSet.lift_.Count; li++)
				{
					LiftSet.Lift lift = liftSet.lift_[li];
					int left = lift.drawX_ - width / 2;
					int top = lift.drawY_ - height;
					bool hit = left < sx && sx < left + width && top < sy && sy < top + height;
					if (hit)
					{
						return lift;
					}
				}
			}

			return null;
		}

		public  override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// ビルドモデル.
		/// </summary>
		public ChipModel GetBuildModel()
		{
			// Only placing (state 1 with a chosen buildNo_) or replacing (state 4 with a
			// replaceModel_) yields a model. Replacing uses the model's own id.
			if ((state_ == 1 && buildNo_ != -1) || (state_ == 4 && replaceModel_ != null))
			{
				int id = state_ != 1 ? replaceModel_.id_ : buildNo_;
				return apdat_.chipModelList_[id];
			}
			return null;
		}

		/// <summary>
		/// ノーウェイチップリスト
		/// </summary>
		public List<MapChip> GetNoWayChip()
		{
			
			// The cursor chip is cast to MapChip, so on this map it must be a MapChip or null.
			MapChip mapchip = (MapChip)GetCursorChip();
			Map map = (Map)GetCurrentMap();

			if ((state_ == 1 && buildNo_ != -1) || (state_ == 4 && replaceModel_ != null))
			{
				if (mapchip != null)
				{
					ChipModel currentMode = apdat_.chipModelList_[state_ != 1 ? replaceModel_.id_ : buildNo_];
					MapChip replaceMapChip = null;
					// When replacing with both coordinates set, the chip being replaced is passed
					// along, indexed row first.
					if (state_ == 4 && replaceY_ != -1 && replaceX_ != -1)
					{
						replaceMapChip = map.mapchips_[replaceY_][replaceX_];
					}
					return map.GetNoWayChips(currentMode, mapchip.ax_, mapchip.ay_, buildRotate_, replaceMapChip);
				}
			}
			return null;
		}
	}
}
