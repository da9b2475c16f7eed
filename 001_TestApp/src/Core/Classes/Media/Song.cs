namespace Core.Classes.Media {
	// A loaded music track (PlatformFunctions.loaded_music); Android's MediaPlayer plays the music itself.
	public class Song
	{
	}
}
