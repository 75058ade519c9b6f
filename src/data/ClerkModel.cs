using game.map;
using ext.util;
using bririlin.unity.ui;
using java.lang;

namespace data
{
	/**
	 * 接客モデルクラス
	 */
	public class ClerkModel: BaseData
	{
		// 詳しくはgame.map.TutorialClerkクラスを見てね
		///<summary>1バンク目の倉庫</summary>
		public const int ID_LOBBY_1		= 0;
		///<summary>2バンク目の倉庫</summary>
		public const int ID_LOBBY_2		= 1;
		///<summary>3バンク目の倉庫</summary>
		public const int ID_LOBBY_3		= 2;
		///<summary>レンタル</summary>
		public const int ID_RENTAL		= 3;
		///<summary>修理</summary>
		public const int ID_TUNEUP		= 4;
		///<summary>売店</summary>
		public const int ID_SHOP		= 5;
		///<summary>カフェ</summary>
		public const int ID_CAFE		= 6;
		///<summary>クレープ</summary>
		public const int ID_CREPE		= 7;
		///<summary>カレー</summary>
		public const int ID_CURRY		= 8;
		///<summary>ラーメン</summary>
		public const int ID_RAMEN		= 9;
		///<summary>マッサージイベント</summary>
		public const int ID_MASSAGE		= 10;
		///<summary>TAKOIベイビー</summary>
		public const int ID_TAKO		= 11;

		// 今人に着せてる物
		///<summary>足</summary>
		public const int EQUIP_FOOT		= 0;
		///<summary>ウエア</summary>
		public const int EQUIP_WEAR		= 1;
		///<summary>帽子</summary>
		public const int EQUIP_HAT		= 2;
		///<summary>メガネ</summary>
		public const int EQUIP_GLASS		= 3;
		///<summary>イヤホン</summary>
		public const int EQUIP_EARMUFF		= 4;
		///<summary>上の数字 Layerの数 + 1</summary>
		public const int EQUIP_END		= 5;

		///<summary>名前</summary>
		public string name_;
		///<summary>レスID</summary>
		public int imgID_;
		///<summary>説明に使う人の顔画像</summary>
		public int instructorHeadImg_;
		///<summary>説明に使うcustommer</summary>
		public int instructorCustomer_;
		///<summary>tutorialで使う説明情報</summary>
		public int[][] instructorInfo_;

		private static int[] bagSp_	= null;
		private static int[] keySp_	= null;

		///<summary>コンストラクタ</summary>
		public ClerkModel()
		{
		}

		/**
		 * CustomerクラスをtableのindexでGetする
		 * @return Customerクラス
		 */
		public Customer GetCustomer()
		{
			return apdat_.customerList_[instructorCustomer_];
		}

		/**
		 * table読み込み用 引数の文字列配列を分解して各メンバへ
		 * @param sa 各要素はtableの各項目にあたる文字列
		 */
		public override void DataLoad(StringArrayStream sa)
		{
			id_ = sa.GetInt();
			name_ = sa.GetString();
			imgID_ = sa.GetInt();
			instructorHeadImg_ = sa.GetInt();
			instructorCustomer_ = sa.GetInt();
			instructorInfo_ = sa.GetDoubleArray();
		}

		/**
		 * いろいろを仕込んで接客を表示する 身体部位は要素数だけ指定する
		 * @param g 描画すんぞ
		 * @param x 表示X座標
		 * @param y 表示Y座標
		 * @param seb 使うＳＥＢ ResClerkのSeb番号だｒぉ
		 * @param frame ResClerkのフレーム番号。負の値を指定してると現在のフレームだと見做されヌ
		 * @param spScale 大きさ
		 */
		public void Draw(bririlin.unity.ui.Graphics g, float x, float y, int seb, int frame = -1, float spScale = 1f)
		{
			if(frame < 0)
			{
				frame = apdat_.resClerk_.seb[seb].GetCurFrame();
			}
			int[][] sprites = apdat_.resClerk_.seb[seb].GetSprites(frame);
			for(int i = 0; i < sprites.Length; i++)
			{
				Draw(g, x, y, seb, frame, i, null, spScale);
			}
		}
		
		/**
		 * いろいろを仕込んで指定のLayerの接客を表示する
		 * @param g 描画すんぞ
		 * @param x 表示X座標
		 * @param y 表示Y座標
		 * @param seb 使うＳＥＢ ResClerkのSeb番号だｒぉ
		 * @param frame ResClerkのフレーム番号
		 * @param layer 表示するResClerkのLayer番号
		 * @param c 使用されている物を表示する時のためにCustomerから渡される
		 * @param spScale 大きさ
		 */
		public void Draw(bririlin.unity.ui.Graphics g,
				float x,
				float y,
				int seb,
				int frame,
				int layer,
				game.map.Building.Clerk c,
				float spScale = 1f)
		{
			if(bagSp_ == null)
			{
				int[] sp = apdat_.resGame_.seb[27].GetSprite(0, 0);
				bagSp_ = new int[sp.Length];
				JSystem.Arraycopy(sp, 0, bagSp_, 0, sp.Length);
			}
			if(keySp_ == null)
			{
				int[] sp = apdat_.resGame_.seb[28].GetSprite(0, 0);
				keySp_ = new int[sp.Length];
				JSystem.Arraycopy(sp, 0, keySp_, 0, sp.Length);
			}
			int[] sp2 = apdat_.resClerk_.seb[seb].GetSprite(frame, layer);
			if(sp2[1] < 0) return;
			// この数字が-1なら非表示
			int	imgNo	= sp2[1];
			// 画像
			Image	img		= null;
			int	x1			= sp2[2];
			int	y1			= sp2[3];
			int	w			= sp2[4];
			int	h			= sp2[5];

			if(imgNo == 0)
			{
				// 素体だよー
				img = apdat_.resClerk_.img[imgID_];
			}
			else if(imgNo == 1 && c != null && c.passType_ == 2)
			{
				// 通行パスだよー
				img = apdat_.resGame_.img[bagSp_[1]];
				w	= bagSp_[4];
				h	= bagSp_[5];
				// 表示を指定の通行証で合わせる
				x1	= bagSp_[2] + w * c.passIndex_;
				y1	= bagSp_[3];
			}
			else if(imgNo == 2 && c != null && c.passType_ == 1)
			{
				// 鍵だよー
				img = apdat_.resGame_.img[keySp_[1]];
				x1	= keySp_[2];
				y1	= keySp_[3];
				w	= keySp_[4];
				h	= keySp_[5];
			}
			else if(imgNo == 3)
			{
				// まっさーじのおめめだよー
				img = apdat_.resClerk_.img[100];
			}
			else if(imgNo == 4)
			{
				// まっさーじのおくちだよー
				img = apdat_.resClerk_.img[101];
			}

			if(img == null) return;

			int alpha = (int)((sp2[11] & 0xff000000) >> 24);
			if(sp2[10] == 1)
			{
				// マッサージビームの時は描画をいじる
				g.SetRenderMode(1, alpha, (0xff - alpha));
			}
			int flipMode = sp2[8] * 1
						 + sp2[9] * 2;
			if(flipMode != 0)
			{
				// フリップをセットして
				g.SetFlipMode(flipMode);
			}
			g.DrawImage(
					img,
					sp2[6] * spScale + x,
					sp2[7] * spScale + y,
					x1, y1, w, h);
			// フリップを戻して
			if(flipMode != 0)
			{
				g.SetFlipMode(0);
			}
			if(sp2[10] == 1)
			{
				// 描画モードを戻しまっさー
				g.SetRenderMode();
			}
		}
	}
}
