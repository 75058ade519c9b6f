/*
 * Implements several in-game sub-screens on SubForm: invention results, advert purchase, race
 * selection and race entrants. Each screen has an Init, a Pro (per-frame logic that returns
 * whether the form stays) and a Draw method, and they share the fields frame_, processStep_,
 * scrollList_ and inv_. DrawListBox is the shared row renderer that ScrollList calls back for each
 * visible item. It picks a layout from the item's runtime type. An invention finishes through a
 * fixed chain: CreateInventionEnd, then ProInventionEnd pushes CreateInventionComplete (or the
 * hotel-extension form), then CreateEndInvention, then queues a material event and pops.
 */
namespace form {
using Object = System.Object;
using Math = System.Math;
using System.Collections.Generic;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.graph;
using ext.util;

using java.lang;
using form;
using data;
using game;
using game.map;
using surface;
	public partial class SubForm : MyFormBase , JRunnable {
		/// <summary>
		/// Draws one list row for obj at (x,y) and returns its size as {199, height}; height is 16
		/// for a Building and 30 for everything else, and the same height drives the highlight, the
		/// cursor centring and the separator line.
		/// </summary>
		private int[] DrawListBox( Graphics g , int x , int y , System.Object obj , bool select , int index , int touchType = -1 , int touchValue = -1 ){
			int height = 30 ;
			if( obj is Building ){
				height = 16 ;
			}
			// Achieve rows skip this highlight and draw their own cursor after their cleared-state
			// grey fill, so the fill cannot paint over the cursor.
			if( select && !( obj is Achieve ) ){
				g.SetColor( main.AppData.COLOR_COMMAND_BG ) ;
				g.FillRect( x , y , 199 , height ) ;
				// The clip is 20 px wider than the row so the cursor image anchored at the right
				// edge (x+199) can stick out past the row.
				g.PushClip( x , y , 199 + 20 , height ) ;
				view_.AddDelayPaintBuffer( g , apdat_.resCom_ , x + 199 , y + height / 2 , 2 , -1 , -1 ) ;
				g.PopClip() ;
			}
			// Clearing newDelete_ records that the item was actually displayed; for inventions,
			// FinishInvention later turns that into new_ = 1 so the "new" badge goes away.
			if( obj is BaseData ){
				( ( BaseData )obj ).newDelete_ = 0 ;
			}
			if( obj is Invention ){
				Invention inv = ( Invention )obj ;
				inv.DrawBox( g , x + 5 , y + 1 ) ;
				if( inv.new_ == 0 ){
					DrawNewMark( g , x + 36 , y + 1 , true ) ;
				}
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				// When the invention is running, the name moves up 6 px to leave room for the
				// progress meter drawn at y+18.
				g.DrawString( inv.name_ , x + 44 , y + 10 + ( !inv.IsExe() ? 0 : -6 ) ) ;
				if( inv.IsExe() ){
					Lib.DrawMater( g , 49 , x + 44 , y + 18 , inv.GetExeRatio() ) ;
				}else {
					// An idle invention that fails its rank check shows its rank requirement in
					// small type at the row's right side instead of a meter.
					if( !inv.CheckRank() ){
						g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
						g.PushFont( 8 ) ;
						g.DrawString( inv.GetRankText() , x + 199 - 8 , y + height / 2 , 36 ) ;
						g.PopFont() ;
					}
				}
			}else 
			if( obj is Advert ){
				Advert adv = ( Advert )obj ;
				adv.Draw( g , x + 5 , y + 1 ) ;
				if( adv.new_ == 0 ){
					DrawNewMark( g , x + 36 , y + 1 , true ) ;
				}
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				// The name moves 18 px right when the new mark occupies the left slot (new_ == 0),
				// so the two don't overlap.
				g.DrawString( adv.name_ , x + 42 + ( adv.new_ != 0 ? 0 : 18 ) , y + 14 - 11 ) ;
				g.PushFont( 10 ) ;
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				g.DrawString( LT( "/効果UP" ) , x + 199 - 20 , y + 3 + 1 , 4 ) ;
				g.PopFont() ;
				// The weather icon is drawn at half scale; the matrix is popped right after so
				// later drawing in the row is unaffected.
				g.PushMatrix( Matrix.Scale( 0.5f , 0.5f , 0.0f , 0.0f ) ) ;
				apdat_.resCom_.DrawSeb( g , x + 199 - 16 , y + 2 , 93 , adv.weather_ ) ;
				g.PopMatrix() ;
				// When the advert's name matches saved string slot 12, its cost is overwritten
				// with 70% of saved int 57, truncated (e.g. 1000 becomes 700); this writes
				// adv.cost_ itself, so ProAdvert later charges the reduced price.
				if( apdat_.sysSave_.strs[12] == adv.name_ ){
					adv.cost_ = ( int )( apdat_.sysSave_.ints[57] * 0.7f ) ;
				}
				// The cost turns red when the player's money is below it, the same comparison
				// ProAdvert uses to refuse the purchase.
				g.SetColor( apdat_.player_.GetMoney() >= adv.cost_ ? main.AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB( 255,0,0 ) ) ;
				g.DrawString( LT( "費用" ) , x + 124 - 10 - 10 , y + 29 - 11 ) ;
				g.DrawString( Lib.CommaMoney( adv.cost_ ) , x + 194 , y + 29 - 11 , 4 ) ;
			}else 
			if( obj is RallyData ){
				RallyData rd = ( RallyData )obj ;
				// Difficulty divided by 5 picks the icon frame with integer division, e.g.
				// difficulty 12 gives frame 2.
				apdat_.resWindow_.DrawSeb( g , x + 11 , y + 6 , 29 , rd.GetDifficult( ) / 5 ) ;
				if( rd.new_ == 0 ){
					DrawNewMark( g , x + 1 , y + 1 , true ) ;
				}
				if( rd.infinite_ == 0 ){
					// This badge shifts 20 px right when the new mark takes the top-left corner.
					apdat_.resCom_.DrawSeb( g , x + 1 + ( rd.new_ != 0 ? 0 : 20 ) , y + 1 , 62 ) ;
				}
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				g.DrawString( rd.name_ , x + 44 , y + 10 ) ;
			}else 
			if( obj is Customer ){
				Customer item = ( Customer )obj ;
				apdat_.resWindow_.DrawSeb( g , x , y , 33 , item.gender_ ) ;
				// Type 20 is the entrant screen built by CreateRaceEntrant; the marker goes on the
				// row holding the exact same customer object (reference comparison through the
				// object casts).
				if( type_ == 20 ){
					if( ( System.Object )customer_ == ( System.Object )item ){
						DrawMark( g , x + 199 - 60 + 10 , y + 2 , LT( "選択中" ) , true ) ;
					}
				}
				item.DrawBody( g , x + 23 , y + 27 , 11 , 0 , 1 , -1 , null , null , -1 , 0 , null ) ;
				int tx = x + 44 ;
				int ty = y ;
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				g.DrawString( item.name_ , tx + 4 , ty + 3 ) ;
				// customerPage_ picks the detail line: 0 shows boost points and each parameter
				// value at 42 px spacing, 1 shows the skill name, 2 shows each parameter's level
				// at 50 px spacing.
				if( customerPage_ == 0 ){
					apdat_.resWindow_.DrawSeb( g , tx + 5 - 2 , ty + 19 - 3 , 34 ) ;
					apdat_.DrawNumImage( g , 38 , item.GetBoostPoint( ) , tx + 17 , ty + 18 , 0 , 1 , null ) ;
					for( int i = 0 ; i < Ski.PARAM_LIST.Length ; i++ ){
						Customer.DrawParamIcon( g , i , tx + 26 + i * 42 , ty + 16 ) ;
						apdat_.DrawNumImage( g , 15 , item.GetParam( i ) , tx + 42 + ( i * 42 ) , ty + 18 , 0 , 1 , null ) ;
					}
				}else 
				if( customerPage_ == 1 ){
					g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
					g.DrawString( item.GetSkillName( ) , tx + 4 , ty + 3 + 16 - 2 ) ;
				}else 
				if( customerPage_ == 2 ){
					for( int i = 0 ; i < Ski.PARAM_LIST.Length ; i++ ){
						int iconX = tx + 3 + i * 50 ;
						int iconY = ty + 16 ;
						Customer.DrawParamIcon( g , i , iconX , iconY ) ;
						apdat_.resCom_.DrawSeb( g , iconX + 16 , iconY + 4 , 73 ) ;
						// lvo_ is indexed in step with Ski.PARAM_LIST, so it needs at least that
						// many entries; a maxed level shows a badge instead of a number.
						if( item.lvo_[i].IsLvMax( ) ){
							apdat_.resCom_.DrawSeb( g , iconX + 16 + 16 , iconY + 2 + 4 , 74 ) ;
						}else {
							apdat_.DrawNumImage( g , 17 , item.lvo_[i].lv_ , iconX + 16 + 16 + 12 , iconY + 5 , 0 , 4 , null ) ;
						}
					}
				}
			}else 
			if( obj is Sponsor ){
				Sponsor item = ( Sponsor )obj ;
				item.DrawIconChar( g , x + 19 , y + 28 ) ;
				if( item.new_ == 0 ){
					DrawNewMark( g , x + 36 , y + 1 , true ) ;
				}
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				g.DrawString( item.name_ , x + 42 + ( item.new_ != 0 ? 0 : 18 ) , y + 3 ) ;
				if( item.IsContract( ) ){
					// The contract badge uses frame 0 in Japanese and frame 1 otherwise, and the
					// label colour follows: white on the Japanese frame, black on the other.
					apdat_.resWindow_.DrawSeb( g , x + 19 , y + 16 , 78 , ( Jp( ) ? 0 : 1 ) ) ;
					g.PushFont( 10 ) ;
					g.SetColor( !Jp() ? main.AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB( 255, 255, 255 ) ) ;
					g.DrawString( LT( "契" ) , x + 19 + 5 , y + 16 + 1 ) ;
					g.PopFont( ) ;
					g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
					g.PushFont( 10 ) ;
					g.DrawString( LF( "9,+4,-1" ) , LT( "残り <0>" , item.GetRemainingPeriod( true ) ) , x + 131 , y + 19 , 4 ) ;
					g.PopFont( ) ;
				}
				apdat_.DrawManageIcon( g , x + 137 - 2 , y + 18 - 2 , 1 , false ) ;
				item.DrawMater( g , x + 150 , y + 19 ) ;
			}else 
			if( obj is Achieve ){
				Achieve item = ( Achieve )obj ;
				// clear_ == 1 greys the row and its name; clear_ == 0 adds the overlay frame and
				// the right-aligned status label.
				if( item.clear_ == 1 ){
					g.SetColor( 200 , 200 , 200 ) ;
					g.FillRect( x , y , 199 , height ) ;
				}
				if( select )
				apdat_.resCom_.DrawSeb( g , x + 199 , y + height / 2 , 2 ) ;
				item.DrawIcon( g , x + 5 , y + 1 ) ;
				if( item.clear_ == 0 ){
					apdat_.resWindow_.DrawSeb( g , x + 5 , y + 1 , 52 , 0 ) ;
				}
				if( item.new_ == 0 ){
					DrawNewMark( g , x + 36 , y + 1 , true ) ;
				}
				g.SetColor( item.clear_ != 1 ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY ) ;
				g.DrawString( item.GetName( ) , x + 44 , y + 10 ) ;
				if( item.clear_ == 0 ){
					g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
					g.DrawString( LT( "達成済" ) , x + 199 - 12 , y + 10 , 4 ) ;
				}
			}else 
			if( obj is Building ){
				Building building = ( Building )obj ;
				ChipModel model = building.GetModel( ) ;
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				g.DrawString( model.GetName( ) , x + 4 + 2 , y + 1 + 3 ) ;
				// Only buildings whose model passes IsInterestChip(false) show popularity,
				// environment and guest count, right-aligned leftward from dx in roughly 30 px
				// steps.
				if( model.IsInterestChip( false ) ){
					int dx = x + 199 - 8 ;
					int dy = y + 1 + 3 ;
					apdat_.DrawNumImage( g , 38 , building.GetPopular( ) , dx - 60 - 10 , dy , 0 , 4 , null ) ;
					apdat_.DrawNumImage( g , 38 , building.GetEnvironment( ) , dx - 30 - 10 , dy , 0 , 4 , null ) ;
					apdat_.DrawNumImage( g , 14 , building.GetGuestNum( ) , dx - 8 , dy , 0 , 4 , null ) ;
					apdat_.resCom_.DrawSeb( g , dx - 8 , dy + 1 , 14 , 21 ) ;
				}
			}
			// A 1 px separator is drawn one pixel below the row's height for every item type.
			g.SetColor( 62 , 67 , 75 ) ;
			g.FillRect( x , y + height + 1 , 199 , 1 ) ;
			return new int[]{ 199 , height } ;
		}
		/// <summary>
		/// For each invention shown since the last call (newDelete_ == 0), clears the new badge;
		/// then re-arms newDelete_ so the next call needs another drawing pass.
		/// </summary>
		private void FinishInvention( ){
			for( int i = 0 ; i < apdat_.inventionList_.Length ; i++ ){
				Invention inv = apdat_.inventionList_[i] ;
				if( inv.newDelete_ == 0 ){
					inv.new_ = 1 ;
				}
				inv.newDelete_ = 1 ;
			}
		}
		private static SubForm CreateInventionComplete( Invention inv ){
			SubForm form = new SubForm( TYPE_INVENTION_COMPLETE ) ;
			form.inv_ = inv ;
			return form ;
		}
		/// <summary>
		/// Applies every reward row in inv_.get_ to game data: par[0] is the event type, par[1] an
		/// index into the matching list and par[2] an amount. type keeps the template of the last
		/// matching row, while name is taken only from row 0. Because rewards are applied here,
		/// this must run once per completion form. With no rows, both stay empty.
		/// </summary>
		private void InitInventionComplete( ){
			string type = "" ;
			string name = "" ;
			for( int i = 0 ; i < inv_.get_.Length ; i++ ){
				int[] par = inv_.get_[i] ;
				int evType = par[0] ;
				if( evType == 10 ){
					( ( ChipModel )apdat_.chipModelList_[par[1]] ).Add( 2 < par.Length ? par[2] : 1 ) ;
					type = game.Get.single ;
					if( i == 0 ){
						name = apdat_.chipModelList_[par[1]].name_ ;
					}
				}else 
				if( evType == 24 ){
					apdat_.harvestList_[par[1]].Add( par[2] ) ;
					type = game.Get.multiple ;
					if( i == 0 ){
						// Name and count are joined by a tab, the same form DrawRace passes to
						// StringUtil.Replace for its two placeholders.
						name = apdat_.harvestList_[par[1]].name_ + "\t" + par[2] ;
					}
				}else 
				if( evType == 44 ){
					apdat_.rallyItemList_[par[1]].Add( par[2] ) ;
					type = game.Get.multiple ;
					if( i == 0 ){
						name = apdat_.rallyItemList_[par[1]].name_ + "\t" + par[2] ;
					}
				}else 
				if( evType == 36 ){
					apdat_.liftModelList_[par[1]].find_ = 0 ;
					type = game.Get.single ;
					if( i == 0 ){
						name = apdat_.liftModelList_[par[1]].name_ ;
					}
				}else 
				if( evType == 9 ){
					apdat_.skiList_[par[1]].find_ = 0 ;
					type = game.Get.single ;
					if( i == 0 ){
						name = apdat_.skiList_[par[1]].name_ ;
					}
				}else 
				if( evType == 25 ){
					// These flag and state rows set a fixed message and no name, so any
					// placeholder in the template gets an empty name.
					apdat_.player_.EventFlagOn(0) ;
					type = LT( "木の伐採が早くなり<br>開拓が早くなりました" ) ;
				}else 
				if( evType == 39 ){
					apdat_.player_.EventFlagOn(1) ;
					type = LT( "岩の撤去が早くなり<br>開拓が早くなりました" ) ;
				}else 
				if( evType == 34 ){
					type = LT( "開拓員が増え<br>一度に開拓できる場所が増えました" ) ;
					++apdat_.player_.state_[7] ;
				}
			}
			eventText_ = StringUtil.Replace( type , name ) ;
			resEvent_ = EvMessage.GetResource( 12 ) ;
			value1_ = 0 ;
			value2_ = 1 ;
		}
		/// <summary>
		/// SE 14 plays on the first frame. Closing is only accepted after frame 20. A confirm press
		/// before that jumps frame_ to 20: e.g. pressing at frame 6 sets 20, the next tick makes it
		/// 21, and a second press then pops.
		/// </summary>
		private bool ProInventionComplete( ){
			if( frame_ == 0 ){
				apdat_.PlaySe( 14 ) ;
			}
			frame_++ ;
			if( 20 < frame_ ){
				if( canvas_.CheckKeyPulse( 1048576 ) || apdat_.IsPushSoftLabel( 3 ) ){
					return Pop( ) ;
				}
			}
			if( canvas_.CheckKeyPulse( 1048576 ) ){
				frame_ = 20 ;
			}
			return true ;
		}
		private void DrawInventionComplete( Graphics g ){
			DrawWindow( g , 224 , 173 , 0 , WINDOW_OFFSET_Y , LT( "研究結果" ) ) ;
			int[] size = apdat_.DrawBox( g , 10 , 36 , 203 , 131 , false ) ;
			inv_.DrawThumbnail( g , 66 , 37 ) ;
			Hisyo.DrawJump( g , 185 , 97 ) ;
			apdat_.resWindow_.DrawSeb( g , 11 , 100 , 21 ) ;
            g.SetColor(main.AppData.COLOR_FONT_BLACK);
            g.DrawString(inv_.name_, 112, 102, 2);
			DrawBoard( g , 12 , 117 , 1 , 199 ) ;
			// Text is revealed 3 px per frame, capped at the 44 px text box, e.g. frame 10 shows
			// 30 px; the jump to frame 20 in ProInventionComplete (60, clamped to 44) shows it
			// all.
			int count = frame_ * 3 ;
			if( 44 < count ){
				count = 44 ;
			}
			g.SetClip( 12 , 117 , 199 , count ) ;
			TextLayout.Draw( g , eventText_ , 12 , 117 , 199 , 44 , Graphics.GetColorOfRGB( 255, 255, 255 ) , 5 , 34 ) ;
			g.ClearClip( ) ;
			GameView.AddTouch( 4 ) ;
		}
		public static SubForm CreateInventionEnd( Invention inv ){
			SubForm form = new SubForm( TYPE_INVENTION_END ) ;
			form.inv_ = inv ;
			return form ;
		}
		/// <summary>
		/// Counts one more completed run and sets exeTime_ to -1.
		/// </summary>
		private void InitInventionEnd( ){
			inv_.exeNum_++ ;
			inv_.exeTime_ = -1 ;
		}
		/// <summary>
		/// Steps: 0 plays SE 24 and waits 10 frames for the slide-in. 1 waits for confirm and
		/// pushes the result form. 2 on the next call pushes CreateEndInvention. 3 queues the
		/// material event and pops. A first reward row of type 7 opens the hotel extension instead,
		/// so InitInventionComplete never applies those rewards.
		/// </summary>
		private bool ProInventionEnd( ){
			if( processStep_ == 0 ){
				if( frame_ == 0 ){
					apdat_.PlaySe( 24 ) ;
				}
				if( ++frame_ > 10 ){
					frame_ = 0 ;
					processStep_ = 1 ;
				}
			}else 
			if( processStep_ == 1 ){
				if( canvas_.CheckKeyPulse( 1048576 ) || apdat_.IsPushSoftLabel( 3 ) ){
					processStep_ = 2 ;
					if( inv_.get_[0][0] == 7 ){
						Push( new SubForm( TYPE_HOTEL_EXTENSION ) ) ;
					}else{
						Push( CreateInventionComplete( inv_ ) ) ;
					}
				}
			}else 
			if( processStep_ == 2 ){
				processStep_ = 3 ;
				Push( CreateEndInvention( inv_ ) ) ;
			}else 
			if( processStep_ == 3 ){
				Harvest.AddProcessMaterialEvent( this ) ;
				return Pop( ) ;
			}
			return true ;
		}
		private void DrawInventionEnd( Graphics g ){
			int WIDTH = 214;
			int HEIGHT = 124 - 12 ;
			int offset = 0 ;
			if( processStep_ == 0 ){
				// Slides the window in from the game width to 0 over 10 frames, matching step 0's
				// 10-frame wait; touch input is registered only once the slide ends.
				offset = Graph.Easing( view_.GetGameWidth( ) , 0 , 10 , frame_ , 100 ) ;
			}else {
				GameView.AddTouch( 4 ) ;
			}
			string name = LT( "研究" ) ;
            DrawWindow(g, WIDTH, HEIGHT, offset, WINDOW_OFFSET_Y / 2, name);
			int[] size = apdat_.DrawBox( g , 8 , 24 , 198 , 82 , false ) ;
			Lib.DrawWide( g , apdat_.resWindow_ , 25 , 14 , 29 , 72 ) ;
			inv_.DrawClient( g , 50 , 94 , false , false ) ;
			BalloonData.DrawFukidashi( g , 79 , 49 , 60 , false ) ;
			g.SetColor( main.AppData.COLOR_FONT_BLUE ) ;
			g.DrawString( inv_.name_ , 143 , 37 , 2 ) ;
			g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
			// English text is centred on x=143 with anchor 2; other languages use fixed left
			// positions.
			if( En( ) ){
				g.DrawString( LT( "研究が" ) , 143 , 62 , 2 ) ;
				g.DrawString( LT( "完了しました" ) , 143 , 79 , 2 ) ;
			}else {
				g.DrawString( LT( "研究が" ) , 128 , 62 ) ;
				g.DrawString( LT( "完了しました" ) , 110 , 79 ) ;
			}
		}
		/// <summary>
		/// Lists every advert except those with find_ == 1, one item per row.
		/// </summary>
		private void InitAdvert( ){
			List<Object> list = new List<Object>();
			for( int i = 0 ; i < apdat_.advertList_.Length ; i++ ){
				Advert art = apdat_.advertList_[i] ;
				if( art.find_ == 1 ){
					continue;
				}
				list.Add( art ) ;
			}
			scrollList_ = new ext.ui.ScrollList( list , 4 , 32 , 1 , 0 ) ;
		}
		/// <summary>
		/// While event 14 runs, list input is ignored. On confirm, money is checked against the
		/// current cost (possibly already lowered by DrawListBox) and deducted with category 4
		/// before exeNum_ rises and the talk and effect forms are pushed.
		/// </summary>
		private bool ProAdvert( ){
			if( apdat_.eventList_[14].ExeEvent( -99 , 0 , "" ) ){
				return true ;
			}else {
				scrollList_.Update( ) ;
				if( canvas_.CheckKeyPulse( 1048576 ) ){
					Advert adv = scrollList_.GetSelectItem<Advert>() ;
					if( apdat_.player_.GetMoney( ) < adv.cost_ ){
						return Push( Player.CreateLowMoneyDialog( 0 ) ) ;
					}
					apdat_.player_.AddMoney( 4 , -adv.cost_ ) ;
					adv.exeNum_++ ;
					Push( MakeTalkForm( adv.talk_ , -99 , -1 , "" ) ) ;
					return Push( CreateAdvertEffect( adv ) ) ;
				}else 
				if( apdat_.IsPushSoftLabel( 3 ) ){
					return Pop( ) ;
				}
			}
			return true ;
		}
		public void DrawAdvert( Graphics g ){
			DrawWindow( g , 224 , 173 , 0 , WINDOW_OFFSET_Y , LT( "広告" ) ) ;
			g.SetColor(0 , 84 , 255 ) ;
			g.DrawString( LT( "◆ﾌﾟﾛﾓｰｼｮﾝをしてお客を呼びます◆" ) , 112 , 23 , 2 ) ;
			isAD = true;
			apdat_.DrawBox( g , 10 , 36 , 203 , 131 , false ) ;
			scrollList_.DrawScrollBar( g , 215 , 37 , 130 , true , true ) ;
			scrollList_.DrawList( g , 12 , 37 , 1 , 37 , 211 , 129 , DrawListBox , true , false , true ) ;
			g.SetOrigin( 0 , 0 ) ;
			int x = 0 + 4 ;
			int y = MapFormBase.VIEW_Y + 10 - 6 ;
			apdat_.resCom_.DrawSeb( g , x , y , 71 , apdat_.player_.weather_ ) ;
			Advert art = scrollList_.GetSelectItem<Advert>() ;
			ext.ui.LvupObject fv = apdat_.player_.feverExp_ ;
			// The fever counter shows "--" once the fever level is maxed instead of an exp value.
			DrawUnderBarText( g , StringUtil.Replace( LT( "広告回数 <0>回" ) , "" + art.exeNum_ ) , LT( "フィーバーまで <0>" , !fv.IsLvMax( ) ? "" + fv.GetNextExp( ) : "--" ) ) ;
		}
		/// <summary>
		/// Builds the list from rallies where IsLineup() is true and starts at step 1, the
		/// one-rally detail view.
		/// </summary>
		private void InitRace( ){
			List<Object> list = new List<Object>();
			for( int i = 0 ; i < apdat_.rallyDataList_.Length ; i++ ){
				RallyData rd = apdat_.rallyDataList_[i] ;
		        if (!rd.IsLineup()) continue;
				list.Add( rd ) ;
			}
			scrollList_ = new ext.ui.ScrollList( list , 4 , 32 , 1 , 0 ) ;
			processStep_ = 1 ;
		}
		private bool ProRace( ){
			// With no eligible rally, the form pops itself and shows a "no tournaments" dialog.
			if( scrollList_.list_.Count <= 0 ){
				Pop( ) ;
				return Push( MakeDialog( LT( "大会はありません" ) ) ) ;
			}else 
			if( ExeEvent( 1 ) ){
				return true ;
			}else {
				if( processStep_ == 0 ){
				}else 
				if( processStep_ == 1 ){
					if( canvas_.CheckKeyRepeat( 65536 ) ){
						// Selection wraps: e.g. with 3 rallies, moving up from 0 gives (0-1+3)%3 =
						// 2, and moving down from 2 gives 0.
						select_ = ( select_ - 1 + scrollList_.list_.Count ) % scrollList_.list_.Count ;
					}
					if( canvas_.CheckKeyRepeat( 262144 ) ){
						select_ = ( select_ + 1 + scrollList_.list_.Count ) % scrollList_.list_.Count ;
					}
					RallyData rallyData = ( RallyData )scrollList_.list_[select_] ;
					bool enter = canvas_.CheckKeyPulse( 1048576 ) ;
					bool rank = rallyData.CheckRank( ) ;
					// Confirm opens style selection only if both CheckRank and CheckEntry pass; a
					// confirm press with rank met but entry refused does nothing, and the
					// soft-label back check is skipped that frame.
					if( enter && rank != false ){
						if( rallyData.CheckEntry( ) ){
							return Push( CreateStyleSelect( rallyData ) ) ;
						}
					}else 
					if( apdat_.IsPushSoftLabel( 3 ) ){
						return Pop( ) ;
					}
				}
			}
			return true ;
		}
		private void DrawRace( Graphics g ){
			if( processStep_ == 0 ){
				DrawWindow( g , 224 , 173 , 0 , WINDOW_OFFSET_Y , LT( "大会出場" ) ) ;
				g.SetColor(0 , 84 , 255 ) ;
				apdat_.DrawBox( g , 10 , 36 , 203 , 131 , false ) ;
				scrollList_.DrawScrollBar( g , 215 , 37 , 130 , true , true ) ;
				scrollList_.DrawList( g , 12 , 37 , 1 , 37 , 221 , 129 , DrawListBox , false , false , true  ) ;
			}else 
			if( processStep_ == 1 ){
				DrawWindow( g , 224 , 173 , 0 , WINDOW_OFFSET_Y , LT( "大会出場" ) , select_ , scrollList_.list_.Count ) ;
				RallyData rallyData = ( RallyData )scrollList_.list_[select_] ;
				int[] size = apdat_.DrawBox( g , 10 , 22 , 203 , 131 , false ) ;
				apdat_.resWindow_.DrawSeb( g , 10 , 23 , 30 , 0 ) ;
				// Viewing the detail page counts as displaying the rally, clearing newDelete_ as
				// DrawListBox does.
				rallyData.newDelete_ = 0 ;
				if( rallyData.new_ == 0 ){
					DrawNewMark( g , 12 , 27 , true ) ;
				}
				g.SetColor( main.AppData.COLOR_FONT_BLACK ) ;
				g.DrawString( rallyData.name_ , 112 , 25 , 2 ) ;
				int width = g.StringWidth( rallyData.name_ ) ;
				// The icons flank the name centred at 112 (half of 224): e.g. width 100 puts them
				// at 44 and 163.
				apdat_.DrawStateIcon( g , ( 224 - width ) / 2 - 18 , 23 , 14 ) ;
				apdat_.DrawStateIcon( g , 224 - ( 224 - width ) / 2 + 1 , 23 , 14 ) ;
				if( rallyData.infinite_ == 0 ){
					apdat_.resCom_.DrawSeb( g , 13 , 34 , 62 ) ;
				}
				g.PushFont( 11 ) ;
				g.SetColor( 235 , 97 , 0 ) ;
				g.DrawString2( StringUtil.Replace( EnglishReplace( LT( "主催者 <co=30,30,30><0></co>" ) ) , rallyData.sponsorName_ ) , size[0] + 6 , 43 , 1 ) ;
				string rank = LT( "--位" ) ;
				// bestRank_ is zero-based, with -1 meaning no result; it is shown as rank + 1, so
				// 0 reads as 1st.
				if( rallyData.bestRank_ != -1 ){
					rank = LT( "<0>位" , rallyData.bestRank_ + 1 ) ;
				}
				g.SetColor( 235 , 97 , 0 ) ;
				g.DrawString2( StringUtil.Replace( EnglishReplace( LT( "最高 <co=30,30,30><0></co>" ) )  , rank ) , size[0] + size[2] - 6 , 43 , 4 ) ;
				g.SetColor( 235 , 97 , 0 ) ;
				g.DrawString2( StringUtil.Replace( EnglishReplace( LT( "難易度:<co=30,30,30><0></co> コースの長さ:<co=30,30,30><1></co>" ) ) , rallyData.GetDifficultText() + "\t" +rallyData.GetMeter() ) , 112 , 57 , 2 ) ;
				g.DrawString( LT( "天候" ) , 84 , 73 , 4 ) ;
				g.PopFont( ) ;
				apdat_.resWindow_.DrawSeb( g , 88 , 74 , 32 , rallyData.GetWeatherLv( ) ) ;
				DrawBoard( g , 12 , 108 , 0 , 199 ) ;
				g.SetColor( 255 , 255 , 255 ) ;
				g.PushFont( 10 ) ;
				Lib.DrawString2( g , LT( "●主催者コメント<br><0>" , rallyData.comment_ ) , 17 , 112 , 1 , 3 ) ;
				g.PopFont( ) ;
				DrawBottomText( g , rallyData.GetLimit( ) , 224 , 173 ) ;
				string text = LT( "参加する" ) ;
				bool enable = true ;
				// The button label checks rank before entry, and enable mirrors the two checks
				// ProRace requires before pushing style selection.
				if( !rallyData.CheckRank( ) ){
					text = LT( "ランク<0>以上" , rallyData.GetShowRankNum( ) ) ;
					enable = false ;
				}else 
				if( !rallyData.CheckEntry( ) ){
					text = LT( "参加不可" ) ;
					enable = false ;
				}
				DrawDecideButton( g , text , 112 , 175 , enable , enable ) ;
			}
		}
		/// <summary>
		/// Outside English, the text is returned unchanged; in English, each &lt;0&gt; and
		/// &lt;1&gt; placeholder is wrapped in a colour tag.
		/// </summary>
		private string EnglishReplace( string text ){
			if( !En( ) ){
				return text ;
			}
			text = text.Replace( "<0>" , "<co=30,30,30><0></co>" ) ;
			text = text.Replace( "<1>" , "<co=30,30,30><1></co>" ) ;
			return text ;
		}
		private static SubForm CreateRaceEntrant( RallyData rally , Customer select ){
			// Type 20 is the value DrawListBox checks to draw the "selected" marker on customer_'s
			// row.
			SubForm form = new SubForm( 20 ) ;
			form.rally_ = rally ;
			form.customer_ = select ;
			return form ;
		}
		private void InitRaceEntrant( ){
			ChangeRallyEntrant( 0 ) ;
		}
		/// <summary>
		/// Fetches the rally's entrants and sorts them with the ordering flag true for modes 0 and
		/// 2. It then rebuilds the list and restores the selection to customer_'s position, which
		/// List.IndexOf gives as -1 when that customer is absent.
		/// </summary>
		private void ChangeRallyEntrant( int mode ){
		      	List<Object> list  ;
			hq jdg = new hq();
			jdg.mode = mode;
		    list = rally_.GetEntrant( false );
			ext.util.Lib.Sort( jdg.mode == 0 || jdg.mode == 2 , list , jdg.avu ) ;
			scrollList_ = new ext.ui.ScrollList( list , 4 , 32 , 1 , 0 ) ;
			scrollList_.select_ = scrollList_.list_.IndexOf( customer_ ) ;
			scrollList_.ResetCamera( ) ;
			scrollList_.Update( ) ;
		}
	}
}
