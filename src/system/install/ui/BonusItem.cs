/*
 * Parses an install bonus from a packed string: the decoded bytes give the gid, bonus value,
 * receive time, state, install-data gid, and a counted list of (gid, flag) pairs for other apps.
 */
namespace system.install.ui
{
	using java.io;
	using java.util;
	using bririlin.unity.util;


	public class BonusItem
	{
		private int gid_;

		private int bonusValue_;

		private long receivedTimeMillis_;

		private int state_;

		private int installDataGid_;

		public Vector<InstallManager.GameAppliState> gameAppliStateList_;

		/// <summary>
		/// Read errors or truncated data surface as exceptions from the constructor; IbHelper
		/// catches them and reports a bad response.
		/// </summary>
		public BonusItem(string installBonusInfo)
		{
			byte[] src = IntentUtil.UnpackReceivedData(installBonusInfo);
			ByteArrayInputStream bis = new ByteArrayInputStream(src);
			gid_ = StreamUtil.ReadInt(bis);
			bonusValue_ = StreamUtil.ReadInt(bis);
			receivedTimeMillis_ = StreamUtil.ReadLong(bis);
			state_ = StreamUtil.ReadInt(bis);
			installDataGid_ = StreamUtil.ReadInt(bis);
			gameAppliStateList_ = new Vector<InstallManager.GameAppliState>();
			// This count controls how many (gid, flag) pairs follow; each pair becomes one
			// GameAppliState.
			int num = StreamUtil.ReadInt(bis);
			for (int i = 0; i < num; i++)
			{
				InstallManager.GameAppliState gameAppliState = new InstallManager.GameAppliState();
				gameAppliState.gid_ = StreamUtil.ReadInt(bis);
				gameAppliState.flag_ = StreamUtil.ReadInt(bis);
				gameAppliStateList_.Add(gameAppliState);
			}
			bis.Close();
		}

		public int GetGid()
		{
			return gid_;
		}

		public int GetBonusValue()
		{
			return bonusValue_;
		}

		/// <summary>
		/// Only lowers the value. Example: 150 with max 100 becomes 100, while 80 stays 80.
		/// </summary>
		internal void ClampBonusValue(int max)
		{
			if (bonusValue_ > max)
			{
				bonusValue_ = max;
			}
		}

		public long GetReceivedTimeMillis()
		{
			return receivedTimeMillis_;
		}

		public int GetState()
		{
			return state_;
		}

		public int GetInstallDataGid()
		{
			return installDataGid_;
		}
	}
}
