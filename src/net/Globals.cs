using sg;
using UnityEngine;

// The game's managers. The net manager is the scene's "GSNetManager" object, made here if the scene has none.
public class Globals : Singleton<Globals>
{
	public GameDataManager MGameDataManager = new GameDataManager();
	public OssManager MOssManager = new OssManager();
	public MailManager MMailManager = new MailManager();
	public CYReceiver MCYReceiver = new CYReceiver();
	public bool Is_NextFlagRestart = false;
	private GSNetManager netManager_;

	public GSNetManager MGSNetManager
	{
		get
		{
			if (netManager_ == null)
			{
				GameObject o = GameObject.Find("GSNetManager");
				netManager_ = o == null ? null : o.GetComponent<GSNetManager>();
				if (netManager_ == null)
				{
					netManager_ = new GameObject("GSNetManager").AddComponent<GSNetManager>();
				}
			}
			return netManager_;
		}
	}
}
