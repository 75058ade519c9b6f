using bririlin.unity.ui;
using bririlin.unity.util;
using main;

namespace game.map
{
	// マップチップ（地形と描画）の基本
	public abstract class ChipExBase : ChipBase
	{
		public const int BASE_PISTE = 3;
		public const int BASE_GROOVE = 8;
		public const int TYPE_BASE_WATER = 9;

		public static AppData apdat_;
		protected static int[] bboxTmp_ = new int[4];

		public int groundID_ = -1;
		public int groundFrame_ = -1;

		public ChipExBase(int ax, int ay) : base(ax, ay)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		public virtual void Load(java.io.InputStream ism)
		{
			groundID_ = StreamUtil.ReadInt(ism);
			groundFrame_ = StreamUtil.ReadInt(ism);
		}

		public virtual void Save(java.io.OutputStream os)
		{
			StreamUtil.WriteInt(os, groundID_);
			StreamUtil.WriteInt(os, groundFrame_);
		}

		public abstract void Draw(Graphics g, int ofx, int ofy);
		public abstract void DrawOffScreen(Graphics g, int ofsX, int ofsY);

		public virtual bool IsNullModel()
		{
			return groundID_ < 0;
		}

		public virtual bool IsSlope()
		{
			return false;
		}

		public virtual int GetCarpetID()
		{
			return -1;
		}

		// 所属する区画（開放前エリアのID）
		public int GetOwner2()
		{
			return this is MapChip ? ((MapChip)this).hideID_ : -1;
		}

		// 画面上で上にあるほど標高が高い
		public int GetElevationLevel()
		{
			return -y_;
		}
	}
}
