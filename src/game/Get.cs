/*
 * Rewards are passed around as small int arrays: element 0 is a type code, followed by an index
 * into an AppData list, a count or amount, or both. The factory methods at the end build these
 * arrays, and every other method branches on element 0 to read them. Add applies a reward to the
 * game state, and DrawIcon paints a 28x28 icon box and returns its label text. Draw and
 * GetDrawWidth work as a pair to lay out an inline icon followed by a number. Draw reuses the
 * shared drawPos_ buffer on every call.
 */
using System;
using java.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using ext.util;
using main;
using data;

namespace game {
	public class Get {
		
		/// <summary>
		/// Each type code fixes the array layout. Money and point carry one amount, harvest, rally
		/// item and map chip carry an index and a count, and the rest carry only an index.
		/// </summary>
		public const int TYPE_MONEY = 0;
		public const int TYPE_HARVEST = 1;
		public const int TYPE_RALLY_ITEM = 2;
		public const int TYPE_MAPCHIP = 3;
		public const int TYPE_EQUIP = 4;
		public const int TYPE_INVENTION = 5;
		public const int TYPE_AD = 6;
		public const int TYPE_LIFT = 7;
		public const int TYPE_WALL_DOOR = 8;
		public const int TYPE_SPOT = 9;
		public const int TYPE_POINT = 10;
		
		/// <summary>
		/// Localized templates where &lt;br&gt; marks a line break. single has one placeholder and
		/// multiple has two, and neither is filled in here.
		/// </summary>
		public static string single {
			get {
				return Language.LT( "<0>を<br>手に入れた！", string.Empty );
			}
		}
		public static string multiple {
			get {
				return Language.LT( "<0>を<br><1>個手に入れた！", string.Empty );
			}
		}

		/// <summary>
		/// Reads scr[1] as the amount for money and point, and as the list index for every other
		/// type. An unknown type does nothing, and an array shorter than its type's layout throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static void Add (int[] scr) {
			AppData apdat = AppData.GetInstance();
			int type = scr[0];

			if (type == TYPE_MONEY) {
				apdat.player_.AddMoney( 6, scr[1] );
			}
			else if (type == TYPE_HARVEST) {
				apdat.harvestList_[scr[1]].Add( scr[2] );
			}
			else if (type == TYPE_RALLY_ITEM) {
				apdat.rallyItemList_[scr[1]].Add( scr[2] );
			}
			else if (type == TYPE_MAPCHIP) {
				apdat.chipModelList_[scr[1]].Add( scr[2] );
			}
			else if (type == TYPE_EQUIP) {// 装備
				// For the one-off types, find_ is set to 0 rather than incremented, so granting
				// the same index twice has the same effect as granting it once.
				apdat.skiList_[scr[1]].find_ = 0; 
			}
			else if (type == TYPE_INVENTION) {
				apdat.inventionList_[scr[1]].find_ = 0; 
			}
			else if (type == TYPE_AD) {
				apdat.advertList_[scr[1]].find_ = 0; 
			}
			else if (type == TYPE_LIFT) {
				apdat.liftModelList_[scr[1]].find_ = 0; 
			}
			else if (type == TYPE_WALL_DOOR) {
				apdat.wallDoorList_[scr[1]].find_ = 0; 
			}
			else if (type == TYPE_SPOT) {
				apdat.spotList_[scr[1]].find_ = 0;
			}
			else if (type == TYPE_POINT) {
				apdat.player_.AddResearchPoint( scr[1] );
			}
		}

		// アイコン描画
		public static string DrawIcon (Graphics g, int x, int y, int[] scr, bool draw = true) {
			AppData apdat = AppData.GetInstance();
			int type = scr[0];
			int w = 28;
			int h = 28;

			if (draw) {
				g.SetColor( 255, 255, 255 );
				g.FillRect( x, y, w, h );
			}
			string rtn = string.Empty;

			if (type == TYPE_MONEY) {
				if (draw) {
					ext.util.Lib.DrawCenterSeb( g, apdat.resCom_, x, y, w, h, 40, 0 );
					apdat.resWindow_.DrawSeb( g, x, y, 17 );
				}
				rtn = ext.util.Lib.CommaMoney( scr[1] );
			}
			else if (type == TYPE_HARVEST) {
				if (draw) {
					// The icon is inset 6 pixels inside the 28-pixel box.
					apdat.harvestList_[scr[1]].DrawIcon( g, x+6, y+6 );
					apdat.resWindow_.DrawSeb( g, x, y, 17 );
					rtn = Language.LT( "資源 <0><br><1>個", apdat.harvestList_[scr[1]].name_+"\t"+scr[2] );
				}
				else {
					rtn = Language.LT( "資源 <0>×<1>", apdat.harvestList_[scr[1]].name_+"\t"+scr[2] );
				}
			}
			else if (type == TYPE_RALLY_ITEM) {
				if (draw) {
					apdat.rallyItemList_[scr[1]].DrawIcon( g, x+6, y+6 );
					apdat.resWindow_.DrawSeb( g, x, y, 17 );
					rtn = Language.LT( "大会用 <0><br><1>個", apdat.rallyItemList_[scr[1]].name_+"\t"+scr[2] );
				}
				else {
					rtn = Language.LT( "大会用 <0>×<1>", apdat.rallyItemList_[scr[1]].name_+"\t"+scr[2] );
				}
			}
			else if (type == TYPE_MAPCHIP) {
				if (draw) {
					apdat.chipModelList_[scr[1]].DrawBoxIcon( g, x, y );
				}
				rtn = apdat.chipModelList_[scr[1]].name_;
				// The count line is added only in draw mode and only when noNumLimit_ equals 1;
				// otherwise the label is just the chip's name.
				if (draw && apdat.chipModelList_[scr[1]].noNumLimit_ == 1) {
					rtn += Language.LT( "<br><0>個", scr[2] );
				}
			}
			else if (type == TYPE_EQUIP) {// 装備
				if (draw) {
					apdat.skiList_[scr[1]].DrawIcon( g, x+3, y+3 );
					apdat.resWindow_.DrawSeb( g, x, y, 17 );
				}
				rtn = apdat.skiList_[scr[1]].name_;
			}
			else if (type == TYPE_INVENTION) {
				if (draw) {
					apdat.inventionList_[scr[1]].DrawIcon( g, x, y );
				}
				rtn = Language.LT( "発明 <0>", apdat.inventionList_[scr[1]].name_ );
			}
			else if (type == TYPE_AD) {
				if (draw) {
					apdat.advertList_[scr[1]].Draw( g, x, y );
				}
				rtn = Language.LT( "広告 <0>", apdat.advertList_[scr[1]].name_ );
			}
			else if (type == TYPE_LIFT) {
				if (draw) {
					apdat.resWindow_.DrawSeb( g, x, y, 62 );
				}
				rtn = apdat.liftModelList_[scr[1]].name_;
			}
			else if (type == TYPE_WALL_DOOR) {
				if (draw) {
					apdat.resWindow_.DrawSeb( g, x, y, 62 );
				}
				// The template's <0> is replaced with the TYPE_LIST entry picked by this wall
				// door's type_ value.
				rtn = StringUtil.Replace( Language.LT( "変更できる<0>が<br>増えました", string.Empty ), data.WallDoor.TYPE_LIST[apdat.wallDoorList_[scr[1]].type_] );
			}

			return rtn;
		}

		public static int GetRare (int[] scr) {
			AppData apdat = AppData.GetInstance();
			int type = scr[0];
			int rare = 0;

			return rare;
		}

		/// <summary>
		/// This buffer holds {left x, y, width} from the latest Draw call. Draw returns this same
		/// array every time, so a caller that keeps it will see it overwritten by the next call.
		/// </summary>
		private static int[] drawPos_ = new int[3];

		/// <summary>
		/// Anchor bit 2 centres the item on x and bit 4 right-aligns it. For example, with a width
		/// of 40, scale 1, anchor 2 and x=100, drawing starts at 80 and drawPos_ becomes {80, y,
		/// 40}. Types other than money, harvest, rally item and point draw nothing, but their
		/// position is still recorded.
		/// </summary>
		public static int[] Draw (Graphics g, float x, float y, int anchor, int[] scr, bool bold=false, bool mini=false, bool oneCut=true, float scale=1f) {
			AppData apdat = AppData.GetInstance();
			float w = GetDrawWidth( g, scr, mini, oneCut ) * scale;
			int type = scr[0];

			if ((anchor & 2) != 0) {
				x -= w/2;
			}
			if ((anchor & 4) != 0) {
				x -= w;
			}
			drawPos_[0] = (int)x;
			drawPos_[1] = (int)y;
			drawPos_[2] = (int)w;

			if (type == TYPE_MONEY) {
				apdat.resCom_.DrawSeb( g, x, y, 40 );
				// The money and point branches use unscaled offsets, while harvest and rally item
				// multiply their horizontal offsets by scale.
				x += 18;
				ext.util.Lib.DrawMoney( g, scr[1], x, y+2, 1, 1 );
			}
			else if (type == TYPE_HARVEST) {
				x += 4*scale;
				apdat.harvestList_[scr[1]].DrawIcon( g, x, y-2*scale, 1f, false );

				x += 18*scale;
				// Sprite 14 goes between the icon and the number, and the number starts 13 scaled
				// pixels further right.
				apdat.resCom_.DrawSeb( g, x, y+3+1, 14, 13 ); x += 13*scale;
				apdat.DrawNumImage( g, 14, scr[2], x, y+3, 0, 1, null, scale );
			}
			else if (type == TYPE_RALLY_ITEM) {
				x += 4*scale;
				apdat.rallyItemList_[scr[1]].DrawIcon( g, x, y-2*scale );

				x += 18*scale;
				apdat.resCom_.DrawSeb( g, x, y+3+1, 14, 13 ); x += 13*scale;
				apdat.DrawNumImage( g, 14, scr[2], x, y+3, 0, 1, null, scale );
			}
			else if (type == TYPE_POINT) {
				apdat.player_.DrawResearchIcon( g, x, y );

				x += 18;
				apdat.resCom_.DrawSeb( g, x, y+3+1, 14, 13 ); x += 11;
				apdat.DrawNumImage( g, 14, scr[1], x, y+3+1, 0, 1, null, 1f );
			}
			return drawPos_;
		}

		private static void DrawString (Graphics g, string text, int x, int y, bool bold) {
			// Text is raised by one pixel. Bold text is drawn in blue, with a white colour value
			// passed to DrawStringBold.
			y--;
			if (bold) {
				g.SetColor( 20, 20, 255 );
				g.DrawStringBold( text, x, y, Graphics.GetColorOfRGB(255, 255, 255) );
			}
			else {
				g.SetColor( AppData.COLOR_FONT_BLACK );
				g.DrawString( text, x, y );
			}
		}

		/// <summary>
		/// The width is a fixed part plus 8 pixels per unit returned by GetNumWidth, and unknown
		/// types give 0. For money this is 28+8n, so if GetNumWidth returns 4, the width is 60.
		/// </summary>
		public static int GetDrawWidth (Graphics g, int[] scr, bool mini=false, bool oneCut=false) {
			AppData apdat = AppData.GetInstance();
			int type = scr[0];
			int w = 0;

			if (type == TYPE_MONEY) {
				w += 18 + ext.util.Lib.GetNumWidth( scr[1] )*8 + 2 + 8;
			}
			else if (type == TYPE_HARVEST) {
				w += 31 + ext.util.Lib.GetNumWidth( scr[2] )*8;
			}
			else if (type == TYPE_RALLY_ITEM) {
				w += 31 + ext.util.Lib.GetNumWidth( scr[2] )*8;
			}
			else if (type == TYPE_POINT) {
				w += 29 + ext.util.Lib.GetNumWidth( scr[1] )*8;
			}
			return w;
		}

		// [0]type (0:お金 1:資源...)
		public static string GetName (int[] scr) {
			// A null array returns placeholder text instead of throwing.
			if (scr == null) {
				return Language.LT( "？？？？？？", string.Empty );
			}
			int type = scr[0];

			if (type == TYPE_MONEY) {
				return Language.LT( "お金", string.Empty );
			}
			return string.Empty;
		}

		/// <summary>
		/// Each factory returns a new array in the layout that Add and the drawing methods expect.
		/// </summary>
		public static int[] Money (int value) {
			return new int[] { TYPE_MONEY, value };
		}
		public static int[] Harvest (int index, int value) {// 資源
			return new int[] { TYPE_HARVEST, index, value };
		}
		public static int[] RallyItem (int index, int value) {// アイテム(トロフィー)
			return new int[] { TYPE_RALLY_ITEM, index, value };
		}
		public static int[] MapChip (int index, int value) {
			return new int[] { TYPE_MAPCHIP, index, value };
		}
		public static int[] Equip (int index) {
			return new int[] { TYPE_EQUIP, index };
		}
		public static int[] Invention (int index) {
			return new int[] { TYPE_INVENTION, index };
		}
		public static int[] Ad (int index) {
			return new int[] { TYPE_AD, index };
		}
		public static int[] Lift (int index) {
			return new int[] { TYPE_LIFT, index };
		}
		public static int[] WallDoor (int index) {
			return new int[] { TYPE_WALL_DOOR, index };
		}
		public static int[] Spot (int index) {
			return new int[] { TYPE_SPOT, index };
		}
		public static int[] Point (int value) {
			return new int[] { TYPE_POINT, value };
		}
	}
}
