using bririlin.unity.ui;
using bririlin.unity.util;
using ext.util;
using game.map;
using java.io;

namespace game
{
	// マップ上を動くもの（お客、リフト、車）の基本。移動とスクリプトの共通部分
	public abstract class HumanBase : ScriptObjectBase
	{
		public const float DEFAULT_SPEED = 1.0f;

		// 共通スクリプト
		public const int SCR_MOVE = 1;
		public const int SCR_MOVE_ROUTE = 2;
		public const int SCR_ROTATE = 3;
		public const int SCR_REMOVE = 4;

		// 状態 (state_)
		public enum STATE { NORMAL = 0, PLAY_SKI = 1, DIRECT = 2 }

		// 帰る前に外すもの（ロッカーでの動作ビット）
		public enum ATTR { TOWER = 4, BAND = 8 }

		public static int callGetUnderChipCount_;
		private static int idCount_;

		public Map map_;
		public int id_ = idCount_++;
		public int depth_;
		public int moveState_;
		public bool isViewArea_ = true;
		public int[] drawInfoTmp_ = new int[4];
		public bool drawInfoIsStop_;
		public int slowBalloon_ = -1;
		// 寄り道移動 {x, y}
		private int[] subMove_;
		private int[] drawPosTmp_ = new int[2];
		protected int[] heightTmp_ = new int[1];

		public void InitBase()
		{
			_init();
			_setup();
			ClearScript();
			subMove_ = null;
			moveState_ = 0;
		}

		public void SetMap(Map map)
		{
			map_ = map;
		}

		public void SetPosition(int[] pos, int dir)
		{
			SetPosition(pos[0], pos[1], dir);
		}

		public int[] GetDrawPos()
		{
			drawPosTmp_[0] = drawX_;
			drawPosTmp_[1] = drawY_ - drawH_;
			return drawPosTmp_;
		}

		public ChipBase GetUnderChipBase(MapBase map)
		{
			callGetUnderChipCount_++;
			MapBase m = map != null ? map : map_;
			int[] pos = m.GetCellLocation(x_, y_);
			return m.GetAryBaseChip(pos[0], pos[1]);
		}

		public bool Visible()
		{
			return hide_ != 0 && isViewArea_;
		}

		// 地面からの高さ {高さ}
		public virtual int[] GetHeight()
		{
			heightTmp_[0] = (int)h_;
			return heightTmp_;
		}

		public bool IsSlowWalk()
		{
			return slowBalloon_ != -1;
		}

		// 吹き出し（text が null なら設定中の吹き出し番号）. 文字は黒: 色を変える吹き出しは呼び手が BalloonData で描く
		public void DrawFukidashi(Graphics g, string text, float x, float y)
		{
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			if (text != null)
			{
				data.BalloonData.DrawFukidashi(g, text, x, y - 14 * FUKIDASHI_HEIGHT);
			}
			else if (fukidashiNo_ != -1)
			{
				data.BalloonData.DrawFukidashi(g, fukidashiNo_, x, y - 14 * FUKIDASHI_HEIGHT);
			}
		}

		public virtual bool FocusLock()
		{
			return true;
		}

		public virtual float GetSpeedEffect()
		{
			return 1f;
		}

		public override float GetMoveSpeed()
		{
			return DEFAULT_SPEED * GetSpeedEffect();
		}

		public override void ChangeState(int state)
		{
			state_ = state;
		}

		// 指定位置へ移動。到着したら true
		public bool Move(float x, float y, float rapid)
		{
			bool arrive = MoveBase(x, y, rapid);
			dir_ = GetDir(dir_, vx_, vy_, rapid, map_);
			moveState_ = arrive ? 0 : 1;
			return arrive;
		}

		public void AddSubMove(int x, int y)
		{
			subMove_ = new int[] { x, y };
		}

		public void AddCommandMove(int[] pos)
		{
			AddCommand(new int[] { SCR_MOVE, pos[0], pos[1] });
		}

		public void AddCommandMoveRoute(MapChip chip)
		{
			if (chip != null)
			{
				AddCommandMoveRoute(chip.GetCellCenter());
			}
		}

		public void AddCommandMoveRoute(float x, float y)
		{
			AddCommandMoveRoute(new int[] { (int)x, (int)y });
		}

		public void AddCommandMoveRoute(int[] pos)
		{
			AddCommandMoveRoute(pos, MapBase.C3TYPE_DEFAULT);
		}

		// 経路探索して移動。script[3]=経路作成済み
		public void AddCommandMoveRoute(int[] pos, int moveType)
		{
			AddCommand(new int[] { SCR_MOVE_ROUTE, pos[0], pos[1], 0, moveType });
		}

		public void AddCommandRotate(int dir)
		{
			AddCommand(new int[] { SCR_ROTATE, dir });
		}

		public void AddCommandRemove()
		{
			AddCommand(new int[] { SCR_REMOVE });
		}

		// 1フレームの前半: 0=続行, 1=true で戻る, 2=false で戻る（消える）
		public int UpdateStart(int index)
		{
			vx_ = 0;
			vy_ = 0;
			if (fukidashiNo_ != -1 && fukidashiTimeMax_ < ++fukidashiTime_)
			{
				fukidashiNo_ = -1;
			}
			if (subMove_ != null)
			{
				if (Move(subMove_[0], subMove_[1], GetMoveSpeed()))
				{
					subMove_ = null;
				}
				return 0;
			}
			if (script_.Size() == 0)
			{
				Control(index);
			}
			return Script(index) ? 0 : 2;
		}

		public bool UpdateEnd()
		{
			x_ += vx_;
			y_ += vy_;
			return true;
		}

		// 共通スクリプトの処理: 0=未処理, 1=次のスクリプトへ, 2=今フレーム終了, 3=消える
		internal int ScriptBase(int index)
		{
			int[] script = GetFirstScript();
			switch (script[0])
			{
				case SCR_MOVE:
					if (Move(script[1], script[2], GetMoveSpeed()))
					{
						script_.RemoveElementAt(0);
						return 1;
					}
					return 2;
				case SCR_MOVE_ROUTE:
					{
						script_.RemoveElementAt(0);
						CacheArray<int[]> lines = map_.MoveStart(script[4], (int)x_, (int)y_, script[1], script[2], dir_, 0, 0, 0);
						for (int i = lines.Size() - 1; 0 <= i; i--)
						{
							int[] p = lines.ElementAt(i);
							script_.InsertElementAt(new int[] { SCR_MOVE, p[0], p[1] }, 0);
						}
					}
					return 1;
				case SCR_ROTATE:
					dir_ = script[1];
					script_.RemoveElementAt(0);
					return 1;
				case SCR_REMOVE:
					script_.RemoveElementAt(0);
					return 3;
			}
			return 0;
		}

		internal override bool Script(int index)
		{
			while (0 < script_.Size())
			{
				switch (ScriptBase(index))
				{
					case 1: continue;
					case 2: return true;
					case 3: return false;
				}
				break;
			}
			return true;
		}

		public abstract void Draw(Graphics g, float px, float py);
		public abstract void DrawOpt(Graphics g, float ofX, float ofY);
		public abstract void RegistZSort(MapBase map, int index, int ofX, int ofY);
		internal abstract int[] GetDrawInfo();
		internal abstract int ConvMoveType();

		internal override void SaveBase(OutputStream os)
		{
			base.SaveBase(os);
			StreamUtil.WriteInt(os, id_);
		}

		internal override void LoadBase(InputStream ism)
		{
			base.LoadBase(ism);
			id_ = StreamUtil.ReadInt(ism);
			idCount_ = System.Math.Max(idCount_, id_ + 1);
		}

		public virtual void Save(OutputStream os)
		{
			SaveBase(os);
		}

		public virtual void Load(InputStream ism)
		{
			LoadBase(ism);
		}

		public virtual void DeserializeFinal()
		{
			map_ = apdat_.player_.map_;
		}
	}
}
