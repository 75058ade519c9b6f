namespace bririlin.unity.ui
{
	// A sound of a resource pack (a stand-in: it has no samples). Type 0 plays on the BGM channel, 1 as an effect;
	// loop -1 repeats until stopped, else the sound is over as soon as it has started.
	public class SoundClip : analytics.SoundBase
	{
		string name_;
		internal int type_ = 1;
		internal int loop_;

		public SoundClip(string name)
		{
			name_ = name;
		}

		public string GetName() { return name_; }

		public void SetSoundType(int type) { type_ = type; }

		public void SetLoop(int loop) { loop_ = loop; }

		public void Stop() { SetState(SoundPlayer.STATE_STOP); }
	}
}
