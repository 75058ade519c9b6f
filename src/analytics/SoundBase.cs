namespace analytics {
// SoundPlayer で鳴らす音. 状態は SoundPlayer が SetState で知らせる.
public class SoundBase {
	private int state_;

	public int GetState()
	{
		return state_;
	}

	public void SetState(int state)
	{
		state_ = state;
	}
}
}
