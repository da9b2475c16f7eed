// Stand-in for Mono.Android's Android.Media: plays nothing, keeps sound ids.
using Android.Content.Res;

namespace Android.Media
{
	public enum Stream
	{
		Music = 3,
	}

	public class AudioManager : Java.Lang.Object
	{
		const int MaxVolume = 15;
		int music_volume = 11;

		public int GetStreamMaxVolume(Stream streamType)
		{
			return MaxVolume;
		}

		public int GetStreamVolume(Stream streamType)
		{
			return music_volume;
		}
	}

	// Plays nothing: keeps what it would play and whether it plays (the host shows them).
	public class MediaPlayer : Java.Lang.Object
	{
		Java.IO.FileDescriptor source;
		internal bool playing;

		internal string Source
		{
			get { return source?.path; }
		}

		public bool Looping { get; set; }

		public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
		{
			source = fd;
		}

		public void Prepare()
		{
		}

		public void Start()
		{
			playing = source != null;
		}

		public void Pause()
		{
			playing = false;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Reset()
		{
			playing = false;
			source = null;
		}

		public void SetVolume(float leftVolume, float rightVolume)
		{
		}
	}

	public class SoundPool : Java.Lang.Object
	{
		int sound_count, stream_count;

		public SoundPool(int maxStreams, Stream streamType, int srcQuality)
		{
		}

		public int Load(AssetFileDescriptor afd, int priority)
		{
			return ++sound_count;
		}

		// Answers a fresh stream id for a loaded sound, 0 (Android's failure) for an unknown one.
		public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
		{
			return soundID > 0 && soundID <= sound_count ? ++stream_count : 0;
		}
	}
}
