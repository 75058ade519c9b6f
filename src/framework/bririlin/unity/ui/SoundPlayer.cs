using analytics;

namespace bririlin.unity.ui
{
	// Plays resource sounds on channels (a stand-in without audio: it keeps the sounds' states and the volumes).
	public class SoundPlayer
	{
		public const int STATE_STOP = 0;
		public const int STATE_SUSPEND = 1;
		public const int STATE_PLAY = 2;

		static SoundPlayer instance_;

		int[] volumes_ = { 255, 255 };
		SoundClip bgm_;

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null) instance_ = new SoundPlayer();
			return instance_;
		}

		public void SetVolume(int channel, int volume) { volumes_[channel] = volume; }

		public void Play(SoundBase sound)
		{
			SoundClip clip = sound as SoundClip;
			if (clip != null && clip.type_ == Sound.CH_BGM)
			{
				if (bgm_ != null && bgm_ != clip) bgm_.Stop();
				bgm_ = clip;
			}
			sound.SetState(clip != null && clip.loop_ == -1 ? STATE_PLAY : STATE_STOP);
		}
	}
}
