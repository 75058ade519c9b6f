/*
 * Builds the row of context buttons for whatever the player has selected on the game screen, runs
 * them, and draws the info balloons shown with them. Init looks at the runtime type of the
 * selection (a lift edit int[], a chip model, a customer, a state number or a map chip). It fills
 * command_ through AddCommand, where each command's position picks its key slot, and for hotels it
 * also fills buildInfo_ with rows of live values. Each frame, Update uses CheckObject to confirm
 * the same object is still selected, refreshes the buildInfo_ values, and fires the first command
 * whose key pulsed. Draw animates the buttons in through the shared button_, whose active and
 * render callbacks read obj_ and player state. The Draw*Info methods lay out balloons through
 * DrawBigBalloon, which pages long lists using parent_.loopCounter_. Only Init writes obj_,
 * command_ and buildInfo_; the other members only read them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using form;
using game.map;
using data;
using main;
using ext.util;
using bririlin.unity.ui;
using Graphics = bririlin.unity.ui.Graphics;
using Canvas = bririlin.unity.ui.Canvas;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.util;

namespace game
{
	/// <summary>
	/// ゲーム画面上のコマンド群のクラス
	/// </summary>
	public class BuildCommand
	{
		/// <summary>
		/// Command type ids. Each id is also an index into TYPE_ICON_LIST and is the obj value that
		/// button_'s active and render callbacks receive.
		/// </summary>
		public const int TYPE_DESTRUCT = 0;
		public const int TYPE_MOVE = 1;
		public const int TYPE_INFO = 2;
		public const int TYPE_DEVELOP = 3;
		public const int TYPE_TUNE = 4;
		public const int TYPE_UPDATE = 5;
		public const int TYPE_MODE_CHANGE = 6;
		public const int TYPE_OK = 7;
		public const int TYPE_CLOSE = 8;
		public const int TYPE_ROTATE = 9;
		public const int TYPE_EDIT = 10;
		public const int TYPE_BACK = 11;
		public const int TYPE_SUPPLY = 12;
		public const int TYPE_RESERVE = 13;
		public const int TYPE_BACKSPACE = 14;

		/// <summary>
		/// Maps a command type id, by position, to an index into AppData.SHORTCUT_ICON. There is
		/// one entry for each of the fifteen TYPE_ constants, so a new type needs a new entry here
		/// or the render callback reads past the end.
		/// </summary>
		public static int[] TYPE_ICON_LIST = {
			7,
			6,
			5,
			2,
			10,
			11,
			9,
			0,
			1,
			12,
			13,
			14,
			8,
			3,
			4,
		};

		/// <summary>
		/// Offset table passed to Lib.DrawNumAnime in DrawLobbyInfo, together with the row's
		/// counter v[2]. That counter restarts at 0 whenever the row's value changes.
		/// </summary>
		public static int[] NUM_ANIME_TABLE = { 0, -2, -4, -2, 0, 0 };

		/// <summary>
		/// Unit codes stored in slot 0 of a buildInfo_ row; DrawLobbyInfo uses them to choose the
		/// number style and the icon that follows the number.
		/// </summary>
		private const int UNIT_NINN = 0;
		private const int UNIT_PLUS_G = 1;
		private const int UNIT_MINUS_G = 2;
		private const int UNIT_KO = 3;

		/// <summary>
		/// Buttons in display order. The index a command gets when it is created also picks its row
		/// in Command's five-row key table, so a sixth command would index past that table.
		/// </summary>
		public List<Command> command_ = new List<Command>();

		/// <summary>
		/// The selection given to Init. The command lambdas and the Draw*Info methods read it when
		/// they run, not when they are created.
		/// </summary>
		public object obj_;
		/// <summary>
		/// Incremented by Update (only while the selection still matches) and by Frame. Draw delays
		/// each button's fade-in by its index against this count.
		/// </summary>
		public int frame_;
		/// <summary>
		/// Type of the command Update fired last; stays -1 until a command fires.
		/// </summary>
		public int clickButtonType_ = -1;
		public MyFormBase.Button button_;

		/// <summary>
		/// Each row is { title, int[] { unit, last value, frames since change }, current-value
		/// BuildValue, max-value BuildValue or null }, as built by AddBuildInfo.
		/// </summary>
		public List<object[]> buildInfo_ = new List<object[]>();
		
		/// <summary>
		/// When true, Update returns false at once, and Draw and every Draw*Info method that goes
		/// through IsHide draw nothing.
		/// </summary>
		public bool hide_;

		/// <summary>
		/// Static, and reassigned from the singletons each time an instance is constructed.
		/// </summary>
		private static Canvas canvas_;
		private static AppData apdat_;

		private GameForm parent_;

		//--------------------------------------------------------------//
		// インスタンス
		//--------------------------------------------------------------//
		public BuildCommand(GameForm form)
		{
			parent_ = form;
			canvas_ = Canvas.GetInstance();
			apdat_ = AppData.GetInstance();
			// The button callbacks read parent_ and apdat_ when they run, so both are assigned
			// before the callbacks are set up here.
			SetButtonInfo();
		}

		//--------------------------------------------------------------//
		// ボタン情報
		//--------------------------------------------------------------//
		private void SetButtonInfo()
		{
			// A single button object draws every command; the command type is passed in as its obj
			// argument on each draw.
			button_ = new MyFormBase.Button(parent_, null);

			// The hit area is the bounding rect of one fixed sprite, so every command button has
			// the same size.
			button_.SetArea((object obj) =>
			{
				return apdat_.resCom_.seb[39].GetBoundingRect();
			});

			// Only TYPE_DEVELOP and TYPE_RESERVE are ever greyed out here. For all other types,
			// active keeps the value the button framework passed in, and these checks can only
			// move it to false.
			button_.SetActive((ref bool active, ref bool light, System.Object obj) =>
			{
				int t = (int)obj;
				Map map = (Map)parent_.GetCurrentMap();
				if (t == TYPE_DEVELOP || t == TYPE_RESERVE)
				{
					// In parent_ state 10, the money test compares against
					// parent_.GetDevelopReserveCost() instead of this area's own cost, and the
					// worker, WorkerCheck and CheckDevelop tests are skipped.
					if (parent_.state_ == 10)
					{
						if (apdat_.player_.GetMoney() < parent_.GetDevelopReserveCost())
						{
							// There is no return here, so the tool checks below still run and can
							// also clear active.
							active = false;
						}
						MapChip mapchip = (MapChip)obj_;
						DevelopArea dev = mapchip.GetDevelopArea();
						if (dev == null)
						{
							active = false;
							return;
						}
						// developItem_ 0 requires the chainsaw event flag and developItem_ 1
						// requires the jackhammer flag; any other value requires neither.
						if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(EventData.TYPE_CHAINSAW))
						{
							active = false;
							return;
						}
						if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(EventData.TYPE_JACKHAMMER))
						{
							active = false;
							return;
						}
					}
					else if (apdat_.player_.GetWorkerNum() <= 0)
					{
						active = false;
					}
					else if (!apdat_.player_.WorkerCheck((MapChip)obj_))
					{
						active = false;
					}
					else if (!map.CheckDevelop((MapChip)obj_))
					{
						active = false;
					}
					else
					{
						MapChip mapchip = (MapChip)obj_;
						DevelopArea dev = mapchip.GetDevelopArea();
						if (dev == null)
						{
							active = false;
							return;
						}
						if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(EventData.TYPE_CHAINSAW))
						{
							active = false;
							return;
						}
						if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(EventData.TYPE_JACKHAMMER))
						{
							active = false;
							return;
						}
						if (dev == null || apdat_.player_.GetMoney() < dev.GetCost())
						{
							active = false;
						}
					}
				}
			});

			button_.SetRender((Graphics g, float x, float y, object obj) =>
			{
				int t = (int)obj;
				if (TYPE_ICON_LIST[t] == -1)
				{
					apdat_.resCom_.DrawSeb(g, x - 18, y - 18, 32);
				}
				else
				{
					// Draws the icon at (x, y); only TYPE_DEVELOP and TYPE_UPDATE add anything
					// after it.
					AppData.SHORTCUT_ICON[TYPE_ICON_LIST[t]].Draw(g, x, y);

					if (t == TYPE_DEVELOP)
					{
						g.PushRenderMode(Graphics.NORMAL, 255, 0);

						// Draws "worker count, separator icon, limit, end icon" centred below the
						// button. LEN adds up both numbers at CHAR_WIDTH per unit of GetNumWidth
						// plus the fixed gaps. If GetNumWidth returns 1 and 2, LEN =
						// 9+7+1+16+1+9+1+3 = 47, and sx = x - 23 + 1 because LEN / 2 is integer
						// division.
						int worker = apdat_.player_.GetWorkerNum();
						int dev = (int)apdat_.player_.state_[Player.ST_DEVELOP_LIMIT_MAX];
						
						int CHAR_WIDTH = 8;
						int NISEMITUKA_WIDTH = 1;
						int LEN =
							Lib.GetNumWidth(worker) * CHAR_WIDTH + NISEMITUKA_WIDTH +
							7 +
							NISEMITUKA_WIDTH +
							Lib.GetNumWidth(dev) * CHAR_WIDTH +
							NISEMITUKA_WIDTH +
							9 +
							NISEMITUKA_WIDTH +
							3;
						
						if (!Language.Japanese())
						{
							// Outside Japanese the total is 9 narrower. That only moves the start
							// point sx; the same pieces are drawn either way.
							LEN -= 9;
						}

						float sx = x - LEN / 2 + 1;
						float sy = y + 16;
						
						apdat_.DrawNumImage(
							g,
							14,
							worker,
							sx,
							sy,
							0,
							1) ;
						// Steps past the first number and one gap; the separator icon that follows
						// is then given CHAR_WIDTH of room.
						sx += Lib.GetNumWidth(worker) * CHAR_WIDTH + NISEMITUKA_WIDTH;
						apdat_.resCom_.DrawSeb(
							g,
							sx,
							sy,
							14,
							16);
						
						sx += CHAR_WIDTH;
						apdat_.DrawNumImage(
							g,
							14,
							dev,
							sx,
							sy,
							0,
							1) ;
						// Steps past the limit number before drawing the end icon, which is drawn
						// 2 pixels lower.
						sx += Lib.GetNumWidth(dev) * CHAR_WIDTH + NISEMITUKA_WIDTH;
						apdat_.resCom_.DrawSeb(
							g,
							sx,
							sy + 2,
							14,
							21);

						g.PopRenderMode();
					}
					else if (t == TYPE_UPDATE)
					{
						// TYPE_UPDATE adds marks only when the selected chip holds a restaurant
						// model. Any other selection gets the plain icon.
						if (!(obj_ is MapChip))
						{
							return;
						}
						MapChip mapchip = (MapChip)obj_;
						if (mapchip.building_ == null)
						{
							return;
						}
						data.ChipModel model = mapchip.building_.GetModel();
						if (model == null || !model.IsRestaurant())
						{
							return;
						}
						
						// The two checks are independent, so both marks can be drawn at the same
						// spot above the icon.
						bool battan = model.CheckCreateFood();
						bool _new = model.CheckNewFood();
						int n = 0;
						if (battan)
						{
							apdat_.resCom_.DrawSeb(g, x - 9, y - 12 - 12 + n, 91);
						}
						
						if (_new)
						{
							parent_.DrawNewMark(g, x - 9, y - 12 - 12 + n, true);
						}
					}
				}
			});
		}

		//--------------------------------------------------------------//
		// 初期化
		//--------------------------------------------------------------//
		public bool Init(object obj)
		{
			// obj_ is stored before any branch runs, because the command lambdas below cast obj_
			// when they later fire.
			obj_ = obj;

			// An int[] selects lift editing. Its first element decides the extra commands: rotate
			// for 0 or 2, mode change for 1 or 2. Back is offered whenever the edited lift has any
			// nodes.
			if (obj is int[])
			{
				int mode = ((int[])obj)[0];
				if (mode == 0 || mode == 2)
				{
					AddCommand(TYPE_ROTATE, () =>
					{
						// Toggles the direction, then reads positions for it. If the lift is
						// end-marked and no position fits, it reads positions again with false and
						// shows an obstacle popup; otherwise it refreshes the player's map info.
						parent_.liftReverse_ = !parent_.liftReverse_;
						List<MapChip> list = parent_.GetLiftSetPos(true);
						if (parent_.liftEnd_ && list.Count <= 0)
						{
							list = parent_.GetLiftSetPos(false);
							apdat_.RemoveAllPopup();
							apdat_.AddPopup(Language.LT("下に障害物があります"), null);
						}
						else
						{
							apdat_.player_.UpdataMapInfo(
								new Player.BuildLiftInfo(
									parent_.editLift_,
									parent_.liftReverse_,
									parent_.liftEnd_),
								true);
						}
						// The camera moves to the first candidate cell only when there is a
						// candidate and the edited lift has at least one node.
						if (0 < list.Count && 0 < parent_.editLift_.node_.Count)
						{
							int[] pos = list[0].GetCellCenter();
							parent_.Push(SubForm.CreateMoveCamera(pos[0], pos[1], 10));
						}
					});
				}
				if (mode == 1 || mode == 2)
				{
					// Mode change is offered only once at least two nodes are placed.
					if (1 < parent_.editLift_.node_.Count)
					{
						AddCommand(TYPE_MODE_CHANGE, () =>
						{
							apdat_.frmGame_.liftEnd_ = !apdat_.frmGame_.liftEnd_;
							List<MapChip> list = parent_.GetLiftSetPos(true);
							if (list.Count <= 0)
							{
								list = parent_.GetLiftSetPos(false);
								apdat_.RemoveAllPopup();
								apdat_.AddPopup(Language.LT("下に障害物があります"), null);
							}
							if (0 < list.Count)
							{
								int[] pos = list[0].GetCellCenter();
								
								parent_.Push(SubForm.CreateMoveCamera(pos[0], pos[1], 10));
							}
						});
					}
				}
				if (0 < parent_.editLift_.node_.Count)
				{
					AddCommand(TYPE_BACK, () =>
					{
						// Back removes the newest node and moves the camera to that node's cell.
						// Map info is refreshed only when the removal leaves the lift empty.
						LiftSet.Node node = parent_.editLift_.node_[parent_.editLift_.node_.Count - 1];
						parent_.editLift_.node_.Remove(node);
						if (parent_.editLift_.node_.Count <= 0)
						{
							apdat_.player_.UpdataMapInfo(
								new Player.BuildLiftInfo(
									parent_.editLift_,
									parent_.liftReverse_,
									parent_.liftEnd_),
								true);
						}
						int[] pos = apdat_.player_.GetCurrentMap()
							.GetCellCenter(node.ax_, node.ay_);
						parent_.Push(SubForm.CreateMoveCamera(pos[0], pos[1], 10));
					});
				}
			}
			else if (obj is data.ChipModel)
			{
				// A bare chip model gets only the lamp colour cycle, and only when pisteLight_ is
				// 0. The index wraps at LAMP_COLOR.Length; with four colours, 3 goes back to 0.
				ChipModel model = (ChipModel)obj;
				if (model.type_ == Building.TYPE_LAMP &&
					model.pisteLight_ == 0)
				{
					command_.Add(new Command(TYPE_MODE_CHANGE, command_.Count,
					                        () =>
					                        {
						parent_.buildLightColor_ =
							(parent_.buildLightColor_ + 1) % Building.LAMP_COLOR.Length;
					                        }));
				}
			}
			else if (obj is HumanCustomer)
			{
				// A customer that has a school_ gets no commands, and Init returns false.
				if (((HumanCustomer)obj).school_ != null)
				{
					return false;
				}
				command_.Add(new Command(TYPE_INFO, command_.Count, () =>
				                        {
					parent_.Push(SubForm.CreateCustomerDetail((HumanCustomer)obj_));
				                        }));
			}
			else if (obj is int)
			{
				int t = (int)obj;
				if (t == GameForm.STATE_BUILD)
				{
					// Build mode offers the commands for the model at parent_.buildNo_.
					ChipModel model = apdat_.chipModelList_[parent_.buildNo_];
					AddBuildCommand(model);
				}
				else if (t == GameForm.STATE_RESTART)
				{
				}
				else if (t == GameForm.STATE_REPLACE)
				{
					// Replace mode adds build commands only once a target is set; replaceX_ and
					// replaceY_ both being -1 means no target.
					if (parent_.replaceX_ == -1 && parent_.replaceY_ == -1)
					{
					}
					else
					{
						AddBuildCommand(parent_.replaceModel_);
					}
				}
				else if (t == GameForm.STATE_EDIT)
				{
				}
			}
			else if (obj is MapChip)
			{
				MapChip mapchip = (MapChip)obj;
				if (mapchip.building_ is Building)
				{
					Building build = (Building)mapchip.building_;
					ChipModel model = build.GetModel();

					// A model whose noBuild_ is 0 gets no commands at all.
					if (model.noBuild_ == 0)
					{
						return false;
					}

					// Walls get only the door cycle, and only when more than one door exists. The
					// early return skips the info, move and destruct commands that other buildings
					// get.
					if (model.type_ == Building.TYPE_WALL)
					{
						List<WallDoor> doors = WallDoor.GetList(WallDoor.TYPE_DOOR);
						List<WallDoor> inWalls = WallDoor.GetList(WallDoor.TYPE_IN_WALL);
						List<WallDoor> outWalls = WallDoor.GetList(WallDoor.TYPE_OUT_WALL);

						if (1 < doors.Count)
						{
							AddCommand(TYPE_MODE_CHANGE, () =>
							{
								// All three player ids advance together, each to the next entry in
								// its own list.
								ChangeWall(doors, ref apdat_.player_.state_[Player.ST_EXIT_ID]);
								ChangeWall(inWalls, ref apdat_.player_.state_[Player.ST_IN_DOOR_ID]);
								ChangeWall(outWalls, ref apdat_.player_.state_[Player.ST_OUT_DOOR_ID]);
							});
							return true;
						}
						else
						{
							return false;
						}
					}
					else if (model.IsShopBuild() && !build.IsShopStockOk())
					{
						if (apdat_.player_.CheckEventFlag(EventData.TYPE_HATENO_GEAR))
						{
							AddCommand(TYPE_UPDATE, () =>
							{
								parent_.Push(SubForm.CreateChipAddResource((MapChip)obj_));
							});
						}
						AddCommand(TYPE_SUPPLY, () =>
						{
							build.ResetShopInfo();
							apdat_.AddPopup(Language.LT("商品を補充しました"), null);
						});
						return true;
					}

					if (model.type_ == Building.TYPE_HOTEL)
					{
						// MODE is chosen from buildHotelType_ or IsInterestChip, and no event
						// fires if none of them matches. state is 3, with the first clerk's
						// modelID_, when clerks exist; otherwise state is 0 and val stays -1.
						int MODE = -1;
						int state = -99;
						int val = -1;
						string text = string.Empty;
						if (model.buildHotelType_ == 4)
						{
							MODE = 15;
						}
						else if (model.buildHotelType_ == 2)
						{
							MODE = 16;
						}
						else if (model.buildHotelType_ == 15)
						{
							MODE = 17;
						}
						else if (model.buildHotelType_ == 12)
						{
							MODE = 18;
						}
						else if (model.IsInterestChip())
						{
							MODE = 19;
						}
						if (build.clerks_ != null && 0 < build.clerks_.Count)
						{
							state = 3;
							val = build.clerks_[0].modelID_;
						}
						else
						{
							state = 0;
						}
						if (MODE != -1)
						{
							apdat_.frmGame_.AddCommandEvent(MODE, state, val, model.name_);
						}
					}

					// Info rows: Japanese-type hotels show player-wide customer and profit totals.
					// Other hotels with foods show four rows. Interest chips and bars without
					// foods show two rows.
					if (model.type_ == Building.TYPE_HOTEL)
					{
						if (model.buildHotelType_ == Building.HOTEL_TYPE_JAPANESE)
						{
							string title = Language.LT("全体来客数");
							int unit = 0;
							AddBuildInfo(
								title,
								unit,
								() =>
								{
								// These lambdas are called again on every Update and every lobby
								// draw, so the rows follow live values.
								return apdat_.player_.count_[Player.COUNT_CUSTOMERS];
							});
							string title2 = Language.LT("全体利益");
							int unit2 = 1;
							AddBuildInfo(
								title2,
								unit2,
								() =>
								{
								return (int)apdat_.player_.GetMonthProfit();
							});
						}
						else 
						if (0 < model.foodList_.Count)
						{
							AddBuildInfo(Language.LT("来客人数"), 0, () =>
							            {
								return build.GetGuestNum();
							});
							AddBuildInfo(Language.LT("売上"), 1, () =>
							            {
								return (int)build.monthlyProfit_;
							});
							AddBuildInfo(Language.LT("材料費"), 2, () =>
							            {
								return (int)build.monthlyCost_;
							});
							// The stock row is the only one with a second value; DrawLobbyInfo
							// draws that value as the maximum.
							AddBuildInfo(Language.LT("在庫"), 3, () =>
							             {
								return build.foodStockAllNum_;
							}, () =>
							             {
								return build.foodStockAllMax_;
							});
						}
						else if (model.IsInterestChip() ||
						        model.buildHotelType_ == Building.HOTEL_TYPE_EX_BAR ||
						        model.buildHotelType_ == Building.HOTEL_TYPE_BAR)
						{
							AddBuildInfo(Language.LT("来客人数"), 0, () =>
							            {
								return build.GetGuestNum();
							});
							AddBuildInfo(Language.LT("売上"), 1, () =>
							            {
								return (int)build.monthlyProfit_;
							});
						}
					}

					if (model.type_ == Building.TYPE_LAMP &&
					   model.pisteLight_ == 0)
					{
						// Unlike the bare-model case, this cycles the placed building's own
						// lampColor_.
						AddCommand(TYPE_MODE_CHANGE, () =>
						                    {
							build.lampColor_ =
								(build.lampColor_ + 1) % Building.LAMP_COLOR.Length;
						});
					}

					if (model.type_ == Building.TYPE_HOTEL &&
					    model.buildHotelType_ == Building.HOTEL_TYPE_GOLF)
					{
						AddCommand(TYPE_TUNE, () =>
						{
							parent_.Push(new SubForm(SubForm.TYPE_HOTEL_GOLF_TOUR));
						});
					}

					// Resource add is offered for interest chips only when the gear event flag is
					// set.
					if (model.IsInterestChip() && apdat_.player_.CheckEventFlag(EventData.TYPE_HATENO_GEAR))
					{
						AddCommand(TYPE_UPDATE, () =>
						                        {
							parent_.Push(SubForm.CreateChipAddResource((MapChip)obj_));
						});
					}

					// Every building that reaches this point gets info, move and destruct, always
					// added last and in that order.
					AddCommand(TYPE_INFO, () =>
					                      {
						parent_.Push(SubForm.CreateMapChipInfo((MapChip)obj_));
					});
					AddCommand(TYPE_MOVE, () =>
					                                {
						parent_.ReplaceMode((MapChip)obj_);
					});
					AddCommand(TYPE_DESTRUCT, () =>
					                          {
						// DestructCheck can cancel the removal. SaveOldScore runs before
						// DestructChip and CreateScoreEffect after it, on the chip's own map.
						if (!parent_.DestructCheck((MapChip)obj_))
						{
							return;
						}
						MapChip pos = (MapChip)obj_;
						Map map = (Map)pos.map_;
						map.SaveOldScore();
						parent_.DestructChip(pos, true, false);
						map.CreateScoreEffect();
					});
				}
				else if (mapchip.building_ is LiftSet.Node)
				{
					LiftSet.Node node = (LiftSet.Node)mapchip.building_;
					// Lift nodes that IsDestruct rejects get no commands, and Init returns false.
					if (!node.IsDestruct())
					{
						return false;
					}
					apdat_.frmGame_.AddCommandEvent(EventData.TYPE_LIFT_BELT, -99, 0, string.Empty);
					AddCommand(TYPE_INFO, () =>
					                      {
						parent_.Push(SubForm.CreateLiftInfo((MapChip)obj_));
					});
					AddCommand(TYPE_EDIT, () =>
					                      {
						apdat_.eventList_[EventData.TYPE_LIFT_BELT_EDIT].ExeEvent(-99, 0, string.Empty);
						parent_.EditLiftMode(node);
					});
					AddCommand(TYPE_DESTRUCT, () =>
					                          {
						// If the map has only one lift left, a dialog is shown instead of removing
						// it.
						if (((MapChip)obj_).map_.liftSet_.Count == 1)
						{
							parent_.Push(SubForm.MakeDialog(Language.LT("リフトの最後の一つは<br>撤去出来ません")));
							return;
						}
						parent_.DestructChip((MapChip)obj_, true, false);
					});
				}
				else if (mapchip.GetDevelopArea() != null)
				{
					// Develop areas need the develop event flag, and water-based chips are never
					// offered.
					if (!apdat_.player_.CheckEventFlag(EventData.TYPE_DEVELOP))
					{
						return false;
					}

					if (mapchip.baseType_ == MapChip.TYPE_BASE_WATER)
					{
						return false;
					}

					AddCommand(TYPE_DEVELOP, () =>
					                         {
						// When reservations are pending, the reserve cost is read first. Then this
						// chip's block origin is appended, the cost is paid, workers are sent to
						// the whole list, and the list is replaced by a new empty one.
						if (0 < parent_.developReserve_.Count)
						{
							int money = parent_.GetDevelopReserveCost();
							MapChip pos = (MapChip)obj_;
							Map map = (Map)parent_.GetCurrentMap();
							// Integer division snaps to the 3x3 block origin: ax_ 7 becomes 7 / 3
							// * 3 = 6. Every cell of a block therefore adds the same chip.
							int ax = pos.ax_ / 3 * 3;
							int ay = pos.ay_ / 3 * 3;
							parent_.developReserve_.Add(map.mapchips_[ay][ax]);
							apdat_.player_.AddMoney(Player.ST_MONEY_OUT, -money);
							apdat_.player_.AddWorker(parent_.developReserve_);
							parent_.developReserve_ = new List<MapChip>();
						}
						else
						{
							// With no reservations, only this area is paid for, using its own
							// GetCost, and only this chip is given workers.
							Map map = (Map)parent_.GetCurrentMap();
							DevelopArea dev = ((MapChip)obj_).GetDevelopArea();
							apdat_.player_.AddMoney(Player.ST_MONEY_OUT, -dev.GetCost());
							apdat_.player_.AddWorker((MapChip)obj_);
						}
					});

					// Reserve is offered only while fewer than two areas are reserved and
					// GetDevelopReserveArea finds candidates. The first reservation also switches
					// parent_ to STATE_EDIT.
					if (parent_.developReserve_.Count < 2)
					{
						List<MapChip> reserveMapChips = apdat_.frmGame_.GetDevelopReserveArea((MapChip)obj_);
						if (0 < reserveMapChips.Count)
						{
							AddCommand(TYPE_RESERVE, () =>
							           {
								if (parent_.developReserve_.Count <= 0)
								{
									parent_.ChangeState(GameForm.STATE_EDIT);
								}
								MapChip pos = (MapChip)obj_;
								Map map = (Map)parent_.GetCurrentMap();
								int ax = pos.ax_ / 3 * 3;
								int ay = pos.ay_ / 3 * 3;
								parent_.developReserve_.Add(map.mapchips_[ay][ax]);
							});
						}
					}

					// In edit state an extra button with an empty action is added: close when
					// nothing is reserved, backspace otherwise. When it fires, its only effect in
					// Update is setting clickButtonType_.
					if (parent_.state_ == GameForm.STATE_EDIT)
					{
						int closeType = (parent_.developReserve_.Count <= 0) ?
							TYPE_CLOSE : TYPE_BACKSPACE;
						AddCommand(closeType, () => {});
					}
				}
			}
			// Returns true only if at least one command was added; info rows alone do not count.
			return 0 < command_.Count;
		}

		/// <summary>
		/// Sets id to the entry after the one whose id_ matches, wrapping around. For ids {4, 7, 9}
		/// with id 9, index 2 gives (2+1) % 3 = 0, so id becomes 4. If nothing matches, index stays
		/// 0 and id becomes the second entry.
		/// </summary>
		private void ChangeWall(List<WallDoor> list, ref SecureInt id)
		{
			int index = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].id_ == (int)id)
				{
					index = i;
					break;
				}
			}
			id = (SecureInt)list[(index + 1) % list.Count].id_;
		}

		private delegate int BuildValue();
		/// <summary>
		/// Calls value once now, so the stored last value already matches and the first Update does
		/// not reset the counter. In English, a colon is appended to titles that lack one, unless
		/// AppData.IsSC() is true.
		/// </summary>
		private void AddBuildInfo(string title, int unit, BuildValue value, BuildValue value2 = null)
		{
			int currentValue = value();
			if (AppData.IsSC())
			{
			}
			else if (Language.English() && !title.Contains(":"))
			{
				title += ":";
			}
			buildInfo_.Add(new object[]
			{
				title,
				new int[] { unit, currentValue, 0 },
				value,
				value2,
			});
		}

		/// <summary>
		/// The slot index is the current count, so commands take key table rows in the order they
		/// are added.
		/// </summary>
		private void AddCommand(int type, Command.Func func, int[] overwriteKey = null)
		{
			command_.Add(new Command(type, command_.Count, func, overwriteKey));
		}

		/// <summary>
		/// Commands for placing a new model. They change parent_'s build settings rather than an
		/// existing building.
		/// </summary>
		private void AddBuildCommand(ChipModel model)
		{
			if (model.type_ == Building.TYPE_LAMP &&
			    model.pisteLight_ == 0)
			{
				AddCommand(TYPE_MODE_CHANGE,
				           () =>
				           {
					parent_.buildLightColor_ =
						(parent_.buildLightColor_ + 1) % Building.LAMP_COLOR.Length;
				           });
			}
			if (model.type_ == Building.TYPE_WALL)
			{
				List<WallDoor> doors = WallDoor.GetList(WallDoor.TYPE_DOOR);
				if (1 < doors.Count)
				{
					AddCommand(TYPE_MODE_CHANGE,
					           () =>
					           {
						// The door count is captured when the command is created; the entrance
						// index wraps at that count.
						parent_.buildEntrance_ = (parent_.buildEntrance_ + 1) % doors.Count;
					           });
				}
			}
			if (model.IsRotate())
			{
				AddCommand(TYPE_ROTATE, () =>
				                        {
					// With exRotate_ 0, buildExRotate_ steps through the frame count of sprite 1,
					// and -1 is first treated as 0. With 4 frames, the first press gives 1 and the
					// fourth gives 0.
					if (model.exRotate_ == 0)
					{
						int frameMax = model.GetSeb(1).GetMaxFrame();
						if (parent_.buildExRotate_ == -1)
						{
							parent_.buildExRotate_ = 0;
						}
						parent_.buildExRotate_ = (parent_.buildExRotate_ + 1) % frameMax;
					}
					else
					{
						// Otherwise buildRotate_ advances to the next direction that has a sprite
						// id, trying at most DIR_LIST.Length steps. If none has a sprite, it ends
						// back where it started.
						for (int i = 0; i < Lib.DIR_LIST.Length; i++)
						{
							parent_.buildRotate_ = (parent_.buildRotate_ + 1) % Lib.DIR_LIST.Length;
							if (model.GetSebID(parent_.buildRotate_) != -1)
							{
								break;
							}
						}
					}
					apdat_.player_.UpdataMapInfo(
						new Player.BuildChipInfo(
							model,
							parent_.buildRotate_),
						false);
				});
			}
		}

		/// <summary>
		/// Decides whether a new selection counts as the same as obj_. Chips match by develop block
		/// origin if either one has a develop area, otherwise by holding the same building_ object,
		/// so two empty chips match. Ints match by value, anything else by reference, and null
		/// never matches.
		/// </summary>
		public bool CheckObject(object obj)
		{
			if (obj is MapChip && obj_ is MapChip)
			{
				MapChip mapchip = (MapChip)obj;
				if (mapchip.GetDevelopArea() != null || ((MapChip)obj_).GetDevelopArea() != null)
				{
					return mapchip.GetDevelopAx() == ((MapChip)obj_).GetDevelopAx() &&
								mapchip.GetDevelopAy() == ((MapChip)obj_).GetDevelopAy();
				}

				return mapchip.building_ == ((MapChip)obj_).building_;
			}
			else if (obj is int && obj_ is int)
			{
				return (int)obj == (int)obj_;
			}
			return obj != null && obj == obj_;
		}

		//--------------------------------------------------------------//
		// 更新
		//--------------------------------------------------------------//
		public bool Update(object obj)
		{
			if (hide_)
			{
				return false;
			}

			bool check = CheckObject(obj);
			
			if (!CheckObject(obj))
			{
				return true;
			}
			if (buildInfo_ != null && 0 < buildInfo_.Count)
			{
				for (int i = 0; i < buildInfo_.Count; i++)
				{
					object[] data = buildInfo_[i];
					string title = (string)data[0];
					int[] v = (int[])data[1];
					int value = ((BuildValue)data[2])();
					BuildValue value2 = (BuildValue)data[3];
					// The counter grows by one per call and goes back to 0 when the value changes.
					// DrawLobbyInfo passes it to the number animation.
					v[2]++;
					if (v[1] != value)
					{
						v[1] = value;
						v[2] = 0;
					}
				}
			}
			// Counted only while the selection still matches, so the fade-in pauses while the
			// selection differs.
			frame_++;
			for (int i = 0; i < command_.Count; i++)
			{
				Command command = command_[i];
				// Only the first pulsed key in list order fires; Update then returns without
				// checking the rest.
				if (canvas_.CheckKeyPulse(command.key_))
				{
					clickButtonType_ = command.type_;
					if (command.func_ != null)
					{
						command.func_();
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Advances the fade-in count without checking keys or refreshing info rows.
		/// </summary>
		public void Frame()
		{
			frame_++;
		}

		//--------------------------------------------------------------//
		// 描画
		//--------------------------------------------------------------//
		public void Draw(Graphics g, int width, int height)
		{
			if (hide_)
			{
				return;
			}

			// Develop-area chips and lift edits treat width as the centre x and height as the
			// baseline. With 3 buttons and width 100, sx is 120 and x is 60, so the buttons sit at
			// 60, 100 and 140. Other selections centre the row inside width, 34 above height.
			if (obj_ is MapChip && ((MapChip)obj_).GetDevelopArea() != null ||
				obj_ is int[])
			{
				int sx = 40 * command_.Count;
				int x = width - sx / 2 + 20;
				int y = height;
				for (int i = 0; i < command_.Count; i++)
				{
					// Button i starts its fade and slide i frames after button 0.
					int f = frame_ - i;
					if (f < 0)
					{
						continue;
					}
					
					Lib.SetAlpha(g, Graph.Easing(0, 255, 5, f, 80));
					button_.Draw(
						g, x + i * 40, y + Graph.Easing(40, 0, 5, f, 80),
						MyFormBase.Click(command_[i].touch_, 1, 1),
						(object)command_[i].type_);
					Lib.ClearAlpha(g);
				}
			}
			else
			{
				int sx = 40 * command_.Count;
				int x = (width - sx) / 2 + 20;
				int y = height - 34;
				for (int i = 0; i < command_.Count; i++)
				{
					int f = frame_ - i;
					if (f < 0)
					{
						continue;
					}

					Lib.SetAlpha(g, Graph.Easing(0, 255, 3, f, 80));
					button_.Draw(
						g, x + i * 40, y + Graph.Easing(40, 0, 3, f, 80),
						MyFormBase.Click(command_[i].touch_, 1, 1),
						(object)command_[i].type_);
					Lib.ClearAlpha(g);
				}
			}
		}

		//--------------------------------------------------------------//
		// 非表示かどうか
		//--------------------------------------------------------------//
		private bool IsHide()
		{
			// Also hides while the top form is a SubForm of type TYPE_EVENT.
			if (hide_)
			{
				return true;
			}
			FormManager formMgr = FormManager.GetInstance();
			FormBase form = formMgr.GetTopForm();
			if (form is SubForm)
			{
				SubForm subform = (SubForm)form;
				return subform.type_ == SubForm.TYPE_EVENT;
			}
			return false;
		}

		public void DrawDevelopAreaInfo(Graphics g, int ofsX, int ofsY, int scale)
		{
			if (IsHide())
			{
				return;
			}

			if (!(obj_ is MapChip))
			{
				return;
			}
			MapChip mapchip = (MapChip)obj_;

			Map map = (Map)mapchip.map_;

			DevelopArea dev = mapchip.GetDevelopArea();
			if (dev != null)
			{
				// Anchors at the block's cell (+1, +1). scale is a percentage: a position of 200
				// with offset 40 at scale 50 becomes 120. Below 100%, y is pushed down by (100 -
				// scale) * 60 / 100, which is 30 at scale 50.
				int[] pos = map.GetCellCenter(mapchip.GetDevelopAx() + 1, mapchip.GetDevelopAy() + 1);
				pos[0] = ((pos[0] + ofsX) * scale) / 100;
				pos[1] = ((pos[1] + ofsY - Map.STEP_Y) * scale) / 100;
				pos[1] += (100 - scale) * 60 / 100;
				int[][] list = dev.GetHarvestList();

				pos = DrawBigBalloon(g, pos[0], pos[1], 140, list.Length,
				                     (int x, int y, int w, int h) =>
				                     {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("開拓で獲得"), x + w / 2, y + 4, Graphics.CENTER);
				       	},
				                     (int x, int y, int w, int h, int start, int showMax, int STEP) =>
				                     {
					for (int i = start; i < start + showMax; i++)
					{
						if (list.Length <= i)
						{
							break;
						}
						Harvest harvest = apdat_.harvestList_[list[i][0]];
						float sx = x + 4;
						int sy = y + (i - start + 1) * STEP + 4 + 2;
						harvest.DrawIcon(g, sx, sy - 2);
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(harvest.name_, sx + 20, sy);
					}
				       	},
				                     (int x, int y, int w, int h) =>
				                     {
					string text = string.Empty;
					// The footer checks run in the same order as button_'s active callback, so the
					// text explains why Develop is greyed out. Costs the player can't afford are
					// wrapped in red colour tags.
					if (parent_.state_ == GameForm.STATE_EDIT)
					{
						int money = parent_.GetDevelopReserveCost();
						if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(EventData.TYPE_CHAINSAW))
						{
							text = Language.LT("<co=255,0,0>チェーンソー</co>が必要です");
						}
						else if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(EventData.TYPE_JACKHAMMER))
						{
							text = Language.LT("<co=255,0,0>削岩機</co>が必要です");
						}
						else
						{
							string mText = Lib.CommaMoney(money);
							if (apdat_.player_.GetMoney() < money)
							{
								mText = "<co=255,0,0>" + mText + "</co>";
							}
							text = Language.LT("", mText);
						}
					}
					else if (!apdat_.player_.WorkerCheck(mapchip))
					{
						text = Language.LT("<co=255,0,0>開拓中です</co>");
					}
					else if (!map.CheckDevelop(mapchip))
					{
						text = Language.LT("<co=255,0,0>周囲</co>を開拓しましょう");
					}
					else if (dev.developItem_ == 0 && !apdat_.player_.CheckEventFlag(EventData.TYPE_CHAINSAW))
					{
						text = Language.LT("<co=255,0,0>チェーンソー</co>が必要です");
					}
					else if (dev.developItem_ == 1 && !apdat_.player_.CheckEventFlag(EventData.TYPE_JACKHAMMER))
					{
						text = Language.LT("<co=255,0,0>削岩機</co>が必要です");
					}
					else
					{
						string mText = Lib.CommaMoney(dev.GetCost());
						if (apdat_.player_.GetMoney() < dev.GetCost())
						{
							mText = "<co=255,0,0>" + mText + "</co>";
						}
						text = Language.LT("", mText);
					}
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.PushFont(11);
					g.DrawString2(text, x + w / 2, y + h - 20 + 2 + 1 + 1, Graphics.CENTER);
					g.PopFont();
				},//説明文
				                     16);
				// Places the button row centred under the balloon, 30 below its bottom. This uses
				// the first Draw branch, which treats its width argument as the centre x.
				Draw(g, pos[0] + pos[2] / 2, pos[1] + pos[3] + 30);
			}
		}

		public void DrawHarvestInfo(Graphics g, int ofsX, int ofsY, int scale)
		{
			if (IsHide())
			{
				return;
			}

			if (!(obj_ is MapChip))
			{
				return;
			}
			MapChip mapchip = (MapChip)obj_;
			
			Map map = (Map)mapchip.map_;

			if (!mapchip.IsHarvestChip(true))
			{
				return;
			}
			Building building = (Building)mapchip.building_;
			// Anchors at the building's top-left cell (+1, +1). Buildings narrower than 2 in
			// either dimension anchor on their parent_ cell (-1, -1), one further step up instead.
			int[] basePos =
				map.GetCellCenter(
					building.ax_ - (building.width_ - 1) + 1,
					building.ay_ - (building.height_ - 1) + 1);
			basePos[0] = (basePos[0] + ofsX) * scale / 100;
			basePos[1] = (basePos[1] + ofsY - Map.STEP_Y) * scale / 100;
			if (building.width_ < 2 || building.height_ < 2)
			{
				basePos = map.GetCellCenter(building.parent_.ax_ - 1, building.parent_.ay_ - 1);
				basePos[0] = (basePos[0] + ofsX) * scale / 100;
				basePos[1] = (basePos[1] + ofsY - Map.STEP_Y * 2) * scale / 100;
			}
			// Unlike the develop balloon, the y adjustment applies only above 100%, where it moves
			// the anchor up.
			if (100 < scale)
			{
				basePos[1] += (100 - scale) * 60 / 100;
			}

			int[] result = DrawBigBalloon(
				g, basePos[0], basePos[1], 160, building.harvestTime_.Length,
				(int x, int y, int w, int h) =>
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("獲得数"), x + w - 12, y + 4, Graphics.RIGHT);
				},
				(int x, int y, int w, int h, int start, int showMax, int STEP) =>
				{
					for (int i = start; i < start + showMax; i++)
					{
						if (building.harvestTime_.Length <= i)
						{
							break;
						}
						// Each harvestTime_ entry holds { harvest id, progress, count }.
						int[] harvestTime = building.harvestTime_[i];
						Harvest harvest = apdat_.harvestList_[harvestTime[0]];
						int sy = y + (i - start + 1) * STEP + 4 + 2;
						harvest.DrawIcon(g, x + 4, sy - 2);
						
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(harvest.name_, x + 4 + 20, sy + 1);

						// In season when the harvest's season bits overlap GetSeasonFlag;
						// otherwise an out-of-season label replaces the count and bar.
						if ((harvest.harvestSeason_ & apdat_.GetSeasonFlag()) != 0)
						{
							int oy = 1;
							apdat_.DrawNumImage(
								g,
								14,
								harvestTime[2],
								x + w - 16 - 8, sy + oy, 0, 4);
							apdat_.resCom_.DrawSeb(
								g,
								x + w - 16 - 8, sy + oy, 14, 22);
							int barX = x + w - 16 - 8 - 8;
							int barY = sy + 10 + oy;
							int barW = 18;
							int barH = 4;
							g.SetColor(0, 0, 0);
							g.FillRect(barX, barY, barW, barH);
							// The fill is scaled to the 16-pixel inside of the bar: a GetRatio of
							// 50 gives (18 - 2) * 50 / 100 = 8.
							barW = (barW - 2) * Lib.GetRatio(
								harvestTime[1], harvest.harvestHour_) / 100;
							if (0 < barW)
							{
								g.SetColor(0, 255, 0);
								g.FillRect(barX + 1, barY + 1, barW, barH - 2);
							}
						}
						else
						{
							g.SetColor(AppData.COLOR_FONT_BLACK);
							g.DrawString(Language.LT("季節外"), x + w - 12, sy + 1, Graphics.RIGHT);
						}
					}
				},
				(int x, int y, int w, int h) =>
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString2(Language.LT("翌月に自動回収されます"),
					              x + w / 2, y + h - 20 + 2 + 1, Graphics.CENTER);
				},
				16);
		}

		public void DrawOverwriteInfo(Graphics g, int ofsX, int ofsY, int scale)
		{
		}

		public void DrawLobbyInfo(Graphics g, int ofsX, int ofsY, int scale)
		{
			if (IsHide())
			{
				return;
			}

			if (!(obj_ is MapChip))
			{
				return;
			}
			MapChip mapchip = (MapChip)obj_;
			
			Map map = (Map)mapchip.map_;
			if (!(mapchip.building_ is Building))
			{
				return;
			}
			// Drawn only for hotels that have at least one buildInfo_ row. With more than two
			// rows, the rows shrink to 13 pixels.
			ChipModel model = mapchip.building_.GetModel();
			if (model.type_ != Building.TYPE_HOTEL)
			{
				return;
			}
			int length = buildInfo_.Count;
			if (length == 0)
			{
				return;
			}
			int[] basePos = map.GetCellCenter(
				mapchip.building_.parent_.ax_ - 1, mapchip.building_.parent_.ay_ - 1);
			
			basePos[0] = (basePos[0] + ofsX) * scale / 100;
			basePos[1] = (basePos[1] + ofsY - Map.STEP_Y * 2) * scale / 100;
			if (100 < scale)
			{
				basePos[1] += (100 - scale) * 60 / 100;
			}

			int[] result = DrawBigBalloon(
				g, basePos[0], basePos[1], 120, length,
				(int x, int y, int w, int h) =>
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("月間情報"), x + w / 2, y + 4, Graphics.CENTER);
				},
				(int x, int y, int w, int h, int start, int showMax, int STEP) =>
				{
					for (int i = 0; i < buildInfo_.Count; i++)
					{
						object[] data = buildInfo_[i];
						string title = (string)data[0];
						int[] v = (int[])data[1];
						int value = ((BuildValue)data[2])();
						BuildValue value2 = (BuildValue)data[3];
						int sy = y + (i - start + 1) * STEP + 4 + 2 + 2;
						int n = 2;
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString(
							title,
							x + 4,
							sy);
						if (v[0] == UNIT_NINN)
						{
							int[] n2 = Lib.DrawNumAnime(
								g,
								value,
								x + w - 4 - 20 + 4 + n,
								sy + 1, Graphics.RIGHT | Graphics.TOP, 14,
								-1,
								NUM_ANIME_TABLE,
								v[2],
								1) ;
							apdat_.resCom_.DrawSeb(g , n2[0] + n2[2] + 2 + n , n2[1] + 1 , 14 , 21) ;
						}
						else if (v[0] == UNIT_PLUS_G || v[0] == UNIT_MINUS_G)
						{
							// Uses number style 14 for non-negative values in the plus unit and
							// style 13 otherwise; the minus unit always uses 13.
							int comType = (v[0] != UNIT_MINUS_G && 0 <= value) ?
								14 : 13;
							int[] n2 = Lib.DrawNumAnime(
								g,
								value,
								x + w - 4 - 20 + 2 + 4 - 2 + n,
								sy + 1, Graphics.RIGHT | Graphics.TOP, comType,
								-1,
								NUM_ANIME_TABLE,
								v[2],
								1) ;
							apdat_.resCom_.DrawSeb(g , n2[0] + n2[2] + 2 + n , n2[1] , comType , 10) ;
						}
						else if (v[0] == UNIT_KO)
						{
							// The stock row draws the max at the right, then the separator icon,
							// then the current value further left.
							n += 4;
							int dy = 1;
							apdat_.DrawNumImage(g, 15, value2(),
							                    x + w - 20 - 20 + n,
							                    sy + dy, 0, 1);
							apdat_.resCom_.DrawSeb(g, x + w - 20 - 20 - 7 - 3 + n,
							                       sy + dy, 15,
							                       16);
							apdat_.DrawNumImage(g, 15, value,
							                   x + w - 20 - 20 - 7 - 3 - 3 + n,
							                   sy + dy, 0, 4);
						}
					}
				},
				null,
				(buildInfo_.Count > 2) ? 13 : 16);
		}

		public void DrawLiftInfo(Graphics g, int ofsX, int ofsY, int scale)
		{
			if (IsHide())
			{
				return;
			}

			if (!(obj_ is MapChip))
			{
				return;
			}
			MapChip mapchip = (MapChip)obj_;

			Map map = (Map)mapchip.map_;

			if (!(mapchip.building_ is LiftSet.Node))
			{
				return;
			}
			LiftSet.Node node = (LiftSet.Node)mapchip.building_;
			// End nodes get no balloon. The destination is the parent_ chip of the lift's last
			// node.
			if (node.type_ == LiftSet.Node.TYPE_END)
			{
				return;
			}
			int[] basePos = map.GetCellCenter(
				mapchip.building_.parent_.ax_ - 1, mapchip.building_.parent_.ay_ - 1);

			basePos[0] = (basePos[0] + ofsX) * scale / 100;
			basePos[1] = (basePos[1] + ofsY - Map.STEP_Y * 2) * scale / 100;
			if (100 < scale)
			{
				basePos[1] += (100 - scale) * 60 / 100;
			}

			MapChip destChip = node.liftSet_.node_[node.liftSet_.node_.Count - 1].parent_;

			// Rows are { kind, text }: kind 0 is a label drawn on the left and kind 1 is a value
			// drawn on the right.
			object[][] dat = {
				new object[] { 0, Language.LT("行先") },
				new object[] {
					1,
					(Language.Japanese() ? Language.LT("標高") : string.Empty) +
					" " + Lib.GetFt(destChip.GetElevation()) + " " +
					destChip.GetElevationRankText()
				},
				new object[] { 0, Language.LT("速度") },
				new object[] { 1, node.liftSet_.GetSpeedStr() },
			};

			int[] result = DrawBigBalloon(
				g, basePos[0], basePos[1], 120, dat.Length,
				(int x, int y, int w, int h) =>
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(Language.LT("リフト情報"), x + w / 2, y + 4, Graphics.CENTER);
				},
				(int x, int y, int w, int h, int start, int showMax, int STEP) =>
				{
					for (int i = 0; i < dat.Length; i++)
					{
						g.SetColor(AppData.COLOR_FONT_BLACK);

						int sy = y + (i - start + 1) * STEP + 4 + 2 + 2;
						int n = 2;
						object[] data = dat[i];
						int type = (int)data[0];
						string str = (string)data[1];
						g.SetColor(AppData.COLOR_FONT_BLACK);
						if (type == 0)
						{
							g.DrawString2(str, x + 4, sy);
						}
						else
						{
							g.DrawString2(str, x + w - 4, sy, Graphics.RIGHT);
						}
					}
				},
				null,
				16);
		}

		/// <summary>
		/// Draws a balloon above (x, y) and returns the rect from DrawBalloon, which callers read
		/// as x, y, w, h. The list is capped at DevelopArea.ShowMax() rows; main always receives
		/// that cap as showMax, so it must stop at listLength itself.
		/// </summary>
		private int[] DrawBigBalloon(
			Graphics g,
			int x, int y, int w, int listLength,
			DrawHeader header, DrawMainBlock main, DrawFooter footer, int STEP = 16)
		{
			int SHOW_MAX = listLength;
			int LINE_MAX = DevelopArea.ShowMax();
			if (LINE_MAX < SHOW_MAX)
			{
				SHOW_MAX = LINE_MAX;
			}
			// Keeps the top inside the view. With 3 rows and STEP 16, initH is 4 + 5 * 16 + 4 =
			// 88, and y is raised to VIEW_Y + 93 when y - 83 would be above VIEW_Y.
			int initH = 4 + (SHOW_MAX + 2) * STEP + 4;
			if (y - initH + 5 < MapFormBase.VIEW_Y)
			{
				y = MapFormBase.VIEW_Y + initH + 5;
			}
			
			int line_ = SHOW_MAX;
			if (header != null)
			{
				line_ += 1;
			}
			if (footer != null)
			{
				line_ += 1;
			}
			
			// Each missing header or footer adds 4 pixels of padding in place of its line.
			int pad_ = 0;
			if (header == null)
			{
				pad_ += 4;
			}
			if (footer == null)
			{
				pad_ += 4;
			}
			
			g.PushRenderMode(Graphics.MULTIPLY, 200, 55);
			int[] result = apdat_.DrawBalloon(
				g, x, y, w,
				4 + line_ * STEP + 4 + pad_);
			g.PopRenderMode();
			if (header != null)
			{
				header(result[0], result[1], result[2], result[3]);
				g.SetColor(200, 200, 200);
				g.FillRect(result[0] + 4, result[1] + 4 + 16 - 1, result[2] - 8, 1) ;
			}

			int startI = 0;
			int page = Lib.GetPageMax(listLength, LINE_MAX);
			if (1 < page)
			{
				// The page advances every 40 ticks of loopCounter_. With 3 pages and LINE_MAX 3,
				// tick 100 gives 100 / 40 % 3 = 2, so drawing starts at row 6 and the label reads
				// "3/3".
				startI = (parent_.loopCounter_ / 40) % page;
				startI *= LINE_MAX;
			}
			main(result[0], result[1], result[2], result[3], startI, LINE_MAX, STEP);
			if (1 < page)
			{
				int py = result[1] + LINE_MAX * STEP + 4 + 2;
				// 何ページ中何ページ
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString((startI / LINE_MAX + 1) + "/" + page,
				             result[0] + result[2] - 4, py, Graphics.RIGHT);
				// 次ページまで
				int per = (parent_.loopCounter_ % 40) * 100 / 40;
				int H = 18 * per / 100;
				if (0 < H)
				{
					g.SetColor(0, 255, 0);
					g.FillRect(result[0] + result[2] - 4 - 18, py + 12, H, 1);
				}
			}

			if (footer != null)
			{
				g.SetColor(200, 200, 200);
				g.FillRect(result[0] + 4, result[1] + result[3] - 4 - 20 + 2 + 2, result[2] - 8, 1);
				footer(result[0], result[1], result[2], result[3]);
			}
			return result;
		}

		/// <summary>
		/// One button: key_ is polled with CheckKeyPulse in Update, and touch_ is passed to
		/// MyFormBase.Click when drawing.
		/// </summary>
		public class Command
		{
			public int type_;
			public int key_;
			public int touch_;
			public Func func_;

			public Command(int type, int index, Func func, int[] overwriteKey = null)
			{
				// One row per slot index, holding { key code, touch id }. A non-null overwriteKey
				// replaces both values.
				int[][] keyTable = {
					new int[] { 2048, 11 },
					new int[] { 64, 6 },
					new int[] { 128, 7 },
					new int[] { 256, 8 },
					new int[] { 512, 9 },
				};
				type_ = type;
				if (overwriteKey != null)
				{
					key_ = overwriteKey[0];
					touch_ = overwriteKey[1];
				}
				else
				{
					key_ = keyTable[index][0];
					touch_ = keyTable[index][1];
				}
				func_ = func;
			}

			public delegate void Func();
		}

		/// <summary>
		/// Header and footer callbacks receive the balloon rect; main also receives the first row
		/// index, the row cap and the row height.
		/// </summary>
		private delegate void DrawHeader(int x, int y, int w, int h);
		private delegate void DrawFooter(int x, int y, int w, int h);
		private delegate void DrawMainBlock(int x, int y, int w, int h, int start, int showMax, int STEP);
	}
}
