/*
 * Configures the install-bonus manager: a private constructor sets layout 5, a bonus name and a
 * bonus cap of 100, and GetInstance creates this subclass on first use in the shared instance_
 * field.
 */
namespace system.install
{
	using java.lang;
	using system.install.ui;

	public class MyInstall : InstallManager
	{
		private MyInstall()
		{
			LAYOUT_ID = 5;
			BONUS_NAME = "ボーナスの名称を入れてね";
			BONUS_MAX = 100;
		}

		/// <summary>
		/// With LAYOUT_ID 5, which the constructor sets, the single-row table {25} is returned; the
		/// two-row table applies only if LAYOUT_ID is later changed.
		/// </summary>
		internal override int[][] GetBonusItemRateTable()
		{
			if (LAYOUT_ID == 5)
			{
				return new int[][]
				{
					new int[]
					{
						25
					}
				};
			}
			return new int[][]
			{
				new int[]
				{
					0,
					100
				},
				new int[]
				{
					100,
					300
				}
			};
		}

		public new static MyInstall GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyInstall();
			}
			return (MyInstall)instance_;
		}

		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Accepts every bonus item without checks.
		/// </summary>
		public override bool ExecuteApplyBonus(BonusItem item)
		{
			return true;
		}

		public override void Provisioning(BonusItem item)
		{
			base.Provisioning(item);
		}
	}
}
