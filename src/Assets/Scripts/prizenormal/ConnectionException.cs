namespace Assets.Scripts.prizenormal {
// 通信の失敗（status は応答の状態）.
public class ConnectionException : System.Exception {
	private readonly int status_;

	public ConnectionException(int status, string message) : base(message)
	{
		status_ = status;
	}

	public int GetStatus()
	{
		return status_;
	}
}
}
